using System;
using System.Linq;
using System.Threading.Tasks;
using BranchXamarinSDK;
using Hamper.Shared.UIHelpers;
using Hamper.Shared.ViewModelsV2;
using Hamper.Web.Models;
using Xunit;

namespace Hamper.Tests
{
    /// <summary>
    /// The V2 view models' rules that placing and editing an order rest on: totals with a promo or
    /// referral credit, the pick-up and drop-off slots, and adding and removing garments.
    /// </summary>
    [Collection("server")]
    public class OrderRulesTests
    {
        readonly ServerFixture server;
        readonly ViewModelUIDelegate ui = new ViewModelUIDelegate();
        readonly CustomerViewModelV2 customer;
        readonly MetadataViewModelV2 metadata;
        readonly ScheduleOrderViewModel order;

        public OrderRulesTests(ServerFixture server)
        {
            this.server = server;
            customer = new CustomerViewModelV2(ui);
            metadata = new MetadataViewModelV2(ui);
            Branch branch = Branch.GetInstance();
            order = new ScheduleOrderViewModel(ui, customer, new BranchViewModel(ref branch), metadata);
        }

        /// <summary>Signs in a new customer and loads the delivery metadata of zip 77003 (fee 5.99, tax 8.25%, 8:00 to 18:00 in 1-hour slots).</summary>
        async Task<Customer> LoadMetadata()
        {
            Customer c = await server.NewCustomer();
            var loaded = new TaskCompletionSource<bool>();
            metadata.GetHomeDeliveryMetadata("77003", () => loaded.SetResult(true), (a, b) => loaded.SetResult(false));
            Assert.True(await loaded.Task);
            metadata.setLastUsedAddressIndex(1);
            return c;
        }

        async Task ApplyPromo(Customer c, string code)
        {
            var applied = new TaskCompletionSource<string>();
            order.ApplyPromoCode(c.customerID, code, () => applied.SetResult(null), (title, detail) => applied.SetResult(title));
            Assert.Null(await applied.Task);
        }

        static GarmentInfo Garment(int id, double price) => new GarmentInfo { id = id, name = "g" + id, price = price, count = 0 };

        [Fact]
        public async Task TotalsTakeAnAmountPromoAPercentPromoOrReferralCreditBeforeTax()
        {
            Customer c = await LoadMetadata();
            foreach (GarmentInfo g in new[] { Garment(1, 2.5), Garment(1, 2.5), Garment(9, 14) })
            {
                GarmentInfo added = g;
                order.addGarmentInOrder(ref added);
            }
            Assert.Equal((19.00m, 5.99m), (order.getSubtotal(), order.getDeliveryFee()));

            // $20 off: (19 + 5.99 - 20) * 1.0825.
            await ApplyPromo(c, "testpromo2");
            Assert.Equal((20m, 5.401675m), (order.getPromoDiscountAmount(order.getDeliveryFee()), order.getOrderTotal()));

            // 10% of subtotal and fee: 24.99 * 0.9 * 1.0825.
            await ApplyPromo(c, "test");
            Assert.Equal((2.499m, 24.3465075m), (order.getPromoDiscountAmount(order.getDeliveryFee()), order.getOrderTotal()));

            // Credit counts only without a promo: (24.99 - 3) * 1.0825.
            order.setBranchCreditAmount(3);
            Assert.False(order.isUsingBranchCredit());
            order.removeAppliedPromo();
            Assert.True(order.isUsingBranchCredit());
            Assert.Equal((1.814175m, 23.804175m), (order.getTax(), order.getOrderTotal()));

            // A discount larger than the order leaves nothing to pay, tax included.
            order.setBranchCreditAmount(40);
            Assert.Equal((0m, 0m), (order.getTax(), order.getOrderTotal()));
        }

        [Fact]
        public async Task SlotsRunFromOpeningToTheLastWindowAndDropOffsStartTwoOrThreeDaysAfterPickUp()
        {
            await LoadMetadata();
            var times = new DateTimeViewModelV2(ui, metadata);

            times.GetDateTime(true);
            Assert.Equal(Enumerable.Range(8, 9), times.nextDayTimes.Select(h => h.time.Hour));
            // Today's pick-ups start three hours from now at the earliest; with none left the
            // days start tomorrow.
            Assert.All(times.DatesToDisplay.Zip(times.DatesToDisplay.Skip(1)), d => Assert.Equal(d.First.AddDays(1), d.Second));
            if (times.DatesToDisplay[0] == DateTime.Today)
                Assert.All(times.todayTimes, h => Assert.True(h.time.Hour >= Math.Max(DateTime.Now.Hour + 3, 8)));
            else
                Assert.Equal(DateTime.Today.AddDays(1), times.DatesToDisplay[0]);

            // Drop-offs are the evening window, from two days after a Tuesday pick-up, three after
            // a Friday one or when the order has comforters.
            times.PickUpDate = new DateTime(2030, 1, 1, 9, 0, 0);
            times.GetDateTime(false);
            Assert.Equal((new DateTime(2030, 1, 3), 8, 16), (times.DatesToDisplay[0], times.DatesToDisplay.Count, times.todayTimes.Single().time.Hour));
            times.PickUpDate = new DateTime(2030, 1, 4, 9, 0, 0);
            times.GetDateTime(false);
            Assert.Equal(new DateTime(2030, 1, 7), times.DatesToDisplay[0]);
            times.PickUpDate = new DateTime(2030, 1, 1, 9, 0, 0);
            times.orderHasComforters = true;
            times.GetDateTime(false);
            Assert.Equal(new DateTime(2030, 1, 4), times.DatesToDisplay[0]);
        }

        [Fact]
        public async Task WithNoHomeZipTheOfficeMetadataIsUsedAndTheDefaultZipDoesNotReplaceIt()
        {
            await server.NewCustomer();
            var office = new TaskCompletionSource<bool>();
            // No home zip: the default zip 77003 (fee 5.99) is fetched while the office one (77074, fee 7.99) is.
            metadata.GetHomeDeliveryMetadata(null, null, null);
            metadata.GetOfficeDeliveryMetadata("77074", () => office.SetResult(true), (a, b) => office.SetResult(false));
            Assert.True(await office.Task);
            await Task.Delay(500);
            Assert.Equal(7.99m, metadata.getDeliveryFee());
        }

        [Fact]
        public async Task AnOrderPlacedWithReferralCreditReportsTheServersRefusal()
        {
            await LoadMetadata();
            GarmentInfo shirt = Garment(1, 2.5);
            order.addGarmentInOrder(ref shirt);
            order.setPickupDate(DateTime.Today.AddDays(3));
            order.setDropoffDate(DateTime.Today.AddDays(1));
            order.setBranchCreditAmount(3);
            string reported = null;
            await order.ScheduleNewOrder(() => reported = "placed", e => reported = e);
            Assert.Equal("The drop-off must come after the pick-up", reported);
        }

        [Fact]
        public void GarmentsAreCountedOncePerAddAndRemovedOnlyWhileInTheOrder()
        {
            GarmentInfo shirt = Garment(1, 2.5), sameShirt = Garment(1, 2.5), comforter = Garment(25, 25), leather = Garment(34, 35);

            Assert.False(order.removeGarmentInOrder(ref shirt));
            Assert.True(order.addGarmentInOrder(ref shirt) && order.addGarmentInOrder(ref shirt));
            // Another object for a garment already in the order is counted with it.
            Assert.True(order.addGarmentInOrder(ref sameShirt));
            Assert.Equal((3, 1, 3, 7.5m), (shirt.count.Value, sameShirt.count.Value, order.getGarmentCount(), order.getSubtotal()));

            // Comforters and leather are flagged on their first add only.
            Assert.True(order.addGarmentInOrder(ref comforter));
            Assert.Equal((true, false), (order.didPreviouslyAddComforter(), order.didPreviouslyAddedLeatherPants()));
            order.addGarmentInOrder(ref comforter);
            Assert.False(order.didPreviouslyAddComforter());
            order.addGarmentInOrder(ref leather);
            Assert.True(order.didPreviouslyAddedLeatherPants());

            // The last unit takes the garment out of the order, and then it cannot be removed.
            Assert.True(order.removeGarmentInOrder(ref leather));
            Assert.Equal((0, 5, 57.5m), (leather.count.Value, order.getGarmentCount(), order.getSubtotal()));
            Assert.False(order.removeGarmentInOrder(ref leather));
            while (order.removeGarmentInOrder(ref shirt) | order.removeGarmentInOrder(ref comforter)) { }
            Assert.True(order.isOrderGarmentEmpty());
        }
    }
}
