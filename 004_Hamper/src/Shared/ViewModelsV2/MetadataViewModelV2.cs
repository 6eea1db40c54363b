/*
 * Fetches delivery metadata for a home zip code and an office zip code, and picks one as the
 * selection that the pricing and schedule getters read. lastUsedAddressIdx decides: 1 takes home,
 * 2 takes office, and any other value takes home, then office, then a fetch with a fixed default
 * code. Fetch failures are reported through callbacks and leave null rather than throwing. As a
 * result, most getters throw InvalidOperationException until a selection exists, while
 * getMinimumDeliveryFee returns 0 instead. Times come as hhmm integers and are turned into times
 * of day on DateTime.MinValue.
 */
using Hamper.Client.Api;
using Hamper.Client.Exception;
using Hamper.Shared.UIHelpers;
using Hamper.Web.Models;
using System;
using System.Threading.Tasks;

namespace Hamper.Shared.ViewModelsV2
{
    public class MetadataViewModelV2
    {
        private DeliveryMetadata homeDeliveryMetadata, officeDeliveryMetadata, selectedDeliveryMetadata;
        private ViewModelUIDelegate uiDelegate;
        /// <summary>
        /// Starts at 0, which means no address choice and the fallback order in
        /// updateSelectedDeliveryAddress.
        /// </summary>
        private int lastUsedAddressIdx;

        public MetadataViewModelV2(ViewModelUIDelegate uiDelegate)
        {
            homeDeliveryMetadata = null;
            officeDeliveryMetadata = null;
            selectedDeliveryMetadata = null;

            this.uiDelegate = uiDelegate;

            lastUsedAddressIdx = 0; 
            // by default, it's this. and we don't know what addresses have been picked up 
            // on where. it will change soon; it's here to be safe
        }

        /// <summary>
        /// OnSuccess runs even when the fetch failed, after OnErrorDataLoad, because failures yield
        /// null rather than throwing. A null zip code clears the home metadata without any
        /// callback.
        /// </summary>
        public async void GetHomeDeliveryMetadata(string homeZipCode, Action OnSuccess, Action<string, string> OnErrorDataLoad)
        {
            homeDeliveryMetadata = await GetDeliveryMetadata(homeZipCode, OnErrorDataLoad);
            updateSelectedDeliveryAddress();

            if (OnSuccess != null)
            {
                OnSuccess();
            }
        }

        /// <summary>
        /// Same as the home variant, but fills the office metadata.
        /// </summary>
        public async void GetOfficeDeliveryMetadata(string officeZipCode, Action OnSuccess, Action<string, string> OnErrorDataLoad)
        {
            officeDeliveryMetadata = await GetDeliveryMetadata(officeZipCode, OnErrorDataLoad);
            updateSelectedDeliveryAddress();

            if (OnSuccess != null)
            {
                OnSuccess();
            }
        }

        /// <summary>
        /// Returns null for a null code, without a callback, or on any failure. A 400 passes the
        /// response body, with quotes stripped, as the first argument and null as the second. A 401
        /// signs out with no callback. Timeouts and request errors report "Request Timed Out".
        /// </summary>
        private async Task<DeliveryMetadata> GetDeliveryMetadata(String customerZipCode, Action<String, String> OnErrorDataLoad)
        {
            try
            {
                if (customerZipCode == null)
                {
                    return null;
                }

                return await DataProviderApi.FetchDeliveryMetadata(customerZipCode);
            }
            catch (HamperWebException hwe)
            {
                var hStatusCode = hwe.HttpResponse.StatusCode;
                if (hStatusCode == System.Net.HttpStatusCode.BadRequest)
                {
                    if (OnErrorDataLoad != null)
                    {
                        OnErrorDataLoad(
                            hwe.HttpResponse.Content.ReadAsStringAsync().Result.Replace("\"", ""),
                            null);
                    }
                }
                else if (hStatusCode == System.Net.HttpStatusCode.Unauthorized)
                {
                    this.uiDelegate.OnUnauthorizedSignOut?.Invoke();
                }
                else if (OnErrorDataLoad != null)
                {
                    OnErrorDataLoad("Fetching Delivery Info", "Something went wrong. Please try again later.");
                }
            }
            catch (TaskCanceledException)
            {
                if (OnErrorDataLoad != null)
                {
                    OnErrorDataLoad("Fetching Delivery Info", "Request Timed Out");
                }
            }
            catch (System.Net.Http.HttpRequestException)
            {
                if (OnErrorDataLoad != null)
                {
                    OnErrorDataLoad("Fetching Delivery Info", "Request Timed Out");
                }
            }
            catch (Exception)
            {
                if (OnErrorDataLoad != null)
                {
                    OnErrorDataLoad("Fetching Delivery Info", "Something went wrong. Please try again later.");
                }
            }

            return null;
        }

        public void setLastUsedAddressIndex(int index)
        {
            // Skips only an unchanged positive index. An index of 0 or below always reruns the
            // selection, so the fallback can pick up metadata that arrived in the meantime.
            if (lastUsedAddressIdx == index && index > 0)
            {
                return;
            }

            lastUsedAddressIdx = index;
            updateSelectedDeliveryAddress();
        }


        /// <summary>
        /// Because this is async void, when the default fetch runs the call returns before it
        /// finishes, and the selection stays null until then.
        /// </summary>
        public async void updateSelectedDeliveryAddress()
        {
            // An explicit choice is kept even when that metadata is still null; no fallback runs
            // for it.
            if (lastUsedAddressIdx == 1)
            {
                selectedDeliveryMetadata = homeDeliveryMetadata;
                return;
            } 
            else if (lastUsedAddressIdx == 2)
            {
                selectedDeliveryMetadata = officeDeliveryMetadata;
                return;
            }

            selectedDeliveryMetadata = homeDeliveryMetadata == null ? officeDeliveryMetadata : homeDeliveryMetadata;

            // this is for weird yet sure to happen case
            // where user adds a garment and kills the app before
            // address check.
            if (selectedDeliveryMetadata != null)
            {
                return;
            }

            // if metadata is still null, give the default
            // notice this uses 77003.
            try
            {
                // The default only stands in while nothing is selected: it is not kept as the
                // home metadata and the index stays, so home or office metadata that arrives
                // later is selected as usual. A failed fetch leaves the selection null.
                DeliveryMetadata defaultDeliveryMetadata = await GetDeliveryMetadata("77003", null);
                selectedDeliveryMetadata = selectedDeliveryMetadata ?? defaultDeliveryMetadata;
            }
            catch (Exception)
            {
                // something went wrong. don't loop.
            }
        }

        public decimal getTax()
        {
            if (selectedDeliveryMetadata == null)
            {
                throw new InvalidOperationException("delivery metadata needs to be fetched");
            }

            return Convert.ToDecimal(selectedDeliveryMetadata.Tax);
        }

        public String getTaxPretty()
        {
            if (selectedDeliveryMetadata == null)
            {
                throw new InvalidOperationException("delivery metadata needs to be fetched");
            }

            // The 00% pattern multiplies by 100 and pads to two digits: 0.0825 shows 08% and 0.1
            // shows 10%.
            return String.Format("{0:00%}", this.getTax());
        }

        public decimal getDeliveryFee()
        {
            if (selectedDeliveryMetadata == null)
            {
                throw new InvalidOperationException("delivery metadata needs to be fetched");
            }

            return selectedDeliveryMetadata.DeliveryFee;
        }

        public String getDeliveryFeePretty()
        {
            if (selectedDeliveryMetadata == null)
            {
                throw new InvalidOperationException("delivery metadata needs to be fetched");
            }

            // Uses the currency pattern of the current culture; for example, 5 shows as $5.00 in
            // en-US.
            return String.Format("{0:C}", this.getDeliveryFee());
        }

        public DateTime getOpenTime()
        {
            if (selectedDeliveryMetadata == null)
            {
                throw new InvalidOperationException("delivery metadata needs to be fetched");
            }

            if (selectedDeliveryMetadata.OpenTime == null)
            {
                // so it won't show up anyways
                return DateTime.MinValue;
            }

            return MilitaryToDateTime(selectedDeliveryMetadata.OpenTime.Value);
        }

        public DateTime getCloseTime()
        {
            if (selectedDeliveryMetadata == null)
            {
                throw new InvalidOperationException("delivery metadata needs to be fetched");
            }

            if (selectedDeliveryMetadata.CloseTime == null)
            {
                return DateTime.MinValue;
            }

            return MilitaryToDateTime(selectedDeliveryMetadata.CloseTime.Value);
        }

        public double getPickupWindow()
        {
            if (selectedDeliveryMetadata == null)
            {
                throw new InvalidOperationException("delivery metadata needs to be fetched");
            }

            // A missing window returns 0, which GetDateTime in DateTimeViewModelV2 replaces with
            // its 0.5-hour default.
            if (selectedDeliveryMetadata.PickupWindow == null)
            {
                return 0;
            }

            return selectedDeliveryMetadata.PickupWindow.Value;
        }

        public double getMinimumDeliveryFee()
        {
            if (selectedDeliveryMetadata == null)
            {
                return 0;
            }

            if (selectedDeliveryMetadata.MinimumDeliveryFee == null)
            {
                return 0;
            }

            return selectedDeliveryMetadata.MinimumDeliveryFee.Value;
        }

        /// <summary>
        /// Splits an hhmm integer: 1730 gives hour 17 and minute 30, and 930 gives 9:30. The result
        /// is that time on DateTime.MinValue's date, so values compare by time of day only. Minutes
        /// of 60 or more roll into the next hour, as AddMinutes carries them.
        /// </summary>
        public static DateTime MilitaryToDateTime(int Military)
        {
            int hourInMil = Military/100;
            int minuteInMil = Military - (hourInMil * 100);

            DateTime d = DateTime.MinValue;
            d = d.AddHours(hourInMil);
            d = d.AddMinutes(minuteInMil);


            return d;
        }
    }
}
