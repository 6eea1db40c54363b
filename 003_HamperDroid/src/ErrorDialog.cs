using Android.App;
using Android.Widget;

namespace Hamper.Droid
{
    /// <summary>
    /// Shows error and success messages in an ErrorDialogFragment over the given activity, and
    /// short notices as a toast. Fragments create it before they are attached, so the activity
    /// passed to each Show call is the one used.
    /// </summary>
    public class ErrorDialog
    {
        private const string DefaultErrorMessage = "Something went wrong. Please try again.";

        private readonly Activity activity;

        public ErrorDialog(Activity activity)
        {
            this.activity = activity;
        }

        public void ShowErrorDialog(Activity activity, string message)
        {
            ShowDialog(activity, "Error", string.IsNullOrEmpty(message) ? DefaultErrorMessage : message);
        }

        public void ShowSuccessDialog(Activity activity, string message)
        {
            ShowDialog(activity, "Success", message);
        }

        public void ShowToast(string message)
        {
            Toast.MakeText(activity, message, ToastLength.Long).Show();
        }

        /// <summary>
        /// Nothing is shown over an activity that is finishing, since it has no window left.
        /// </summary>
        private void ShowDialog(Activity target, string title, string message)
        {
            target = target ?? activity;
            if (target == null || target.IsFinishing)
                return;

            var dialog = new ErrorDialogFragment(title, message);
            dialog.Show(target.FragmentManager.BeginTransaction(), "ErrorDialog");
        }
    }
}
