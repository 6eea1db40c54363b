using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;

using Hamper.Shared.ViewModelsV2;
using Hamper.Web.Models;

namespace Hamper.Droid
{
    /// <summary>
    /// Screen for scheduling a new order on the schedule view model, or, when the "isEdit" extra
    /// is true, for changing the garment counts of the order the receipt fetched into the order
    /// view model. A new order goes on to CheckoutReceiptActivity; an edited order is saved here.
    /// </summary>
    [Activity(Label = "PlaceOrderActivity", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait, Theme = "@style/MyTheme")]
    public class PlaceOrderActivity : HamperBaseActivity
    {
        ListView lvLaundry, lvDryCleaning;
        LinearLayout orderDetailsLayout;
        EditText etInstructions;
        TextView tvGarmentCount, tvSubtotal;
        Button btnWashNFold, btnAddress, btnPickup, btnDropoff, btnNext;
        GarmentListAdapter laundryAdapter, dryCleaningAdapter;
        bool isEdit;

        /// <summary>
        /// The order the screen works on. OrderViewModelV2 hides addGarmentInOrder and
        /// removeGarmentInOrder with its own versions, so those two are called on the concrete view
        /// models instead (AddGarment, RemoveGarment).
        /// </summary>
        IOrderViewModel OrderViewModel
        {
            get { return isEdit ? (IOrderViewModel)vmController.orderViewModel : vmController.scheduleOrderViewModel; }
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activity_place_order);

            isEdit = Intent.GetBooleanExtra("isEdit", false);

            lvLaundry = FindViewById<ListView>(Resource.Id.lvLaundryGarments);
            lvDryCleaning = FindViewById<ListView>(Resource.Id.lvDryCleaningGarments);
            orderDetailsLayout = FindViewById<LinearLayout>(Resource.Id.llOrderDetails);
            btnWashNFold = FindViewById<Button>(Resource.Id.btnWashNFold);
            etInstructions = FindViewById<EditText>(Resource.Id.etSpecialInstructions);
            btnAddress = FindViewById<Button>(Resource.Id.btnDeliveryAddress);
            btnPickup = FindViewById<Button>(Resource.Id.btnPickupTime);
            btnDropoff = FindViewById<Button>(Resource.Id.btnDropoffTime);
            tvGarmentCount = FindViewById<TextView>(Resource.Id.tvOrderGarmentCount);
            tvSubtotal = FindViewById<TextView>(Resource.Id.tvOrderSubtotal);
            btnNext = FindViewById<Button>(Resource.Id.btnPlaceOrderNext);

            // A row tap offers adding or removing one of that garment.
            lvLaundry.ItemClick += (sender, e) => ShowGarmentActions(laundryAdapter[e.Position]);
            lvDryCleaning.ItemClick += (sender, e) => ShowGarmentActions(dryCleaningAdapter[e.Position]);

            if (isEdit)
            {
                // Only the garment counts of a placed order can be changed here.
                orderDetailsLayout.Visibility = ViewStates.Gone;
                btnNext.Text = "Save";
                btnNext.Click += SaveOrder;
            }
            else
            {
                // The schedule view model still holds the last order placed, so every new order
                // starts from a fresh one.
                vmController.scheduleOrderViewModel.Reset();
                vmController.dateTimeViewModel.orderHasComforters = false;
                vmController.dateTimeViewModel.orderHasLeatherJackets = false;

                btnNext.Text = "Continue";
                btnWashNFold.Click += ToggleWashNFold;
                btnAddress.Click += ShowDeliveryAddressDialog;
                btnPickup.Click += (sender, e) => ShowDateDialog(true);
                btnDropoff.Click += (sender, e) => ShowDateDialog(false);
                btnNext.Click += ContinueToCheckout;
                UpdateScheduleButtons();
            }

            ShowProgressDialog("Loading garments...");
            OrderViewModel.GetGarmentPrices(OnGarmentPricesLoadSuccessCallback, OnGarmentPricesLoadErrorCallback);
        }

        #region Garments

        private void ShowGarmentActions(GarmentInfo garment)
        {
            List<string> actions = new List<string> { "Add one", "Remove one" };

            ActionDialogFragment fragment = new ActionDialogFragment(garment.name, String.Format("{0} in your order, {1:$0.00} each", garment.count, garment.price), "Cancel", actions);
            fragment.ActionSelectedClicked += (sender, action) =>
            {
                if (action.Equals("Add one"))
                    AddGarment(garment);
                else
                    RemoveGarment(garment);
            };
            fragment.Show(FragmentManager.BeginTransaction(), "ActionDialog");
        }

        private void AddGarment(GarmentInfo garment)
        {
            bool added = isEdit ? vmController.orderViewModel.addGarmentInOrder(ref garment)
                                : vmController.scheduleOrderViewModel.addGarmentInOrder(ref garment);
            if (!added)
            {
                return;
            }

            // Comforters and leather take longer to clean, so the drop-off days start later.
            if (OrderViewModel.didPreviouslyAddComforter() || OrderViewModel.didPreviouslyAddedLeatherPants())
            {
                if (OrderViewModel.didPreviouslyAddComforter())
                    vmController.dateTimeViewModel.orderHasComforters = true;
                else
                    vmController.dateTimeViewModel.orderHasLeatherJackets = true;

                // A drop-off chosen before may now be too early, so it is chosen again.
                if (!isEdit && OrderViewModel.isDropoffDateSelected())
                {
                    OrderViewModel.setDropoffDate(new DateTime());
                    UpdateScheduleButtons();
                }
                errorDialog.ShowToast("Comforters and leather need three days before drop-off");
            }

            UpdateGarmentLists();
        }

        private void RemoveGarment(GarmentInfo garment)
        {
            // The view model refuses to remove a garment that is not in the order.
            bool removed = isEdit ? vmController.orderViewModel.removeGarmentInOrder(ref garment)
                                  : vmController.scheduleOrderViewModel.removeGarmentInOrder(ref garment);
            if (removed)
            {
                UpdateGarmentLists();
            }
        }

        private void ToggleWashNFold(object sender, EventArgs e)
        {
            OrderViewModel.setWashNFold(!OrderViewModel.hasWashNFold());
            UpdateOrderSummary();
        }

        private void UpdateGarmentLists()
        {
            laundryAdapter.NotifyDataSetChanged();
            dryCleaningAdapter.NotifyDataSetChanged();
            UpdateOrderSummary();
        }

        private void UpdateOrderSummary()
        {
            tvGarmentCount.Text = String.Format("{0} Item(s)", OrderViewModel.getGarmentCount());
            tvSubtotal.Text = String.Format("{0:$0.00}", OrderViewModel.getSubtotal());
            btnWashNFold.Text = OrderViewModel.hasWashNFold() ? "Wash & Fold: Yes" : "Wash & Fold: No";
        }

        #endregion

        #region Address and times

        private void ShowDeliveryAddressDialog(object sender, EventArgs e)
        {
            DeliveryAddressDialogFragment fragment = new DeliveryAddressDialogFragment();
            // Set before Show: the dialog hands the handler to its rows when it is created.
            fragment.AddressButtonClicked = OnDeliveryAddressSelected;
            fragment.Show(FragmentManager.BeginTransaction(), "DeliveryAddressDialog");
        }

        private void OnDeliveryAddressSelected(object sender, DeliveryAddress address)
        {
            if (address.isNewAdr)
            {
                errorDialog.ShowErrorDialog(this, "Please add this address under Account first");
                return;
            }

            // The times offered depend on the address's delivery hours, so they are chosen again
            // for another address.
            if (address.tag != OrderViewModel.getSelectedAddressIndex())
            {
                OrderViewModel.setPickupDate(new DateTime());
                OrderViewModel.setDropoffDate(new DateTime());
            }

            OrderViewModel.setAddressIndex(address.tag);
            // The fee, tax and hours follow the chosen address, and the next login starts from it.
            vmController.metadataViewModel.setLastUsedAddressIndex(address.tag);
            SetPreferenceInt(vmController.customerViewModel.getCustomerEmail(), address.tag);

            btnAddress.Text = address.address;
            UpdateScheduleButtons();
        }

        /// <summary>
        /// Offers the days from the date-time view model, then the times of the chosen day. A
        /// drop-off is offered from the pick-up day on, so it needs the pick-up first.
        /// </summary>
        private void ShowDateDialog(bool isPickup)
        {
            if (!OrderViewModel.isAddressSelected())
            {
                errorDialog.ShowErrorDialog(this, "Please choose a delivery address first");
                return;
            }
            if (!isPickup && !OrderViewModel.isPickupDateSelected())
            {
                errorDialog.ShowErrorDialog(this, "Please choose a pick-up time first");
                return;
            }

            DateTimeViewModelV2 dateTimeViewModel = vmController.dateTimeViewModel;
            try
            {
                dateTimeViewModel.GetDateTime(isPickup);
            }
            catch (InvalidOperationException)
            {
                // No delivery hours were found for the address's zip code.
                errorDialog.ShowErrorDialog(this, "Sorry, we could not find delivery times for this address");
                return;
            }

            List<DateTime> dates = dateTimeViewModel.DatesToDisplay;
            List<string> days = dates.Select(d => d.ToString("ddd MMM d")).ToList();

            ActionDialogFragment fragment = new ActionDialogFragment(isPickup ? "Pick-up Day" : "Drop-off Day", "Choose a day", "Cancel", days);
            fragment.ActionSelectedClicked += (sender, day) => ShowTimeDialog(isPickup, dates[days.IndexOf(day)]);
            fragment.Show(FragmentManager.BeginTransaction(), "ActionDialog");
        }

        private void ShowTimeDialog(bool isPickup, DateTime day)
        {
            DateTimeViewModelV2 dateTimeViewModel = vmController.dateTimeViewModel;

            // Pick-ups today start a few hours from now and other days have every slot; drop-offs
            // have the evening slots on every day.
            List<DateTimeViewModelV2.Hours> hours = (!isPickup || day.Date == DateTime.Today) ? dateTimeViewModel.todayTimes : dateTimeViewModel.nextDayTimes;
            List<string> times = hours.Select(h => h.hoursToPresent.Trim()).ToList();

            ActionDialogFragment fragment = new ActionDialogFragment(isPickup ? "Pick-up Time" : "Drop-off Time", day.ToString("dddd, MMM d"), "Cancel", times);
            fragment.ActionSelectedClicked += (sender, time) =>
            {
                DateTime chosen = day.Add(hours[times.IndexOf(time)].time.TimeOfDay);
                if (isPickup)
                {
                    dateTimeViewModel.PickUpDate = chosen;
                    OrderViewModel.setPickupDate(chosen);
                    // The earliest drop-off moves with the pick-up, so it is chosen again.
                    OrderViewModel.setDropoffDate(new DateTime());
                }
                else
                {
                    dateTimeViewModel.DropOffDate = chosen;
                    OrderViewModel.setDropoffDate(chosen);
                }
                UpdateScheduleButtons();
            };
            fragment.Show(FragmentManager.BeginTransaction(), "ActionDialog");
        }

        private void UpdateScheduleButtons()
        {
            if (!OrderViewModel.isAddressSelected())
                btnAddress.Text = "Choose a delivery address";
            btnPickup.Text = OrderViewModel.isPickupDateSelected() ? "Pick up " + OrderViewModel.getPickupDatePretty() : "Choose a pick-up time";
            btnDropoff.Text = OrderViewModel.isDropoffDateSelected() ? "Drop off " + OrderViewModel.getDropOffDatePretty() : "Choose a drop-off time";
        }

        #endregion

        #region Continue and save

        /// <summary>
        /// The order needs at least one garment, and garments worth the delivery minimum of the
        /// selected address.
        /// </summary>
        private string CheckGarments()
        {
            if (OrderViewModel.isOrderGarmentEmpty())
            {
                return "Please add at least one garment";
            }

            decimal minimum = (decimal)vmController.metadataViewModel.getMinimumDeliveryFee();
            if (OrderViewModel.getSubtotal() < minimum)
            {
                return String.Format("The minimum order for delivery is {0:$0.00}", minimum);
            }

            return null;
        }

        private void ContinueToCheckout(object sender, EventArgs e)
        {
            // The address comes first, because the delivery minimum is the address's.
            string error = !OrderViewModel.isAddressSelected() ? "Please choose a delivery address" : CheckGarments();
            if (error == null && !OrderViewModel.isPickupDateSelected())
                error = "Please choose a pick-up time";
            if (error == null && !OrderViewModel.isDropoffDateSelected())
                error = "Please choose a drop-off time";

            if (error != null)
            {
                errorDialog.ShowErrorDialog(this, error);
                return;
            }

            OrderViewModel.setSpecialInstructions(etInstructions.Text);
            StartActivity(new Intent(this, typeof(CheckoutReceiptActivity)));
        }

        private void SaveOrder(object sender, EventArgs e)
        {
            string error = CheckGarments();
            if (error != null)
            {
                errorDialog.ShowErrorDialog(this, error);
                return;
            }

            ShowProgressDialog("Saving order...");
            vmController.orderViewModel.UpdateOrder(OnUpdateOrderSuccessCallback, OnUpdateOrderErrorCallback);
        }

        #endregion

        #region Event Callbacks

        /// <summary>
        /// The garment count is zeroed first, because populating the lists adds the order's
        /// counts to it.
        /// </summary>
        protected void OnGarmentPricesLoadSuccessCallback()
        {
            DismissProgressDialog();

            OrderViewModel.resetGarmentCount();
            laundryAdapter = new GarmentListAdapter(this, OrderViewModel.getPopulatedGarmentPriceLaundryList());
            dryCleaningAdapter = new GarmentListAdapter(this, OrderViewModel.getPopulatedGarmentPriceDryCleaningList());
            lvLaundry.Adapter = laundryAdapter;
            lvDryCleaning.Adapter = dryCleaningAdapter;

            UpdateOrderSummary();
        }

        protected void OnGarmentPricesLoadErrorCallback(string errorMessage)
        {
            DismissProgressDialog();
            errorDialog.ShowErrorDialog(this, errorMessage);
        }

        /// <summary>
        /// Back on the receipt, its OnResume shows the saved garments and total.
        /// </summary>
        protected void OnUpdateOrderSuccessCallback()
        {
            DismissProgressDialog();
            errorDialog.ShowToast("Your order has been updated");
            Finish();
        }

        protected void OnUpdateOrderErrorCallback(string errorMessage)
        {
            DismissProgressDialog();
            errorDialog.ShowErrorDialog(this, errorMessage);
        }

        #endregion

        /// <summary>
        /// Rows show the view model's price list entries, whose counts the view model keeps in
        /// step with the order.
        /// </summary>
        private class GarmentListAdapter : BaseAdapter<GarmentInfo>
        {
            Activity activity;
            List<GarmentInfo> data;

            public GarmentListAdapter(Activity activity, List<GarmentInfo> data)
            {
                this.activity = activity;
                this.data = data;
            }

            public override GarmentInfo this[int position]
            {
                get { return data[position]; }
            }

            public override int Count
            {
                get { return data.Count(); }
            }

            public override long GetItemId(int position)
            {
                return position;
            }

            public override View GetView(int position, View convertView, ViewGroup parent)
            {
                if (convertView == null)
                {
                    convertView = activity.LayoutInflater.Inflate(Resource.Layout.cell_garment, null);
                }

                GarmentInfo garment = data[position];
                convertView.FindViewById<TextView>(Resource.Id.tvGarmentCount).Text = "" + garment.count;
                convertView.FindViewById<TextView>(Resource.Id.tvGarmentName).Text = garment.name;
                convertView.FindViewById<TextView>(Resource.Id.tvGarmentPrice).Text = String.Format("{0:$0.00}", garment.price);

                return convertView;
            }
        }
    }
}
