using System;

namespace Hamper.Droid
{
    /// <summary>
    /// Editable profile card on the account screen; calls onEditFinished when editing is done.
    /// Its content comes in a later step.
    /// </summary>
    public class EditProfileFragment : BaseFragment
    {
        private readonly EventHandler onEditFinished;

        public EditProfileFragment(EventHandler onEditFinished)
        {
            this.onEditFinished = onEditFinished;
        }
    }
}
