/*
 * Supplies garment prices, service zip codes and delivery times. Each is fetched from DataProvider
 * the first time it is asked for, and the cached Metadata is reused after that. When the backend
 * flag is off, it builds sample data locally on every call instead. ResetViewModel drops the cache
 * so that the next calls fetch again. The garment list is returned by reference, so counts that
 * callers set on it stay on the cached objects until Reset zeroes them. It is built with a null UI
 * delegate.
 */
using Hamper.Core.Comm;
using Hamper.Core.Lib;
using Hamper.Core.Models;
using Hamper.Core.Util.Exception;
using System.Collections.Generic;
using Hamper.Shared.GlobalConfigs;

namespace Hamper
{
    public class MetadataViewModel : BaseViewModel
    {
        //ICustomer objects are shared across all platforms -- refer to Shared Layer library
        Metadata hamper_metadata;

        public MetadataViewModel() : base(null)
        {
            this.hamper_metadata = new Metadata();
        }

        public void ResetViewModel()
        {
            this.hamper_metadata = new Metadata();
        }

        public List<Garment> GetGarmentPrices()
        {
			//test mode, return true immediately
			if (AppConfig.USE_DATAPROVIDER_BACKEND) 
			{
                // A fetch happens only when either level is missing, so after the first successful
                // fetch every caller gets the same list instance.
                if ((hamper_metadata.garmentInfo == null) || 
                    (hamper_metadata.garmentInfo.garments == null))
                {
					// ref lets the provider fill hamper_metadata in place or replace it.
					DataProvider.FetchGarmentPrices(ref hamper_metadata, null);
				}

                return hamper_metadata.garmentInfo.garments;
			}
			else
			{
				// Test mode builds a new list on each call, so counts set on an earlier list are
				// not carried over.
				hamper_metadata.garmentInfo = new GarmentInfo (true);
				return hamper_metadata.garmentInfo.garments = GetDummyGarmentList ();
            }
        }

        public void Reset()
        {
            // Zeroes counts on the cached garments, which are the same objects that any order
            // holding this list sees.
            if (hamper_metadata.garmentInfo != null)
            {
                foreach (Garment g in hamper_metadata.garmentInfo.garments)
                {
                    g.count = 0;
                }
            }
        }

        private List<Garment> GetDummyGarmentList()
        {
            var returnValue = new List<Garment>();
            // Gives ids 1 to 10, names "garment 0" to "garment 9" and prices 0.99 to 9.99; for
            // example, i = 3 yields id 4 priced 3.99.
            for (int i = 0; i < 10; i++)
            {
                var garment = new Garment()
                {
                    id = i + 1,
                    name = "garment " + i,
                    price = i + 0.99,
                    count = 0
                };
                returnValue.Add(garment);
            }
            return returnValue;
        }

        public List<string> GetZipCodes()
        {
            //test mode, return true immediately
            if (AppConfig.USE_DATAPROVIDER_BACKEND)
            {
                if (hamper_metadata.zipCodes == null)
                {
                    DataProvider.FetchZipCodes(ref hamper_metadata, null);
                }
                return hamper_metadata.zipCodes;
            }
            else
            {
                hamper_metadata.zipCodes = new List<string>();
                for(int i = 0; i < 5; i++)
                {
                    // Test mode yields the five codes "77040" to "77044".
                    hamper_metadata.zipCodes.Add("7704" + i);
                }
                return hamper_metadata.zipCodes;
            }
        }

        public DeliveryServiceTime GetDeliveryServiceTimes()
        {
            //test mode, return true immediately
            if (AppConfig.USE_DATAPROVIDER_BACKEND)
            {
                if (hamper_metadata.deliveryServiceTimes == null)
                {
                    DataProvider.FetchDeliveryServiceTimes(ref hamper_metadata, null);
                }
                return hamper_metadata.deliveryServiceTimes;
            }
            else
            {
                // Test mode returns a fresh default object and leaves the cache untouched.
                return new DeliveryServiceTime();
            }
        }
    }
}
