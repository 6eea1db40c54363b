using Android.App;

namespace Hamper.Droid
{
    /// <summary>
    /// Base for the app's bottom-sheet dialogs (actions, delivery addresses). Subclasses build
    /// their dialog in OnCreateDialog and are shown with Show(transaction, tag).
    /// </summary>
    public class BaseDialogFragment : DialogFragment
    {
        public BaseDialogFragment()
        {
        }
    }
}
