/*
 * Shows a list of orders, current or past, as cards, and opens a receipt over the list when a card
 * is tapped. The orders come in through the constructor and the list type through the
 * "orderListType" argument that newInstance sets; OnActivityCreated reads the type, picks the card
 * labels and builds the adapter, which OnResume builds again. Closing a receipt reloads orders of
 * the same type from the view model behind a progress dialog, then replaces both the list and the
 * adapter, or shows an error dialog if loading fails.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Graphics.Drawables;
using Android.Graphics;

using Hamper.Web.Models;
using Hamper.Droid.Enum;

using System.Globalization;

namespace Hamper.Droid
{
    public class OrderListFragment : ListFragment
    {
        /// <summary>
        /// Null when the parameterless constructor was used, which is why each adapter creation
        /// checks it first.
        /// </summary>
        private List<OrderInfo> orderList;
        private OrderListType orderListType;
        private string dropOffText, pickUpText;

        ProgressDialog progressDialog;

        /// <summary>
        /// Fills one card per order, reusing the recycled view when the list offers one.
        /// </summary>
        class OrderListAdapter : BaseAdapter<OrderInfo>
        {
            private OrderListType orderListType;
            private List<OrderInfo> orderList;
            private Activity _activity;
            private string _dropOffText, _pickUpText;

            public OrderListAdapter(Activity activity, List<OrderInfo> orderList, string dropOffText, string pickUpText, OrderListType orderListType)
            {
                _activity = activity;
                this.orderList = orderList;
                _dropOffText = dropOffText;
                _pickUpText = pickUpText;
                this.orderListType = orderListType;
            }

            /// <summary>
            /// The row id is the position itself.
            /// </summary>
            public override long GetItemId(int position) { return position; }

            public override OrderInfo this[int position] { get { return orderList[position]; } }

            public override int Count { get { return (orderList.Count()); } }

            public override View GetView(int position, View convertView, ViewGroup parent)
            {
                var order = orderList[position];

                if (convertView == null)
                {
                    convertView = _activity.LayoutInflater.Inflate(Resource.Layout.OrderCardTemplate, null);
                }

                // The list type is fixed per adapter, so in a history list every card gets the
                // rounded card background.
                if (orderListType == OrderListType.HISTORY_ORDERS)
                    convertView.FindViewById<LinearLayout>(Resource.Id.linearLayout).SetBackgroundResource(Resource.Drawable.CornerRadiusArrangementCard);

                convertView.FindViewById<TextView>(Resource.Id.orderNoStatus).Text = String.Format("#{0} {1}", order.orderID, order.status_str);
                convertView.FindViewById<TextView>(Resource.Id.orderItemCount).Text = String.Format("{0} Item(s)", order.qty);
                // Value requires total to be set; rounding keeps at most two decimals, so 7.5
                // shows as $7.5.
                convertView.FindViewById<TextView>(Resource.Id.orderCost).Text = '$' + System.Math.Round(order.total.Value, 2).ToString();
                convertView.FindViewById<TextView>(Resource.Id.pickupText).Text = _pickUpText;
                // The "hhh" hour prints as two digits, so 14:07 on 5 March shows as "Mar 05, 02:07
                // PM" in an English culture.
                convertView.FindViewById<TextView>(Resource.Id.pickupDate).Text = String.Format("{0:MMM dd, hhh:mm tt}" , order.pickup_date);
                convertView.FindViewById<TextView>(Resource.Id.dropOffText).Text = _dropOffText;
                convertView.FindViewById<TextView>(Resource.Id.dropOffDate).Text = String.Format("{0:MMM dd, hhh:mm tt}", order.dropoff_date);

                return convertView;
            }

        }

        public OrderListFragment(List<OrderInfo> orderList)
        {
            this.orderList = orderList;
        }

        /// <summary>
        /// The system recreates the fragment through this constructor, with no order list and so
        /// no cards.
        /// </summary>
        public OrderListFragment()
        {
        }

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);

            // The type comes from the arguments bundle, so it is still there after the system
            // recreates the fragment.
            orderListType = (OrderListType)Arguments.GetInt("orderListType");
            SetOrderListTypeVars();

            // White 30-pixel dividers space the cards apart.
            ListView.Divider = new ColorDrawable(Color.White);
            ListView.DividerHeight = 30;

            if (orderList != null)
            {
                ListAdapter = new OrderListAdapter(Activity, orderList, dropOffText, pickUpText, orderListType);
            }

            // Created once here; ShowProgressDialog and DismissProgressDialog both use this
            // dialog.
            progressDialog = new ProgressDialog(Activity, Resource.Style.progressDialog);

        }

        public override void OnResume()
        {
            base.OnResume();

            SetListAdapter();
        }

        void SetListAdapter()
        {
            if (orderList != null)
            {
                ListAdapter = new OrderListAdapter(Activity, orderList, dropOffText, pickUpText, orderListType);
            }
        }

        /// <summary>
        /// While the receipt is open, the hosting activity's back, forward and more buttons are
        /// disabled and dimmed to 40% opacity together with the indicator.
        /// </summary>
        public override void OnListItemClick(ListView l, View v, int position, long id)
        {

            Activity.FindViewById<Button>(Resource.Id.ImgBackClickOrder).Enabled = false;
            Activity.FindViewById<Button>(Resource.Id.ImgForwardClickOrder).Enabled = false;
            Activity.FindViewById<Button>(Resource.Id.BtnMoreSizeClickOrder).Enabled = false;


            Activity.FindViewById<Button>(Resource.Id.ImgBackClickOrder).Alpha = 0.4f;
            Activity.FindViewById<Button>(Resource.Id.ImgForwardClickOrder).Alpha = 0.4f;
            Activity.FindViewById<LinearLayout>(Resource.Id.IndicatorLayoutCustom).Alpha = 0.4f;


            // The receipt gets the tapped order and the list type, and its close reloads orders of
            // that same type.
            ReceiptFragment receiptFragment = new ReceiptFragment(orderList[position], orderListType);
            receiptFragment.CloseReceipt += delegate
            {

                ShowProgressDialog("");
                if (orderListType == OrderListType.CURRENT_ORDERS)
                    BaseFragment.GetVmController().orderViewModel.GetCurrentOrders(OnSuccessOrderLoad, OnErrorOrderLoad);
                else
                    BaseFragment.GetVmController().orderViewModel.GetHistoryOrders(OnSuccessOrderLoad, OnErrorOrderLoad);
            };


            // Add, not Replace, keeps the list under the receipt in its own frame.
            FragmentManager.BeginTransaction().Add(Resource.Id.receiptFrameLayout, receiptFragment).Commit();
            base.OnListItemClick(l, v, position, id);
        }

        protected void OnSuccessOrderLoad()
        {
            // The reloaded orders replace the list, even when there are none, so the cards, a tap
            // on one and a later resume all use them.
            if(orderListType == OrderListType.CURRENT_ORDERS)
            {
                // The assignment inside the argument stores the reloaded list in orderList as well
                // as handing it to the adapter.
                ListAdapter = new OrderListAdapter(Activity
                                               , orderList = BaseFragment.GetVmController().orderViewModel.getCurrentOrders()
                                               , dropOffText, pickUpText, orderListType);
            }
			else if(orderListType == OrderListType.HISTORY_ORDERS)
            {
				ListAdapter = new OrderListAdapter(Activity
											   , orderList = BaseFragment.GetVmController().orderViewModel.getHistoryOrders()
											   , dropOffText, pickUpText, orderListType);
            }

            DismissProgressDialog();
        }

        /// <summary>
        /// The dialog is dismissed before the error is shown, so the two do not overlap.
        /// </summary>
        protected void OnErrorOrderLoad(String errorMessage)
        {
            DismissProgressDialog();
            ErrorDialog eDialog = new ErrorDialog(Activity);
            eDialog.ShowErrorDialog(Activity, errorMessage);
        }

        /// <summary>
        /// The new fragment shares this fragment's order list, and the type is stored in its
        /// arguments, where OnActivityCreated reads it.
        /// </summary>
        public ListFragment newInstance(int orderListType)
        {
            OrderListFragment orderListFragment = new OrderListFragment(orderList);
            Bundle args = new Bundle();
            args.PutInt("orderListType", orderListType);
            orderListFragment.Arguments = args;

            return orderListFragment;
        }

        public void ShowProgressDialog(string message)
        {
            // From Lollipop on, the drawable is loaded with the current theme.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
            {
                progressDialog.SetIndeterminateDrawable(Resources.GetDrawable(Resource.Drawable.progressBarSpinning, Context.Theme));
            }
            else
            {
                progressDialog.SetIndeterminateDrawable(Resources.GetDrawable(Resource.Drawable.progressBarSpinning));
            }
            // RunOnUiThread runs the show on the UI thread whichever thread calls this method.
            Activity.RunOnUiThread(() =>
            {
                progressDialog.SetMessage(message);
                progressDialog.Show();
            });
        }

        public void DismissProgressDialog()
        {
            Activity.RunOnUiThread(() => progressDialog.Dismiss());
        }

        public event EventHandler CloseReceipt;


        /// <summary>
        /// The labels differ by list type: current orders show expected times, history orders show
        /// the times that already passed.
        /// </summary>
        void SetOrderListTypeVars()
        {
            switch (orderListType)
            {
                case OrderListType.CURRENT_ORDERS:
                    dropOffText = "Estimated Delivery";
                    pickUpText = "Pick Up Time";
					this.orderList = orderList;
                    break;
                case OrderListType.HISTORY_ORDERS:
                    dropOffText = "Delivered On";
                    pickUpText = "Picked Up On";
					this.orderList = orderList;
                    break;
            }
        }

        /// <summary>
        /// Lowercases, turns underscores into spaces and capitalises each word with fixed en-US
        /// rules, so "ORDER_PLACED" becomes "Order Placed".
        /// </summary>
        public static String ConvertToProperCase(String text)
        {
            TextInfo myTI = new CultureInfo("en-US", false).TextInfo;
            return myTI.ToTitleCase(text.ToLower().Replace('_', ' '));
        }



    }
}
