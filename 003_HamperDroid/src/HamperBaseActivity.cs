using System;

using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using Android.OS;
using Browser = Android.Provider.Browser;
using Uri = Android.Net.Uri;
using Hamper.Shared.Controller;
using Android.Text;
using Android.Preferences;
using Android.Views.InputMethods;

using Com.Facebook.Login;
using Com.Facebook;
using System.Diagnostics;
using Xamarin.Auth;
using System.Linq;

namespace Hamper.Droid
{
    [Activity]
    public class HamperBaseActivity : Activity
    {
        protected ViewModelController vmController;
        protected ProgressDialog progressDialog;
        protected ErrorDialog errorDialog;

        /// <summary>
        /// Tracks the last state applied, so EnableLoginButton only touches the button on a change.
        /// It starts as false, so an initial disable call does nothing to the button.
        /// </summary>
        private bool isButtonEnabled { get; set; } = false;

        public HamperBaseActivity()
        {
            vmController = ServiceContainer.Resolve<ViewModelController>();
            errorDialog = new ErrorDialog(this);
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
           
            base.OnCreate(savedInstanceState);
            progressDialog = new ProgressDialog(this, Resource.Style.AppCompatAlertDialogStyle);


        }

        /// <summary>
        /// Utility function for setting preferenceManagers datatype of 'INT'
        /// </summary>
        /// <returns>void</returns>
        /// <param name="key">A String value used for unique index handling for preference manager</param>
        /// <param name="value">A integer value used for stored value in preference manager when key is called/indexed</param>
        public void SetPreferenceInt(String key, Int32 value)
        {
            ISharedPreferencesEditor editor = PreferenceManager.GetDefaultSharedPreferences(this).Edit();
            editor.PutInt(key, value);
            // Apply queues the write asynchronously; it does not block the caller.
            editor.Apply();
        }

        /// <summary>
        /// Utility function to acquire preferenceManagers datatype of 'INT'
        /// </summary>
        /// <returns>int</returns>
        public int GetPreferenceInt(String key)
        {
            // A missing key reads as 0.
            return PreferenceManager.GetDefaultSharedPreferences(this).GetInt(key, 0);
        }

        /// <summary>
        /// Utility function for setting preferenceManagers datatype of 'STRING'
        /// </summary>
        /// <returns>void</returns>
        /// <param name="key">A String value used for unique index handling for preference manager</param>
        /// <param name="value">A string value used for stored value in preference manager when key is called/indexed</param>
        public void SetPreferenceString(String key, String value)
        {
            ISharedPreferencesEditor editor = PreferenceManager.GetDefaultSharedPreferences(this).Edit();
            editor.PutString(key, value);
            editor.Apply();
        }

        /// <summary>
        /// Utility function to acquire preferenceManagers datatype of 'STRING'
        /// </summary>
        /// <returns>String</returns>
        /// <param name="key">A String value used for unique index handling for preference manager</param>
        public String GetPreferenceString(String key)
        {
            // A missing key reads as an empty string.
            return PreferenceManager.GetDefaultSharedPreferences(this).GetString(key, "");
        }

        public void ShowProgressDialog(String message)
        {
            if (Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
            {
                progressDialog.SetIndeterminateDrawable(this.Resources.GetDrawable(Resource.Drawable.circle_progress_bar, this.ApplicationContext.Theme));
            }
            else
            {
                progressDialog.SetIndeterminateDrawable(this.Resources.GetDrawable(Resource.Drawable.circle_progress_bar));
            }

            progressDialog.SetMessage(message);
            progressDialog.SetCanceledOnTouchOutside(false);
            // The dialog is not shown on a finishing activity, because it would have no live
            // window to attach to.
            if (!this.IsFinishing)
            {
                progressDialog.Show();
            }
        }

        public void DismissProgressDialog()
        {
            RunOnUiThread(() => { this.progressDialog.Dismiss(); });
        }

        protected void EnableLoginButton(bool enabled, Button button)
        {
            if (enabled)
            {
                if (this.isButtonEnabled == false)
                {
                    button.Enabled = enabled;
                    this.isButtonEnabled = true;
                    button.SetBackgroundColor(Color.Rgb(113, 179, 228)); // blue
                }
            }
            else
            {
                if (this.isButtonEnabled == true)
                {
                    button.Enabled = enabled;
                    this.isButtonEnabled = false;
                    button.SetBackgroundColor(Color.Rgb(155, 155, 155)); // grey 
                }
            }
        }

        /// <summary>
        /// Input validation logic used for enforcing character limit on EditTextFields
        /// </summary>
        public void InputValidationLogic(TextView textView, int charLimit)
        {
            // This replaces every filter already on the view with only the length limit.
            textView.SetFilters(new IInputFilter[] { new InputFilterLengthFilter(charLimit) });
        }

        /// <summary>
        /// Expiration date formatting that adds '/' slash in date field when input string is allowed
        /// up to MM/YY appropriately
        /// </summary>
        /// <returns>void</returns>
        /// <param name="textView">Text view target object</param>
        protected void ExpirationDateFormatting(TextView textView)
        {
            textView.TextChanged += GetModifiedDateFormat;
        }

        /// <summary>
        /// Utility method tied to ExpirationDateFormatting function.
        /// Output of (ie: 10 -> 10 / )
        /// </summary>
        /// <returns>void</returns>
        /// <param name="sender">Object sender used for reference to the edited text field</param>
        /// <param name="textChangedEventArgs">TextChangedEventArg</param>
        protected void GetModifiedDateFormat(Object sender, TextChangedEventArgs textChangedEventArgs)
        {
            // Example: typing "10" turns the field into "10 / " (length 5). Deleting the trailing
            // space leaves "10 /" (length 4), and three characters are then removed, leaving "1".
            string dateString = string.Concat(textChangedEventArgs.Text);
            if (dateString.Length == 2)
            {
                dateString = dateString + " / ";
                ((EditText)sender).TextChanged -= this.GetModifiedDateFormat;
                ((EditText)sender).Text = dateString;
                ((EditText)sender).TextChanged += this.GetModifiedDateFormat;
            }
            else if (dateString.Contains(" /") && dateString.Length == 4)
            {
                dateString = dateString.Remove(dateString.Length - 1);
                dateString = dateString.Remove(dateString.Length - 1);
                dateString = dateString.Remove(dateString.Length - 1);
                ((EditText)sender).TextChanged -= this.GetModifiedDateFormat;
                ((EditText)sender).Text = dateString;
                ((EditText)sender).TextChanged += this.GetModifiedDateFormat;

            }
            ((EditText)sender).SetSelection(((EditText)sender).Text.Length);


        }

        /// <summary>
        /// Disable soft keyboard, do not present keyboard on editTextField, regardless of version
        /// </summary>
        /// <returns>void</returns>
        protected void HideKeyboardForEditText(EditText editTextField)
        {
            // The keyboard is hidden on every focus change, whether focus is gained or lost.
            editTextField.FocusChange += (sender, e) =>
            {
                // hide keyboard while focus changes
                DisableSoftKeyboard(editTextField);
            };
        }
        /// <summary>
        /// Disable soft keyboard on target EditText object.
        /// </summary>
        /// <returns>void</returns>
        private void DisableSoftKeyboard(EditText editText)
        {
            ((InputMethodManager)GetSystemService(Context.InputMethodService)).HideSoftInputFromWindow(editText.WindowToken, 0);
            // From Honeycomb up, the text stays selectable with a text raw input type. Older
            // versions fall back to a null input type.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.Honeycomb)
            {
                editText.SetRawInputType(Android.Text.InputTypes.ClassText);
                editText.SetTextIsSelectable(true);
            }
            else
            {
                editText.SetRawInputType(Android.Text.InputTypes.Null);
                editText.Focusable = true;
            }
        }



    }
}
