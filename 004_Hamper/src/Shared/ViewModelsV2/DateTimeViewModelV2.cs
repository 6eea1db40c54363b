/*
 * Builds the pickup and drop-off choices for a date picker: eight candidate dates, time slots for
 * the first date, and time slots for the other days. GetDateTime reads the open time, close time
 * and pickup window from MetadataViewModelV2, so delivery metadata must be selected there first.
 * It then fills DatesToDisplay, todayTimes and nextDayTimes. Slot times sit on the date of
 * DateTime.MinValue, as MilitaryToDateTime returns them, so only their times of day are compared.
 * For drop-off, PickUpDate and the three order flags must be set before the call.
 */
using Hamper.Client.Api;
using Hamper.Client.Exception;
using Hamper.Web.Models;
using System;
using System.Collections.Generic;
using Hamper.Shared.UIHelpers;

namespace Hamper.Shared.ViewModelsV2
{
    public class DateTimeViewModelV2
    {
        private ViewModelUIDelegate uiDelegate;
        private MetadataViewModelV2 metadataViewModel;

        private DateTime START_TIME;
        private DateTime END_TIME;
        /// <summary>
        /// Set when no pickup slot is left today; GenerateDates then starts the pickup dates at
        /// tomorrow.
        /// </summary>
        private Boolean isPickupAfterStartHour;

        public List<DateTime> DatesToDisplay;
        public List<Hours> todayTimes;
        public List<Hours> nextDayTimes;
        
        public DateTime PickUpDate { get; set; }
        public DateTime DropOffDate { get; set; }
        public Boolean orderHasComforters { get; set; }
        public Boolean orderQueenComforters { get; set; }
        public Boolean orderHasLeatherJackets { get; set; }

        /// <summary>
        /// Slot length in hours; GetDateTime overwrites it on each call.
        /// </summary>
        private double INTERVAL = 0.5; //In hours
        /// <summary>
        /// Lead time: a pickup today can start at the current hour plus this value plus one more
        /// hour.
        /// </summary>
        private int EARLIEST_PICKUP_HOUR = 2;
        /// <summary>
        /// Days after the pickup day at which drop-off dates start, unless the three-day case in
        /// GenerateDates applies.
        /// </summary>
        private int EARLIEST_DROP_OFF_DAY = 2;

        public DateTimeViewModelV2(ViewModelUIDelegate uiDelegate, MetadataViewModelV2 metadataViewModel)
        {
            this.uiDelegate = uiDelegate;
            this.metadataViewModel = metadataViewModel;
        }

        public void GetDateTime(Boolean isPickup)
        {
            START_TIME = this.metadataViewModel.getOpenTime();
            END_TIME = this.metadataViewModel.getCloseTime();
            // The pickup window replaces the 0.5 default. If the metadata has no window it is 0,
            // and the 0.5 default is used instead, so GenerateTimes always moves on.
            double pickupWindow = this.metadataViewModel.getPickupWindow();
            INTERVAL = pickupWindow > 0 ? pickupWindow : 0.5;

            DatesToDisplay = new List<DateTime>();
            nextDayTimes = new List<Hours>();
            todayTimes = new List<Hours>();

            nextDayTimes = GenerateTimes(START_TIME);

            if (isPickup)
            {
                //Calculate time array for today
                double timeToAdd = DateTime.Now.Hour + EARLIEST_PICKUP_HOUR + 1;

                // Example with open 8:00, close 18:00, a 1-hour window and the time now 10:15:
                // timeToAdd is 13, neither branch below fires, and today's slots start at 13:00,
                // 14:00, 15:00 and 16:00. At 3:00 timeToAdd is 6, below 8, so today gets every
                // slot. At 17:05 timeToAdd is 20, which reaches 18 + 1, so today is skipped.
                if (timeToAdd < START_TIME.Hour)
                {
                    //Times array is the nextDayTimes that have already been generated
                    todayTimes = nextDayTimes;
                } 
                else if (timeToAdd >= (END_TIME.Hour + INTERVAL))
                {
                    //Today is no longer an option to schedule a pickup
                    todayTimes = nextDayTimes;
                    this.isPickupAfterStartHour = true;
                } 
                else
                {
                    // Whole hours only: the current minutes play no part.
                    todayTimes = GenerateTimes(DateTime.MinValue.AddHours(timeToAdd));
                }

                //Calculate dates to show in the date picker
                DatesToDisplay = GenerateDates(true);
            } 
            else
            {
                
                //Calculate dates to show in the date picker
                DatesToDisplay = GenerateDates(false);

                //Calculate time array for today
                todayTimes = GenerateTimes(DateTime.MinValue.AddHours(16));
            }


            //If the time array is empty and dates is not empty remove the first date
            if (todayTimes.Count == 0 && DatesToDisplay.Count > 0)
            {
                // Without slots the first date cannot be used, which leaves seven dates. For
                // drop-off, todayTimes starts at 16:00, so with a close of 17:00 and a 1-hour
                // window no slot fits and the first date is removed.
                DatesToDisplay.RemoveAt(0);
            }
        }
       
        /// <summary>
        /// Returns eight midnights: the base day plus offset, then the seven days after it. Pickup
        /// is based on today, or tomorrow once isPickupAfterStartHour is set. Drop-off is based on
        /// PickUpDate plus 2, or plus 3 when any of the three order flags is set or pickup falls on
        /// a Friday, so a Friday pickup gives Monday first.
        /// </summary>
        private List<DateTime> GenerateDates(Boolean isPickup)
        {
            double offset = 0;
            DateTime dateTimeInUse = DateTime.Now;

            if (isPickup)
            {
                if (this.isPickupAfterStartHour)
                {
                    offset = 1;
                } 
                else
                {
                    offset = 0;
                }
            } 
            else
            {
                offset = EARLIEST_DROP_OFF_DAY;

                if (this.orderHasComforters || this.orderQueenComforters || this.orderHasLeatherJackets 
                    || this.PickUpDate.DayOfWeek == DayOfWeek.Friday)
                {
                    offset = 3;
                }

                dateTimeInUse = PickUpDate;
            }

            List<DateTime> dates = new List<DateTime>();
            dateTimeInUse = new DateTime(dateTimeInUse.Year, dateTimeInUse.Month, dateTimeInUse.Day, 0, 0, 0).AddDays(offset);

            dates.Add(dateTimeInUse);
            for (double i = 0; i < 7; i++)
            {
                dates.Add(dateTimeInUse.AddDays(i + 1));
            }

            return dates;
        }

        /// <summary>
        /// Adds one slot per INTERVAL from the given time while the slot start is before close
        /// minus INTERVAL. Example: open 8:00, close 18:00 and INTERVAL 1 give starts 8:00 through
        /// 16:00, nine slots. Labels use today's date and the short time pattern with ":00"
        /// removed, so in en-US a slot reads 8 AM - 9 AM.
        /// </summary>
        private List<Hours> GenerateTimes(DateTime time)
        {
            List<Hours> times = new List<Hours>();

            DateTime timeInLoop = time;
            DateTime timeToDisplay = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, timeInLoop.Hour, timeInLoop.Minute, 0, 0);
            while (DateTime.Compare(timeInLoop, END_TIME.AddHours(INTERVAL * -1)) < 0 )
            {
                //We can add this hour to array
                times.Add(new Hours {
                    time = timeInLoop,
                    hoursToPresent = string.Format("\t{0} - {1}", timeToDisplay.ToString("t").Replace(":00", ""), timeToDisplay.AddHours(INTERVAL).ToString("t").Replace(":00", ""))
                });
                timeToDisplay = timeToDisplay.AddHours(INTERVAL);
                timeInLoop = timeInLoop.AddHours(INTERVAL);
            }

            return times;
        }

        /// <summary>
        /// Slot entry: time is the start on the DateTime.MinValue date, and hoursToPresent is the
        /// tab-prefixed label.
        /// </summary>
        public class Hours
        {
            public string hoursToPresent;
            public DateTime time;
        }
    }
}
