using System;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace Hamper.Droid
{
    /// <summary>
    /// Read-only card on the account screen: the profile when the "Profile" argument is true,
    /// otherwise the address chosen by "AddressIndex" (1 home, 2 office). Both come from the
    /// customer view model.
    /// </summary>
    public class DisplayCardFragment : BaseFragment
    {
        /// <summary>
        /// Raised when the customer asks to edit what the card shows.
        /// </summary>
        public event EventHandler EditClicked;

        private int addressIndex;

        private TextView tvProfileName, tvProfileEmail, tvProfilePhone;
        private TextView tvAddressTitle, tvAddressStreet, tvAddressSuite, tvAddressZip;
        private Button btnEdit;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view;

            if (Arguments.GetBoolean("Profile"))
            {
                view = inflater.Inflate(Resource.Layout.fragment_display_profile, container, false);
                tvProfileName = view.FindViewById<TextView>(Resource.Id.tvProfileName);
                tvProfileEmail = view.FindViewById<TextView>(Resource.Id.tvProfileEmail);
                tvProfilePhone = view.FindViewById<TextView>(Resource.Id.tvProfilePhone);
                btnEdit = view.FindViewById<Button>(Resource.Id.btnEditProfile);

                PopulateProfileCard();
            }
            else
            {
                view = inflater.Inflate(Resource.Layout.fragment_display_address, container, false);
                tvAddressTitle = view.FindViewById<TextView>(Resource.Id.tvAddressTitle);
                tvAddressStreet = view.FindViewById<TextView>(Resource.Id.tvAddressStreet);
                tvAddressSuite = view.FindViewById<TextView>(Resource.Id.tvAddressSuite);
                tvAddressZip = view.FindViewById<TextView>(Resource.Id.tvAddressZip);
                btnEdit = view.FindViewById<Button>(Resource.Id.btnEditAddress);

                // An index chosen before the view existed wins over the argument.
                PopulateAddressCard(addressIndex > 0 ? addressIndex : Arguments.GetInt("AddressIndex"));
            }

            btnEdit.Click += (sender, e) => EditClicked?.Invoke(this, EventArgs.Empty);

            return view;
        }

        private void PopulateProfileCard()
        {
            var customer = vmController.customerViewModel;
            string phone = customer.getPhoneNumber() ?? "";

            tvProfileName.Text = customer.getCustomerFullName();
            tvProfileEmail.Text = customer.getCustomerEmail();
            // Only a full ten-digit number has a pretty form.
            tvProfilePhone.Text = phone.Length == 10 ? customer.getPhoneNumberPretty() : phone;
        }

        /// <summary>
        /// Shows address 1 (home) or 2 (office). The account screen may call it before the card's
        /// view exists; then the index is kept for OnCreateView.
        /// </summary>
        public void PopulateAddressCard(int addressIndex)
        {
            this.addressIndex = addressIndex;
            if (tvAddressStreet == null)
            {
                return;
            }

            var customer = vmController.customerViewModel;
            bool isOffice = addressIndex == 2;
            string street = isOffice ? customer.getOfficeAddress() : customer.getHomeAddress();

            tvAddressTitle.Text = isOffice ? "Office" : "Home";
            if (String.IsNullOrEmpty(street))
            {
                tvAddressStreet.Text = isOffice ? "No office address yet" : "No home address yet";
                tvAddressSuite.Text = "";
                tvAddressZip.Text = "";
                btnEdit.Text = "Add";
            }
            else
            {
                tvAddressStreet.Text = street;
                tvAddressSuite.Text = isOffice ? customer.getOfficeSuite() : customer.getHomeApt();
                tvAddressZip.Text = isOffice ? customer.getOfficeZip() : customer.getHomeZip();
                btnEdit.Text = "Edit";
            }
        }
    }
}
