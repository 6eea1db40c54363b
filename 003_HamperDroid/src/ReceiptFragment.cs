/*
 * Shows one order's receipt as a fragment placed over the host activity. OnCreate picks the pickup
 * and drop-off labels from the list type and asks the order view model for details. The
 * load-success callback then fills the garment list, dates and total, and sets the status-driven
 * buttons. The edit/pay button either opens PlaceOrderActivity to edit or runs a payment path,
 * which charges the default card or sends the user to AddPaymentActivity. An OK result from that
 * screen re-runs Checkout. Cancelling goes through a confirmation dialog, and closing restores the
 * host's controls and removes the fragment. All order data comes from the shared vmController view
 * models, so those reads are only meaningful after FetchOrderDetails succeeds.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using System;
using System.Collections.Generic;
using System.Linq;
using Hamper.Droid.Enum;
using System.Globalization;
using Android.Util;
using Hamper.Web.Models;
using Android.Graphics;
using Hamper.Shared.ViewModelsV2;
using Hamper.CoreV2.Enum;
using OrderStatus = Hamper.CoreV2.Enum.Enums.OrderStatus;

namespace Hamper.Droid
{
    public class ReceiptFragment : BaseFragment
    {

        /// <summary>
        /// Counts OnResume calls. The first resume is skipped because details are still loading;
        /// later resumes, such as after returning from an edit, rebuild the list and total from the
        /// view model.
        /// </summary>
        private int count = 0;

        private TextView orderStatusReceipt, pickUpTextReceipt, pickupTimeReceipt, deliveryTextReceipt, deliveryTimeReceipt, deliveryLocation, orderTotal, tvPaymentStatus, tvDiscount, paymentTypeLabel;

        private Button closeButton, editOrderButton, cancelOrderButton;

        ListView garmentList;
        IListAdapter garmentListAdapter;
        public event EventHandler CloseReceipt;

        OrderInfo orderInfo;
        OrderListType orderType;
        private string dropOffText, pickUpText;
        /// <summary>
        /// Becomes true only when the loaded order is INITIATED; HandleEditPayButton then edits
        /// instead of paying.
        /// </summary>
        private bool isEditMode = false;

        private OKCancelDialogFragment cancelOrderDialog;

        /// <summary>
        /// The system recreates the fragment through this constructor. The order and list type are
        /// kept only in fields, so a recreated receipt has no order to fetch and stays hidden.
        /// </summary>
        public ReceiptFragment()
        {
        }

        /// <summary>
        /// Stores the order to show and whether it came from the current or history list; OnCreate
        /// reads both.
        /// </summary>
        public ReceiptFragment(OrderInfo orderInfo, OrderListType orderType)
        {
            this.orderInfo = orderInfo;
            this.orderType = orderType;
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // Must run before OnCreateView, which copies pickUpText and dropOffText into the
            // labels. For a list type other than the two handled cases, both stay null.
            SetOrderTypeVars();
            if (orderInfo == null)
                return;
            ShowProgressDialog("");
            // The boolean marks a history order. The callbacks arrive later and write into the
            // views found in OnCreateView.
            vmController.orderViewModel.FetchOrderDetails(orderInfo.orderID, orderType == OrderListType.HISTORY_ORDERS, OnOrderDetailsLoadSuccessCallback, OnOrderDetailsLoadErrorCallback);
        }

        public override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            // Any OK result retries payment, whatever the request code. This is how returning from
            // AddPaymentActivity, started with request 0 in Checkout, leads back into the charge
            // logic.
            if (resultCode == Result.Ok)
            {
                Checkout();
            }
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = inflater.Inflate(Resource.Layout.fragment_receipt, container, false);
            // Centers the host's container while the receipt is shown; OnDestroy sets it back to
            // top gravity.
            var mainLayout = Activity.FindViewById<LinearLayout>(Resource.Id.fragment_container);
            mainLayout.SetGravity(Android.Views.GravityFlags.Center);

            closeButton = view.FindViewById<Button>(Resource.Id.closeButton);
            editOrderButton = view.FindViewById<Button>(Resource.Id.editOrderButton);
            cancelOrderButton = view.FindViewById<Button>(Resource.Id.cancelOrderButton);
            garmentList = view.FindViewById<ListView>(Resource.Id.summaryList);
            closeButton.Click += OnCloseButtonPress;
            editOrderButton.Click += HandleEditPayButton;
            cancelOrderButton.Click += OnCancelOrderButtonPress;

            orderStatusReceipt = view.FindViewById<TextView>(Resource.Id.orderStatusReceipt);
            pickUpTextReceipt = view.FindViewById<TextView>(Resource.Id.pickupTextReceipt);
            // Labels chosen in SetOrderTypeVars during OnCreate, which always runs before this
            // view is created.
            pickUpTextReceipt.Text = pickUpText;
            pickupTimeReceipt = view.FindViewById<TextView>(Resource.Id.pickupTimeReceipt);
            deliveryTextReceipt = view.FindViewById<TextView>(Resource.Id.deliveryTextReceipt);
            deliveryTextReceipt.Text = dropOffText;
            deliveryTimeReceipt = view.FindViewById<TextView>(Resource.Id.deliveryTimeReceipt);
            deliveryLocation = view.FindViewById<TextView>(Resource.Id.deliveryLocation);
            orderTotal = view.FindViewById<TextView>(Resource.Id.total);
            tvPaymentStatus = view.FindViewById<TextView>(Resource.Id.tvPaymentStatus);
            tvDiscount = view.FindViewById<TextView>(Resource.Id.tvDiscount);
            paymentTypeLabel = view.FindViewById<TextView>(Resource.Id.paymentTypeLabel);
            return view;
        }

        /// <summary>
        /// Height is 20 × the dimen_scale dimension (in pixels) per row. For example, with scale 3
        /// and 7 rows: 20 × 3 × 7 = 420 pixels. The padding term is multiplied by 0, so it adds
        /// nothing.
        /// </summary>
        private void SetListViewHeight(int numItems)
        {
            float scale = Activity.Resources.GetDimension(Resource.Dimension.dimen_scale);
            float heightPerItem = 20 * scale;
            float totalHeight = heightPerItem * numItems;
            float addedPadding = scale * 20 * 0;

            int height = (int)(totalHeight + addedPadding);

            ViewGroup.LayoutParams lp = garmentList.LayoutParameters;
            lp.Height = height;
            garmentList.LayoutParameters = lp;
        }

        private void OnCloseButtonPress(object sender, EventArgs e)
        {
            // Sets the host's order, preview and account buttons back to enabled, and the buttons
            // and back layout to full opacity. It then notifies CloseReceipt listeners and removes
            // the fragment.
            Activity.FindViewById<Button>(Resource.Id.placeOrderButton).Enabled = true;
            Activity.FindViewById<Button>(Resource.Id.previewButton).Enabled = true;
            Activity.FindViewById<Button>(Resource.Id.accountButton).Enabled = true;

            Activity.FindViewById<Button>(Resource.Id.placeOrderButton).Alpha = 1f;
            Activity.FindViewById<Button>(Resource.Id.previewButton).Alpha = 1f;

            Activity.FindViewById<LinearLayout>(Resource.Id.back_layout).Alpha = 1f;
            // Raised with this fragment as sender and null event args, so handlers must not read
            // the args.
            CloseReceipt?.Invoke(this, null);

            this.FragmentManager.BeginTransaction().Remove(this).Commit();
        }

        private void OnCancelOrderButtonPress(object sender, EventArgs e)
        {
            Bundle bundle = new Bundle();
            bundle.PutString("title", "Cancel Order");
            bundle.PutString("message", "Are you sure you would like to cancel this order?");

            // Kept in a field so the cancel-result callbacks can dismiss it once the request
            // finishes.
            cancelOrderDialog = new OKCancelDialogFragment();
            FragmentTransaction transaction = FragmentManager.BeginTransaction();
            cancelOrderDialog.Arguments = bundle;

            // This handler does not dismiss the dialog; OnOrderCancelSuccessCallback or
            // OnOrderCancelErrorCallback does.
            cancelOrderDialog.OkClicked += (object _sender, EventArgs _e) =>
            {
                ShowProgressDialog("Cancelling...");
                // No order ID is passed; the cancel acts on whatever order the view model loaded
                // in FetchOrderDetails.
                vmController.orderViewModel.CancelOrder(OnOrderCancelSuccessCallback, OnOrderCancelErrorCallback);
            };

            cancelOrderDialog.CancelClicked += delegate
            {
                cancelOrderDialog.Dismiss();
            };

            cancelOrderDialog.Show(transaction, "OkCancelDialog");
        }

        private void HandleEditPayButton(object sender, EventArgs e)
        {
            if (isEditMode)
            {
                EditOrder();
            }
            else
            {
                Checkout();
            }
        }

        private void EditOrder()
        {
            Bundle bundle = new Bundle();
            // Only the isEdit flag travels in the intent; no order ID is included.
            bundle.PutBoolean("isEdit", true);

            Intent intent = new Intent(Activity, typeof(PlaceOrderActivity)).PutExtras(bundle);
            StartActivity(intent);
        }

        /// <summary>
        /// Payment is attempted only for picked-up orders and those out for delivery; other
        /// statuses do nothing. A zero or negative total is marked paid without any charge.
        /// </summary>
        private void Checkout()
        {
            OrderStatus status = vmController.orderViewModel.getOrderStatusAsEnum();
            if (status == OrderStatus.PICKED_UP || status == OrderStatus.OUT_FOR_DELIVERY)
            {
                if (vmController.orderViewModel.getOrderTotal() <= 0.00m)
                {
                    // No charge is sent; the success callback marks the order paid locally and
                    // refreshes the buttons.
                    OnChargeOrderSuccessCallback();
                }
                else if (vmController.paymentViewModel.hasCardsOnFile())
                {
                    chargeDefaultCard();
                }
                else
                {
                    Bundle bundle = new Bundle();
                    // Both flags go to AddPaymentActivity. Request code 0 brings its OK result to
                    // OnActivityResult, which calls Checkout again.
                    bundle.PutBoolean("isVerification", true);
                    bundle.PutBoolean("chargeUponSuccess", true);

                    Intent intent = new Intent(Activity, typeof(AddPaymentActivity)).PutExtras(bundle);
                    StartActivityForResult(intent, 0);
                }
            }
        }

        private void chargeDefaultCard()
        {
            ShowProgressDialog("Processing...");

            // Charges for the order ID the view model currently holds; the result arrives in
            // OnChargeOrderSuccessCallback or OnChargeOrderErrorCallback.
            vmController.paymentViewModel.ChargeDefaultCard(vmController.orderViewModel.getOrderID(), OnChargeOrderSuccessCallback, OnChargeOrderErrorCallback);
        }

        private void SetOrderTypeVars()
        {
            switch (orderType)
            {
                case OrderListType.CURRENT_ORDERS:
                    dropOffText = "Estimated Delivery";
                    pickUpText = "Pick Up Time";
                    break;
                case OrderListType.HISTORY_ORDERS:
                    dropOffText = "Delivered On";
                    pickUpText = "Picked Up On";
                    break;
            }
        }

        /// <summary>
        /// Rebuilds everything that depends on status or payment; called after details load and
        /// again after a successful charge.
        /// </summary>
        private void UpdateOrderStatusUI()
        {
            orderStatusReceipt.Text = vmController.orderViewModel.getOrderStatusPretty();
            if (!vmController.orderViewModel.didApplyPromo() && !vmController.orderViewModel.isUsingBranchCredit())
            {
                tvDiscount.Visibility = ViewStates.Invisible;
            }
            else
            {
                tvDiscount.Visibility = ViewStates.Visible;
                // The saved amount is computed by getPromoDiscountAmount from the delivery fee and
                // formatted as dollars with two decimals. For example, 5 shows as "You saved
                // $5.00!".
                tvDiscount.Text = string.Format("You saved {0:$0.00}!", vmController.orderViewModel.getPromoDiscountAmount(vmController.orderViewModel.getDeliveryFee()));
            }

            // Only indexes 1 and 2 get a label; any other index leaves the layout's text
            // unchanged.
            switch (vmController.orderViewModel.getAddressIndex())
            {
                case 1:
                    deliveryLocation.Text = "Home";
                    break;
                case 2:
                    deliveryLocation.Text = "Office";
                    break;
            }

            // Both buttons start disabled and dimmed. Only the INITIATED, PICKED_UP and
            // OUT_FOR_DELIVERY cases below can enable one again.
            EnableEditPayButton(false);
            EnableCancelButton(false);

            switch (vmController.orderViewModel.getOrderStatusAsEnum())
            {
                case OrderStatus.INITIATED:
                    EnableEditPayButton(true);
                    // Cancel is offered only for INITIATED orders, and only when the view model
                    // says the order is still cancellable.
                    EnableCancelButton(vmController.orderViewModel.isOrderCancellable());
                    isEditMode = true;
                    break;
                case OrderStatus.PICKED_UP:
                    editOrderButton.SetBackgroundResource(Resource.Drawable.buttonWithRoundedCorners);
                    editOrderButton.Text = "Pay";
                    // Pay stays usable only while the order is unpaid.
                    EnableEditPayButton(!vmController.orderViewModel.hasPaid());
                    break;
                case OrderStatus.OUT_FOR_DELIVERY:
                    editOrderButton.SetBackgroundResource(Resource.Drawable.buttonWithRoundedCorners);
                    editOrderButton.Text = "Pay";
                    EnableEditPayButton(!vmController.orderViewModel.hasPaid());
                    break;
                case OrderStatus.CANCELLED:
                    tvPaymentStatus.Text = "Cancelled";
                    break;
                case OrderStatus.DROPPED:
                    // Dont allow any edits or cancels
                    break;
            }

            // Runs after the switch so payment overrides any state set there. A paid order always
            // ends with both buttons disabled and shows the default payment source.
            if (vmController.orderViewModel.hasPaid())
            {
                tvPaymentStatus.Text = "Paid";
                tvPaymentStatus.SetTextColor(Color.Rgb(76, 218, 137));
                editOrderButton.Text = "Paid";
                editOrderButton.SetBackgroundResource(Resource.Drawable.buttonWithRoundedCorners);
                EnableEditPayButton(false);
                EnableCancelButton(false);
                paymentTypeLabel.Text = vmController.paymentViewModel.getDefaultSourceAsString(false);
            }
        }

        private void EnableEditPayButton(bool enable)
        {
            // Disabled buttons are dimmed to 40% opacity.
            editOrderButton.Alpha = enable ? 1f : 0.4f;
            editOrderButton.Enabled = enable;
        }

        private void EnableCancelButton(bool enable)
        {
            cancelOrderButton.Alpha = enable ? 1f : 0.4f;
            cancelOrderButton.Enabled = enable;
        }

        static string ConvertToProperCase(string text)
        {
            TextInfo TI = new CultureInfo("en-US", false).TextInfo;
            // Lower-cases the text, turns underscores into spaces and title-cases it with en-US
            // rules. For example, OUT_FOR_DELIVERY becomes "Out For Delivery".
            return TI.ToTitleCase(text.ToLower().Replace('_', ' '));
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            // ?. skips the reset when the host no longer has the container view.
            Activity.FindViewById<LinearLayout>(Resource.Id.fragment_container)?.SetGravity(Android.Views.GravityFlags.Top);
        }

        #region Event Callbacks

        protected void OnOrderDetailsLoadSuccessCallback()
        {
            progressDialog.Hide();
            // The list and labels are filled before UpdateOrderStatusUI, which then sets the
            // button states on top of them.
            View.Visibility = ViewStates.Visible;
            LoadGarmentItems();
            pickupTimeReceipt.Text = vmController.orderViewModel.getPickupDatePretty();
            deliveryTimeReceipt.Text = vmController.orderViewModel.getDropOffDatePretty();
            orderTotal.Text = string.Format("{0:$0.00}", vmController.orderViewModel.getOrderTotal());
            UpdateOrderStatusUI();
        }

        public override void OnResume()
        {
            base.OnResume();
            if (count > 0)
            {
                LoadGarmentItems();
                orderTotal.Text = string.Format("{0:$0.00}", vmController.orderViewModel.getOrderTotal());
            }
            ++count;
        }

        private void LoadGarmentItems()
        {
            // Three fixed summary rows follow the garments. Each amount is rounded to cents with
            // Math.Round's default to-even rule, so 12.345 becomes 12.34.
            List<Receipt> receiptData = new List<Receipt>
            {
                new Receipt
                {
                    name = "Subtotal",
                    amount = Math.Round(vmController.orderViewModel.getSubtotal(), 2)
                },
                new Receipt
                {
                    name = "Fee",
                    amount = Math.Round(vmController.orderViewModel.getDeliveryFee(), 2)
                },
                new Receipt
                {
                    name = "Tax",
                    amount = Math.Round(vmController.orderViewModel.getTaxAmount(), 2)
                }
            };

            List<GarmentInfo> garments = vmController.orderViewModel.getGarments();

            // The extra row is the blank separator the adapter puts between garments and summary.
            // For example, 3 garments + 3 summary rows + 1 = 7 rows.
            SetListViewHeight(garments.Count + receiptData.Count + 1);
            garmentListAdapter = new ReceiptGarmentListAdapter(Activity, garments, receiptData);
            garmentList.Adapter = garmentListAdapter;
        }

        protected void OnOrderDetailsLoadErrorCallback(string errorMessageTitle, string errorMessageDetail)
        {
            progressDialog.Hide();
            // Only the detail text is shown; the title is dropped.
            errorDialog.ShowErrorDialog(Activity, errorMessageDetail);
        }

        protected void OnOrderCancelSuccessCallback()
        {
            DismissProgressDialog();

            // return back to previous page, with updated order status
            cancelOrderDialog.Dismiss();
            // Closing reuses the close-button path, so the host's controls are restored and
            // CloseReceipt fires just as on a manual close.
            OnCloseButtonPress(this, null);
        }

        protected void OnOrderCancelErrorCallback(string errorMessageTitle, string errorMessageDetail)
        {
            DismissProgressDialog();
            cancelOrderDialog?.Dismiss();
            errorDialog.ShowErrorDialog(Activity, errorMessageDetail);
        }

        protected void OnChargeOrderSuccessCallback()
        {
            DismissProgressDialog();
            // Paid state is set locally rather than fetched again. UpdateOrderStatusUI then shows
            // "Paid" and disables both buttons.
            vmController.orderViewModel.updateOrderAsPaid();
            UpdateOrderStatusUI();
        }

        protected void OnChargeOrderErrorCallback(string errorMessage)
        {
            // Routes charge failures through the cancel error path, which also dismisses
            // cancelOrderDialog when a cancel dialog was opened earlier.
            OnOrderCancelErrorCallback("", errorMessage);
        }

        #endregion

        /// <summary>
        /// Rows are assigned by position. Positions 0 to garments−1 are garments, position
        /// garments.Count is a blank separator, and the rest are summary rows. With 2 garments,
        /// position 2 is blank and positions 3, 4 and 5 map to receipt indexes 0, 1 and 2.
        /// </summary>
        private class ReceiptGarmentListAdapter : BaseAdapter<GarmentInfo>
        {
            private const int SECTION_0 = 0;
            private const int SECTION_1 = 1;

            private readonly Activity _activity;
            private readonly List<GarmentInfo> _garments;
            private readonly List<Receipt> _receipt;

            public ReceiptGarmentListAdapter(Activity activity, List<GarmentInfo> garments, List<Receipt> receipt)
            {
                _activity = activity;
                _garments = garments;
                _receipt = receipt;
            }

            public override long GetItemId(int position)
            {
                return position;
            }

            /// <summary>
            /// Valid only for garment positions, meaning below _garments.Count.
            /// </summary>
            public override GarmentInfo this[int position]
            {
                get
                {
                    return _garments[position];
                }
            }

            /// <summary>
            /// With two view types, ListView hands back recycled rows only to rows of the same
            /// kind.
            /// </summary>
            public override int GetItemViewType(int position)
            {
                if (position < _garments.Count)
                {
                    return SECTION_0;
                }
                else
                {
                    return SECTION_1;
                }
            }

            public override int Count { get { return _garments.Count + _receipt.Count + 1; } }

            public override int ViewTypeCount { get { return 2; } }

            public override View GetView(int position, View convertView, ViewGroup parent)
            {
                int type = GetItemViewType(position);

                if (convertView == null)
                {
                    // Both types inflate the same layout; they differ only in which fields GetView
                    // fills.
                    convertView = _activity.LayoutInflater.Inflate(Resource.Layout.digitalLaundryLayout, null);
                }

                if (type == SECTION_0)
                {
                    GarmentInfo garment = _garments[position];
                    convertView.FindViewById<TextView>(Resource.Id.count).Text = "" + garment.count;
                    convertView.FindViewById<TextView>(Resource.Id.name).Text = garment.name;
                    convertView.FindViewById<TextView>(Resource.Id.unitCost).Text = string.Format("{0:$0.00}", garment.price);
                    // Line cost is price × count, so 3 items at 2.5 show $7.50.
                    convertView.FindViewById<TextView>(Resource.Id.lineCost).Text = string.Format("{0:$0.00}", garment.price*garment.count);
                }
                else if (SECTION_1 == type)
                {
                    if (position != _garments.Count)
                    {
                        // Subtracting the garment count and the one separator row gives the
                        // receipt index.
                        Receipt receipt = _receipt[position - (_garments.Count + 1)];
                        convertView.FindViewById<TextView>(Resource.Id.count).Text = "";
                        convertView.FindViewById<TextView>(Resource.Id.name).Text = receipt.name;
                        convertView.FindViewById<TextView>(Resource.Id.multiplier).Text = "";
                        convertView.FindViewById<TextView>(Resource.Id.unitCost).Text = "";
                        convertView.FindViewById<TextView>(Resource.Id.lineCost).Text = string.Format("{0:$0.00}", receipt.amount);
                    }
                    else
                    {
                        // The separator row clears every field because a recycled view may still
                        // hold another row's text.
                        convertView.FindViewById<TextView>(Resource.Id.count).Text = "";
                        convertView.FindViewById<TextView>(Resource.Id.name).Text = "";
                        convertView.FindViewById<TextView>(Resource.Id.multiplier).Text = "";
                        convertView.FindViewById<TextView>(Resource.Id.unitCost).Text = "";
                        convertView.FindViewById<TextView>(Resource.Id.lineCost).Text = "";
                    }
                }

                return convertView;
            }
        }

        /// <summary>
        /// One summary line for the adapter: a label and an amount already rounded to cents.
        /// </summary>
        class Receipt
        {
            public string name { get; set; }
            public decimal amount { get; set; }
        }
    }

    /// <summary>
    /// A plain class holding only a history flag. CloseReceipt above is raised with null args, not
    /// with this type.
    /// </summary>
    public class ReceiptEventArgs
    {
        public bool history { get; set; }
    }

}
