/*
 * Drives placing and editing an order and editing the account through the same shared server
 * fixture. Each test signs in a fresh customer and may seed a card or an order through the REST
 * client. It then runs a command script on the phone and checks both the rendered screen and the
 * order or customer held in server.Store. The account test also relaunches the phone and checks
 * the same values again.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using AndroidHost;
using Hamper.Client.Api;
using Hamper.Web.Models;
using Xunit;

namespace Hamper.Tests
{
    /// <summary>
    /// Placing and editing an order and editing the account in the app (003), each driven through
    /// the host's own command handling as the person at the phone types it, against the server
    /// stand-in in-process.
    /// </summary>
    [Collection("server")]
    public class AppOrderTests
    {
        readonly ServerFixture server;

        public AppOrderTests(ServerFixture server)
        {
            this.server = server;
        }

        Order OrderOf(Customer c)
        {
            // Single throws unless the customer has exactly one order, which each test here sets
            // up. The read takes Gate like every other use of the store.
            lock (server.Store.Gate) return server.Store.Orders.Single(o => o.customerID == c.customerID);
        }

        /// <summary>
        /// Returns the quoted text after the first occurrence of id, or an empty string when id is
        /// absent.
        /// </summary>
        static string Shown(string screen, string id) => Regex.Match(screen, id + " \"([^\"]*)\"").Groups[1].Value;

        [Fact]
        public async Task PlacedOrderShowsUnderCurrentOrdersWithTheCheckoutTotal()
        {
            // A saved card is seeded first, and checkout below completes without entering a card.
            var (c, phone) = await server.SignedIn(c => DataProviderApi.AddStripeSource(c.customerID, "tok_Visa_4242_12_2031"));
            using (phone)
            {
                // Wash & Fold (per lb), two shirts and pants; wash and fold; the home address; the
                // first slot of the second day to pick up and of the first day offered to drop off.
                phone.Do("tap placeOrderBtn",
                    "item lvLaundryGarments 0", "item lvActions 0",
                    "item lvDryCleaningGarments 0", "item lvActions 0", "item lvDryCleaningGarments 0", "item lvActions 0",
                    "item lvDryCleaningGarments 1", "item lvActions 0",
                    "tap btnWashNFold", "type etSpecialInstructions Starch the shirts",
                    "tap btnDeliveryAddress", "item lv_address 0",
                    "tap btnPickupTime", "item lvActions 1", "item lvActions 0",
                    "tap btnDropoffTime", "item lvActions 0", "item lvActions 0",
                    "tap btnPlaceOrderNext",
                    "tap checkout_receipt_promo_button", "type checkout_receipt_promo_field nosuchcode", "tap checkout_receipt_promo_button");
                // An unknown code is refused with a dialog.
                Assert.Equal("Invalid promo code", Shown(phone.Screen, "tv_content"));

                phone.Do("tap ok_btn", "tap checkout_receipt_promo_button", "type checkout_receipt_promo_field test", "tap checkout_receipt_promo_button", "tap ok_btn");
                string checkout = phone.Screen;
                // After the dialog is dismissed, the code test is applied and shown with its
                // discount.
                Assert.Equal(("test", "-$1.79"), (Shown(checkout, "checkout_receipt_promo_display"), Shown(checkout, "receipt_tv_discount")));

                phone.Do("tap btn_complete_checkout");
                string home = phone.Screen;
                Assert.StartsWith("activity HomeDrawerActivity", home);
                // The home cost must equal the checkout total read before completing. The count is
                // 1 per-lb item + 2 shirts + 1 pants = 4 items, spread over 3 garment entries.
                Assert.Equal((Shown(checkout, "receipt_tv_total"), "4 Item(s)"), (Shown(home, "orderCost"), Shown(home, "orderItemCount")));

                Order o = OrderOf(c);
                // The first entry in the address picker is stored as addressIndex 1.
                Assert.Equal((1, true, "Starch the shirts", 3), (o.addressIndex.Value, o.hasWashNFold, o.instructions, o.GarmentInfo.Count));
                // Picking the second pickup day and the first drop-off day offered still leaves at
                // least two days between them.
                Assert.True(o.pickup_date.AddDays(2) <= o.dropoff_date);
            }
        }

        [Fact]
        public async Task EditedOrderIsSavedAndItsReceiptShowsTheNewTotal()
        {
            var (c, phone) = await server.SignedIn(c => DataProviderApi.ScheduleNewOrder(new Order
            {
                customerID = c.customerID, addressIndex = 1, deliveryFee = 5.99m, isDelivery = true,
                pickup_date = DateTime.Now.AddDays(2), dropoff_date = DateTime.Now.AddDays(4),
                GarmentInfo = new List<GarmentInfo> { new GarmentInfo { id = 1, count = 4 } }
            }));
            using (phone)
            {
                // Open the receipt, Edit, one pants more, one shirt less, Save.
                phone.Do("item list 0", "tap editOrderButton",
                    "item lvDryCleaningGarments 1", "item lvActions 0", "item lvDryCleaningGarments 0", "item lvActions 1",
                    "tap btnPlaceOrderNext");

                Order o = OrderOf(c);
                // The order started with four of garment 1. One garment 2 added and one garment 1
                // removed gives 1x3 2x1, and (7.50 + 5.00 + 5.99) * 1.0825 is 20.0154, shown as
                // $20.02.
                Assert.Equal("1x3 2x1", string.Join(" ", o.GarmentInfo.OrderBy(g => g.id).Select(g => g.id + "x" + g.count)));
                // (7.50 + 5.00 + 5.99) * 1.0825
                Assert.Equal("$20.02", Shown(phone.Screen, "total"));
            }
        }

        [Fact]
        public async Task ProfileAndAddressesAreShownAgainAfterReloadAndRelaunch()
        {
            var (c, phone) = await server.SignedIn();
            using (phone)
            {
                phone.Do("menu tvAccount", "tap btnEditProfile", "type etPhoneNumber 12345", "tap btnSaveProfile");
                // With only the phone number typed, the profile save is refused.
                Assert.Equal("Oops, fill out all required fields", Shown(phone.Screen, "tv_content"));

                // Completes the profile, edits the Home address, then switches to Office and edits
                // that. Finally it leaves Account and reopens it so the screen is rebuilt.
                phone.Do("tap ok_btn", "type etFirstName Dana", "type etPhoneNumber 7135550199", "tap btnSaveProfile",
                    "tap btnEditAddress", "type etStreetAddress 1600 Main St", "type etSuite 4B", "type etZipCode 77004", "tap btnSaveAddress",
                    "tap btnOffice", "tap btnEditAddress", "type etStreetAddress 500 Post Oak Blvd", "type etSuite 900", "type etZipCode 77056", "tap btnSaveAddress",
                    "menu tvHome", "menu tvAccount");
                AssertAccount(phone);

                // Relaunch gives a new Phone for the same customer, and it is disposed before the
                // outer phone.
                using (Phone again = phone.Relaunch())
                {
                    again.Do("menu tvAccount");
                    AssertAccount(again);
                }
            }
        }

        /// <summary>
        /// Checks the profile and the Home address card, then taps Office and checks that card,
        /// leaving the phone on the Office tab.
        /// </summary>
        static void AssertAccount(Phone phone)
        {
            // Reads title, street, suite and zip, in that order, from one screen dump.
            string[] Card(string screen) => new[] { "tvAddressTitle", "tvAddressStreet", "tvAddressSuite", "tvAddressZip" }.Select(id => Shown(screen, id)).ToArray();

            string screen = phone.Screen;
            // The ten typed digits are shown formatted as (713) 555 - 0199.
            Assert.Equal(("Dana Lee", "(713) 555 - 0199"), (Shown(screen, "tvProfileName"), Shown(screen, "tvProfilePhone")));
            Assert.Equal(new[] { "Home", "1600 Main St", "4B", "77004" }, Card(screen));
            phone.Do("tap btnOffice");
            Assert.Equal(new[] { "Office", "500 Post Oak Blvd", "900", "77056" }, Card(phone.Screen));
        }
    }
}
