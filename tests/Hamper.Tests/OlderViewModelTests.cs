/*
 * Exercises the older view models over the packet-based DataProvider against the in-process
 * server. The constructor routes every UI callback into said, so tests assert on dialogs in the
 * order shown. It also registers this test's CustomerViewModel and a new MetadataViewModel in the
 * static ServiceContainer. SignedIn makes, verifies and logs in a new account through
 * CreateAccountViewModel and the shared CustomerViewModel, and Stored reads the server's record
 * back. The last group sets totals, cancel times and pickup hours directly, forcing the local time
 * zone where the clock matters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Hamper.Core.Comm;
using Hamper.Core.Models;
using Hamper.Shared.UIHelpers;
using Hamper.Shared.ViewModels;
using Xunit;
using Db = Hamper.Web.Models;

namespace Hamper.Tests
{
    /// <summary>
    /// 004's older view models over 001's DataProvider (HPacket), against the server stand-in, with
    /// CustomerViewModel and MetadataViewModel registered as their caller does.
    /// </summary>
    [Collection("server")]
    public class OlderViewModelTests
    {
        /// <summary>
        /// Static, so the number, and each email built from it, keeps rising across the instances
        /// xUnit creates, one per test.
        /// </summary>
        private static int count;
        private readonly ServerFixture server;
        /// <summary>
        /// Records every dialog in order: "title: message" for errors, "success" and "logged in"
        /// otherwise.
        /// </summary>
        private readonly List<string> said = new List<string>();
        private readonly ViewModelUIDelegate ui;
        private readonly CustomerViewModel account;

        public OlderViewModelTests(ServerFixture server)
        {
            this.server = server;
            ui = new ViewModelUIDelegate
            {
                ShowErrorDialogAction = (title, message) => said.Add(title + ": " + message),
                ShowErrorDialogActionCreateAccount = (title, message) => said.Add(title + ": " + message),
                ShowSuccessDialogAction = () => said.Add("success"),
                OnSuccessLoginAction = () => said.Add("logged in"),
            };
            account = new CustomerViewModel(ui);
            // Registered per test instance, so each test replaces the previous test's entries;
            // this factory hands back the same account object each time.
            ServiceContainer.Register(() => account);
            ServiceContainer.Register(() => new MetadataViewModel());
        }

        /// <summary>Signs up through CreateAccountViewModel, then verifies with the mailed code and logs in.</summary>
        private string SignedIn()
        {
            // The counter makes each call's email new, so sign-up never meets an existing account.
            string email = "oldvm" + ++count + "@mail.example";
            var signUp = new CreateAccountViewModel(ui);
            signUp.HomeAddress("1 Main St", "77003", "");
            Assert.True(signUp.AddCustomerToDB("Ann", "Lee", "(713) 555-0101", email, "pw", false));
            // Logging in before verifying fails but fills verifyCustomer with the email.
            Assert.False(account.ValidateLogin(email, "pw"));
            Assert.Equal(email, account.verifyCustomer.email);
            // With the mailed code the account is verified and logged in, which sets the customer
            // ID.
            Assert.True(account.VerifyCustomerCode(server.MailedCode(signUp.customer.customerID, "verify"), email, "pw"));
            Assert.Equal(signUp.customer.customerID, account.getCustomerID());
            return email;
        }

        /// <summary>
        /// Returns Store.Copy of the stored record, taken while Gate is held so the server is not
        /// changing it meanwhile.
        /// </summary>
        private Db.Customer Stored(string email)
        {
            lock (server.Store.Gate)
            {
                return HamperServer.Store.Copy(server.Store.ByEmail(email));
            }
        }

        [Fact]
        public void SignUpVerifyAndLogIn()
        {
            string email = SignedIn();
            Db.Customer c = Stored(email);
            // The store keeps the phone as digits while the view model shows it formatted, as the
            // next line checks.
            Assert.Equal((true, "Ann", "7135550101", "1 Main St"), (c.verified, c.first_name, c.phone_number, c.street_address_1));
            Assert.Equal(("Ann Lee", "(713) 555 - 0101", true), (account.getCustomerName(), account.customer.phone_number, account.customer.verified));
            // Exactly two dialogs: the sign-up success, then the login.
            Assert.Equal(new[] { "success", "logged in" }, said);
        }

        [Fact]
        public void ChangeNameThenAddress()
        {
            string email = SignedIn();
            // An empty phone leaves the stored one as it was, as the check below shows.
            Assert.True(account.UpdateCustomer("Anna", "Leigh", ""));
            // Index 1 writes the first address slot.
            Assert.True(account.UpdateCustomerAddress("22 Elm St", "77005", "4B", 1));
            Db.Customer c = Stored(email);
            Assert.Equal(("Anna", "Leigh", "7135550101"), (c.first_name, c.last_name, c.phone_number));
            Assert.Equal(("22 Elm St", "4B", "77005"), (c.street_address_1, c.suite_1, c.zip_1));
            // Matching values, with the phone in its shown form, count as no change.
            Assert.False(account.IsCustomerDifferent("Anna", "Leigh", "(713) 555 - 0101"));

            // An edit that fails keeps the saved name: an empty field, or a server that cannot be reached.
            Assert.False(account.UpdateCustomer("", "Leigh", ""));
            Assert.Equal(("Anna Leigh", "Edit Account Failed: Please fill out all required fields"), (account.getCustomerName(), said.Last()));
            // Offline runs the call with the server out of reach; the update fails and the name
            // stays.
            ServerFixture.Offline(() => Assert.False(account.UpdateCustomer("Ann", "Lee", "")));
            Assert.Equal("Anna Leigh", account.getCustomerName());
            Assert.False(account.IsAddressDifferent("22 Elm St", "4B", "77005"));
            Assert.True(account.IsAddressDifferent("22 Elm St", "4B", "77006"));

            // A zip the service does not reach is refused before anything is sent.
            Assert.False(account.UpdateCustomerAddress("9 Far Rd", "90210", "", 2));
            Assert.Equal("Coming Soon!: Hamper currently does not service the following zip code: 90210. Check back soon!", said.Last());
            // The refused address reaches neither the view model's second slot nor the store.
            Assert.Equal(("", ""), (account.customer.street_address_2, Stored(email).street_address_2));
        }

        [Fact]
        public void OrderWithGarmentsAndPromoIsSavedAndFetched()
        {
            SignedIn();
            var placeOrder = new PlaceOrderViewModel(ui);
            List<Garment> garments = placeOrder.order.garmentInfo.garments;
            // The new order lists 25 garment rows to set counts on.
            Assert.Equal(25, garments.Count);
            garments.First(g => g.name == "Shirt").count = 2;
            garments.First(g => g.name == "Tie").count = 1;
            placeOrder.setDeliveryFee(4.99);
            // The fee is set both on the view model and on the order itself.
            placeOrder.order.deliveryFee = 4.99;

            Assert.False(placeOrder.ApplyCouponCode("nosuchcode", false));
            Assert.Equal("Coupon Code: Please enter a valid coupon code", said.Last());
            Assert.True(placeOrder.ApplyCouponCode("UNLIMITED_PROMO", false));
            // The accepted code is held lower-cased with promo 3, and the order has no ID until it
            // is saved.
            Assert.Equal((3, "unlimited_promo", 0), (placeOrder.order.promo.promoID, placeOrder.order.promo.code, placeOrder.getOrderID()));

            placeOrder.AddOrderToDB();
            int orderID = placeOrder.getOrderID();
            Assert.NotEqual(0, orderID);
            // A fresh order holding only the ID makes FetchOrder refill the rest from the server.
            placeOrder.order = new Order(orderID);
            Assert.Equal(ResponseCode.SUCCESS, placeOrder.FetchOrder());
            Db.Order stored;
            lock (server.Store.Gate)
            {
                stored = server.Store.Orders.Single(o => o.orderID == orderID);
                // Only garments with a count are stored, in list order.
                Assert.Equal(new[] { "2 Shirt", "1 Tie" }, stored.GarmentInfo.Select(g => g.count + " " + g.name));
                Assert.Equal(3, stored.UsedPromo.promoID);
                // The server's decimal total matches the view model's double rounded to four
                // places.
                Assert.Equal((double)server.Store.Info(stored).total, Math.Round(placeOrder.getTotal(), 4));
            }
            // 2 shirts and 1 tie give 3 garments.
            Assert.Equal((3, 3, account.getCustomerID()), (placeOrder.getTotalGarmentCount(), placeOrder.order.promo.promoID, placeOrder.order.customerID));
            Assert.Equal(new[] { orderID }, account.GetCurrentOrders().Select(o => o.orderID));
        }

        [Fact]
        public void SlotsComeFromTheServersHours()
        {
            var picker = new DateTimePickerViewModel(ui);
            // The server's hours are 8 to 20 in one-hour windows, hence 12 drop-off windows and
            // seven pickup dates.
            Assert.Equal((8, 20, 1), (picker.deliveryServiceTimes.pickup_start_hour, picker.deliveryServiceTimes.pickup_end_hour, picker.deliveryServiceTimes.pickup_window_duration));
            picker.SetPickUpDateTime();
            List<string> dates = picker.GetPickUpDates(), times = picker.GetPickUpTimes();
            Assert.Equal(7, dates.Count);
            Assert.Equal(12, picker.GetDropOffTimes().Count);
            // Today's list starts part-way through the day; an index in it still names its own window.
            foreach (int i in new[] { 0, times.Count - 1 })
            {
                picker.SetPickUpDateTime(dates[0], i);
                // Under en-US a 14:00 window reads "\t2 PM - ...", as the short time format loses
                // ":00".
                Assert.StartsWith("\t" + picker.PickUpDate.ToString("t").Replace(":00", "") + " - ", times[i]);
                Assert.Equal(dates[0], picker.PickUpDate.ToString("ddd MMM d"));
            }
            picker.SetDsiplayDropOffDateTime();
            // Drop-off dates run from two to seven days after pickup: Range(2, 6) is 2 through 7.
            Assert.Equal(Enumerable.Range(2, 6).Select(d => picker.PickUpDate.AddDays(d).ToString("ddd MMM d")), picker.GetDropOffDates());
        }

        // The rules the jobs rest on.

        [Fact]
        public void TotalsTaxTheDiscountedOrderAndFee()
        {
            var placeOrder = new PlaceOrderViewModel(ui);
            placeOrder.order.garmentInfo.garments = new List<Garment> { new Garment(1, "Shirt", 2.5, 2), new Garment(2, "Pants", 5, 1) };
            placeOrder.setDeliveryFee(5);
            // Two shirts at 2.50 and pants at 5 make 10; tax and total apply 8.25% to subtotal
            // plus fee, 15.
            Assert.Equal((10.0, 0.0), (placeOrder.getSubtotal(), placeOrder.GetPromoDiscount()));
            Assert.Equal(15 * 0.0825, placeOrder.getTax(), 10);
            Assert.Equal(15 * 1.0825, placeOrder.getTotal(), 10);

            // A percentage promo takes its share of the subtotal and the fee.
            placeOrder.order.promo = new Promo { promoID = 3, discount_amount = 10, is_percentage = true };
            // A percentage promo of 10 is a 0.1 rate: 1.5 off 15, total 13.5 x 1.0825.
            Assert.Equal((0.1, 1.5), (placeOrder.getPromoAmount(), placeOrder.GetPromoDiscount()));
            Assert.Equal(13.5 * 1.0825, placeOrder.getTotal(), 10);

            // A fixed promo larger than the order brings it to nothing, never below.
            placeOrder.order.promo = new Promo { promoID = 1, discount_amount = 20 };
            // 20 off 15 leaves 0 after discount, so tax and total are 0 while the discount still
            // reads 20.
            Assert.Equal((20.0, 0.0, 0.0, 0.0), (placeOrder.GetPromoDiscount(), placeOrder.SubtotalAfterDiscount(), placeOrder.getTax(), placeOrder.getTotal()));
        }

        [Fact]
        public void OrderCanBeCancelledUntilTwoHoursBeforePickup()
        {
            // Without an order there is nothing to cancel.
            Assert.False(account.CanCancelOrder(null));
            // One minute either side of the two-hour mark.
            Assert.True(account.CanCancelOrder(new Order { pickup_date = DateTime.Now.AddHours(2).AddMinutes(1) }));
            Assert.False(account.CanCancelOrder(new Order { pickup_date = DateTime.Now.AddHours(2).AddMinutes(-1) }));
        }

        [Fact]
        public void SlotsFollowTheConfiguredHours()
        {
            var picker = new DateTimePickerViewModel(ui);
            // The clock reads 3 AM, before the start hour, whenever the test runs.
            string zone = Environment.GetEnvironmentVariable("TZ");
            // Picks the whole-hour offset, from -12 to 11, that makes local time 3 AM. At 10:00
            // UTC, (3 - 10 + 36) % 24 - 12 = -7. Etc/GMT names carry the inverted sign, so this
            // becomes Etc/GMT+7, which is UTC-7.
            int offset = (3 - DateTime.UtcNow.Hour + 36) % 24 - 12;
            Environment.SetEnvironmentVariable("TZ", "Etc/GMT" + (offset > 0 ? "-" : "+") + Math.Abs(offset));
            // Clears the cached local zone so the new TZ takes effect; the finally block restores
            // the variable and clears the cache again.
            TimeZoneInfo.ClearCachedData();
            try
            {
                // 8 to 19 in one-hour windows: all eleven are still open today.
                picker.deliveryServiceTimes = new DeliveryServiceTime { pickup_start_hour = 8, pickup_end_hour = 19, pickup_window_duration = 1 };
                picker.SetPickUpDateTime();
                // At 3 AM no window has passed, so 8 to 19 gives all 11 hourly windows.
                Assert.Equal(11, picker.GetPickUpTimes().Count);

                // 10 to 18 in two-hour windows: a slot picked on a later day is stored as the window shown.
                picker.deliveryServiceTimes = new DeliveryServiceTime { pickup_start_hour = 10, pickup_end_hour = 18, pickup_window_duration = 2 };
                picker.SetPickUpDateTime();
                // With two-hour windows from 10, index 1 is the 12:00 window, for pickup and
                // drop-off alike.
                picker.SetPickUpDateTime_notCurrentDate("2026-12-16", 1);
                picker.SetDropOffDateTime("2026-12-18", 1);
                Assert.Equal((new DateTime(2026, 12, 16, 12, 0, 0), new DateTime(2026, 12, 18, 12, 0, 0)), (picker.PickUpDate, picker.DropOffDate));
                Assert.StartsWith("\t" + picker.DropOffDate.ToString("t").Replace(":00", "") + " - ", picker.GetDropOffTimes()[1]);
            }
            finally
            {
                Environment.SetEnvironmentVariable("TZ", zone);
                TimeZoneInfo.ClearCachedData();
            }
        }

        [Fact]
        public void DropOffSlotsFollowThePickup()
        {
            var picker = new DateTimePickerViewModel(ui);
            // With windows from 8, index 9 is 17:00.
            picker.SetDropOffDateTime("2026-06-12", 9);
            Assert.Equal(new DateTime(2026, 6, 12, 17, 0, 0), picker.DropOffDate);
            // A January date listed in late December is next year's.
            DateTime newYear = new DateTime(DateTime.Today.Year + 1, 1, 1);
            picker.SetDropOffDateTime(newYear.ToString("ddd MMM d"), 0);
            // Index 0 is the first window, 8:00 on that day.
            Assert.Equal(newYear.AddHours(8), picker.DropOffDate);

            // Drop-off starts the next day, two after a Saturday and three for comforters, in the
            // 16:00 to 20:00 windows.
            var slots = new DateTimeViewModel();
            // Each case gives the pickup, whether the order has comforters, and the first drop-off
            // day. A weekday pickup gives the next day, a Saturday one two days later, comforters
            // three days later; eight consecutive days follow.
            foreach (var (pickup, comforters, first) in new[] { (new DateTime(2026, 12, 16, 9, 0, 0), false, 17), (new DateTime(2026, 12, 19, 9, 0, 0), false, 21), (new DateTime(2026, 12, 16, 9, 0, 0), true, 19) })
            {
                slots.PickUpDate = pickup;
                slots.orderHasComforters = comforters;
                slots.GetDateTime(false);
                Assert.Equal(Enumerable.Range(0, 8).Select(d => new DateTime(2026, 12, first).AddDays(d)), slots.DatesToDisplay);
            }
            // Four one-hour drop-off windows, starting at 16 through 19.
            Assert.Equal(new double[] { 16, 17, 18, 19 }, slots.todayTimes.Select(t => t.hours));
        }
    }
}
