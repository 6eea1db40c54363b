/*
 * Runs the signed-in home screen: a side drawer whose top menu swaps one of eight fragments into
 * the content frame and whose bottom menu signs the user out. OnCreate registers the customer id
 * as the Branch identity, fills the drawer header with the customer's name and email, and wires
 * both menus, showing the home fragment only on a fresh start. A top-menu tap turns the item id
 * into a position, and ListItemClicked turns that position into a fragment. The toolbar's home
 * button opens the drawer, and the three Branch identity callbacks only write to the console.
 */
using System;
using System.Collections.Generic;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Support.V4.Widget;
using Android.Support.Design.Widget;

using BranchXamarinSDK;
using Xamarin.Facebook.Login;
using Hamper.Client.Api;

namespace Hamper.Droid
{
    /// <summary>
    /// Portrait is fixed here, so the activity is not recreated by rotation.
    /// </summary>
    [Activity(Label = "Home", Theme = "@style/MyTheme",  ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]

    public class HomeDrawerActivity : BaseActivity, BranchXamarinSDK.IBranchIdentityInterface
    {
        private DrawerLayout drawerLayout;
        private NavigationView containerNavigationView, topNavigationView, bottomNavigationView;
        /// <summary>
        /// The top-menu item checked by the last tap, unchecked before the next one is checked;
        /// null until the first tap.
        /// </summary>
        private IMenuItem previousItem = null;
        private TextView tvName, tvEmail;

        /// <summary>
        /// The lookups in OnCreate run after base.OnCreate and expect the views of this drawer
        /// layout to exist.
        /// </summary>
        protected override int LayoutResource
        {
            get { return Resource.Layout.home_drawer_activity; }
        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
        }

        protected override void OnRestoreInstanceState(Bundle savedInstanceState)
        {
            base.OnRestoreInstanceState(savedInstanceState);
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            //Set Identity
            BranchXamarinSDK.Branch.GetInstance().SetIdentity(vmController.customerViewModel.getCustomerId().ToString(), this);

            
            // The Branch identity set above reports back through IdentitySet or
            // IdentityRequestError on this activity.
            drawerLayout = FindViewById<DrawerLayout>(Resource.Id.drawerLayout);
            // The menu icon replaces the up arrow; tapping it arrives in OnOptionsItemSelected as
            // Android.Resource.Id.Home.
            SupportActionBar.SetHomeAsUpIndicator(Resource.Drawable.menu);
            containerNavigationView = FindViewById<NavigationView>(Resource.Id.containerNavigationView);
            topNavigationView = FindViewById<NavigationView>(Resource.Id.topNavigationView);
            bottomNavigationView = FindViewById<NavigationView>(Resource.Id.bottomNavigationView);

            // The first header view of the top menu holds the name and email fields.
            var headerView = topNavigationView.GetHeaderView(0);
            tvName = headerView.FindViewById<TextView>(Resource.Id.tvName);
            tvEmail = headerView.FindViewById<TextView>(Resource.Id.tvEmail);
            // Shows first and last name separated by one space.
            tvName.Text = String.Format("{0} {1}", vmController.customerViewModel.getFirstName(), vmController.customerViewModel.getLastName());
            tvEmail.Text = vmController.customerViewModel.getCustomerEmail();

            // A top-menu tap unchecks the previous item, checks the new one, shows its fragment,
            // titles the screen after the item and closes the drawer.
            topNavigationView.NavigationItemSelected += (sender, e) =>
            {
                if (previousItem != null) previousItem.SetChecked(false);
                topNavigationView.SetCheckedItem(e.MenuItem.ItemId);
                previousItem = e.MenuItem;
                // Each id maps to the position ListItemClicked expects; for example tvPayment
                // gives 2, which shows PaymentFragment.
                switch (e.MenuItem.ItemId)
                {
                    case Resource.Id.tvHome:
                        ListItemClicked(0);
                        break;
                    case Resource.Id.tvAccount:
                        ListItemClicked(1);
                        break;
                    case Resource.Id.tvPayment:
                        ListItemClicked(2);
                        break;
                    case Resource.Id.tvReferral:
                        ListItemClicked(3);
                        break;
                    case Resource.Id.tvAboutUs:
                        ListItemClicked(4);
                        break;
                    case Resource.Id.tvFAQ:
                        ListItemClicked(5);
                        break;
                    case Resource.Id.tvFeedback:
                        ListItemClicked(6);
                        break;
                    case Resource.Id.tvContactUs:
                        ListItemClicked(7);
                        break;
                }

                Title = e.MenuItem.ToString();
                drawerLayout.CloseDrawers();
            };

            // A bottom-menu tap signs the user out whatever item was chosen.
            bottomNavigationView.NavigationItemSelected += (sender, e) =>
            {
                bottomNavigationView.SetCheckedItem(e.MenuItem.ItemId);

                // Clears the check mark on every top-menu item.
                for (int i = 0; i < topNavigationView.Menu.Size(); i++)
                {
                    topNavigationView.Menu.GetItem(i).SetChecked(false);
                }
                //Branch.Logout
                BranchXamarinSDK.Branch.GetInstance().Logout(null);
                // The stored user, the Facebook session, the view-model state and the data
                // provider are each reset before the start activity opens.
                KeyStore.RemoveStoreUser();
                LoginManager.Instance.LogOut();
                vmController.Reset();
                DataProviderApi.Reset();
                StartActivity(typeof(HamperActivity));
                // Finishing removes this screen from the back stack, so Back does not return to
                // the signed-in home.
                Finish();
            };

            // On recreation the fragment manager restores the shown fragment, so the home fragment
            // is only loaded on a first start.
            if (savedInstanceState == null)
            {
                Title = "Home";
                ListItemClicked(0);
                topNavigationView.SetCheckedItem(Resource.Id.tvHome);
            }
        }

        /// <summary>
        /// Positions 0 to 7 match the order of the top-menu cases in OnCreate.
        /// </summary>
        private void ListItemClicked(int position)
        {
            Fragment fragment = null;
            switch (position)
            {
                case 0:
                    fragment = new HomeFragment();
                    break;
                case 1:
                    fragment = new AccountFragment();
                    break;
                case 2:
                    fragment = new PaymentFragment();
                    break;
                case 3:
                    fragment = new ReferralFragment();
                    break;
                case 4:
                    fragment = new AboutUsFragment();
                    break;
                case 5:
                    fragment = new FAQFragment();
                    break;
                case 6:
                    fragment = new FeedbackFragment();
                    break;
                case 7:
                    fragment = new ContactUsFragment();
                    break;
            }

            // Replace drops whatever fragment the container held before.
            FragmentManager.BeginTransaction().Replace(Resource.Id.containerFrameLayout, fragment).Commit();
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Android.Resource.Id.Home:
                    // Opens the drawer from the start edge, where the navigation views sit.
                    drawerLayout.OpenDrawer((int)GravityFlags.Start);
                    return true;
            }

            // Other toolbar items go to the base handling.
            return base.OnOptionsItemSelected(item);
        }

        #region IBranchIdentityInterface implementation

        public void IdentitySet(Dictionary<string, object> data)
        {
            System.Console.WriteLine("Branch.setIdentity install params: " + data.ToString());
        }

        public void LogoutComplete()
        {
            System.Console.WriteLine("Branch.setIdentity logout success");
        }

        public void IdentityRequestError(BranchError error)
        {
            System.Console.WriteLine("Branch.setIdentity failed: " + error.ErrorMessage);
        }
        #endregion
    }
}
