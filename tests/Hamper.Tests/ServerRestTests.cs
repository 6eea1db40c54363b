using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Hamper.Client.Api;
using Hamper.Client.Exception;
using Hamper.Web.Models;
using Newtonsoft.Json;
using Xunit;

namespace Hamper.Tests
{
    /// <summary>The DataProviderApi jobs the view models use, against the server stand-in.</summary>
    [Collection("server")]
    public class ServerRestTests
    {
        private readonly ServerFixture server;

        public ServerRestTests(ServerFixture server)
        {
            this.server = server;
        }

        private static Order NewOrder(int customerID, params (int id, int count)[] garments)
        {
            var o = new Order
            {
                customerID = customerID, addressIndex = 1, deliveryFee = 5.99m, isDelivery = true, instructions = "starch",
                pickup_date = DateTime.Now.AddDays(1), dropoff_date = DateTime.Now.AddDays(3)
            };
            foreach (var g in garments)
            {
                o.GarmentInfo.Add(new GarmentInfo { id = g.id, count = g.count });
            }
            return o;
        }

        [Fact]
        public async Task LogIn()
        {
            HamperResponseException wrong = await Assert.ThrowsAsync<HamperResponseException>(() => server.SignIn("demo@mail.example", "nope"));
            Assert.Equal(HamperResponse.ExceptionType.FailedLoginException, wrong.response.GetErrorType());
            Assert.Equal("The email or password is incorrect", wrong.response.GetErrorDescription());

            Customer c = await server.SignIn("demo@mail.example", "demo1234");
            Assert.True(c.verified);
            Assert.Equal("Demo", c.first_name);
            Assert.Equal("77003", c.zip_1);
            Assert.Null(c.password);
        }

        [Fact]
        public async Task SignUpAndVerify()
        {
            var ann = new Customer { first_name = "Ann", last_name = "Kim", email = "ann.kim@mail.example", password = "s3cret", phone_number = "7135550102" };
            int id = await DataProviderApi.SignUp(ann);
            Assert.NotEqual(0, id);
            var again = await ServerFixture.Refused(() => DataProviderApi.SignUp(new Customer { first_name = "A", email = "ANN.KIM@mail.example", password = "x" }));
            Assert.Equal((HttpStatusCode.NotFound, "An account with this email already exists"), again);

            Customer c = await server.SignIn("ann.kim@mail.example", "s3cret");
            Assert.Equal(id, c.customerID);
            Assert.False(c.verified);
            var bad = await ServerFixture.Refused(() => DataProviderApi.ConfirmResetPasswordCode(new ResetPasswordCode { customerID = id, code = 1 }));
            Assert.Equal((HttpStatusCode.BadRequest, "Invalid code. Please try again"), bad);
            Assert.True(await DataProviderApi.ConfirmResetPasswordCode(new ResetPasswordCode { customerID = id, code = server.MailedCode(id, "verify") }));
            Assert.True((await server.SignIn("ann.kim@mail.example", "s3cret")).verified);
        }

        [Fact]
        public async Task ResetPassword()
        {
            Customer c = await server.NewCustomer();
            int id = await DataProviderApi.SendResetPasswordCode(c.email);
            Assert.Equal(c.customerID, id);
            await DataProviderApi.ConfirmResetPasswordCode(new ResetPasswordCode { customerID = id, code = server.MailedCode(id, "reset") });
            await DataProviderApi.ResetCustomerPassword(new Customer { customerID = id, email = c.email, password = "new-pw" });

            await Assert.ThrowsAsync<HamperResponseException>(() => server.SignIn(c.email, "pw-" + c.email));
            Assert.Equal(id, (await server.SignIn(c.email, "new-pw")).customerID);
        }

        [Fact]
        public async Task ProfileAndAddresses()
        {
            Customer c = await server.NewCustomer();
            c.phone_number = "(281) 555-0199";
            c.address_name_2 = "Work"; c.street_address_2 = "2 Post Oak Blvd"; c.zip_2 = "77056"; c.suite_2 = "400";
            await DataProviderApi.Update(c);

            Customer local = new Customer { customerID = c.customerID, zip_1 = "stale" };
            Assert.Equal("2815550199", (await DataProviderApi.FetchCustomerProfile(local)).phone_number);
            await DataProviderApi.FetchCustomerAddresses(local);
            Assert.Equal(("77003", "2 Post Oak Blvd", "77056", "400"), (local.zip_1, local.street_address_2, local.zip_2, local.suite_2));
        }

        [Fact]
        public async Task ContactUs()
        {
            Customer c = await server.NewCustomer();
            await DataProviderApi.ContactUs(c.customerID, "Where is my coat?");
            lock (server.Store.Gate)
            {
                Assert.Contains(c.email + ": Where is my coat?", server.Store.SupportMessages);
            }
            Assert.Equal((HttpStatusCode.BadRequest, "Please enter a message"), await ServerFixture.Refused(() => DataProviderApi.ContactUs(c.customerID, " ")));
        }

        [Fact]
        public async Task Orders()
        {
            Customer c = await server.NewCustomer();
            Assert.Empty(await DataProviderApi.FetchOrders(c.customerID, "current"));
            await DataProviderApi.ScheduleNewOrder(NewOrder(c.customerID, (1, 2), (2, 1)));

            OrderInfo row = (await DataProviderApi.FetchOrders(c.customerID, "current")).Single();
            // Shirts 2 x 2.50 + pants 5.00 + fee 5.99 = 15.99, taxed at 8.25%.
            Assert.Equal((10.00m, 0.0825, Math.Round(15.99m * 1.0825m, 4), "Initiated"), (row.subTotal.Value, row.tax.Value, row.total.Value, row.status_str));

            Order o = await DataProviderApi.FetchOrder(row.orderID);
            Assert.Equal(new[] { (1, "Shirt", 2), (2, "Pants", 1) }, o.GarmentInfo.Select(g => (g.id, g.name, g.count.Value)).OrderBy(g => g.Item1));
            Assert.Equal("starch", o.instructions);

            o.GarmentInfo = new List<GarmentInfo> { new GarmentInfo { id = 9, count = 1 } };
            await DataProviderApi.UpdateOrder(o);
            Assert.Equal("Coat", (await DataProviderApi.FetchOrder(o.orderID)).GarmentInfo.Single().name);

            o.statusID = 8;
            Assert.Equal("\"Cancelled\"", await DataProviderApi.UpdateOrderStatus(o));
            Assert.Empty(await DataProviderApi.FetchOrders(c.customerID, "current"));
            Assert.Equal(o.orderID, (await DataProviderApi.FetchOrders(c.customerID, "history")).Single().orderID);
        }

        [Fact]
        public async Task Promo()
        {
            Customer c = await server.NewCustomer();
            Promo p = await DataProviderApi.ValidatePromo(c.customerID, "UNLIMITED_promo");
            Assert.Equal((3, 5.0, true), (p.promoID, p.discount_amount, p.is_percentage.Value));
            Assert.Equal((HttpStatusCode.BadRequest, "Invalid promo code"), await ServerFixture.Refused(() => DataProviderApi.ValidatePromo(c.customerID, "nosuchcode")));

            Order o = NewOrder(c.customerID, (1, 1));
            o.UsedPromo = new UsedPromo { Promo = await DataProviderApi.ValidatePromo(c.customerID, "test") };
            await DataProviderApi.ScheduleNewOrder(o);
            Assert.Equal((HttpStatusCode.BadRequest, "You have already used this promo code"), await ServerFixture.Refused(() => DataProviderApi.ValidatePromo(c.customerID, "test")));
        }

        [Fact]
        public async Task Prices()
        {
            await server.SignIn("demo@mail.example", "demo1234");
            List<GarmentInfo> prices = await DataProviderApi.FetchGarmentPrices();
            Assert.Equal(25, prices.Count);
            // The ids IOrderViewModel knows in release mode: laundry 37/38, comforters 25/26, leather 34.
            Assert.Subset(prices.Select(g => g.id).ToHashSet(), new HashSet<int> { 25, 26, 34, 37, 38 });
            Assert.All(prices, g => Assert.True(g.count == 0 && g.price > 0));
        }

        [Fact]
        public async Task DeliveryInfo()
        {
            await server.SignIn("demo@mail.example", "demo1234");
            DeliveryMetadataV2 d = await DataProviderApi.FetchDeliveryMetadata("77003");
            Assert.Equal((77003, 0.0825, 800, 1800, 5.99m, 10.0), (d.ZipCode, d.Tax, d.OpenTime.Value, d.CloseTime.Value, d.DeliveryFee, d.MinimumDeliveryFee.Value));
            Assert.True(d.PickupWindow > 0);
            Assert.Equal((HttpStatusCode.BadRequest, "Sorry, we do not serve zip code 10001 yet"), await ServerFixture.Refused(() => DataProviderApi.FetchDeliveryMetadata("10001")));
        }

        [Fact]
        public async Task Cards()
        {
            Customer c = await server.NewCustomer();
            HamperStripeCard visa = await DataProviderApi.AddStripeSource(c.customerID, "tok_Visa_4242_12_2031");
            HamperStripeCard amex = await DataProviderApi.AddStripeSource(c.customerID, "tok_AmericanExpress_0005_1_2032");
            HamperStripeCustomer wallet = await DataProviderApi.FetchStripeCustomer(c.customerID);
            Assert.Equal(new[] { ("Visa", 4242, true), ("AmericanExpress", 5, false) }, wallet.cards.Select(k => (k.brand, k.last4, k.isDefault)));
            Assert.Equal(visa.id, wallet.default_card);

            await DataProviderApi.DeleteStripeSource(c.customerID, visa.id);
            wallet = await DataProviderApi.FetchStripeCustomer(c.customerID);
            Assert.Equal((amex.id, amex.id), (wallet.cards.Single().id, wallet.default_card));
        }

        [Fact]
        public async Task Charge()
        {
            Customer c = await server.NewCustomer();
            await DataProviderApi.AddStripeSource(c.customerID, "tok_Visa_4242_12_2031");
            await DataProviderApi.ScheduleNewOrder(NewOrder(c.customerID, (1, 3)));
            int orderID = (await DataProviderApi.FetchOrders(c.customerID, "current")).Single().orderID;

            Assert.Equal((HttpStatusCode.PaymentRequired, "Your card was declined"), await ServerFixture.Refused(() => DataProviderApi.ChargeStripeSource(orderID)));
            Assert.False((await DataProviderApi.FetchOrder(orderID)).hasPaid);

            lock (server.Store.Gate) server.Store.ChargesSucceed = true;
            try
            {
                await DataProviderApi.ChargeStripeSource(orderID);
            }
            finally
            {
                lock (server.Store.Gate) server.Store.ChargesSucceed = false;
            }
            Order paid = await DataProviderApi.FetchOrder(orderID);
            Assert.True(paid.hasPaid);
            Assert.Equal(4242, JsonConvert.DeserializeObject<HamperStripeCard>(paid.paymentMethod).last4);
        }
        // The rules the jobs rest on.

        [Fact]
        public async Task OnlyAnUnknownBearerTokenIs401()
        {
            await server.SignIn("demo@mail.example", "demo1234");
            DataProviderApi.RestoreAuthToken("{\"access_token\":\"t-forged\"}");
            Assert.Equal(HttpStatusCode.Unauthorized, (await ServerFixture.Refused(() => DataProviderApi.FetchGarmentPrices())).status);
        }

        [Fact]
        public async Task AnotherCustomersIdIsRefused()
        {
            Customer other = await server.NewCustomer();
            await DataProviderApi.AddStripeSource(other.customerID, "tok_Visa_4242_12_2031");
            await server.NewCustomer();
            Assert.Equal(HttpStatusCode.Forbidden, (await ServerFixture.Refused(() => DataProviderApi.FetchStripeCustomer(other.customerID))).status);
            Assert.Equal(HttpStatusCode.Forbidden, (await ServerFixture.Refused(() => DataProviderApi.ContactUs(other.customerID, "hi"))).status);
        }

        [Fact]
        public async Task FacebookLoginAndWhoArrivesVerified()
        {
            HamperResponseException unknown = await Assert.ThrowsAsync<HamperResponseException>(() => server.SignIn("", "fb-forged", "fb"));
            Assert.Equal(HamperResponse.ExceptionType.FailedLoginException, unknown.response.GetErrorType());

            // A Facebook user with no account yet: the partial customer pre-fills the sign-up.
            HamperResponseException incomplete = await Assert.ThrowsAsync<HamperResponseException>(() => server.SignIn("", "fb-token-jane", "fb"));
            Assert.Equal(HamperResponse.ExceptionType.IncompleteCustomerException, incomplete.response.GetErrorType());
            Customer jane = JsonConvert.DeserializeObject<Customer>(incomplete.response.GetErrorDescription().Replace("\\", ""));
            Assert.Equal(("Jane", "jane.doe@mail.example"), (jane.first_name, jane.email));

            jane.password = "jane-pw";
            jane.verified = true;
            await DataProviderApi.SignUp(jane);
            Customer signedIn = await server.SignIn("", "fb-token-jane", "fb");
            Assert.Equal(("jane.doe@mail.example", true), (signedIn.email, signedIn.verified));

            // Any other sign-up that claims to be verified is not.
            await DataProviderApi.SignUp(new Customer { first_name = "Max", email = "max@mail.example", password = "max-pw", verified = true });
            Assert.False((await server.SignIn("max@mail.example", "max-pw")).verified);
        }

        [Fact]
        public async Task PromoExpiryAndCancelFreesThePromo()
        {
            Customer c = await server.NewCustomer();
            Assert.Equal("This promo code has expired", (await ServerFixture.Refused(() => DataProviderApi.ValidatePromo(c.customerID, "springclean"))).text);

            Order o = NewOrder(c.customerID, (1, 1));
            o.UsedPromo = new UsedPromo { Promo = new Promo { code = "test" } };
            await DataProviderApi.ScheduleNewOrder(o);
            OrderInfo row = (await DataProviderApi.FetchOrders(c.customerID, "current")).Single();
            // 10% of (2.50 + 5.99) off, then 8.25% tax.
            Assert.Equal((0.849m, Math.Round(8.49m * 0.9m * 1.0825m, 4)), (row.totalDiscount.Value, row.total.Value));

            await DataProviderApi.UpdateOrderStatus(new Order { orderID = row.orderID, statusID = 8 });
            Assert.Equal("test", (await DataProviderApi.ValidatePromo(c.customerID, "test")).code);
        }

        [Fact]
        public async Task CustomerMayOnlyCancelAndOnlyBeforePickup()
        {
            Customer c = await server.NewCustomer();
            await DataProviderApi.ScheduleNewOrder(NewOrder(c.customerID, (2, 1)));
            int orderID = (await DataProviderApi.FetchOrders(c.customerID, "current")).Single().orderID;

            Assert.Equal(HttpStatusCode.Forbidden, (await ServerFixture.Refused(() => DataProviderApi.UpdateOrderStatus(new Order { orderID = orderID, statusID = 6 }))).status);
            lock (server.Store.Gate) server.Store.Orders.Single(x => x.orderID == orderID).statusID = 2;
            Assert.Equal("This order can no longer be cancelled", (await ServerFixture.Refused(() => DataProviderApi.UpdateOrderStatus(new Order { orderID = orderID, statusID = 8 }))).text);
        }
    }
}
