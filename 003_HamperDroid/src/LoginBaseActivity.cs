/*
 * Base activity for the login screens. It offers auto-login from a stored user, native login and
 * Facebook login. After a successful login it runs a chain of loads: addresses, then garment
 * prices, then delivery metadata, profile and Stripe customer, and then it opens the home screen.
 * On success, the email is saved in preferences and the auth token in KeyStore, which is what
 * AttemptAutoLogin reads next time. Errors clear the stored user, the Facebook session and the
 * view model state, then show a dialog. Verification failures reopen the verification dialog
 * instead.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Preferences;
using Android.Widget;
using Hamper.Client.Api;
using Hamper.Shared.UIHelpers;
using Hamper.Shared.ViewModelsV2;
using Xamarin.Facebook;
using Xamarin.Facebook.Login;

namespace Hamper.Droid
{
    [Activity]
    public class LoginBaseActivity : HamperBaseActivity
    {
        VerificationDialog verificationDialog;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // The SDK is initialized here, before AccessToken and LoginManager are used by the
            // methods below.
            FacebookSdk.SdkInitialize(this.ApplicationContext);
            // A code submitted in the dialog is passed on to VerifyCustomer.
            verificationDialog = new VerificationDialog(this, FragmentManager, (code) => OnVerificationCodeSubmittedCallback(code));
        }

        /// <summary>
        /// Returns true when a login request was started, not when it succeeded. The outcome
        /// arrives through loginUIDelegate.
        /// </summary>
        protected bool AttemptAutoLogin(LoginUIDelegate loginUIDelegate)
        {
            if (KeyStore.StoreUserExist())
            {
                //auto login
                string email = PreferenceManager.GetDefaultSharedPreferences(this).GetString("com.garlevan.Hamper.email", "");
                // The token is restored before Login so that NativeLogin can use it.
                DataProviderApi.RestoreAuthToken(KeyStore.GetStoreUser(email));
                Login(loginUIDelegate);
                return true;
            }
            // else if we're already logged in
            else if (vmController.customerViewModel.hasUsernameAndPassword())
            {
                Login(loginUIDelegate);
                return true;
            }
            //otherwise log us out of FB
            else
            {
                // With no stored user and no credentials, any Facebook session is cleared. False
                // tells the caller that no login was started.
                LoginManager.Instance.LogOut();
                return false;
            }
        }

        protected void FacebookLogin(LoginUIDelegate loginUIDelegate)
        {
            ShowProgressDialog("Logging In...");
            // The Facebook access token is set as the password before FacebookLogin is called.
            vmController.customerViewModel.setPassword(AccessToken.CurrentAccessToken.Token);
            vmController.customerViewModel.FacebookLogin(loginUIDelegate);
            // Saved as the text of a bool, so "True" or "False".
            SetPreferenceString("didFacebookLogin",
                                        vmController.customerViewModel.didFacebookLogin().ToString());
        }

        protected void Login(LoginUIDelegate loginUIDelegate)
        {
            ShowProgressDialog("Logging In...");
            vmController.customerViewModel.NativeLogin(loginUIDelegate);
        }

        protected void OnLoginSuccess()
        {
            // First step of the post-login chain. Any error at this step or the next goes to
            // OnLoginError.
            vmController.customerViewModel.GetCustomerAddresses(() => OnLoadCustomerAddressesSuccess(),
                                                                (error) => OnLoginError(error));
        }

        protected void OnLoadCustomerAddressesSuccess()
        {
            vmController.scheduleOrderViewModel.GetGarmentPrices(() => OnGarmentListLoadSuccess(),
                                                                (error) => OnLoginError(error));
        }

        protected void OnGarmentListLoadSuccess()
        {
            // The home and office metadata requests run without waiting on each other. Success
            // sets the address index to 1 for home and 2 for office, so when both succeed the
            // later one decides. Failures are ignored.
            vmController.metadataViewModel.GetHomeDeliveryMetadata(vmController.customerViewModel.getHomeZip(), () =>
            {
                vmController.scheduleOrderViewModel.setAddressIndex(1);
            }, (a, b) =>
            {
                
            });

            vmController.metadataViewModel.GetOfficeDeliveryMetadata(vmController.customerViewModel.getOfficeZip(), () =>
            {
                vmController.scheduleOrderViewModel.setAddressIndex(2);
            }, (a, b) =>
            {
                
            });

            // The profile and Stripe customer loads are started without waiting. FinishLoggingIn
            // runs right away, not after they complete.
            vmController.customerViewModel.GetCustomerProfile();
            vmController.paymentViewModel.LoadStripeCustomer(vmController.customerViewModel.getCustomerId(), () =>
                                                             {
                                                             
                                                             }, (s) =>
            {
                
            });

            FinishLoggingIn();
            // Runs after FinishLoggingIn has already started the home activity. It reads an int
            // preference keyed by the customer's email.
            vmController.metadataViewModel.setLastUsedAddressIndex(GetPreferenceInt(vmController.customerViewModel.getCustomerEmail()));
        }

        protected void FinishLoggingIn()
        {
            // The email key and the KeyStore entry written here are the pair AttemptAutoLogin
            // looks for on the next launch.
            SetPreferenceString("com.garlevan.Hamper.email", vmController.customerViewModel.getCustomerEmail());
            KeyStore.StoreUser(vmController.customerViewModel.getCustomerEmail(), DataProviderApi.GetSerializedAuthToken());
            Intent intent = new Intent(this, typeof(HomeDrawerActivity));
            // ClearTask together with NewTask makes the home screen the root of a fresh task, so
            // Back does not return to the login screens.
            intent.AddFlags(ActivityFlags.ClearTask | ActivityFlags.NewTask);
            StartActivity(intent);
            DismissProgressDialog();
        }

        protected void OnCustomerNotVerified()
        {
            DismissProgressDialog();
            verificationDialog.ShowVerificationDialog();
        }

        /// <summary>
        /// Clears every stored login trace, so the next AttemptAutoLogin finds no stored user.
        /// </summary>
        public void OnLoginError(string errorMessage)
        {
            KeyStore.RemoveStoreUser();
            LoginManager.Instance.LogOut();
            vmController.customerViewModel.SignOut();
            vmController.Reset();
            DismissProgressDialog();
            errorDialog.ShowErrorDialog(this, errorMessage);
        }

        protected void OnOtherIssue()
        {
            // Passes a null message on to the error dialog.
            OnLoginError(null);
        }

        protected void OnVerificationCodeSubmittedCallback(int code)
        {
            // A correct code resumes the post-login chain at its first step.
            vmController.customerViewModel.VerifyCustomer(code.ToString(),
                                                      () => OnLoginSuccess(),
                                                      (s) => OnVerifyCodeError(s));
        }

        /// <summary>
        /// Shows the error, then reopens the verification dialog so the user can enter another
        /// code.
        /// </summary>
        protected void OnVerifyCodeError(string errorMessage)
        {
            errorDialog.ShowErrorDialog(this, errorMessage);
            OnCustomerNotVerified();
        }

        protected void ShowSignupView()
        {
            var bundle = new Bundle();
            bundle.PutBoolean("signup", true);
            var intent = new Intent(this, typeof(LoginActivity)).PutExtras(bundle);
            this.StartActivity(intent);
        }

        /// <summary>
        /// A Facebook user with no account goes on to complete sign-up. Anyone else is sent to
        /// LoginActivity in sign-up mode.
        /// </summary>
        protected void OnCustomerNotFound()
        {
            KeyStore.RemoveStoreUser();
            DismissProgressDialog();
            if (vmController.customerViewModel.didFacebookLogin())
            {
                var intent = new Intent(this, typeof(CompleteSignUpActivity));
                this.StartActivity(intent);
            }
            else
            {
                ShowSignupView();
            }
        }
    }
}
