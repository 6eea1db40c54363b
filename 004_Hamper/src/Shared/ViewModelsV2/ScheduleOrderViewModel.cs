/*
 * Builds a new order from garment counts and an optional promo, prices it, and sends it to the
 * server. ApplyPromoCode validates a code and attaches the result to the inherited order.
 * ScheduleNewOrder may first redeem referral credit through BranchViewModel, then fills the order
 * with customer, address, garments and delivery fee before sending. Pricing always comes from the
 * orderGarments counts and the metadata fee and tax rate. Server errors become callback messages,
 * and an unauthorized response signs the user out.
 */
using Hamper.Client.Api;
using Hamper.Client.Exception;
using Hamper.Shared.UIHelpers;
using Hamper.Web.Models;
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;
using BranchXamarinSDK;

namespace Hamper.Shared.ViewModelsV2
{
    public class ScheduleOrderViewModel : IOrderViewModel
    {
        /// <summary>
        /// Source of the credit amount and the redeem call used when credit applies to the order.
        /// </summary>
        BranchViewModel branchViewModel;

        public ScheduleOrderViewModel(ViewModelUIDelegate uiDelegate, CustomerViewModelV2 customerViewModel, BranchViewModel branchViewModel, 
            MetadataViewModelV2 metadataViewModel) : base (uiDelegate, customerViewModel, metadataViewModel)

        {
            this.branchViewModel = branchViewModel;
        }

        /// <summary>
        /// Clears any earlier promo first, so a failed validation leaves no promo on the order.
        /// This is async void, so results arrive only through the callbacks.
        /// </summary>
        async public void ApplyPromoCode (int customerID, string promoCode, Action OnSuccessDataload, Action<string, string> OnErrorDataLoad)
        {
            try
            {
                order.UsedPromo = null;
                Promo promo = await DataProviderApi.ValidatePromo(customerID, promoCode);
                order.UsedPromo = new UsedPromo();
                order.UsedPromo.Promo = promo;
                OnSuccessDataload();
            }
            catch (HamperWebException ex)
            {
                HttpStatusCode errorCode = ex.HttpResponse.StatusCode;
                // A bad request carries the server's reason as a quoted JSON string, which is
                // shown without the quotes; other status codes other than unauthorized get the
                // generic error.
                if (errorCode == HttpStatusCode.BadRequest)
                {
                    // Only the first message argument is set; the second is null for bad requests.
                    OnErrorDataLoad(ex.HttpResponse.Content.ReadAsStringAsync().Result.Replace("\"", ""), null);
                } 
                else if (errorCode == HttpStatusCode.Unauthorized)
                {
                    uiDelegate.OnUnauthorizedSignOut?.Invoke();
                    return;
                }
                else
                {
                    OnErrorDataLoad("Uh-oh.. There was an issue loading order details", "Something on our end went wrong.");
                }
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
        /// Credit-path failures surface through placing.Task, so they hit the same catch blocks as
        /// the direct path.
        /// </summary>
        async public Task ScheduleNewOrder (Action OnSuccessDataload, Action<string> OnErrorDataLoad)
        {
            try
            {
                if (isUsingBranchCredit())
                {
                    // When credit is used, the order is placed inside the redeem callback after
                    // the credit moves onto the order; that call is awaited here once the
                    // callback has run, so its failures reach the catch blocks here.
                    var placing = new TaskCompletionSource<Task>();
                    await branchViewModel.RedeemBranchCredits(() => {
                        // The credit is moved onto the order and zeroed in the branch view model,
                        // so it is not counted twice.
                        int redeemAmount = branchViewModel.getBranchCreditAmount();
                        setBranchCreditAmount(redeemAmount);
                        branchViewModel.setBranchCreditAmount(0);
                        placing.TrySetResult(ActuallyScheduleOrder(OnSuccessDataload));
                    });
                    await await placing.Task;
                } else
                {
                    await ActuallyScheduleOrder(OnSuccessDataload);
                }
               
            }
            catch (HamperWebException ex)
            {
                HttpStatusCode errorCode = ex.HttpResponse.StatusCode;
                if (errorCode == HttpStatusCode.BadRequest)
                {
                    OnErrorDataLoad(ex.HttpResponse.Content.ReadAsStringAsync().Result.Replace("\"", ""));                    
                }
                else if (errorCode == HttpStatusCode.Unauthorized)
                {
                    uiDelegate.OnUnauthorizedSignOut?.Invoke();
                    return;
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
        }

        /// <summary>
        /// The Branch completion event is reported only after the server call succeeds and the
        /// success callback has run.
        /// </summary>
        async Task ActuallyScheduleOrder (Action OnSuccessDataload)
        {
            order.customerID = customerViewModel.getCustomerId();
            order.addressIndex = selectedAddressIndex;
            // Assigns the same list instance, not a copy, so the order shares orderGarments.
            order.GarmentInfo = orderGarments;            
            order.deliveryFee = metadataViewModel.getDeliveryFee();            
            order.isDelivery = true;
            await DataProviderApi.ScheduleNewOrder(order);
            OnSuccessDataload();

            Branch.GetInstance().UserCompletedAction("order_placed");
        }

        public new void Reset()
        {
            base.Reset();
        }

        // Update subtotal based on garments
        override public decimal getSubtotal()
        {
            // Sums count × price over garments with a positive count; a null count is skipped.
            // Example: 3 × 2.50 + 1 × 6 = 13.50.
            decimal subTotal = 0;
            foreach (GarmentInfo garment in orderGarments)
            {
                if (garment.count > 0)
                {
                    subTotal += Convert.ToDecimal((garment.count.Value * garment.price.Value));
                }
            }
            return subTotal;
        }

        override public decimal getTax()
        {
            // Unlike OrderViewModelV2, this returns the tax amount, not the rate. Example:
            // subtotal 13.50, no promo and fee 5 give 18.50 × rate.
            return Math.Max(getSubtotal() - getPromoDiscountAmount(getDeliveryFee()) + getDeliveryFee(), 0) * metadataViewModel.getTax();
        }

        // Return as currency
        public string getTaxPretty()
        {
            return string.Format("{0:C}", getTax());
        }

        // Note this doesn't include baggage fee
        override public decimal getOrderTotal()
        {
            decimal deliveryFee = getDeliveryFee();
            // Adds that tax amount to the pre-tax total floored at zero. Example: 18.50 plus 18.50
            // × rate.
            return Math.Max(getSubtotal() + deliveryFee - getPromoDiscountAmount(deliveryFee), 0) + getTax();
        }

        /// <summary>
        /// Zeroes every count, then copies counts from orderGarments by garment id. Garments
        /// missing from the price list are ignored.
        /// </summary>
        public void populateGarmentPriceList(ref List<GarmentInfo> garmentPrice)
        {
            if (garmentPrice == null){
                return;
            }           

            foreach (GarmentInfo garment in garmentPrice)
            {
                garment.count = 0;
            }

            foreach (GarmentInfo garment in orderGarments){
                GarmentInfo gInfo = garmentPrice.Find(g => g.id == garment.id);                
                if (gInfo != null){
                    gInfo.count = garment.count;
                }
            }
        }

        public decimal getDeliveryFee()
        {
            return metadataViewModel.getDeliveryFee();
        }

        /// <summary>
        /// Stores the redeemed credit on the order.
        /// </summary>
        public void setBranchCreditAmount(int branchCreditAmount)
        {
            order.branchCredit = branchCreditAmount;
        }

        /// <summary>
        /// Drops the applied promo, so getPromoDiscountAmount works on an order without one.
        /// </summary>
        public void removeAppliedPromo()
        {
            order.UsedPromo = null;
        }
    }
}
