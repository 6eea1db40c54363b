/*
 * Drives the app's home drawer screens end to end. Each test has the shared server fixture create
 * a signed-in customer, optionally seeds orders or cards through the REST client before the phone
 * starts, then feeds the phone text commands and checks its rendered screen text. Screen values
 * are read with Shown, while server state is read or changed directly on server.Store, always
 * under its Gate lock. Failure paths come from flipping a store flag or running a step inside
 * ServerFixture.Offline. The flag is put back in a finally block because the fixture is shared by
 * every class in the "server" collection.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Hamper.Client.Api;
using Hamper.Web.Models;
using Xunit;

namespace Hamper.Tests
{
    /// <summary>
    /// The home drawer's screens in the app (003), each job driven through the host's own command
    /// handling as the person at the phone types it, against the server stand-in in-process. Orders
    /// and cards are put on the server through the REST API before the phone starts.
    /// </summary>
    [Collection("server")]
    public class AppHomeTests
    {
        /// <summary>
        /// xUnit injects this for the "server" collection, and one instance is shared with the
        /// other classes in that collection, so store changes made here are seen by them too.
        /// </summary>
        readonly ServerFixture server;

        public AppHomeTests(ServerFixture server)
        {
            this.server = server;
        }

        /// <summary>Two shirts and a pants for the home address, picked up <paramref name="hours"/> from now.</summary>
        static Task Order(Customer c, double hours = 48, string promo = null) => DataProviderApi.ScheduleNewOrder(new Order
        {
            customerID = c.customerID, addressIndex = 1, deliveryFee = 5.99m, isDelivery = true,
            pickup_date = DateTime.Now.AddHours(hours), dropoff_date = DateTime.Now.AddHours(hours + 48),
            GarmentInfo = { new GarmentInfo { id = 1, count = 2 }, new GarmentInfo { id = 2, count = 1 } },
            UsedPromo = promo == null ? null : new UsedPromo { Promo = new Promo { code = promo } }
        });

        /// <summary>
        /// Returns the customer's orders in the store's list order, which the cancel test relies on
        /// matching the order of placement.
        /// </summary>
        Order[] OrdersOf(Customer c)
        {
            lock (server.Store.Gate) return server.Store.Orders.Where(o => o.customerID == c.customerID).ToArray();
        }

        /// <summary>
        /// Returns the quoted text after the first occurrence of id in the screen dump, so
        /// `orderItemCount "3 Item(s)"` gives 3 Item(s). When id is absent, the failed match yields
        /// an empty string instead of throwing, so the assertion fails showing that value.
        /// </summary>
        static string Shown(string screen, string id) => Regex.Match(screen, id + " \"([^\"]*)\"").Groups[1].Value;

        [Fact]
        public async Task HomeListsCurrentOrdersAndTheEmptyHistory()
        {
            // SignedIn runs the setup delegate with the new customer before the phone starts and
            // returns both; the using block disposes the phone.
            var (c, phone) = await server.SignedIn(c => Order(c));
            using (phone)
            {
                string home = phone.Screen;
                // The label is "#" plus the orderID the server assigned, then the status. The
                // count is 2 + 1 garments, giving 3 Item(s).
                Assert.Equal(("#" + OrdersOf(c).Single().orderID + " Initiated", "3 Item(s)", "Pick Up Time"), (Shown(home, "orderNoStatus"), Shown(home, "orderItemCount"), Shown(home, "pickupText")));

                phone.Do("tap historyBtn");
                // The expected text holds a backslash and an n as two characters, matching how the
                // screen dump writes the line break.
                Assert.Equal("You have no\\nprevious orders.", Shown(phone.Screen, "tvEmptyCurrentOrder"));
            }
        }

        [Fact]
        public async Task HomeWhoseOrdersFailToLoadShowsTheErrorUnblocked()
        {
            // The server fails on the list: it cannot read the order's garments.
            var (_, phone) = await server.SignedIn(async c => { await Order(c); lock (server.Store.Gate) OrdersOf(c).Single().GarmentInfo = null; });
            using (phone)
            {
                string home = phone.Screen;
                // The load error is shown as a dialog, and the next check makes sure no
                // ProgressDialog is left over it.
                Assert.Equal("Oops, something went wrong", Shown(home, "tv_content"));
                Assert.DoesNotContain("ProgressDialog", home);
            }
        }

        [Fact]
        public async Task ReceiptShowsTheOrderAndCloseReturnsToTheList()
        {
            var (c, phone) = await server.SignedIn(c => Order(c, promo: "test"));
            using (phone)
            {
                // Item 0 opens that order's receipt. The summary is cut from the first summaryList
                // onward so the name and lineCost matches below ignore anything earlier on screen.
                phone.Do("item list 0");
                string screen = phone.Screen, receipt = screen.Substring(screen.IndexOf("summaryList"));
                // Promo "test" takes 10% of 10.00 + 5.99 = 15.99, which is 1.599 and is shown as
                // You saved $1.60.
                Assert.Equal(("Initiated", "Home", "You saved $1.60!"), (Shown(screen, "orderStatusReceipt"), Shown(screen, "deliveryLocation"), Shown(screen, "tvDiscount")));
                // 2 x 2.50 + 5.00 + 5.99, less 10%, then 8.25% tax.
                Assert.Equal(new[] { "Shirt", "Pants", "Subtotal", "Fee", "Tax" }, Regex.Matches(receipt, " name \"([^\"]*)\"").Select(m => m.Groups[1].Value));
                // 15.99 less 1.60 is 14.39, and 8.25% of that is 1.187, shown as $1.19. The
                // Subtotal line stays at the undiscounted $10.00.
                Assert.Equal(new[] { "$5.00", "$5.00", "$10.00", "$5.99", "$1.19" }, Regex.Matches(receipt, "lineCost \"([^\"]*)\"").Select(m => m.Groups[1].Value));
                // The total is 14.39 + 1.19 = $15.58. An Initiated order offers both Edit and
                // Cancel Order.
                Assert.Equal(("$15.58", "Edit", "Cancel Order"), (Shown(receipt, "total"), Shown(receipt, "editOrderButton"), Shown(receipt, "cancelOrderButton")));

                phone.Do("tap closeButton");
                screen = phone.Screen;
                // Close removes the receipt and lists the same order again.
                Assert.DoesNotContain("orderStatusReceipt", screen);
                Assert.Equal("#" + OrdersOf(c).Single().orderID + " Initiated", Shown(screen, "orderNoStatus"));
            }
        }

        [Fact]
        public async Task CancelledOrderMovesToHistoryAndOneDueWithinTwoHoursCannotBeCancelled()
        {
            // The one-hour order is placed first, so it is orders[0] in the store but second in
            // the app's newest-first list.
            var (c, phone) = await server.SignedIn(async c => { await Order(c, hours: 1); await Order(c); });
            using (phone)
            {
                // Newest first: the order picked up in two days, then the one due in an hour.
                phone.Do("item list 0", "tap cancelOrderButton");
                Assert.Equal("Are you sure you would like to cancel this order?", Shown(phone.Screen, "tvMessage"));
                // The confirm tap runs inside ServerFixture.Offline, so the app must show Request
                // Timed Out and clear its progress dialog.
                ServerFixture.Offline(() => phone.Do("tap btnOk"));
                string failed = phone.Screen;
                Assert.Equal("Request Timed Out", Shown(failed, "tv_content"));
                Assert.DoesNotContain("ProgressDialog", failed);

                // The order failed to cancel, so it is still listed as it was and can be cancelled.
                phone.Do("tap ok_btn", "tap closeButton");
                Assert.EndsWith(" Initiated", Shown(phone.Screen, "orderNoStatus"));
                // The same steps again with the server reachable, and this time the cancel goes
                // through.
                phone.Do("item list 0", "tap cancelOrderButton", "tap btnOk");

                Order[] orders = OrdersOf(c);
                // In the store the two-day order, orders[1], now has status 8, while the one-hour
                // order keeps 0.
                Assert.Equal((0, 8), (orders[0].statusID, orders[1].statusID));
                string home = phone.Screen;
                // Only one current order is left on the home list, the one due in an hour.
                Assert.Single(Regex.Matches(home, "orderNoStatus"));
                Assert.Equal("#" + orders[0].orderID + " Initiated", Shown(home, "orderNoStatus"));

                phone.Do("item list 0");
                // Its pickup is within two hours, so its receipt renders Cancel Order disabled.
                Assert.Contains("Button cancelOrderButton \"Cancel Order\" (disabled)", phone.Screen);

                phone.Do("tap closeButton", "tap historyBtn");
                // History lists the cancelled order, labelled Picked Up On instead of Pick Up
                // Time.
                Assert.Equal(("#" + orders[1].orderID + " Cancelled", "Picked Up On"), (Shown(phone.Screen, "orderNoStatus"), Shown(phone.Screen, "pickupText")));
            }
        }

        [Fact]
        public async Task PayWithNoCardAddsOneAndChargesItShowingTheDeclineThenPaid()
        {
            var (c, phone) = await server.SignedIn(async c =>
            {
                await Order(c);
                // Status 2 is set before the phone starts. With it, Edit on the receipt leads to
                // AddPaymentActivity with a Charge button, as checked below.
                lock (server.Store.Gate) OrdersOf(c).Single().statusID = 2;
            });
            using (phone)
            {
                phone.Do("item list 0", "tap editOrderButton");
                string form = phone.Screen;
                Assert.Equal(("AddPaymentActivity", "Charge"), (Regex.Match(form, "activity (\\w+)").Groups[1].Value, Shown(form, "tvSaveButton")));

                // Adding the card goes straight to charging it. ChargesSucceed is still false
                // here, so the app returns to the home drawer with the decline and relabels the
                // button Pay.
                phone.Do("type etCardNumber 4242424242424242", "type etExpDate 1231", "type etCVC 123", "type etZip 77003", "tap btnAddPayment");
                string declined = phone.Screen;
                Assert.StartsWith("activity HomeDrawerActivity", declined);
                Assert.Equal(("Your card was declined", "Pay"), (Shown(declined, "tv_content"), Shown(declined, "editOrderButton")));
                Assert.DoesNotContain("ProgressDialog", declined);

                // Charges succeed only for this retry. The finally block restores false even if Do
                // throws, so later tests on the shared fixture still get declines.
                lock (server.Store.Gate) server.Store.ChargesSucceed = true;
                try
                {
                    phone.Do("tap ok_btn", "tap editOrderButton");
                }
                finally
                {
                    lock (server.Store.Gate) server.Store.ChargesSucceed = false;
                }
                string paid = phone.Screen;
                // After a successful charge the receipt shows Paid with the card's last four
                // digits and disables the button, and the store marks the order paid.
                Assert.Equal(("Paid", "••• 4242"), (Shown(paid, "tvPaymentStatus"), Shown(paid, "paymentTypeLabel")));
                Assert.Contains("Button editOrderButton \"Paid\" (disabled)", paid);
                Assert.True(OrdersOf(c).Single().hasPaid);
            }
        }

        [Fact]
        public async Task AddedCardPassesTheFormsChecksAndIsSavedWithItsType()
        {
            var (c, phone) = await server.SignedIn();
            using (phone)
            {
                // The first btnAddPayment tap opens the blank card form, and the second submits it
                // empty, which is refused with the required-fields message.
                phone.Do("menu tvPayment", "tap btnAddPayment", "tap btnAddPayment");
                Assert.Equal("Your card number, expiration date and CVC code is required.", Shown(phone.Screen, "tv_content"));

                phone.Do("tap ok_btn", "type etCardNumber 378282246310005", "type etExpDate 0430", "type etCVC 12", "tap btnAddPayment");
                string screen = phone.Screen;
                // The typed 0430 is shown formatted as 04 / 30. A two-digit CVC is rejected for
                // this 15-digit number.
                Assert.Equal(("04 / 30", "Your card's security code is invalid."), (Shown(screen, "etExpDate"), Shown(screen, "tv_content")));

                phone.Do("tap ok_btn", "type etCVC 1234", "tap btnAddPayment");
                string list = phone.Screen;
                // Four CVC digits pass. The list shows the card type image and marks the only card
                // as Default.
                Assert.Equal(("amex", "••• 0005 (Default)"), (Regex.Match(list, "ivCreditCardType image (\\w+)").Groups[1].Value, Shown(list, "tvCardNumber")));
                HamperStripeCard card;
                lock (server.Store.Gate) card = server.Store.Wallet(c.customerID).cards.Single();
                // The store holds last4 as a number, so 0005 becomes 5, and 0430 becomes month 4
                // and year 2030.
                Assert.Equal(("American Express", 5, 4, 2030), (card.brand, card.last4, card.exp_month, card.exp_year));
            }
        }

        [Fact]
        public async Task OpenedCardIsDeleted()
        {
            var (c, phone) = await server.SignedIn(async c =>
            {
                // Both cards are added through the REST API before the phone starts. The one
                // ending 4444 is item 1 in the app's list.
                await DataProviderApi.AddStripeSource(c.customerID, "tok_Visa_4242_12_2031");
                await DataProviderApi.AddStripeSource(c.customerID, "tok_MasterCard_4444_1_2032");
            });
            using (phone)
            {
                phone.Do("menu tvPayment", "item lvPayments 1");
                string card = phone.Screen;
                // The card screen shows the second card, and its save button reads Options.
                Assert.Equal(("••• 4444", "1/2032", "Options"), (Shown(card, "etCardNumber"), Shown(card, "etExpDate"), Shown(card, "tvSaveButton")));

                // On that screen btnAddPayment opens the action list, and item 0 deletes the card
                // and returns to the list with a Success toast.
                phone.Do("tap btnAddPayment", "item lvActions 0");
                string list = phone.Screen;
                Assert.Equal(("••• 4242 (Default)", "Success"), (Shown(list, "tvCardNumber"), Shown(list, "toast")));
                Assert.Single(Regex.Matches(list, "tvCardNumber"));
                // The store confirms that only the 4242 card is left.
                lock (server.Store.Gate) Assert.Equal(4242, server.Store.Wallet(c.customerID).cards.Single().last4);
            }
        }

        [Fact]
        public async Task ReferralLinkIsStoredForTheNextLoginAndShared()
        {
            var (c, phone) = await server.SignedIn();
            using (phone)
            {
                // Share fills in the referral alias and hands the text to another app as a
                // plain-text SEND intent.
                phone.Do("menu tvReferral", "tap shareButton");
                string screen = phone.Screen, link = Shown(screen, "branchReferralAliasTextView");
                Assert.StartsWith("https://link.example/Ann", link);
                Assert.Equal("$0.00", Shown(screen, "hamperCreditsTextView"));
                Assert.Contains("sent to another app: android.intent.action.SEND text/plain \"Ann sent you free dry cleaning & laundry (up to $10) with Hamper! Sign up on a mobile device using this link: " + link + "\"", screen);
                // Signing in again with "pw-" plus the email returns the same alias, so it was
                // saved on the server.
                Assert.Equal(link, (await server.SignIn(c.email, "pw-" + c.email)).referralUrlAlias);
            }
        }

        [Fact]
        public async Task AboutUsShowsTheAppVersion()
        {
            var (_, phone) = await server.SignedIn();
            using (phone)
            {
                phone.Do("menu tvAboutUs");
                Assert.Equal("1.0", Shown(phone.Screen, "etAppVersion"));
            }
        }

        [Fact]
        public async Task FaqAnswerOpensUnderItsQuestionAndCloses()
        {
            var (_, phone) = await server.SignedIn();
            using (phone)
            {
                // Item 1 is the second question. Opening it inserts its answer right after it in
                // the txtItem sequence.
                phone.Do("menu tvFAQ", "item ExpandableListViewFAQ 1");
                string open = phone.Screen;
                Assert.Equal(new[] { "What is Hamper?", "How do I schedule a pick-up?", "Tap Place Order on the home screen, choose a pick-up and delivery time, and confirm.", "When do I pay?", "Can I cancel an order?" },
                    Regex.Matches(open, "txtItem \"([^\"]*)\"").Select(m => m.Groups[1].Value));
                // There is one arrow per question, and only the opened group's arrow points up.
                Assert.Equal("down up down down", string.Join(" ", Regex.Matches(open, "image (\\w+)_arrow").Select(m => m.Groups[1].Value)));

                phone.Do("item ExpandableListViewFAQ 1");
                string closed = phone.Screen;
                // Tapping item 1 again closes it, leaving four questions with every arrow down.
                Assert.Equal(4, Regex.Matches(closed, "txtItem").Count);
                Assert.Equal(4, Regex.Matches(closed, "image down_arrow").Count);
            }
        }

        [Fact]
        public async Task FeedbackLoadsItsPage()
        {
            var (_, phone) = await server.SignedIn();
            using (phone)
            {
                phone.Do("menu tvFeedback");
                Assert.Contains("WebView webView https://goo.gl/2r53Mp", phone.Screen);
            }
        }

        [Fact]
        public async Task ContactUsSendsTheMessageButNotAnEmptyOne()
        {
            var (c, phone) = await server.SignedIn();
            using (phone)
            {
                phone.Do("menu tvContactUs", "tap btnSendMessage");
                // Sending an empty message opens no dialog at all.
                Assert.DoesNotContain("dialog", phone.Screen);

                phone.Do("type etMessage Please ring twice");
                // The send runs offline. The timeout dialog appears and the typed text stays in
                // etMessage for the retry.
                ServerFixture.Offline(() => phone.Do("tap btnSendMessage"));
                Assert.Equal(("Request Timed Out", "Please ring twice"), (Shown(phone.Screen, "tv_content"), Shown(phone.Screen, "etMessage")));

                phone.Do("tap ok_btn", "tap btnSendMessage");
                Assert.StartsWith("Your message has been sent.", Shown(phone.Screen, "tv_content"));
                // The store records each support message as the customer's email, a colon and the
                // text, and the retry is the last one.
                lock (server.Store.Gate) Assert.Equal(c.email + ": Please ring twice", server.Store.SupportMessages.Last());
            }
        }
    }
}
