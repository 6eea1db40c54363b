/*
 * Second sign-up step: it collects a password and a phone number, puts them on the customer view
 * model and calls SignUp. On success it replaces the stored credentials with the new email and
 * password, saves the email preference and logs in automatically. If that login fails, it falls
 * back to LoginActivity. If sign-up itself fails, stored credentials are cleared and LoginActivity
 * opens as a fresh task.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Text.Style;
using Android.Text.Method;
using Android.Views;
using Android.Widget;
using Android.Telephony;
using static Android.Widget.AdapterView;

using Hamper.Shared.Controller;
using Hamper.Shared.UIHelpers;

namespace Hamper.Droid
{
    [Activity(Label = "CompleteSignUpActivity", ScreenOrientation = ScreenOrientation.Portrait, Theme = "@style/MyTheme")]
    public class CompleteSignUpActivity : LoginBaseActivity
    {
        EditText etPassword, etPhoneNumber;
        TextView tvNewCustomer;
        Button btnCompleteSignup;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.activity_digits_signup);

            etPassword = FindViewById<EditText>(Resource.Id.et_sign_up_password);
            etPhoneNumber = FindViewById<EditText>(Resource.Id.et_sign_up_phone_number);
            tvNewCustomer = FindViewById<TextView>(Resource.Id.txtview_new_customer);
            btnCompleteSignup = FindViewById<Button>(Resource.Id.btn_complete_signup);

            // The greeting uses the first name set on the customer view model by the earlier
            // sign-up step.
            tvNewCustomer.Text = "Hey, " + vmController.customerViewModel.getFirstName() + "!\nAlmost done.";
            btnCompleteSignup.Click += CreateAccountBtnClick;

            // Fourteen characters fits a US number after formatting, such as "(123) 456-7890".
            etPhoneNumber.SetFilters(new IInputFilter[] { new InputFilterLengthFilter(14) });

            etPassword.TextChanged += EditTextChanged;
            etPhoneNumber.TextChanged += EditTextChanged;

            // The watcher inserts US punctuation as the user types, so the text passed to
            // setPhoneNumber includes it.
            etPhoneNumber.AddTextChangedListener(new PhoneNumberFormattingTextWatcher("US"));
        }

        void CreateAccountBtnClick(object sender, EventArgs e)
        {
            ShowProgressDialog("Creating account...");

            vmController.customerViewModel.setPassword(etPassword.Text);
            vmController.customerViewModel.setPhoneNumber(etPhoneNumber.Text);

            vmController.customerViewModel.SignUp(OnCustomerSignupSuccess, OnCustomerSignupError);
        }

        /// <summary>
        /// The button is enabled only while both fields hold non-whitespace text.
        /// </summary>
        void EditTextChanged(object sender, TextChangedEventArgs e)
        {
            EnableLoginButton(!string.IsNullOrWhiteSpace(etPassword.Text) && !string.IsNullOrWhiteSpace(etPhoneNumber.Text), btnCompleteSignup);
        }

        private void OnCustomerSignupSuccess()
        {
            // Any previously stored user is removed first, so the key store holds only the new
            // account's credentials.
            KeyStore.RemoveStoreUser();
            SetPreferenceString("com.garlevan.Hamper.email", vmController.customerViewModel.getCustomerEmail());
            KeyStore.StoreUser(vmController.customerViewModel.getCustomerEmail(), etPassword.Text);
            // The password is cleared from the field once it has been stored and sent.
            etPassword.Text = "";

            DismissProgressDialog();

            LoginUIDelegate loginDeligate = new LoginUIDelegate(OnLoginSuccess, onLoginAfterSignupError, OnCustomerNotVerified, OnCustomerNotFound);
            AttemptAutoLogin(loginDeligate);
        }

        /// <summary>
        /// The error text is discarded: OnLoginError gets null, and then LoginActivity opens so the
        /// user can sign in by hand.
        /// </summary>
        private void onLoginAfterSignupError(string errorMessage)
        {
            OnLoginError(null);
            StartActivity(typeof(LoginActivity));
        }

        private void OnCustomerSignupError(string errorMessage)
        {
            KeyStore.RemoveStoreUser();
            DismissProgressDialog();

            var intent = new Intent(this, typeof(LoginActivity));
            // ClearTask with NewTask empties the back stack, so Back cannot return to this sign-up
            // screen.
            intent.AddFlags(ActivityFlags.ClearTask | ActivityFlags.NewTask);
            StartActivity(intent);

            errorDialog.ShowToast(errorMessage);
        }
    }
}
