/*
 * Builds the pickup dates, pickup time slots and dropoff dates shown in a picker, and turns a
 * chosen date string and slot index back into PickUpDate or DropOffDate. Slot bounds and window
 * length come from the delivery service times fetched in the constructor. SetPickUpDateTime() must
 * run first, because it fills timeSlots, which the pickup display and GetDropOffTimes read.
 * SetDsiplayDropOffDateTime reads PickUpDate, so a pickup is set before it. The setters raise
 * selected flags that DatesAreSelected checks, reporting the first missing date through the UI
 * delegate.
 */
using System;
using System.Collections.Generic;

namespace Hamper.Shared.ViewModels
{
    public class DateTimePickerViewModel : BaseViewModel
    {
        /// <summary>
        /// Start hour, end hour and window length in hours. Every slot computation steps by or
        /// takes a modulo of pickup_window_duration, so it must be nonzero.
        /// </summary>
        public Hamper.Core.Models.DeliveryServiceTime deliveryServiceTimes;

        private bool isPickUpDateSelected;
        private bool isDropOffDateSelected;
        /// <summary>
        /// Labels for every window of a full day, built by SetTimeSlots; null until
        /// SetPickUpDateTime() has run.
        /// </summary>
        private List<string> timeSlots;
        private List<string> pickUpDates;
        private List<string> dropOffDates;
        private List<string> pickUpTimes;
        private DateTime startDate;
        /// <summary>
        /// Count of windows still bookable today, cached by SetDisplayPickUpDateTime.
        /// </summary>
        private int timeSlotsLeft;
        private List<string> DailyTimes;

        public DateTime PickUpDate { get; set; }
        public DateTime DropOffDate { get; set; }
        public DateTime TodaysDate { get; set; }

        public DateTimePickerViewModel(UIHelpers.ViewModelUIDelegate uiDelegate)
            : base(uiDelegate)
        {
            this.deliveryServiceTimes = ServiceContainer.Resolve<MetadataViewModel>().GetDeliveryServiceTimes();

            DailyTimes = new List<string>
            {
                "\t8 AM - 9 AM",
                "\t9 AM - 10 AM",
                "\t10 AM - 11 AM",
                "\t11 AM - 12 PM",
                "\t12 PM - 1 PM",
                "\t1 PM - 2 PM",
                "\t2 PM - 3 PM",
                "\t3 PM - 4 PM",
                "\t4 PM - 5 PM",
                "\t5 PM - 6 PM",
                "\t6 PM - 7 PM",
                "\t7 PM - 8 PM",
            };
        }

        /// <summary>
        /// Slots must exist before the display step, which indexes into timeSlots.
        /// </summary>
        public void SetPickUpDateTime()
        {
            SetTimeSlots();
            SetDisplayPickUpDateTime();
        }

        public void SetPickUpDateTime_notCurrentDate(string date, int timeSlotValue)
        {
            // Each step of the slot index moves by one window length from pickup_start_hour, as in
            // the full list of time slots.
            double hoursToAdd = deliveryServiceTimes.pickup_start_hour + timeSlotValue * deliveryServiceTimes.pickup_window_duration;

            this.isPickUpDateSelected = true;
            // Example: start hour 8, window 2, slot 3 on "Tue Mar 5" gives 14:00 that day.
            this.PickUpDate = ToDate(date).AddHours(hoursToAdd);
        }

        /// <summary>
        /// Here the index counts only today's remaining slots. When any remain, it is shifted by
        /// the slots already past so it points into the full day. The shift uses the current clock,
        /// whatever date is passed.
        /// </summary>
        public void SetPickUpDateTime(string date, int timeSlotValue)
        {
            var remainingTimeSlots = GetTimeSlotsLeft();
            if (remainingTimeSlots > 0)
            {
                // Example: start 8, end 20, window 2 gives 6 slots in total; with 3 left, index 0
                // becomes 6 - 3 + 0 = 3.
                timeSlotValue = GetTotalNumSlotsRounded() - GetTimeSlotsLeft() + timeSlotValue;
            }

            var hoursToAdd = timeSlotValue * deliveryServiceTimes.pickup_window_duration;

            isPickUpDateSelected = true;
            var selectedDateTime = ToDate(date);
            selectedDateTime = selectedDateTime.AddHours(deliveryServiceTimes.pickup_start_hour);
            // Continuing the example, 8 + 3 * 2 = 14:00 on the chosen date.
            this.PickUpDate = selectedDateTime.AddHours(hoursToAdd);
        }

        public void SetDropOffDateTime(string date, int timeSlotValue)
        {
            // The same base and step as the pickup overloads; index 0 means pickup_start_hour on
            // the chosen date.
            double hoursToAdd = deliveryServiceTimes.pickup_start_hour + timeSlotValue * deliveryServiceTimes.pickup_window_duration;

            this.isDropOffDateSelected = true;
            this.DropOffDate = ToDate(date).AddHours(hoursToAdd);
        }

        /// <summary>
        /// The listed dates ("ddd MMM d") carry no year, so they are read in the current year; a
        /// weekday that does not fit it, as for January dates listed in late December, means the
        /// next year.
        /// </summary>
        private static DateTime ToDate(string date)
        {
            try
            {
                return Convert.ToDateTime(date);
            }
            catch (FormatException)
            {
                // If the next-year string also fails to parse, its FormatException propagates to
                // the caller.
                return Convert.ToDateTime(date + " " + (DateTime.Today.Year + 1));
            }
        }
       
        #region Set Pick Up Date and Time
        private void SetDisplayPickUpDateTime()
        {
            // Today at the pickup start hour, with minutes and seconds at zero.
            startDate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, deliveryServiceTimes.pickup_start_hour, 0, 0);

            // Six dates, tomorrow through six days ahead, in the same format ToDate parses back.
            pickUpDates = new List<string>
            {
                startDate.AddDays(1).ToString("ddd MMM d"),
                startDate.AddDays(2).ToString("ddd MMM d"),
                startDate.AddDays(3).ToString("ddd MMM d"),
                startDate.AddDays(4).ToString("ddd MMM d"),
                startDate.AddDays(5).ToString("ddd MMM d"),
                startDate.AddDays(6).ToString("ddd MMM d"),
            };

            timeSlotsLeft = GetTimeSlotsLeft();

            pickUpTimes = new List<string>();

            if (timeSlotsLeft > 0)
            {
                // With slots left today, today goes first, giving seven dates.
                pickUpDates.Insert(0, startDate.ToString("ddd MMM d"));

                // use the time slots left to determine the avaiable times to display
                for (int i = timeSlots.Count - timeSlotsLeft; i < timeSlots.Count; i++)
                {
                    pickUpTimes.Add(timeSlots[i]);
                }
            }
            else // if not time slots are left for today
            {
                // With no slots left today, a seventh date, seven days ahead, is appended instead,
                // so the list always has seven entries.
                startDate = startDate.AddDays(1);
                pickUpDates.Insert(pickUpDates.Count, startDate.AddDays(6).ToString("ddd MMM d"));
                // Assigns the same list object as timeSlots, so a change to one shows in the other
                // and in GetDropOffTimes.
                pickUpTimes = timeSlots;
            }
        }

        /// <summary>
        /// Lists six dates starting two days after the PickUpDate day. If PickUpDate was never set,
        /// its default value makes the list start on 3 January of year 1.
        /// </summary>
        public void SetDsiplayDropOffDateTime()
        {
            startDate = new DateTime(PickUpDate.Year, PickUpDate.Month, PickUpDate.Day, deliveryServiceTimes.pickup_start_hour, 0, 0).AddDays(2);

            dropOffDates = new List<string>
            {
                startDate.AddDays(0).ToString("ddd MMM d"),
                startDate.AddDays(1).ToString("ddd MMM d"),
                startDate.AddDays(2).ToString("ddd MMM d"),
                startDate.AddDays(3).ToString("ddd MMM d"),
                startDate.AddDays(4).ToString("ddd MMM d"),
                startDate.AddDays(5).ToString("ddd MMM d"),
            };
        }

        /// <summary>
        /// Returns the internal list itself, which stays null until SetPickUpDateTime() runs.
        /// </summary>
        public List<string> GetPickUpDates()
        {
            return pickUpDates;
        }

        public List<string> GetPickUpTimes()
        {
            return pickUpTimes;
        }
        #endregion
        #region Set Drop Off Date and Time
        /// <summary>
        /// Null until SetDsiplayDropOffDateTime runs.
        /// </summary>
        public List<string> GetDropOffDates()
        {
            return dropOffDates;
        }

        public List<string> GetDropOffTimes()
        {
            return timeSlots; // the time slots remain constant
        }
        #endregion
        #region Check and Set Properties
        /// <summary>
        /// Shows at most one dialog, checking pickup first, and returns nothing. The texts match
        /// the AddressSelectedStrings constants but are written as literals.
        /// </summary>
        public void DatesAreSelected()
        {
            if (!isPickUpDateSelected)
            {
                this.uiDelegate.ShowErrorDialogAction("Pickup Date", "Please select a date");
                return;
            }

            if (!isDropOffDateSelected)
            {
                this.uiDelegate.ShowErrorDialogAction("Dropoff Date", "Please select a date");
            }
        }
        #endregion
        #region Time Slot Methods
        /// <summary>
        /// Labels each window from the start hour while its start hour is before the end hour.
        /// Example: start 8, end 20, window 2 gives six labels, from "8 AM - 10 AM" to "6 PM - 8
        /// PM" in a US culture. The "t" pattern follows the current culture, and removing ":00"
        /// shortens whole hours.
        /// </summary>
        void SetTimeSlots()
        {
            // convert to 12 hour
            timeSlots = new List<string>();
            var initTime = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, deliveryServiceTimes.pickup_start_hour, 0, 0, 0);

            while (initTime.Hour < deliveryServiceTimes.pickup_end_hour)
            {
                timeSlots.Add(String.Format("\t{0} - {1}", initTime.ToString("t").Replace(":00", ""), initTime.AddHours(deliveryServiceTimes.pickup_window_duration).ToString("t").Replace(":00", "")));

                initTime = initTime.AddHours(deliveryServiceTimes.pickup_window_duration);
            }
        }

        /// <summary>
        /// After the end hour there are none, and before the start hour there are all of them.
        /// Otherwise the current hour gets a lead of at least two hours, is rounded up to a
        /// multiple of the window counted from midnight, and whole windows are counted until the
        /// rounded end. Example: hour 11, window 2, end 20 gives 13, rounded to 14, then windows
        /// ending at 16, 18 and 20, so 3.
        /// </summary>
        private int GetTimeSlotsLeft()
        {
            var time = DateTime.Now.Hour;
            if (time >= deliveryServiceTimes.pickup_end_hour)
                return 0;

            if (time < deliveryServiceTimes.pickup_start_hour)
                return GetTotalNumSlotsRounded();

            time += Math.Max(deliveryServiceTimes.pickup_window_duration, 2);

            while (time % deliveryServiceTimes.pickup_window_duration != 0)
            {
                time++;
            }

            var numSlots = 0;
            while (time + deliveryServiceTimes.pickup_window_duration <= GetRoundedEndTime())
            {
                time += deliveryServiceTimes.pickup_window_duration;
                numSlots++;
            }

            return numSlots;
        }
        
        /// <summary>
        /// Rounds the start hour up to a multiple of the window; an hour that reaches 25 restarts
        /// at 0.
        /// </summary>
        int GetRoundedStartTime()
        {
            if (deliveryServiceTimes == null) return 0;
            var startHour = deliveryServiceTimes.pickup_start_hour;
            while (startHour % deliveryServiceTimes.pickup_window_duration != 0)
            {
                startHour++;
                if (startHour == 25) startHour = 0;
            }
            return startHour;
        }

        /// <summary>
        /// Same rounding as GetRoundedStartTime, applied to the end hour.
        /// </summary>
        int GetRoundedEndTime()
        {
            if (deliveryServiceTimes == null) return 0;
            var endHour = deliveryServiceTimes.pickup_end_hour;
            while (endHour % deliveryServiceTimes.pickup_window_duration != 0)
            {
                endHour++;
                if (endHour == 25) endHour = 0;
            }
            return endHour;
        }

        /// <summary>
        /// Example: start 9, end 20, window 2 rounds to 10 and 20, giving 10 / 2 = 5 slots.
        /// </summary>
        int GetTotalNumSlotsRounded()
        {
            if (deliveryServiceTimes == null) return 0;
            var hourDiff = GetRoundedEndTime() - GetRoundedStartTime();
            // A rounded hour span that is not a whole number of windows is rounded up by one first.
            if (hourDiff % deliveryServiceTimes.pickup_window_duration != 0)
                return (hourDiff + 1) / deliveryServiceTimes.pickup_window_duration;
            return hourDiff / deliveryServiceTimes.pickup_window_duration;
        }
        #endregion
    }
}
