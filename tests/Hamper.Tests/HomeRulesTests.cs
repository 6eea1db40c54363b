/*
 * Checks the rules behind the home drawer's screens. Order tests make a customer with NewCustomer
 * and schedule orders through DataProviderApi. They log in with CustomerViewModelV2, load the
 * current orders into an OrderViewModelV2, then open one order with FetchOrderDetails and read the
 * figures the view model works out. Callback-style calls are awaited through Done. Card rules are
 * checked on PaymentUtils and PaymentHelper directly and on PaymentViewModel against the server.
 * Referral rules are checked on BranchViewModel over a Branch subclass whose balance the test
 * sets. Where a state is needed that the app cannot reach, the server's store is changed directly
 * under its Gate lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using BranchXamarinSDK;
using Hamper.Client.Api;
using Hamper.CoreV2.Enum;
using Hamper.Droid;
using Hamper.Shared.UIHelpers;
using Hamper.Shared.Utils;
using Hamper.Shared.ViewModelsV2;
using Hamper.Web.Models;
using Newtonsoft.Json;
using Xunit;

namespace Hamper.Tests
{
    /// <summary>
    /// The rules the home drawer's screens rest on: an existing order's totals and cancel window
    /// (OrderViewModelV2), card types (PaymentUtils and the app's card images), the saved cards
    /// (PaymentViewModel), and the referral share message and credits (BranchViewModel).
    /// </summary>
    [Collection("server")]
    public class HomeRulesTests
    {
        readonly ServerFixture server;
        readonly ViewModelUIDelegate ui = new ViewModelUIDelegate();

        public HomeRulesTests(ServerFixture server)
        {
            this.server = server;
        }

        /// <summary>Runs a call that reports through one success callback and error callbacks; returns the error or null.</summary>
        static async Task<string> Done(Action<Action, Action<string>> call)
        {
            // TrySetResult keeps the first callback only; an error reported as null becomes
            // "error", so a null result always means success.
            var done = new TaskCompletionSource<string>();
            call(() => done.TrySetResult(null), e => done.TrySetResult(e ?? "error"));
            return await done.Task;
        }

        /// <summary>A new customer's orders (two shirts, fee 5.99, picked up in the given hours), loaded in an order view model.</summary>
        async Task<(OrderViewModelV2, int[])> Orders(params (double hours, string promo, decimal credit)[] orders)
        {
            // Each tuple becomes one order: pickup that many hours from now, drop-off 48 hours
            // later, two of garment 1, a 5.99 delivery fee, an optional promo code and a credit.
            Customer c = await server.NewCustomer();
            foreach (var (hours, promo, credit) in orders)
                await DataProviderApi.ScheduleNewOrder(new Order
                {
                    customerID = c.customerID, addressIndex = 1, deliveryFee = 5.99m, isDelivery = true, branchCredit = credit,
                    pickup_date = DateTime.Now.AddHours(hours), dropoff_date = DateTime.Now.AddHours(hours + 48),
                    GarmentInfo = { new GarmentInfo { id = 1, count = 2 } },
                    UsedPromo = promo == null ? null : new UsedPromo { Promo = new Promo { code = promo } }
                });

            var customer = new CustomerViewModelV2(ui);
            customer.setCustomerEmail(c.email);
            customer.setPassword("pw-" + c.email);
            // Logs in with the password NewCustomer sets, "pw-" plus the email; every kind of
            // login failure comes back as an error so the Assert.Null fails.
            Assert.Null(await Done((ok, err) => customer.NativeLogin(new LoginUIDelegate(ok, err, () => err("not verified"), () => err("not found")))));
            var vm = new OrderViewModelV2(ui, customer, new MetadataViewModelV2(ui));
            Assert.Null(await Done((ok, err) => vm.GetCurrentOrders(ok, err)));
            // The ids are reversed so ids[i] is the order made from the i-th tuple, as
            // getCurrentOrders lists them the other way round.
            return (vm, vm.getCurrentOrders().Select(o => o.orderID).Reverse().ToArray());
        }

        /// <summary>
        /// The second argument is passed as false; only the detail text of a failure is kept.
        /// </summary>
        static Task<string> Open(OrderViewModelV2 vm, int orderID) =>
            Done((ok, err) => vm.FetchOrderDetails(orderID, false, ok, (title, detail) => err(detail)));

        [Fact]
        public async Task ReceiptTotalsTakeAPromoOrTheWholeCreditBeforeTaxAndNeverGoBelowZero()
        {
            var (vm, ids) = await Orders((48, "test", 0), (48, "testpromo2", 0), (48, null, 3.75m));

            // 10% of (5.00 + 5.99) off, then 8.25% tax.
            Assert.Null(await Open(vm, ids[0]));
            // Subtotal 5.00 for the two shirts; 10% of 10.99 is 1.099; tax is 8.25% of 9.891,
            // 0.8160075; total 9.891 + 0.8160075 = 10.7070075.
            Assert.Equal((5.00m, 5.99m, 1.099m, 0.8160075m, 10.7070075m), (vm.getSubtotal(), vm.getDeliveryFee(), vm.getPromoDiscountAmount(vm.getDeliveryFee()), vm.getTaxAmount(), vm.getOrderTotal()));

            // $20 off 10.99 leaves nothing, tax included.
            await Open(vm, ids[1]);
            // The discount stays 20 while tax and total stop at zero.
            Assert.Equal((20m, 0m, 0m), (vm.getPromoDiscountAmount(vm.getDeliveryFee()), vm.getTaxAmount(), vm.getOrderTotal()));

            // Without a promo the credit counts in whole dollars: (10.99 - 3) * 1.0825.
            await Open(vm, ids[2]);
            // A credit of 3.75 is taken as 3: (10.99 - 3) x 1.0825 = 8.649175.
            Assert.Equal((true, 3m, 8.649175m), (vm.isUsingBranchCredit(), vm.getPromoDiscountAmount(vm.getDeliveryFee()), vm.getOrderTotal()));

            // A garment added on screen counts in the subtotal until the receipt is opened again.
            GarmentInfo shirt = vm.getGarments().Single();
            // Adding by ref raises the count from 2 to 3, so the subtotal reads 3 x 2.50 = 7.50;
            // reopening loads the stored count again.
            Assert.True(vm.addGarmentInOrder(ref shirt));
            Assert.Equal(7.50m, vm.getSubtotal());
            await Open(vm, ids[2]);
            Assert.Equal(5.00m, vm.getSubtotal());
        }

        [Fact]
        public async Task AReopenedReceiptKeepsItsOwnSubtotalAndChargedCard()
        {
            var (vm, ids) = await Orders((48, null, 0), (48, null, 0));
            // The first order is changed in the store directly; the card is stored as JSON, and 4
            // shirts make its subtotal 10.00.
            lock (server.Store.Gate)
            {
                Order paid = server.Store.Orders.Single(o => o.orderID == ids[0]);
                paid.hasPaid = true;
                paid.paymentMethod = JsonConvert.SerializeObject(new HamperStripeCard(true) { brand = "Visa", last4 = 4242 });
                paid.GarmentInfo.Single().count = 4;
            }
            // The list is marked dirty before reloading so the changed order is fetched again.
            vm.markCurrentOrdersAsDirty();
            await Done((ok, err) => vm.GetCurrentOrders(ok, err));

            await Open(vm, ids[0]);
            await Open(vm, ids[1]);
            // Opening the unpaid order after the paid one shows its own 5.00 and no card (last4
            // 0), so nothing carries over from the receipt opened before.
            Assert.Equal((5.00m, 0), (vm.getSubtotal(), vm.getChargedStripeSource().last4));
            await Open(vm, ids[0]);
            Assert.Equal((10.00m, 4242), (vm.getSubtotal(), vm.getChargedStripeSource().last4));
        }

        [Fact]
        public async Task AFailedHistoryLoadReportsOnlyTheErrorAndShowsNoOrdersOfTheCustomerSignedOut()
        {
            var (vm, ids) = await Orders((48, null, 0));
            // Cancelling the order in the store puts it in history.
            lock (server.Store.Gate) server.Store.Orders.Single(o => o.orderID == ids[0]).statusID = (int)Enums.OrderStatus.CANCELLED;
            Assert.Null(await Done((ok, err) => vm.GetHistoryOrders(ok, err)));
            Assert.Single(vm.getHistoryOrders());

            // Reset drops what was loaded, as for a customer signing out. A 500 with an empty body
            // must then give one generic message, no success callback and an empty list.
            vm.Reset();
            var reported = new List<string>();
            await ViewModelV2RulesTests.Answering(HttpStatusCode.InternalServerError, "", () => vm.GetHistoryOrders(() => reported.Add("loaded"), reported.Add));
            Assert.Equal(new[] { "Oops, something went wrong" }, reported);
            Assert.Empty(vm.getHistoryOrders());
        }

        [Fact]
        public async Task OrderCanBeCancelledUntilTwoHoursBeforePickUp()
        {
            // Pickups 3 hours and 1 hour away fall either side of the two-hour limit.
            var (vm, ids) = await Orders((3, null, 0), (1, null, 0));
            await Open(vm, ids[0]);
            Assert.True(vm.isOrderCancellable());
            await Open(vm, ids[1]);
            Assert.False(vm.isOrderCancellable());
        }

        [Fact]
        public void CardTypesComeFromTheNumberAndTheAppDrawsTheFourItKnows()
        {
            string[] numbers = { "4242424242424242", "4222222222222", "5555555555554444", "378282246310005", "30569309025904", "6011111111111117", "3530111333300000", "4242 4242 4242 4242", "424242424242424", "1234567890123456" };
            // Only plain digit strings of a known type get one: the spaced, fifteen-digit and
            // unmatched numbers all give null, so the number is not cleaned before matching.
            Assert.Equal(new[] { "visa", "visa", "mastercard", "american express", "diners", "discover", "jcb", null, null, null }, numbers.Select(PaymentUtils.GetCreditCardType));

            // Stripe names the brands "Visa", "MasterCard", "American Express", ...: case does not matter.
            Assert.Equal(new[] { Resource.Drawable.visa, Resource.Drawable.mastercard, Resource.Drawable.amex, Resource.Drawable.discover, Resource.Drawable.abc_ic_go, Resource.Drawable.abc_ic_go },
                new[] { "Visa", "MasterCard", "american express", "discover", "jcb", null }.Select(PaymentHelper.GetPaymenMethodImageId));
        }

        [Fact]
        public async Task CardFormIsCheckedAndTheFirstSavedCardIsTheDefault()
        {
            var vm = new PaymentViewModel(ui);
            // Asserts the builder returns null, and returns the message it passed to the error
            // callback.
            string Refused(string number, string expiry, string cvc)
            {
                string error = null;
                Assert.Null(vm.buildHamperStripeCard(number, expiry, cvc, e => error = e));
                return error;
            }
            Assert.Equal("Your card number, expiration date and CVC code is required.", Refused("4242424242424242", "12 / 31", ""));
            Assert.Equal("Your card number is invalid.", Refused("4242x", "12 / 31", "123"));
            // Month 13, a four-digit year and a missing separator are each refused, so the expiry
            // must read like "12 / 31".
            Assert.All(new[] { "13 / 31", "12 / 2031", "1231" }, expiry => Assert.Equal("Your expiration date is invalid.", Refused("4242424242424242", expiry, "123")));
            Assert.Equal("Your CVC code is invalid", Refused("4242424242424242", "12 / 31", "1a3"));
            // Spaces and hyphens are dropped from the number, month and year become ints, and the
            // CVC stays text so its leading zero is kept.
            HamperStripeCard card = vm.buildHamperStripeCard("4242 4242-4242 4242", "12 / 31", "012", e => Assert.Fail(e));
            Assert.Equal(("4242424242424242", 12, 31, "012"), (card.number, card.exp_month, card.exp_year, card.cvc));

            Customer c = await server.NewCustomer();
            Assert.Null(await Done((ok, err) => vm.LoadStripeCustomer(c.customerID, ok, err)));
            // A new customer has no cards, and the default source text is empty.
            Assert.Equal((false, ""), (vm.hasCardsOnFile(), vm.getDefaultSourceAsString(false)));
            Assert.Equal("This card could not be saved: the card token is not valid", await Done((ok, err) => vm.AddStripeCard(c.customerID, "tok_bad", ok, err)));

            await Done((ok, err) => vm.AddStripeCard(c.customerID, "tok_Visa_4242_12_2031", ok, err));
            await Done((ok, err) => vm.AddStripeCard(c.customerID, "tok_MasterCard_4444_1_2032", ok, err));
            // The first card added becomes the default.
            Assert.Equal(("••• 4242", "Visa"), (vm.getDefaultSourceAsString(false), vm.getDefaultBrandAsString()));
            // The true flag marks the default with "(Default)" and leaves a trailing space on the
            // other cards.
            Assert.Equal(new[] { "••• 4242 (Default)", "••• 4444 " }, vm.getStripePaymentCards().Select(k => k.getNumberAsString(true)));

            // A delete drops the card and has the cards fetched again, where the next one is the default.
            Assert.Null(await Done((ok, err) => vm.DeleteStripeCard(c.customerID, vm.getStripePaymentCards()[0].id, ok, err)));
            Assert.False(vm.getFetchedHamperStripeCard());
            await Done((ok, err) => vm.LoadStripeCustomer(c.customerID, ok, err));
            Assert.Equal((true, "••• 4444"), (vm.hasCardsOnFile(), vm.getDefaultSourceAsString(false)));
        }

        /// <summary>Branch with a credit balance the test sets.</summary>
        class Rewards : Branch
        {
            /// <summary>
            /// Write-only, so the test can change the balance Branch reports between calls.
            /// </summary>
            public int Credits { set => credits = value; }
        }

        [Fact]
        public async Task ShareMessageCarriesTheNameAndLinkAndCreditsAreReloadedOnlyAfterARedeem()
        {
            var rewards = new Rewards { Credits = 15 };
            Branch branch = rewards;
            var vm = new BranchViewModel(ref branch);
            // No link is loaded yet, so the share message is empty.
            Assert.Equal("", vm.getBranchShareMessage());

            // A link the customer already has is used as it is.
            await Done((ok, _) => vm.GetBranchReferralLink(new Customer { first_name = "Ann", referralUrlAlias = "https://link.example/AnnL01" }, ok));
            Assert.Equal("Ann sent you free dry cleaning & laundry (up to $10) with Hamper! Sign up on a mobile device using this link: https://link.example/AnnL01", vm.getBranchShareMessage());

            await Done((ok, _) => vm.GetBranchCredits(ok));
            rewards.Credits = 40;
            await Done((ok, _) => vm.GetBranchCredits(ok));
            // The second load keeps 15 though the balance is now 40: credits are not asked for
            // again.
            Assert.Equal(15, vm.getBranchCreditAmount());

            // Redeeming all of it makes the next load ask Branch again; a redeem Branch refuses leaves no credit.
            await Done((ok, _) => vm.RedeemBranchCredits(ok));
            await Done((ok, _) => vm.GetBranchCredits(ok));
            // 25 is the 40 set less the 15 redeemed.
            Assert.Equal(25, vm.getBranchCreditAmount());
            vm.setBranchCreditAmount(30);
            await Done((ok, _) => vm.RedeemBranchCredits(ok));
            // With 25 held, asking to redeem 30 is refused and the credit drops to 0.
            Assert.Equal(0, vm.getBranchCreditAmount());
        }
    }
}
