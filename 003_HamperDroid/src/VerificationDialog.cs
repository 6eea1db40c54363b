using System;
using Android.App;
using Android.OS;
using Android.Widget;

namespace Hamper.Droid
{
    /// <summary>
    /// Asks for the verification code sent to the customer in an InputDialogFragment and hands it
    /// on as a number. A code that is not a number is refused and the dialog opens again.
    /// </summary>
    public class VerificationDialog
    {
        private readonly Activity activity;
        private readonly FragmentManager fragmentManager;
        private readonly Action<int> onCodeSubmitted;

        public VerificationDialog(Activity activity, FragmentManager fragmentManager, Action<int> onCodeSubmitted)
        {
            this.activity = activity;
            this.fragmentManager = fragmentManager;
            this.onCodeSubmitted = onCodeSubmitted;
        }

        public void ShowVerificationDialog()
        {
            if (activity.IsFinishing)
                return;

            Bundle args = new Bundle();
            args.PutString("title", "Enter the verification code we sent you");

            var dialog = new InputDialogFragment();
            dialog.Arguments = args;
            dialog.OkClicked += (sender, e) =>
            {
                int code;
                if (int.TryParse(e.verificationCode, out code))
                {
                    onCodeSubmitted(code);
                }
                else
                {
                    Toast.MakeText(activity, "Please enter the code as digits", ToastLength.Long).Show();
                    ShowVerificationDialog();
                }
            };

            dialog.Show(fragmentManager.BeginTransaction(), "VerificationDialog");
        }
    }
}
