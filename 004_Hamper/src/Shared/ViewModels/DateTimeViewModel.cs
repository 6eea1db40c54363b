/*
 * Builds the dates and time windows a pickup or dropoff picker shows. Dates are midnight DateTime
 * values, and each window is an Hours item pairing a numeric start hour with a label. GetDateTime
 * loads hours and window length from the delivery service times, fills the full-day and first-day
 * time lists, then builds the date list. For dropoff, the dates depend on PickUpDate and the three
 * order flags, so those are set before calling it.
 */
using System;
using System.Collections.Generic;

namespace Hamper.Shared.ViewModels
{
    public class DateTimeViewModel : BaseViewModel
    {
        /// <summary>
        /// Defaults only: GetDateTime overwrites START_TIME, END_TIME and INTERVAL from the service
        /// times before building any list.
        /// </summary>
        private int START_TIME = 8; // 8am
        private int END_TIME = 20; // 8pm
        private double INTERVAL = 0.5; // 30 mins
        /// <summary>
        /// Lead time in hours before the first pickup window offered today.
        /// </summary>
        private int EARLIEST_PICKUP_HOUR = 2;
        private int EARLIEST_DROP_OFF_DAY = 2; // The earliest drop off happens two days later

        Core.Models.DeliveryServiceTime deliveryServiceTimes = ServiceContainer.Resolve<MetadataViewModel>().GetDeliveryServiceTimes();
        /// <summary>
        /// Becomes false when it is too late for a pickup today, which moves the pickup dates to
        /// start tomorrow.
        /// </summary>
        private bool isPickupBeforeStartHour = true;

        public DateTime PickUpDate { get; set; }
        public DateTime DropOffDate { get; set; }

        public bool orderHasComforters { get; set; }

        public bool orderQueenComforters { get; set; }

        public bool orderHasLeatherJackets { get; set; }

        public List<DateTime> DatesToDisplay;
        public List<Hours> todayTimes;
        public List<Hours> nextDayTimes;

        public void GetDateTime(bool isPickup)
        {
            START_TIME = deliveryServiceTimes.pickup_start_hour;
            END_TIME = deliveryServiceTimes.pickup_end_hour;
            INTERVAL = deliveryServiceTimes.pickup_window_duration;

            DatesToDisplay = new List<DateTime>();
            nextDayTimes = new List<Hours>();
            todayTimes = new List<Hours>();

            // To generate times for the entire day
            nextDayTimes = GenerateTimes(START_TIME);

            if (isPickup)
            {
                // Example: at 14:40 the hour is 14, so today's windows start at 14 + 2 + 1 = 17.
                double times = DateTime.Now.Hour + EARLIEST_PICKUP_HOUR + 1;
                if (times < START_TIME)
                {
                    todayTimes = nextDayTimes;
                    isPickupBeforeStartHour = true;
                }
                else if (times >= END_TIME)
                {
                    todayTimes = nextDayTimes;
                    // In the middle case below, this flag is left as an earlier call set it.
                    isPickupBeforeStartHour = false;
                }
                else
                {
                    todayTimes = GenerateTimes(times);
                }

                DatesToDisplay = GenerateDates(true);
            }
            else
            {
                DatesToDisplay = GenerateDates(false);
                // The first dropoff day always offers windows from 16:00 up to the end hour.
                todayTimes = GenerateTimes(16);
            }
        }

        /// <summary>
        /// Returns eight midnight dates: a first day plus the seven that follow. Pickup starts
        /// today, or tomorrow when too late. Dropoff starts one day after PickUpDate, two after a
        /// Saturday, and three whenever any bulky-item flag is set. Example: a Saturday pickup
        /// gives a Monday start, or Tuesday with comforters.
        /// </summary>
        private List<DateTime> GenerateDates(bool isPickup)
        {
            double startDate = 0;
            var pickupDate = DateTime.Now;

            if (isPickup)
            {
                if (isPickupBeforeStartHour == false)
                {
                    startDate = 1;
                }
            }
            else
            {
                if (PickUpDate.DayOfWeek == DayOfWeek.Saturday)
                {
                    startDate = 2;
                }
                else
                {
                    startDate = 1;
                }

                if (orderHasComforters || orderQueenComforters || orderHasLeatherJackets)
                {
                    startDate = 3;
                }

                pickupDate = PickUpDate;
            }
            var result = new List<DateTime>();
            var evalDate = new DateTime(pickupDate.Year, pickupDate.Month, pickupDate.Day, 0, 0, 0).AddDays(startDate);
            result.Add(evalDate);
            for (double j = 0; j < 7; j++)
                result.Add(evalDate.AddDays(j + 1));

            return result;

        }

        /// <summary>
        /// Adds windows from the given hour while a whole window still ends by END_TIME. Example:
        /// hour 17, end 20, interval 1 gives starts 17, 18 and 19. The label clock starts at the
        /// hour truncated to a whole number.
        /// </summary>
        private List<Hours> GenerateTimes(double hours)
        {
            var resultArray = new List<Hours>();

            var i = hours;
            var oTime = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, (int)i, 0, 0, 0);
            for (; i <= END_TIME - INTERVAL; i += INTERVAL)
            {
                resultArray.Add(new Hours()
                {
                    hours = i,
                    hoursToPresent = String.Format("\t{0} - {1}", oTime.ToString("t").Replace(":00", ""), oTime.AddHours(INTERVAL).ToString("t").Replace(":00", ""))
                });
                oTime = oTime.AddHours(INTERVAL);
            }
            return resultArray;
        }

        /// <summary>
        /// Pairs a window's numeric start hour with its tab-prefixed display label.
        /// </summary>
        public class Hours
        {
            public String hoursToPresent;
            public double hours;
        }
    }
}
