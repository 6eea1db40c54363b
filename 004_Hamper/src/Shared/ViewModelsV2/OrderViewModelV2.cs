/*
 * Loads a customer's current and past order lists, caches the full details of each order opened,
 * and lets the UI cancel or edit the order last opened. GetCurrentOrders and GetHistoryOrders call
 * the server only while their dirty flag is set. FetchOrderDetails then looks up the order's
 * summary entry in the matching list, so that list must be loaded first. CancelOrder, UpdateOrder
 * and the price getters all work on the order and summary entry set by the last successful
 * FetchOrderDetails. Marking either list dirty clears the whole detail cache.
 */
using Hamper.Client.Api;
using Hamper.Client.Exception;
using Hamper.CoreV2.Enum;
using Hamper.Shared.UIHelpers;
using Hamper.Web.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;


namespace Hamper.Shared.ViewModelsV2
{
    /// <summary>
    /// The opened order lives in the inherited order, orderGarments and stripeCard members.
    /// orderGarments is the editable copy of the garments, and order.GarmentInfo holds what the
    /// server last accepted.
    /// </summary>
    public class OrderViewModelV2 : IOrderViewModel
    {
        /// <summary>
        /// Null until the first GetCurrentOrders call. After that call it is a list, possibly
        /// empty, even when the fetch failed.
        /// </summary>
        List<OrderInfo> _currentOrders;
        /// <summary>
        /// Holds past orders under the same rule as _currentOrders, filled by GetHistoryOrders.
        /// </summary>
        List<OrderInfo> _passedOrders;
        /// <summary>
        /// Maps order ID to the full order from the server. It is cleared whenever either list is
        /// marked dirty, and UpdateOrder drops the edited order's entry.
        /// </summary>
        Dictionary<int, Order> _cachedOrderDetails;
        /// <summary>
        /// The list entry (current or history) for the open order. add/removeGarmentInOrder adjust
        /// its subTotal in place.
        /// </summary>
        OrderInfo _fetchedOrderInfo;

        /// <summary>
        /// Both flags start true, so the first Get call for each list always goes to the server.
        /// </summary>
        bool _currentOrdersNeedRefresh;
        bool _passedOrdersNeedRefresh;

        /// <summary>
        /// Holds the subtotal of each order fetched from the server, by order ID, so a cached
        /// reopen can restore it after local garment edits.
        /// </summary>
        Dictionary<int, decimal> _savedSubtotals = new Dictionary<int, decimal>(); // to store the savedSubtotal; value is from the current order object

        public OrderViewModelV2(ViewModelUIDelegate uiDelegate, CustomerViewModelV2 customerViewModel, MetadataViewModelV2 metadatViewModel) : base(uiDelegate, customerViewModel, metadatViewModel)
        {
            _currentOrders = null;
            _passedOrders = null;
            _cachedOrderDetails = new Dictionary<int, Order>();
            _fetchedOrderInfo = null;

            _currentOrdersNeedRefresh = true;
            _passedOrdersNeedRefresh = true;
        }

        /// <summary>
        /// This is async void, so callers cannot await it and learn the outcome only through the
        /// callbacks. If the list chosen by isHistoryOrder is not loaded, or lacks this order, the
        /// lookup fails and the generic error callback runs.
        /// </summary>
        async public void FetchOrderDetails(int orderID, bool isHistoryOrder, Action OnSuccessDataLoad, Action<string, string> OnErrorDataLoad)
        {
            // These members are reset before loading so that a failed load keeps nothing from the
            // previously opened order.
            order = null; // Place holder for fetched or cached data
            _fetchedOrderInfo = null;
            orderGarments = new List<GarmentInfo>();
            stripeCard = new HamperStripeCard(false);

            try
            {
                // Fetch from cache
                if (_cachedOrderDetails.TryGetValue(orderID, out order))
                {
                    // On a cache hit the list entry is looked up again and its subtotal restored
                    // from the value saved for this order, discarding any in-memory add or remove
                    // adjustments. A paid order's card is read again from the cached order.
                    _fetchedOrderInfo = isHistoryOrder ? _passedOrders.Find(o => o.orderID == order.orderID)
                                                        : _currentOrders.Find(o => o.orderID == order.orderID);
                    // _savedSubtotals is written in the same step that adds the cache entry, so
                    // the key is present on every cache hit.
                    _fetchedOrderInfo.subTotal = _savedSubtotals[orderID];
                    if (order.hasPaid)
                    {
                        stripeCard = JsonConvert.DeserializeObject<HamperStripeCard>(order.paymentMethod);
                    }

                    // Even a cache hit reports success asynchronously, after a 200 ms pause.
                    await Task.Delay(200);
                    OnSuccessDataLoad();
                    return;
                }

                // Fetch from server
                order = await DataProviderApi.FetchOrder(orderID);

                // The payment method is only parsed as a card for paid orders; otherwise the card
                // stays the empty one set above.
                if (order.hasPaid)
                {
                    stripeCard = JsonConvert.DeserializeObject<HamperStripeCard>(order.paymentMethod);
                }

                // Make a deep copy of the GarmentInfo                
                foreach (GarmentInfo g in order.GarmentInfo)
                {
                    // The JSON round trip makes independent copies, so edits to orderGarments
                    // leave order.GarmentInfo unchanged until UpdateOrder copies them back.
                    GarmentInfo garment = JsonConvert.DeserializeObject<GarmentInfo>(JsonConvert.SerializeObject(g));
                    orderGarments.Add(garment);
                }

                if (isHistoryOrder)
                {
                    _fetchedOrderInfo = _passedOrders.Find(o => o.orderID == order.orderID);
                }
                else
                {
                    _fetchedOrderInfo = _currentOrders.Find(o => o.orderID == order.orderID);
                }

                // The server subtotal is recorded before any local edits, so it can be restored on
                // a later cache hit. If the entry's subTotal is null, the cast throws and the
                // generic error path runs.
                _savedSubtotals[_fetchedOrderInfo.orderID] = (decimal)_fetchedOrderInfo.subTotal;
                // The cache was checked above for this ID, so Add finds no existing key here.
                _cachedOrderDetails.Add(_fetchedOrderInfo.orderID, order);

                OnSuccessDataLoad();
            }
            catch (HamperWebException ex)
            {
                // If unauthorized, sign out
                HttpStatusCode errorCode = ex.HttpResponse.StatusCode;
                // An unauthorized response signs the user out and returns without calling the
                // error callback.
                if (errorCode == HttpStatusCode.Unauthorized)
                {
                    uiDelegate.OnUnauthorizedSignOut?.Invoke();
                    return;
                }
                // .Result blocks until the response body is read; its text becomes the error
                // message.
                OnErrorDataLoad(ex.HttpResponse.ReasonPhrase, ex.HttpResponse.Content.ReadAsStringAsync().Result);
            }
            catch (TaskCanceledException ex)
            {
                OnErrorDataLoad("Uh-oh.. There was an issue loading order details", "Unable to contact the server. Please check your connection and try again");
            }
            catch (System.Net.Http.HttpRequestException ex)
            {
                OnErrorDataLoad("Uh-oh.. There was an issue loading order details", "Unable to contact the server. Please check your connection and try again");
            }
            catch (Exception ex)
            {                 
                OnErrorDataLoad("Uh-oh.. There was an issue loading order details", "Something on our end went wrong.");
            }
        }

        /// <summary>
        /// The refresh flag is cleared only after a successful fetch. A failed fetch therefore
        /// retries on the next call, and a clean flag skips the server and reports success at once.
        /// </summary>
        async public Task GetCurrentOrders(Action OnSucessDataLoad, Action<string> OnErrorDataLoad)
        {
            try {
                if (_currentOrdersNeedRefresh) {
                    _currentOrders = await DataProviderApi.FetchOrders(customerViewModel.getCustomerId(), "current");
                    _currentOrdersNeedRefresh = false;
                }
                OnSucessDataLoad();
            }
            catch (HamperWebException ex)
            {
                // If unauthorized, sign out
                HttpStatusCode errorCode = ex.HttpResponse.StatusCode;
                if (errorCode == HttpStatusCode.Unauthorized)
                {
                    uiDelegate.OnUnauthorizedSignOut?.Invoke();
                }
                else
                {
                    OnErrorDataLoad("Oops, something went wrong");
                }
            }
            catch (TaskCanceledException ex)
            {
                OnErrorDataLoad("Request Timed Out");
            }
            catch (System.Net.Http.HttpRequestException ex)
            {
                OnErrorDataLoad("Request Timed Out");
            }
            catch (Exception ex)
            {                
                OnErrorDataLoad("Oops, something went wrong");
            }

            // This runs after every outcome, including sign-out, so getCurrentOrders never returns
            // null once this method has run.
            if (_currentOrders == null)
            {
                _currentOrders = new List<OrderInfo>();
            }
        }

        /// <summary>
        /// Follows the same refresh-flag and fallback rules as GetCurrentOrders, for the "history"
        /// list.
        /// </summary>
        async public Task GetHistoryOrders(Action OnSucessDataLoad, Action<string> OnErrorDataLoad)
        {
            try
            {
                if (_passedOrdersNeedRefresh)
                {
                    _passedOrders = await DataProviderApi.FetchOrders(customerViewModel.getCustomerId(), "history");
                    _passedOrdersNeedRefresh = false;
                }                
                OnSucessDataLoad();
            }
            catch (HamperWebException ex) {                 // If unauthorized, sign out
                HttpStatusCode errorCode = ex.HttpResponse.StatusCode;
                if (errorCode == HttpStatusCode.Unauthorized)
                {
                    uiDelegate.OnUnauthorizedSignOut?.Invoke();
                }
                else
                {
                    OnErrorDataLoad("Oops, something went wrong");
                }
            }
            catch (TaskCanceledException ex)
            {
                OnErrorDataLoad("Request Timed Out");
            }
            catch (System.Net.Http.HttpRequestException ex)
            {
                OnErrorDataLoad("Request Timed Out");
            }
            catch (Exception ex)
            {                
                OnErrorDataLoad("Oops, something went wrong");
            }

            // Leaves an empty list after a failed first fetch, so the history lookups in
            // FetchOrderDetails find a list.
            if (_passedOrders == null)
            {
                _passedOrders = new List<OrderInfo>();
            }
        }

        /// <summary>
        /// Requires a prior successful FetchOrderDetails, since it works on order and
        /// _fetchedOrderInfo.
        /// </summary>
        async public Task CancelOrder(Action OnSuccessDataLoad, Action<string, string> OnErrorDataLoad)
        {            
            // The status is set locally on both objects before the server call and is put back
            // if the call fails.
            int previousStatusID = order.statusID;
            try
            {
                order.statusID = (int)Enums.OrderStatus.CANCELLED;
                _fetchedOrderInfo.statusID = (int)Enums.OrderStatus.CANCELLED;
                // The server's reply is stored as the entry's status text; getOrderStatusPretty
                // strips its quotes.
                _fetchedOrderInfo.status_str = await DataProviderApi.UpdateOrderStatus(order);

                // Both lists are flagged and the detail cache is cleared, so every view refetches
                // after the cancel.
                markHistoryOrdersAsDirty();
                markCurrentOrdersAsDirty();
                OnSuccessDataLoad();
            }
            catch (HamperWebException ex)
            {                
                // Puts back the status saved before the attempt on both objects, keeping them in
                // step with the server.
                _fetchedOrderInfo.statusID = order.statusID = previousStatusID;
                // If unauthorized, sign out
                HttpStatusCode errorCode = ex.HttpResponse.StatusCode;
                if (errorCode == HttpStatusCode.Unauthorized)
                {
                    uiDelegate.OnUnauthorizedSignOut?.Invoke();
                    return;
                }
                OnErrorDataLoad("Cancel Order Error", "Oops. Something went wrong.");
            }
            catch (TaskCanceledException ex)
            {
                _fetchedOrderInfo.statusID = order.statusID = previousStatusID;
                OnErrorDataLoad("Cancel Order Error", "Request Timed Out");
            }
            catch (System.Net.Http.HttpRequestException ex)
            {
                _fetchedOrderInfo.statusID = order.statusID = previousStatusID;
                OnErrorDataLoad("Cancel Order Error", "Request Timed Out");
            }
            catch (Exception ex)
            {             
                _fetchedOrderInfo.statusID = order.statusID = previousStatusID;
                OnErrorDataLoad("Cancel Order Error", "error fetching current orders\n" + ex.Message);
            }
        }

        /// <summary>
        /// Sends the edits held in orderGarments as the order's garments. This is async void, so
        /// the outcome arrives only through the callbacks.
        /// </summary>
        async public void UpdateOrder(Action OnSuccessDataLoad, Action<string> OnErrorDataLoad)
        {
            List<GarmentInfo> backupOrderGarments = new List<GarmentInfo>();

            try
            {
                // Backup GarmentInfo Data
                foreach (GarmentInfo g in order.GarmentInfo)
                {
                    // These copies of the last accepted garments are restored into
                    // order.GarmentInfo if the server call fails.
                    GarmentInfo backup = JsonConvert.DeserializeObject<GarmentInfo>(JsonConvert.SerializeObject(g));
                    backupOrderGarments.Add(backup);
                }

                // Update order.GarmentInfo with updated data
                order.GarmentInfo = new List<GarmentInfo>();
                foreach (GarmentInfo g in orderGarments)
                {
                    // Copies are used so that later edits to orderGarments do not change the order
                    // just sent.
                    GarmentInfo garment = JsonConvert.DeserializeObject<GarmentInfo>(JsonConvert.SerializeObject(g));
                    order.GarmentInfo.Add(garment);
                }

                await DataProviderApi.UpdateOrder(order);

                // The edited order is dropped from the cache and only the current list is flagged,
                // so reopening this order refetches it.
                _cachedOrderDetails.Remove(order.orderID);
                _currentOrdersNeedRefresh = true;

                // Resets the inherited price-list counts to zero once the edit is saved.
                foreach (GarmentInfo g in garmentPricesLaundry)
                {
                    g.count = 0;
                }

                foreach (GarmentInfo g in garmentPricesDryCleaning)
                {
                    g.count = 0;
                } 

                OnSuccessDataLoad();
            }
            catch (HamperWebException ex)
            {
                order.GarmentInfo = backupOrderGarments;

                // If unauthorized, sign out
                HttpStatusCode errorCode = ex.HttpResponse.StatusCode;
                if (errorCode == HttpStatusCode.Unauthorized)
                {
                    uiDelegate.OnUnauthorizedSignOut?.Invoke();
                    return;
                }
                OnErrorDataLoad("Oops, something went wrong");
            }
            catch (TaskCanceledException ex)
            {
                order.GarmentInfo = backupOrderGarments;
                OnErrorDataLoad("Request Timed Out");
            }
            catch (System.Net.Http.HttpRequestException ex)
            {
                order.GarmentInfo = backupOrderGarments;
                OnErrorDataLoad("Request Timed Out");
            }
            catch (Exception ex)
            {
                order.GarmentInfo = backupOrderGarments;
                OnErrorDataLoad("Oops, something went wrong");
            }
        }

        /// <summary>
        /// Calls the base reset, then drops both lists and the cache and sets both refresh flags.
        /// The next Get calls will therefore fetch again.
        /// </summary>
        public new void Reset()
        {
            base.Reset();

            _currentOrders = null; 
            _passedOrders = null;
            _cachedOrderDetails = new Dictionary<int, Order>();
            _fetchedOrderInfo = null;

            markCurrentOrdersAsDirty();
            markHistoryOrdersAsDirty();
        }

        // Getters and Setters
        public void markCurrentOrdersAsDirty()
        {
            // Clears the detail cache for every order, not just current ones, whenever this list
            // is flagged.
            _cachedOrderDetails.Clear();
            _currentOrdersNeedRefresh = true;
        }

        public void markHistoryOrdersAsDirty()
        {
            _cachedOrderDetails.Clear();
            _passedOrdersNeedRefresh = true;
        }

        /// <summary>
        /// Lets a view ask whether its list (current when true, history when false) will be
        /// refetched on the next Get call.
        /// </summary>
        public bool isOrdersDirty (bool isOnCurrentView)
        {
            if (isOnCurrentView)
            {
                return _currentOrdersNeedRefresh;
            } else 
            {
                return _passedOrdersNeedRefresh;
            }
        }

        public List<OrderInfo> getCurrentOrders() { return _currentOrders; }
        public List<OrderInfo> getHistoryOrders() { return _passedOrders; }         

        /// <summary>
        /// Returns the entry's subtotal, including any add or remove adjustments since the order
        /// was opened. It throws if no order has been fetched.
        /// </summary>
        override public decimal getSubtotal()
        {
            return (decimal)_fetchedOrderInfo.subTotal;
        }

        public decimal getTotalWithoutTax()
        {
            // subtotal + deliveryFee - promoDiscount     
            // Make sure its never less than zero            

            decimal deliveryFee = getDeliveryFee();
            // Example: subtotal 20, fee 5 and a promo discount of 30 give max(-5, 0) = 0. The
            // promo amount is computed from the fee, since the fee is passed in.
            return Math.Max(getSubtotal() + deliveryFee - getPromoDiscountAmount(deliveryFee), 0);
        }

        /// <summary>
        /// getTax is a rate here. For example, a pre-tax total of 25 at 0.13 gives 3.25.
        /// </summary>
        public decimal getTaxAmount() { return getTotalWithoutTax() * getTax(); }

        public decimal getDeliveryFee()
        {
            // A missing delivery fee counts as 0.
            return order.deliveryFee.HasValue ? (decimal)order.deliveryFee : 0;
        }

        /// <summary>
        /// Reads the rate from the list entry; .Value throws if the entry has no tax.
        /// </summary>
        override public decimal getTax() { return Convert.ToDecimal(_fetchedOrderInfo.tax.Value); }

        override public decimal getOrderTotal()
        {
            // totalWithoutTax + tax
            return getTotalWithoutTax() + getTaxAmount();                        
        }

        public string getOrderStatusPretty()
        {
            return _fetchedOrderInfo.status_str.Replace("\"", "");
        }

        /// <summary>
        /// Declared with new, so the subtotal is adjusted only when the call is made through this
        /// type. Example: subtotal 30 plus a garment priced 4.50 gives 34.50.
        /// </summary>
        new public bool addGarmentInOrder (ref GarmentInfo garment)
        {
            bool result = base.addGarmentInOrder(ref garment);
            if (result){
                _fetchedOrderInfo.subTotal += Convert.ToDecimal(garment.price);
            }
            return result;
        }

        new public bool removeGarmentInOrder (ref GarmentInfo garment)
        {
            bool result = base.removeGarmentInOrder(ref garment);
            if (result){
                _fetchedOrderInfo.subTotal -= Convert.ToDecimal(garment.price);
            }
            return result;
        }

        /// <summary>
        /// Rebuilds orderGarments from order.GarmentInfo, which discards any unsaved edits in
        /// orderGarments. It returns that same list instance.
        /// </summary>
        public List <GarmentInfo> getGarments()
        {
            orderGarments.Clear();
            foreach (GarmentInfo g in order.GarmentInfo)
            {
                GarmentInfo garment = JsonConvert.DeserializeObject<GarmentInfo>(JsonConvert.SerializeObject(g));
                orderGarments.Add(garment);
            }
            return orderGarments;
        }

        public int getGarmentCount()
        {
            return garmentCount;
        }

        /// <summary>
        /// The card parsed from a paid order's payment method, or the empty card set when loading
        /// began.
        /// </summary>
        public HamperStripeCard getChargedStripeSource() {
            return stripeCard;
        }        
    }
}
