using System;
using System.Threading.Tasks;
using Android.OS;
using Android.Telephony;
using Android.Views;
using Android.Widget;

namespace Hamper.Droid
{
    /// <summary>
    /// Editable profile card on the account screen: first name, last name and phone, saved through
    /// the customer view model. Calls onEditFinished when editing is done (saved, unchanged or
    /// cancelled); a refused change keeps the card open with the error shown.
    /// </summary>
    public class EditProfileFragment : BaseFragment
    {
        private readonly EventHandler onEditFinished;

        private EditText etFirstName, etLastName, etPhoneNumber;
        private Button btnSave, btnCancel;

        public EditProfileFragment(EventHandler onEditFinished)
        {
            this.onEditFinished = onEditFinished;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = inflater.Inflate(Resource.Layout.fragment_edit_profile, container, false);

            etFirstName = view.FindViewById<EditText>(Resource.Id.etFirstName);
            etLastName = view.FindViewById<EditText>(Resource.Id.etLastName);
            etPhoneNumber = view.FindViewById<EditText>(Resource.Id.etPhoneNumber);
            btnSave = view.FindViewById<Button>(Resource.Id.btnSaveProfile);
            btnCancel = view.FindViewById<Button>(Resource.Id.btnCancelProfile);

            etPhoneNumber.AddTextChangedListener(new PhoneNumberFormattingTextWatcher("US"));

            etFirstName.Text = vmController.customerViewModel.getFirstName();
            etLastName.Text = vmController.customerViewModel.getLastName();
            etPhoneNumber.Text = vmController.customerViewModel.getPhoneNumber();

            btnSave.Click += async (sender, e) =>
            {
                await SaveProfile();
            };
            btnCancel.Click += (sender, e) => onEditFinished(this, EventArgs.Empty);

            return view;
        }

        async Task SaveProfile()
        {
            ShowProgressDialog("Saving...");
            await vmController.customerViewModel.UpdateAccount(etFirstName.Text, etLastName.Text, etPhoneNumber.Text,
                OnUpdateAccountSuccessCallback, OnUpdateAccountErrorCallback);
        }

        protected void OnUpdateAccountSuccessCallback()
        {
            DismissProgressDialog();
            onEditFinished(this, EventArgs.Empty);
        }

        /// <summary>
        /// The view model answers null when nothing was changed, which ends editing as a save does.
        /// </summary>
        protected void OnUpdateAccountErrorCallback(string errorMessage)
        {
            DismissProgressDialog();
            if (errorMessage == null)
            {
                onEditFinished(this, EventArgs.Empty);
                return;
            }
            errorDialog.ShowErrorDialog(Activity, errorMessage);
        }
    }
}
