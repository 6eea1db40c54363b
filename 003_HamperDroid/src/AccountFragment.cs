/*
 * Builds the account screen: a reset-password button plus two containers, one for the profile card
 * and one for the address card, each swapped between a display fragment and an edit fragment. A
 * card's edit event or done callback calls back here, and this fragment replaces that container's
 * content. Home and Office buttons select address 1 or 2, kept in globalIndex and passed to each
 * new address card as "AddressIndex". The same buttons serve whichever address card is shown, so
 * their handlers are rebuilt on every swap.
 */
using System;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.App;
using Android.Content;
using Android.Graphics;

using Hamper.Shared;

namespace Hamper.Droid
{
    public class AccountFragment : BaseFragment
    {
        /// <summary>
        /// Selected address, 1 for home and 2 for office. It is 0 until the first display card sets
        /// it to 1, and it carries the choice across swaps between display and edit cards.
        /// </summary>
        private int globalIndex = 0;

        private Button btnHome;
        private Button btnOffice;
        private Button btnReset;

        /// <summary>
        /// The address buttons' handlers for the card now shown; the next card's handlers replace
        /// them.
        /// </summary>
        private EventHandler homeClick, officeClick;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Inflate the layout for this fragment

            View view = inflater.Inflate(Resource.Layout.fragment_account, container, false);


            // The address buttons must be found before ShowAddressDisplayCard runs below, since it
            // attaches click handlers to them.
            this.btnHome = view.FindViewById<Button>(Resource.Id.btnHome);
            this.btnOffice = view.FindViewById<Button>(Resource.Id.btnOffice);

            btnReset = view.FindViewById<Button>(Resource.Id.btnReset);

            btnReset.Click += (sender, e) =>
            {

                Bundle myBundle = new Bundle();
                // ResetPasswordActivity receives both flags as intent extras.
                myBundle.PutBoolean("isVerification", true);
                myBundle.PutBoolean("isFromAccount", true);

                Intent myIntent = new Intent(this.Activity, typeof(ResetPasswordActivity));
                myIntent.PutExtras(myBundle);
                StartActivity(myIntent);
            };


            // Passing true makes both cards use Add, since the containers are empty on first
            // build; later returns from editing pass false so the edit card is replaced instead.
            ShowProfileDisplayCard(true);
            ShowAddressDisplayCard(true);

            return view;
        }

        private void ShowProfileDisplayCard(bool fromOnCreateView)
        {

            Bundle myBundle = new Bundle();
            myBundle.PutBoolean("Profile", true);

            DisplayCardFragment frag = new DisplayCardFragment();
            frag.EditClicked += ShowEditProfileCard;
            frag.Arguments = myBundle;

            FragmentTransaction transaction = FragmentManager.BeginTransaction();
            if (fromOnCreateView)
                transaction.Add(Resource.Id.profileFrag, frag);
            else {
                transaction.Replace(Resource.Id.profileFrag, frag);
            }
         
            transaction.Commit();
        }


        private void ShowEditProfileCard(object sender, EventArgs e)
        {

            EditProfileFragment frag = new EditProfileFragment((a, ev) =>
            {
                // When editing ends, a new display card replaces the edit card in the same
                // container.
                ShowProfileDisplayCard(false);
            });

            FragmentTransaction transaction = FragmentManager.BeginTransaction();
            transaction.Replace(Resource.Id.profileFrag, frag);
            transaction.Commit();
        }

        private void ShowAddressDisplayCard(bool fromOnCreateView)
        {
            Bundle myBundle = new Bundle();
            myBundle.PutBoolean("Profile", false);

            // Only the first display resets to home. Otherwise the earlier choice stays, so
            // picking Office (2), editing and finishing reopens the display card on address 2.
            if (fromOnCreateView) globalIndex = 1;

            myBundle.PutInt("AddressIndex", globalIndex);

            DisplayCardFragment frag = new DisplayCardFragment();
            frag.Arguments = myBundle;
            frag.EditClicked += ShowEditAddressCard;

            // Removing the old handler first keeps one handler per button, bound to the card now
            // shown; on the first call homeClick is null and the removal does nothing.
            this.btnHome.Click -= homeClick;
            this.btnHome.Click += homeClick = (sender, e) => {
                this.AddressSwitchControl(1);
                // The lambda captures this frag, so clicks refill the card created here rather
                // than building a new one.
                frag.PopulateAddressCard(1);
            };

            this.btnOffice.Click -= officeClick;
            this.btnOffice.Click += officeClick = (sender, e) => { 
                this.AddressSwitchControl(2);
                frag.PopulateAddressCard(2);
            };

            FragmentTransaction transaction = FragmentManager.BeginTransaction();
            if (fromOnCreateView)
                transaction.Add(Resource.Id.addressFrag, frag);
            else{
                transaction.Replace(Resource.Id.addressFrag, frag);
            }

            transaction.Commit();
        }

        private void ShowEditAddressCard(object sender, EventArgs e)
        {
            Bundle myBundle = new Bundle();
            // The edit card opens on whichever address is selected, 1 or 2.
            myBundle.PutInt("AddressIndex", globalIndex);

            EditAddressFragment frag = new EditAddressFragment((a, ev) => {
                ShowAddressDisplayCard(false);
            });
            frag.Arguments = myBundle;

            // The buttons are rebound to the edit card, so switching address while editing refills
            // the edit card's fields.
            this.btnHome.Click -= homeClick;
            this.btnHome.Click += homeClick = (a, c) => {
                this.AddressSwitchControl(1);
                frag.PopulateAddressCard(1);
            };

            this.btnOffice.Click -= officeClick;
            this.btnOffice.Click += officeClick = (a, c) => {
                this.AddressSwitchControl(2);
                frag.PopulateAddressCard(2);
            };

            FragmentTransaction transaction = FragmentManager.BeginTransaction();
            transaction.Replace(Resource.Id.addressFrag, frag);
            transaction.Commit();
        }

        private void AddressSwitchControl(int index) {

            // The index is stored before styling, so any value, even one outside 1 and 2, becomes
            // the index later cards use while the button styles stay unchanged.
            this.globalIndex = index;

            switch (index)
            {
                case 1:

                    this.btnHome.SetBackgroundResource(Resource.Drawable.account_home_btn_active);
                    this.btnOffice.SetBackgroundResource(Resource.Drawable.account_office_btn_inactive);

                    this.btnHome.SetTextColor(Color.White);
                    this.btnOffice.SetTextColor(Color.Rgb(82, 165, 226));

                    break;

                case 2:

                    this.btnHome.SetBackgroundResource(Resource.Drawable.account_home_btn_inactive);
                    this.btnOffice.SetBackgroundResource(Resource.Drawable.account_office_btn_active);

                    this.btnHome.SetTextColor(Color.Rgb(82, 165, 226));
                    this.btnOffice.SetTextColor(Color.White);

                    break;

                default:
                    break;
            }
        }
    }
}
