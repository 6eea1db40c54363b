/*
 * Keeps the order being built and the garment catalog for the order screens, and leaves the total,
 * tax and subtotal to subclasses. GetGarmentPrices loads prices once per instance into two static
 * lists, laundry and dry cleaning, that every instance shares. The getPopulated methods copy the
 * order's garment counts into those lists. addGarmentInOrder and removeGarmentInOrder keep
 * orderGarments, each garment's count and the running garmentCount in step, and set flags that
 * report whether the last add was one of a few specially handled garments. Dates, address,
 * instructions, promo and payment are read and written directly on the Order, and Reset starts
 * over.
 */
using Hamper.Client.Api;
using Hamper.Client.Exception;
using Hamper.CoreV2.Enum;
using Hamper.Shared.GlobalConfigs;
using Hamper.Shared.UIHelpers;
using Hamper.Web.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Hamper.Shared.ViewModelsV2
{
    public abstract class IOrderViewModel
    {
        protected ViewModelUIDelegate uiDelegate;
        protected CustomerViewModelV2 customerViewModel;
        protected MetadataViewModelV2 metadataViewModel;
        protected Order order;
        protected HamperStripeCard stripeCard;

        /// <summary>
        /// Garments added in this session, one entry per id, each carrying its own count.
        /// </summary>
        protected List<GarmentInfo> orderGarments;
        /// <summary>
        /// Running total of garment units, changed by add, by remove and by both getPopulated
        /// methods.
        /// </summary>
        protected int garmentCount;

        protected int selectedAddressIndex;

        /// <summary>
        /// The t specifier prints only the first letter of the AM/PM designator.
        /// </summary>
        protected static string dateDisplayFormat = "ddd MMM d, hhh:mm t";
        /// <summary>
        /// This flag is per instance while the price lists below are static, so each instance
        /// fetches once and replaces the lists for all instances.
        /// </summary>
        private bool garmentPricesNeedRefresh;
        protected static List<GarmentInfo> garmentPricesLaundry = new List<GarmentInfo>();
        protected static List<GarmentInfo> garmentPricesDryCleaning = new List<GarmentInfo>();
        /// <summary>
        /// Reflects only the last add, because every add or remove call clears both flags first.
        /// </summary>
        private bool previouslyAddedComforter;
        private bool previouslyAddedLeatherPants;


        public IOrderViewModel(ViewModelUIDelegate uiDelegate, CustomerViewModelV2 customerViewModel, MetadataViewModelV2 metadataViewModel)
        {
            this.uiDelegate = uiDelegate;
            this.customerViewModel = customerViewModel;
            this.metadataViewModel = metadataViewModel;

            order = new Order();
            stripeCard = new HamperStripeCard(false);

            orderGarments = new List<GarmentInfo>();

            // no address is selected by default
            selectedAddressIndex = -1;

            garmentPricesNeedRefresh = true;
            garmentCount = 0;
            previouslyAddedComforter = false;
            previouslyAddedLeatherPants = false;
        }

        /// <summary>
        /// Because this is async void, the caller cannot await it and learns the outcome only
        /// through the callbacks. A 401 signs out and skips OnErrorDataLoad; any other failure
        /// reports the same message. When prices are cached, OnSuccessDataLoad runs without a
        /// fetch. An exception thrown by OnSuccessDataLoad lands in the final catch and reaches
        /// OnErrorDataLoad.
        /// </summary>
        public async void GetGarmentPrices(Action OnSuccessDataLoad, Action<string> OnErrorDataLoad) 
        {
            try
            {
                if (garmentPricesNeedRefresh)
                {
                    var garmentPricesAll = await DataProviderApi.FetchGarmentPrices();

                    // The split uses isLaundryGarment, so every fetched garment lands in exactly
                    // one of the two lists.
                    garmentPricesLaundry = garmentPricesAll.FindAll(delegate (GarmentInfo g) { return isLaundryGarment(g.id); });
                    garmentPricesDryCleaning = garmentPricesAll.FindAll(delegate (GarmentInfo g) { return !isLaundryGarment(g.id); });
                    // Cleared only after both lists are set, so a fetch that throws is tried again
                    // on the next call.
                    garmentPricesNeedRefresh = false;
                }

                if (OnSuccessDataLoad != null)
                {
                    OnSuccessDataLoad();
                }
            }
            catch (HamperWebException hwe)
            {
                var hStatusCode = hwe.HttpResponse.StatusCode;
                if (hStatusCode == System.Net.HttpStatusCode.Unauthorized)
                {
                    this.uiDelegate.OnUnauthorizedSignOut?.Invoke();
                }
                else
                {
                    if (OnErrorDataLoad != null)
                    {
                        OnErrorDataLoad("Oops, something went wrong");
                    }
                }
            }
            catch (TaskCanceledException)
            {
                if (OnErrorDataLoad != null)
                {
                    OnErrorDataLoad("Oops, something went wrong");
                }
            }
            catch (System.Net.Http.HttpRequestException)
            {
                if (OnErrorDataLoad != null)
                {
                    OnErrorDataLoad("Oops, something went wrong");
                }
            }
            catch (Exception)
            {
                if (OnErrorDataLoad != null)
                {
                    OnErrorDataLoad("Oops, something went wrong");
                }
            }
        }

        /// <summary>
        /// Starts a new order. The refresh flag makes the next GetGarmentPrices fetch again; until
        /// then the static price lists keep their entries.
        /// </summary>
        public void Reset()
        {
            order = new Order();

            orderGarments = new List<GarmentInfo>();
            previouslyAddedLeatherPants = false;

            selectedAddressIndex = -1;


            garmentPricesNeedRefresh = true;
            garmentCount = 0;
            previouslyAddedComforter = false;
            previouslyAddedLeatherPants = false;
        }

        public GarmentInfo getDryCleaningGarment(int garmentAt)
        {
            return garmentPricesDryCleaning[garmentAt];
        }

        public GarmentInfo getLaundryGarment(int garmentAt)
        {
            return garmentPricesLaundry[garmentAt];
        }


        public bool hasPaid()
        {
            return this.order.hasPaid;
        }

        public int getAddressIndex()
        {
            // Value throws InvalidOperationException when the order has no address index.
            return order.addressIndex.Value;
        }

        public String getOrderInstructions()
        {
            return order.instructions;
        }

        public int getOrderID()
        {
            return order.orderID;
        }

        public Enums.OrderStatus getOrderStatusAsEnum()
        {
            // A plain cast: a status id with no matching enum member passes through unchecked.
            return (Enums.OrderStatus) order.statusID;
        }

        public async void updateOrderAsPaid()
        {
            order.hasPaid = true;
        }

        public bool isOrderCancellable()
        {
            // Cancellable until two hours before the pickup, as the older CanCancelOrder.
            // Example: with pickup at 3:00 PM, this is true up to 1:00 PM and false after.
            return order.pickup_date.AddHours(-2) >= DateTime.Now;
        }

        public bool didApplyPromo() 
        {
            return order.UsedPromo != null;
        }


        public bool isOrderGarmentEmpty()
        {
            return this.garmentCount == 0;
        }


        public bool didSkip()
        {
            return this.order.didSkip;
        }

        public bool setDidSkip(bool didSkip)
        {
            this.order.didSkip = didSkip;

            return this.order.didSkip;
        }

        public void setSpecialInstructions(String specialInstructions)
        {
            order.instructions = specialInstructions;
        }

        public void setAddressIndex(int addressIndex)
        {
            this.selectedAddressIndex = addressIndex;
        }

        public bool isAddressSelected()
        {
            return this.selectedAddressIndex >= 0;
        }

        public int getSelectedAddressIndex()
        {
            return this.selectedAddressIndex;
        }


        public bool isPickupDateSelected()
        {
            // An unset DateTime is the default, year 1, so a date that was never set reads as not
            // selected.
            return this.order.pickup_date.Year != 1;
        }

        public bool isDropoffDateSelected()
        {
            return this.order.dropoff_date.Year != 1;
        }


        public void setPickupDate(DateTime pickupDate)
        {
            this.order.pickup_date = pickupDate;
        }

        public void setDropoffDate(DateTime dropoffDate)
        {
            this.order.dropoff_date = dropoffDate;
        }

        public String getPickupDatePretty()
        {
            if (!isPickupDateSelected())
            {
                return "";
            }

            return order.pickup_date.ToString(dateDisplayFormat);
        }

        public String getDropOffDatePretty()
        {
            if (!isDropoffDateSelected())
            {
                return "";
            }

            return order.dropoff_date.ToString(dateDisplayFormat);
        }

        public abstract decimal getOrderTotal();

        public abstract decimal getTax();

        public abstract decimal getSubtotal();

        public String getAppliedPromoString()
        {
            if (order.UsedPromo == null)
            {
                return "";
            }


            if (order.UsedPromo.Promo == null)
            {
                return "";
            }

            return order.UsedPromo.Promo.code;
        }

        /// <summary>
        /// Example: a percentage promo of 10 gives "10% Discount Applied!", and a fixed promo of 10
        /// gives "$10 Discount Applied!".
        /// </summary>
        public String getPromoPretty()
        {
            String retVal = "";

            if (order.UsedPromo.Promo.is_percentage.Value)
            {
                retVal += (order.UsedPromo.Promo.discount_amount + "%");
            }
            else
            {
                retVal += ("$" + order.UsedPromo.Promo.discount_amount);
            }

            retVal += " Discount Applied!";

            return retVal;
        }

        /// <summary>
        /// With no promo, this returns the branch credit, truncated to a whole number by
        /// getBranchCreditApplied. A percentage promo applies to subtotal plus delivery fee:
        /// subtotal 40, fee 5 and a 10 percent promo give 45 × 0.10 = 4.5. A fixed promo returns
        /// its amount whatever the totals are.
        /// </summary>
        public decimal getPromoDiscountAmount(decimal deliveryFee)
        {
            if (order.UsedPromo == null)
            {
                return getBranchCreditApplied();
            }

            if (order.UsedPromo.Promo == null)
            {
                return getBranchCreditApplied();
            }

            if (order.UsedPromo.Promo.is_percentage.Value)
            {
                // percentage of (subtotal + deliveryFee)
                return (this.getSubtotal() + deliveryFee) * (Convert.ToDecimal(order.UsedPromo.Promo.discount_amount)/ (new decimal(100)));
            }
            
            return Convert.ToDecimal(order.UsedPromo.Promo.discount_amount);
        }

        public bool isUsingBranchCredit()
        {
            // Matches the fallback in getPromoDiscountAmount: credit counts only when no promo
            // with a Promo object is attached.
            return (order.UsedPromo == null || order.UsedPromo.Promo == null) && order.branchCredit > 0;
        }


        /// <summary>
        /// Sets every count in the shared dry-cleaning list to zero, then copies each matching
        /// order garment's count onto it; garments that belong to the other list are skipped.
        /// garmentCount is added to here, not reset. The returned list is the static one, so its
        /// counts are seen by all instances.
        /// </summary>
        public List<GarmentInfo> getPopulatedGarmentPriceDryCleaningList()
        {
            if (garmentPricesDryCleaning == null)
            {
                throw new InvalidOperationException("garment prices haven't been fetched. call GetGarmentPrices() prior to getting garment prices");
            }

            // zero initial
            foreach (GarmentInfo gi in garmentPricesDryCleaning)
            {
                gi.count = 0;
            }

            foreach (GarmentInfo garment in order.GarmentInfo)
            {
                GarmentInfo inDryCleaning = garmentPricesDryCleaning.Find(delegate (GarmentInfo g)
                {
                    return g.id == garment.id;
                });

                if (inDryCleaning != null)
                {
                    this.garmentCount += garment.count.Value;

                    inDryCleaning.count = garment.count;
                }
            }

            return garmentPricesDryCleaning;
        }

        /// <summary>
        /// Same steps as the dry-cleaning version, applied to the laundry list.
        /// </summary>
        public List<GarmentInfo> getPopulatedGarmentPriceLaundryList()
        {
            if (garmentPricesLaundry == null)
            {
                throw new InvalidOperationException("garment prices haven't been fetched. call GetGarmentPrices() prior to getting garment prices");
            }

            // zero initial
            foreach (GarmentInfo gi in garmentPricesLaundry)
            {
                gi.count = 0;
            }

            foreach (GarmentInfo garment in order.GarmentInfo)
            {
                GarmentInfo inLaundry = garmentPricesLaundry.Find(delegate (GarmentInfo g)
                {
                    return g.id == garment.id;
                });

                if (inLaundry != null)
                {
                    this.garmentCount += garment.count.Value;

                    inLaundry.count = garment.count;
                }
            }

            return garmentPricesLaundry;
        }

        /// <summary>
        /// Matches by id, not by reference. For an id already in orderGarments, the stored entry is
        /// incremented, and so is the passed object when it is a different instance, so both show
        /// the new count. For a new id, the passed object is stamped with the order's id and stored
        /// itself, so later calls with that object find the same entry.
        /// </summary>
        public bool addGarmentInOrder(ref GarmentInfo garment)
        {
            this.previouslyAddedComforter = false;
            this.previouslyAddedLeatherPants = false;

            if (garment == null)
            {
                return false;
            }

            foreach (GarmentInfo g in orderGarments)
            {
                if (g.id == garment.id)
                {
                    this.garmentCount++;
                    g.count = g.count + 1;

                    if (g != garment)
                    {
                        garment.count = garment.count + 1;
                    }

                    return true;
                }
            }

            this.garmentCount++;

            garment.count = garment.count + 1;
            garment.orderID = order.orderID;


            orderGarments.Add(garment);

            // Only the first add of an id can set a flag. Which ids count depends on
            // IsOnReleaseServer: the first three apply on the release server, the last two
            // elsewhere.
            switch (garment.id)
            {
                // queen
                case 25:
                    this.previouslyAddedComforter = AppConfig.IsOnReleaseServer();
                    break;
                // king
                case 26:
                    this.previouslyAddedComforter = AppConfig.IsOnReleaseServer();
                    break;
                // leather pants
                case 34:
                    this.previouslyAddedLeatherPants = AppConfig.IsOnReleaseServer();
                    break;

                // queen
                case 46:
                    this.previouslyAddedComforter = !AppConfig.IsOnReleaseServer();
                    break;
                // king
                case 47:
                    this.previouslyAddedComforter = !AppConfig.IsOnReleaseServer();
                    break;
            }

            return true;
        }

        /// <summary>
        /// Returns false for null, for a count of zero or less, or for an id not in orderGarments.
        /// At a stored count of one or less, the entry is dropped and the passed count is set to 0.
        /// Otherwise the stored entry, and a distinct passed object, each lose one.
        /// </summary>
        public bool removeGarmentInOrder(ref GarmentInfo garment)
        {
            this.previouslyAddedComforter = false;
            this.previouslyAddedLeatherPants = false;

            if (garment == null)
            {
                return false;
            }

            if (garment.count <= 0)
            {
                return false;
            }

            foreach (GarmentInfo g in orderGarments)
            {
                if (g.id == garment.id)
                {
                    this.garmentCount--;

                    if (g.count <= 1)
                    {
                        // Returning right after Remove keeps the foreach from continuing over the
                        // changed list.
                        this.orderGarments.Remove(g);
                        garment.count = 0;
                    }
                    else
                    {
                        g.count = g.count - 1;

                        if (g != garment)
                        {
                            garment.count = garment.count - 1;
                        }
                    }


                    return true;
                }
            }

            return false;
        }

        public void resetGarmentCount()
        {
            this.garmentCount = 0;
        }

        public int getGarmentCount()
        {
            return this.garmentCount;
        }

        public bool didPreviouslyAddComforter()
        {
            return this.previouslyAddedComforter;
        }

        /// <summary>
        /// The only way to change this flag other than the add and remove calls.
        /// </summary>
        public void SetDidPreviouslyAddComforter(bool didAddComforters)
        {
            this.previouslyAddedComforter = didAddComforters;
        }

        public bool didPreviouslyAddedLeatherPants()
        {
            return this.previouslyAddedLeatherPants;
        }


        public bool hasWashNFold()
        {
            return order.hasWashNFold;
        }

        public void setWashNFold(bool washNFoldRequested)
        {
            order.hasWashNFold = washNFoldRequested;
        }

        /// <summary>
        /// Laundry is a fixed pair of ids that differs between the release server and other
        /// servers; every other id counts as dry cleaning.
        /// </summary>
        public bool isLaundryGarment(int garmentId)
        {
            if (AppConfig.IsOnReleaseServer())
            {
                return (garmentId == 37 || garmentId == 38);
            }
            else
            {
                return (garmentId == 53 || garmentId == 54);
            }
        }

        /// <summary>
        /// The cast to int drops any fractional part of the credit.
        /// </summary>
        public int getBranchCreditApplied()
        {
            return (int) order.branchCredit;
        }
    }
}
