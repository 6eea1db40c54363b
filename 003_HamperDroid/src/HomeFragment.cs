using System;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.App;
using Android.Content;
using Android.Graphics;
using Hamper.Shared.Controller;
using Hamper.Droid.Enum;

namespace Hamper.Droid
{
    /// <summary>
    /// Hosts the current/history order switch. The orderListFrame holds either an empty-state
    /// fragment or a list fragment, chosen after each load finishes.
    /// </summary>
    public class HomeFragment : BaseFragment
    {
        /// <summary>
        /// The list type that the load callbacks render. It must be set before a load starts;
        /// OnSuccessOrderLoad renders nothing for a load of another type.
        /// </summary>
        private OrderListType currentOrderListRendered;

        private Button currentBtn;
        private Button historyBtn;
        private Button placeOrderBtn;

        /// <summary>
        /// Called to have the fragment instantiate its user interface view,
        /// wire up the order buttons and start loading the current orders.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container,
            Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            var view = inflater.Inflate(Resource.Layout.fragment_home, container, false);
            // Creating a reference on OnCreateView instead of OnCreate
            // because we should always creating reference from the updated view
            currentBtn = view.FindViewById<Button>(Resource.Id.currentBtn);
            historyBtn = view.FindViewById<Button>(Resource.Id.historyBtn);
            placeOrderBtn = view.FindViewById<Button>(Resource.Id.placeOrderBtn);

            // Initialiing click listener
            currentBtn.Click += LoadCurrentOrdersClick;
            historyBtn.Click += LoadHistoryOrdersClick;
            // Placing an order opens a separate activity and does not refresh the list here.
            placeOrderBtn.Click += (object sender, EventArgs e) => StartActivity(new Intent(Activity, typeof(PlaceOrderActivity)));

            // Renders to the current order initial title state
            RenderTitleState(OrderListType.CURRENT_ORDERS);

            // Render initial data loading state
            RenderLoadingDataState();
            // The progress dialog is shown only on this first load. The click handlers below start
            // loads without showing it, but the load callbacks still dismiss it.
            ShowProgressDialog("");
            vmController.orderViewModel.GetCurrentOrders(() => OnSuccessOrderLoad(OrderListType.CURRENT_ORDERS), OnErrorOrderLoad);

            return view;
        }

        /* Partially Observable Data Event Handler (Reusable) */

        /// <summary>
        /// Called when [click] load current orders button.
        /// 
        /// This event handler function should be reuseable for clicking 
        /// on current order button when the specific button event is 
        /// not yet completely defined
        /// </summary>
        private void LoadCurrentOrdersClick(object sender, EventArgs e)
        {
            // This sets currentOrderListRendered before the request, so its callback renders the
            // current list. After a later click to history, that callback renders nothing.
            RenderTitleState(OrderListType.CURRENT_ORDERS);
            vmController.orderViewModel.GetCurrentOrders(() => OnSuccessOrderLoad(OrderListType.CURRENT_ORDERS), OnErrorOrderLoad);
            RenderLoadingDataState();

        }

        /// <summary>
        /// Called when [click] load history orders button.
        /// 
        /// This event handler function should be reuseable for clicking 
        /// on history order button when the specific button event is 
        /// not yet completely defined
        /// </summary>
        private void LoadHistoryOrdersClick(object sender, EventArgs e)
        {
            // This sets the history type first so that the callback reads HISTORY_ORDERS when it
            // runs.
            RenderTitleState(OrderListType.HISTORY_ORDERS);
            vmController.orderViewModel.GetHistoryOrders(() => OnSuccessOrderLoad(OrderListType.HISTORY_ORDERS), OnErrorOrderLoad);
            RenderLoadingDataState();
        }

        /* ----------------------------------------------------------------*/

        /// <summary>
        /// Renders the Title state.
        /// 
        /// When Current Order button is clicked, calls RenderTitle(OrderListType.CURRENT_ORDERS)
        /// </summary>
        private void RenderTitleState(OrderListType orderListType)
        {
            // This is the only place besides RenderEmptyDataState that changes the list type read
            // by the load callbacks.
            currentOrderListRendered = orderListType;

            // Values other than the two known types change the stored type but leave both buttons
            // styled as they were.
            if (orderListType == OrderListType.CURRENT_ORDERS)
            {
                this.currentBtn.SetBackgroundResource(Resource.Drawable.current_rate_btn_active);
                this.historyBtn.SetBackgroundResource(Resource.Drawable.history_rate_btn_inactive);
                this.currentBtn.SetTextColor(Color.Rgb(82, 165, 226));
                this.historyBtn.SetTextColor(Color.White);
            }
            else if (orderListType == OrderListType.HISTORY_ORDERS)
            {
                this.currentBtn.SetBackgroundResource(Resource.Drawable.current_rate_btn_inactive);
                this.historyBtn.SetBackgroundResource(Resource.Drawable.history_rate_btn_active);
                this.currentBtn.SetTextColor(Color.White);
                this.historyBtn.SetTextColor(Color.Rgb(82, 165, 226));
            }
        }

        /// <summary>
        /// Renders the data view into loading data state
        /// </summary>
        private void RenderLoadingDataState()
        {
            // Passing a null name with Inclusive pops every entry on this fragment manager's back
            // stack.
            FragmentManager.PopBackStack(null, PopBackStackFlags.Inclusive);
        }

        /// <summary>
        /// Renders the data view into empty data state
        /// 
        /// Parameters: OrderListType
        /// ORDER_LIST_TYPE.CURRENT_ORDERS - 0
        /// ORDER_LIST_TYPE.HISTORY_ORDERS - 1
        /// </summary>
        private void RenderEmptyDataState(OrderListType orderListType)
        {
            EmptyStateFragment fragment = new EmptyStateFragment();
            // The type is re-recorded here so that it matches the empty screen actually shown.
            currentOrderListRendered = orderListType;

            FragmentManager.BeginTransaction().Replace(
                        Resource.Id.orderListFrame,
                        fragment.newInstance((int)orderListType)).Commit();
        }

        /// <summary>
        /// Renders the data view into populated data state
        /// 
        /// Parameters: OrderListType
        /// ORDER_LIST_TYPE.CURRENT_ORDERS - 0
        /// ORDER_LIST_TYPE.HISTORY_ORDERS - 1
        /// </summary>
        private void RenderPopulatedDataState(OrderListType orderListType)
        {
            // CURRENT_ORDERS takes the current list, and any other value takes the history list.
            OrderListFragment fragment = new OrderListFragment(
                orderListType == OrderListType.CURRENT_ORDERS
                ? vmController.orderViewModel.getCurrentOrders()
                : vmController.orderViewModel.getHistoryOrders()
            );

            FragmentManager.BeginTransaction().Replace(
                Resource.Id.orderListFrame,
                fragment.newInstance((int)orderListType)).Commit();
        }

        /// <summary>
        /// Function calls when the Current Orders model data has been successfully loaded
        /// 
        /// Checking logic when the specific order type of model data
        /// are empty renders the circumstance case into the specific
        /// empty state screen.
        /// </summary>
        protected void OnSuccessOrderLoad(OrderListType loadedType)
        {
            // A load for the list no longer selected is stale; the selected list's load renders.
            if (loadedType != currentOrderListRendered)
                return;

            // An empty list for either type, or an unrecognised type, falls through to the empty
            // state.
            if (currentOrderListRendered == OrderListType.CURRENT_ORDERS
                && vmController.orderViewModel.getCurrentOrders().Count > 0)
            {
                RenderPopulatedDataState(currentOrderListRendered);
            }
            else if (currentOrderListRendered == OrderListType.HISTORY_ORDERS
                     && vmController.orderViewModel.getHistoryOrders().Count > 0)
            {
                RenderPopulatedDataState(currentOrderListRendered);
            }
            else
            {
                RenderEmptyDataState(currentOrderListRendered);
            }

            // The dialog is dismissed after the transaction is committed, whichever state was
            // rendered.
            this.DismissProgressDialog();
        }

        /// <summary>
        /// Function call when the Current Orders model data has loading error
        /// Renders the error dialog
        /// </summary>
        protected void OnErrorOrderLoad(String errorMessage)
        {
            // On error, the list is still rendered from whatever the view model currently holds
            // for this type, and then the message is shown over it.
            RenderPopulatedDataState(currentOrderListRendered);
            this.DismissProgressDialog();
            errorDialog.ShowErrorDialog(this.Activity, errorMessage);
        }
    }
}
