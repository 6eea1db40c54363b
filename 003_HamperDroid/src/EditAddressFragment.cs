using System;
using System.Threading.Tasks;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace Hamper.Droid
{
    /// <summary>
    /// Editable address card on the account screen for the "AddressIndex" argument (1 home,
    /// 2 office): street, zip and suite, saved through the customer view model. Calls
    /// onEditFinished when editing is done (saved, unchanged or cancelled); a refused change keeps
    /// the card open with the error shown.
    /// </summary>
    public class EditAddressFragment : BaseFragment
    {
        private readonly EventHandler onEditFinished;

        private int addressIndex;

        private TextView tvTitle;
        private EditText etStreetAddress, etSuite, etZipCode;
        private Button btnSave, btnCancel;

        public EditAddressFragment(EventHandler onEditFinished)
        {
            this.onEditFinished = onEditFinished;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = inflater.Inflate(Resource.Layout.fragment_edit_address, container, false);

            tvTitle = view.FindViewById<TextView>(Resource.Id.tvEditAddressTitle);
            etStreetAddress = view.FindViewById<EditText>(Resource.Id.etStreetAddress);
            etSuite = view.FindViewById<EditText>(Resource.Id.etSuite);
            etZipCode = view.FindViewById<EditText>(Resource.Id.etZipCode);
            btnSave = view.FindViewById<Button>(Resource.Id.btnSaveAddress);
            btnCancel = view.FindViewById<Button>(Resource.Id.btnCancelAddress);

            // An index chosen before the view existed wins over the argument.
            PopulateAddressCard(addressIndex > 0 ? addressIndex : Arguments.GetInt("AddressIndex"));

            btnSave.Click += async (sender, e) =>
            {
                await SaveAddress();
            };
            btnCancel.Click += (sender, e) => onEditFinished(this, EventArgs.Empty);

            return view;
        }

        /// <summary>
        /// Fills the fields with address 1 (home) or 2 (office), which a save then changes. The
        /// account screen may call it before the card's view exists; then the index is kept for
        /// OnCreateView.
        /// </summary>
        public void PopulateAddressCard(int addressIndex)
        {
            this.addressIndex = addressIndex;
            if (etStreetAddress == null)
            {
                return;
            }

            var customer = vmController.customerViewModel;
            bool isOffice = addressIndex == 2;

            tvTitle.Text = isOffice ? "Office" : "Home";
            etStreetAddress.Text = isOffice ? customer.getOfficeAddress() : customer.getHomeAddress();
            etSuite.Text = isOffice ? customer.getOfficeSuite() : customer.getHomeApt();
            etZipCode.Text = isOffice ? customer.getOfficeZip() : customer.getHomeZip();
        }

        async Task SaveAddress()
        {
            ShowProgressDialog("Saving...");
            await vmController.customerViewModel.UpdateAccount(etStreetAddress.Text, etZipCode.Text, etSuite.Text, addressIndex,
                OnUpdateAccountSuccessCallback, OnUpdateAccountErrorCallback);
        }

        /// <summary>
        /// Delivery fee, tax and hours come from the address's zip code, so they are fetched again
        /// for the saved one, as at login.
        /// </summary>
        protected void OnUpdateAccountSuccessCallback()
        {
            var customer = vmController.customerViewModel;
            if (addressIndex == 2)
                vmController.metadataViewModel.GetOfficeDeliveryMetadata(customer.getOfficeZip(), null, (a, b) => { });
            else
                vmController.metadataViewModel.GetHomeDeliveryMetadata(customer.getHomeZip(), null, (a, b) => { });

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
