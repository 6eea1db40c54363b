/*
 * Groups reference data that is passed around together: garment information, a list of zip codes,
 * debugging information and delivery service times. Each property only stores and returns a
 * reference, and nothing is created by default, so every member reads as null until it is
 * assigned. Changes made through a returned list or object are shared with this holder.
 */
using System.Collections.Generic;

namespace Hamper.Core.Models
{
    public class Metadata
    {
        private GarmentInfo _garmentInfo;

        public GarmentInfo garmentInfo 
        { 
            get 
            { 
                return _garmentInfo; 
            }
            set 
            { 
                _garmentInfo = value; 
            }
        }

        private List<string> _zipCodes;

        public List<string> zipCodes 
        { 
            get 
            { 
                return _zipCodes;
            } 
            set 
            { 
                _zipCodes = value;
            } 
        }

        private HamperDebuggingInfo _debuggingInfo;

        public HamperDebuggingInfo debuggingInfo
        {
            get
            {
                return _debuggingInfo;
            }
            set
            {
                _debuggingInfo = value;
            }
        }

        private DeliveryServiceTime _deliveryServiceTimes;

        public DeliveryServiceTime deliveryServiceTimes
        {
            get
            {
                return _deliveryServiceTimes;
            }
            set
            {
                _deliveryServiceTimes = value;
            }
        }
    }
}
