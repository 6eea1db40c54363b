/*
 * One screen serves both login and the first sign-up step, chosen by the boolean "signup" intent
 * extra read in OnCreate. In sign-up mode, Next stores the name and email on the customer view
 * model and opens CompleteSignUpActivity. In login mode, the credentials go to the view model and
 * the key store, and then the base Login runs. A Facebook login button is also wired up; its
 * results arrive through OnActivityResult and the callback manager.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Text;
using Hamper.Shared.Controller;
using Xamarin.Facebook;
using Xamarin.Facebook.Login.Widget;
using Xamarin.Facebook.Login;
using Hamper.Shared.UIHelpers;

namespace Hamper.Droid
{
    [Activity(Label = "LoginActivity", ScreenOrientation = ScreenOrientation.Portrait, Theme = "@style/MyTheme")]
    public class LoginActivity : LoginBaseActivity
    {
        EditText etLoginEmail, etPass, etFirst, etLast, etSignUpEmail;

        LinearLayout signupLayout, loginLayout;
        TextView tvTitle;

        ICallbackManager callbackManager;
        LoginButton facebookLoginButton;
        Button forgotpasswordButton, loginButton;

        bool isSignUpPushed = false;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // The Facebook SDK is initialized before SetContentView, because the layout inflates a
            // Facebook LoginButton.
            FacebookSdk.SdkInitialize(ApplicationContext);
            // NOTE: if isSignup --> go to Complete login. else: talk to server to try and login w/ given credentials

            SetContentView(Resource.Layout.activity_login);

            // SIGNUP FIELDS
            signupLayout = FindViewById<LinearLayout>(Resource.Id.view_signup);

            // LOGIN FIELDS
            loginLayout = FindViewById<LinearLayout>(Resource.Id.view_login);
            forgotpasswordButton = FindViewById<Button>(Resource.Id.btn_forgot_password);
            loginButton = FindViewById<Button>(Resource.Id.btn_next_login_signup);

            facebookLoginButton = FindViewById<LoginButton>(Resource.Id.btn_fb_login);

            tvTitle = FindViewById<TextView>(Resource.Id.tv_title);

            etLoginEmail = FindViewById<EditText>(Resource.Id.et_loginEmail);
            etPass = FindViewById<EditText>(Resource.Id.et_loginPassword);
            etFirst = FindViewById<EditText>(Resource.Id.et_firstName_signup);
            etLast = FindViewById<EditText>(Resource.Id.et_lastName_signup);
            etSignUpEmail = FindViewById<EditText>(Resource.Id.et_signUp_email);

            loginButton.Click += GoToNextView;

            forgotpasswordButton.Click += (object sender, EventArgs e) =>
            {
                // The reset screen is opened with isVerification true and isFromAccount false,
                // which marks that it was reached from login rather than from the account screen.
                Bundle b = new Bundle();
                b.PutBoolean("isVerification", true);
                b.PutBoolean("isFromAccount", false);
                Intent i = new Intent(this, typeof(ResetPasswordActivity)).PutExtras(b);
                StartActivity(i);
            };

            etLoginEmail.TextChanged += EditTextChanged;
            etPass.TextChanged += EditTextChanged;
            etFirst.TextChanged += EditTextChanged;
            etLast.TextChanged += EditTextChanged;
            etSignUpEmail.TextChanged += EditTextChanged;

            // If there are no extras or no "signup" key, the flag stays false and the screen runs
            // in login mode.
            var extras = this.Intent.Extras;
            if (extras != null)
            {
                isSignUpPushed = extras.GetBoolean("signup");
            }

            callbackManager = CallbackManagerFactory.Create();
            
            // Success continues only when a current access token exists; cancel and error only
            // write to the console.
            var callback = new FacebookCallback<LoginResult>
            {
                HandleSuccess = loginResult => {
                    if (AccessToken.CurrentAccessToken != null)
                    {
                        LoginUIDelegate loginDeligate = new LoginUIDelegate(OnLoginSuccess, OnLoginError, OnCustomerNotVerified, OnCustomerNotFound);
                        FacebookLogin(loginDeligate);
                    }
                },
                HandleCancel = () => { Console.WriteLine("Cancelled.."); },
                HandleError = loginError => { Console.WriteLine("Login Error");}
            };

            facebookLoginButton.RegisterCallback(callbackManager, callback);
            facebookLoginButton.SetReadPermissions("user_friends");

            string email = vmController.customerViewModel.getCustomerEmail();

            // In sign-up mode, a known email is shown locked so that it cannot be edited. With no
            // email, the field is cleared and editable.
            if (isSignUpPushed)
            {
                signupLayout.Visibility = ViewStates.Visible;
                loginLayout.Visibility = ViewStates.Invisible;

                tvTitle.Text = "Sign up for Hamper";
                loginButton.Text = "Next";

                if (!string.IsNullOrEmpty(email))
                {
                    etSignUpEmail.Text = email;
                    etSignUpEmail.Enabled = false;
                }
                else
                {
                    etSignUpEmail.Text = "";
                    etSignUpEmail.Enabled = true;
                }
            }
            else
            {
                // In login mode, a known email is prefilled, and a null email becomes an empty
                // field.
                etLoginEmail.Text = email == null ? "" : email;
            }
        }


        /// <summary>
        /// Only the fields of the current mode are checked: first name, last name and email for
        /// sign-up, or email and password for login.
        /// </summary>
        void EditTextChanged(object sender, TextChangedEventArgs e)
        {
            if (isSignUpPushed)
                EnableLoginButton(!string.IsNullOrWhiteSpace(etFirst.Text) && !string.IsNullOrWhiteSpace(etLast.Text) && !string.IsNullOrWhiteSpace(etSignUpEmail.Text), loginButton);
            else
                EnableLoginButton(!string.IsNullOrWhiteSpace(etLoginEmail.Text) && !string.IsNullOrWhiteSpace(etPass.Text), loginButton);
        }

        // NOTE: If on sign up view --> go to complete signup view. Else --> Try again server to log in with credentials
        void GoToNextView(object sender, EventArgs e)
        {
            LoginUIDelegate loginDeligate = new LoginUIDelegate(OnLoginSuccess, OnLoginError, OnCustomerNotVerified, OnCustomerNotFound);

            // Sign-up mode makes no server call here; it only hands the entered values to the next
            // activity.
            if (isSignUpPushed)
            {
                vmController.customerViewModel.setFirstName(etFirst.Text);
                vmController.customerViewModel.setLastName(etLast.Text);
                vmController.customerViewModel.setCustomerEmail(etSignUpEmail.Text);
                Intent i = new Intent(this, typeof(CompleteSignUpActivity));
                StartActivity(i);
            }
            else
            {
                Login(loginDeligate);
            }
        }

        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            // Forwarding the result to the callback manager is what lets the Facebook callback
            // registered in OnCreate fire.
            callbackManager.OnActivityResult(requestCode, (int)resultCode, data);
        }

        protected void Login(LoginUIDelegate loginUIDelegate)
        {
            vmController.customerViewModel.setCustomerEmail(etLoginEmail.Text);
            vmController.customerViewModel.setPassword(etPass.Text);

            // The credentials are stored before the login attempt, whatever its outcome.
            KeyStore.StoreUser(etLoginEmail.Text, etPass.Text);

            // After setting user info, clear the password just as an extra precaution
            etPass.Text = "";

            base.Login(loginUIDelegate);
        }
    }
}
