/*
 * Runs the password reset as two screens of one activity class. In verification mode, the first
 * button press requests a code for the typed email. Once that succeeds, the hidden code field
 * appears and the next press confirms the six-character code, which opens a new instance in
 * password mode. In password mode, both fields take masked passwords and the button submits them.
 * After a successful reset the app goes to HomeDrawerActivity when started from the account
 * screen; otherwise it clears the stored user, saves the email and goes to LoginActivity.
 * numberButtonClicks holds the verification step and drives both the click handler and the
 * button-enable rules.
 */
using System;

using Android.App;
using Android.Content;
using Android.Net;
using Android.OS;
using Android.Util;
using Android.Text;
using Android.Text.Method;
using Android.Views;
using Android.Widget;

namespace Hamper.Droid
{
    [Activity(Label = "ResetPasswordActivity", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait, Theme = "@style/MyTheme")]
    public class ResetPasswordActivity : HamperBaseActivity
    {
        /// <summary>
        /// Read from the isVerification extra; false means the password-entry screen.
        /// </summary>
        private bool isViewCodeVerification { get; set; } = false;
        /// <summary>
        /// Passed on to the password screen, which uses it to choose where to go after a successful
        /// reset.
        /// </summary>
        private bool isFromAccount { get; set; } = false;
        /// <summary>
        /// Verification step: 0 before a code is sent, 1 after. It advances only in
        /// OnRequestVerificationCodeSuccessCallback, so a failed request keeps the user on the
        /// email step.
        /// </summary>
        private int numberButtonClicks = 0;
        TextView tvTitle, tvTop, tvBottom;
        EditText etTop, etBottom;
        Button btnNext;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.activity_resetpassword);

            tvTitle = FindViewById<TextView>(Resource.Id.forgotTitle);
            tvTop = FindViewById<TextView>(Resource.Id.topText);
            tvBottom = FindViewById<TextView>(Resource.Id.bottomText);
            etTop = FindViewById<EditText>(Resource.Id.topEditText);
            etBottom = FindViewById<EditText>(Resource.Id.bottomEditText);
            btnNext = FindViewById<Button>(Resource.Id.loginButton);

            etTop.TextChanged += EditTextChanged;
            etBottom.TextChanged += EditTextChanged;
            btnNext.Click += HandleButtonClick;

            Bundle extras = Intent.Extras;

            // Without extras both flags stay false, so the activity opens in password mode.
            if (extras != null)
            {
                isViewCodeVerification = extras.GetBoolean("isVerification");
                isFromAccount = extras.GetBoolean("isFromAccount");
            }

            if (isViewCodeVerification)
            {
                tvTitle.Text = "Enter your email to send you\na verification code";
                tvTop.Text = "Email";
                etTop.Hint = "Email";
                tvBottom.Text = "Verification Code";
                etBottom.Hint = "Code";
                // The code field stays hidden until a code has been sent.
                tvBottom.Visibility = ViewStates.Invisible;
                etBottom.Visibility = ViewStates.Invisible;
                btnNext.Text = "Request Code";
                // Caps the code at 6 characters, the exact length EditTextChanged requires to
                // enable the button.
                etBottom.SetFilters(new Android.Text.IInputFilter[] { new Android.Text.InputFilterLengthFilter(6) });
            }
            else
            {
                etTop.InputType = Android.Text.InputTypes.ClassText | Android.Text.InputTypes.TextVariationPassword;
                etBottom.InputType = Android.Text.InputTypes.ClassText | Android.Text.InputTypes.TextVariationPassword;
                tvTitle.Text = "Enter your new\npassword";
                tvTop.Text = "Password";
                etTop.Hint = "Password";
                tvBottom.Text = "Confirm Password";
                etBottom.Hint = "Confirm Password";
                btnNext.Text = "Reset Password";
                // Passwords are capped at 15 characters and must be longer than 7, so accepted
                // lengths run from 8 to 15.
                etTop.SetFilters(new Android.Text.IInputFilter[] { new Android.Text.InputFilterLengthFilter(15) });
                etBottom.SetFilters(new Android.Text.IInputFilter[] { new Android.Text.InputFilterLengthFilter(15) });
            }
        }

        private void HandleButtonClick(object sender, EventArgs e)
        {
            if (isViewCodeVerification)
            {
                // Step 1 never advances the counter, so every later press sends another confirm
                // request; any other value does nothing.
                switch (numberButtonClicks)
                {
                    case 0:
                        ShowProgressDialog("Sending verification code...");
                        vmController.customerViewModel.RequestResetPassword(etTop.Text, OnRequestVerificationCodeSuccessCallback, OnRequestVerificationCodeErrorCallback);
                        break;
                    case 1:
                        ShowProgressDialog("Verifying code...");
                        vmController.customerViewModel.ConfirmResetPasswordCode(etBottom.Text, onConfirmVerificaionCodeSuccessCallback, onConfirmVerificationErrorCallback);
                        break;
                }
            }
            else
            {
                ConfirmPassword();
            }
        }

        private void ConfirmPassword()
        {
            ShowProgressDialog("Resetting password...");
            vmController.customerViewModel.ResetPasswordCode(etTop.Text, etBottom.Text, onResetPasswordSuccessCallback, onResetPasswordErrorCallback);
        }

        private void EditTextChanged(object sender, Android.Text.TextChangedEventArgs e)
        {
            if (isViewCodeVerification)
            {
                // Email step: any non-blank text enables the button. Code step: exactly 6
                // characters. Password mode: both fields need more than 7, so lengths 8 and 8
                // enable the button but 8 and 7 do not.
                if (numberButtonClicks == 0)
                    EnableLoginButton(!string.IsNullOrWhiteSpace(etTop.Text), btnNext);
                else
                    EnableLoginButton(etBottom.Text.Length == 6, btnNext);
            }
            else
                EnableLoginButton(etTop.Text.Length > 7 && etBottom.Text.Length > 7, btnNext);
        }

        #region Event Callbacks

        protected void OnRequestVerificationCodeSuccessCallback()
        {
            DismissProgressDialog();
            tvTitle.Text = "Enter the code sent\nto your email.";
            tvBottom.Visibility = ViewStates.Visible;
            etBottom.Visibility = ViewStates.Visible;
            btnNext.Text = "Continue";
            numberButtonClicks++;
            // Stays disabled until the user types a 6-character code, since the code step now
            // applies in EditTextChanged.
            EnableLoginButton(false, btnNext);
        }

        protected void OnRequestVerificationCodeErrorCallback(string errorMessage)
        {
            DismissProgressDialog();
            errorDialog.ShowErrorDialog(this, errorMessage);
        }

        protected void onConfirmVerificaionCodeSuccessCallback()
        {
            DismissProgressDialog();
            Bundle bundle = new Bundle();
            bundle.PutBoolean("isVerification", false);
            bundle.PutBoolean("isFromAccount", isFromAccount);
            // Starts a fresh instance in password mode and carries isFromAccount forward; this
            // instance is not finished and stays behind it.
            Intent intent = new Intent(this, typeof(ResetPasswordActivity)).PutExtras(bundle);
            this.StartActivity(intent);
        }

        protected void onConfirmVerificationErrorCallback(string errorMessage)
        {
            DismissProgressDialog();
            errorDialog.ShowErrorDialog(this, errorMessage);
        }

        protected void onResetPasswordSuccessCallback()
        {
            DismissProgressDialog();
            errorDialog.ShowToast("Your password has been reset successfully");

            if (isFromAccount)
            {
                Intent intent = new Intent(this, typeof(HomeDrawerActivity));
                // ClearTask with NewTask removes every earlier activity, so Back cannot return to
                // the reset screens.
                intent.AddFlags(ActivityFlags.ClearTask | ActivityFlags.NewTask);
                this.StartActivity(intent);
            }
            else
            {
                // Removes the stored user and saves the customer's email under a preference key
                // before opening the login screen.
                KeyStore.RemoveStoreUser();
                SetPreferenceString("com.garlevan.Hamper.email", vmController.customerViewModel.getCustomerEmail());
                Intent intent = new Intent(this, typeof(LoginActivity));
                intent.AddFlags(ActivityFlags.ClearTask | ActivityFlags.NewTask);
                this.StartActivity(intent);
            }

        }

        protected void onResetPasswordErrorCallback(string errorMessage)
        {
            DismissProgressDialog();
            errorDialog.ShowErrorDialog(this, errorMessage);
        }
        #endregion

    }
}
