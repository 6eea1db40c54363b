/*
 * Holds delivery scheduling and pricing settings: pickup start and end hours, pickup window
 * duration, delivery fee and minimum delivery price. Every property is a plain pass-through with
 * no validation. Any int or double is stored as given, including negative values or an end hour
 * earlier than the start hour.
 */
using Hamper.Core.Util;
using Hamper.Core.Util.Validator;

using System.Timers;

namespace Hamper.Core.Models
{
    public class DeliveryServiceTime
    {
        private int _pickup_start_hour;

        public int pickup_start_hour
        {
            get
            {
                return _pickup_start_hour;
            }
            set
            {
                _pickup_start_hour = value;
            }
        }

        private int _pickup_end_hour;

        public int pickup_end_hour
        {
            get
            {
                return _pickup_end_hour;
            }
            set
            {
                _pickup_end_hour = value;
            }
        }

        private int _pickup_window_duration;

        public int pickup_window_duration
        {
            get
            {
                return _pickup_window_duration;
            }
            set
            {
                _pickup_window_duration = value;
            }
        }

        /// <summary>
        /// Stored as double, so the fee and the minimum price carry binary floating-point rounding
        /// into any arithmetic done on them.
        /// </summary>
        private double _delivery_fee;

        public double delivery_fee
        {
            get
            {
                return _delivery_fee;
            }
            set
            {
                _delivery_fee = value;
            }
        }

        private double _minimum_delivery_price;

        public double minimum_delivery_price
        {
            get
            {
                return _minimum_delivery_price;
            }
            set
            {
                _minimum_delivery_price = value;
            }
        }
    }
}
