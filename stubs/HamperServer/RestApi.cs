// Stand-in for the backend server (not part of the project): the REST API that 002's
// DataProviderApi calls for the view models (shared/reference/rest_api.md). Bodies are the
// project's own classes through Newtonsoft.Json, so wire names are the C# member names. Errors
// are 400 (or 403/404/402) with a JSON string the app shows (plain text for the card calls); 401
// only for a Bearer token the server does not know. The box and admin calls, which nothing makes,
// are left out.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Hamper.Client.Object;
using Hamper.CoreV2.Enum;
using Hamper.Web.Models;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.WebUtilities;
using Newtonsoft.Json;

namespace HamperServer
{
    public static class RestApi
    {
        private class Call
        {
            public HttpContext http;
            public string body;
            public Customer who;

            public T Body<T>()
            {
                T value = JsonConvert.DeserializeObject<T>(body, Store.Json);
                if (value == null)
                {
                    throw new JsonSerializationException("the request has no body");
                }
                return value;
            }

            public string Query(string name)
            {
                return http.Request.Query[name].ToString();
            }

            public int Int(string name)
            {
                return int.Parse(Query(name));
            }

            /// <summary>A customerID in the query must be the signed-in customer's.</summary>
            public bool Mine(string name)
            {
                return Int(name) == who.customerID;
            }
        }

        private static IResult Json(object o)
        {
            return Results.Content(JsonConvert.SerializeObject(o, Store.Json), "application/json", Encoding.UTF8);
        }

        private static IResult Fail(string message, int status = 400)
        {
            return Results.Content(JsonConvert.SerializeObject(message), "application/json", Encoding.UTF8, status);
        }

        /// <summary>PaymentViewModel shows an error body as it comes, so the card and charge calls answer in plain text.</summary>
        private static IResult FailText(string message, int status = 400)
        {
            return Results.Content(message, "text/plain", Encoding.UTF8, status);
        }

        private static readonly IResult NotYours = Fail("This belongs to another account", 403);

        private static IResult TokenError(string error, string description)
        {
            return Results.Content(JsonConvert.SerializeObject(new { error, error_description = description }), "application/json", Encoding.UTF8, 400);
        }

        private static Customer Public(Customer c)
        {
            Customer p = Store.Copy(c);
            p.password = null;
            return p;
        }

        private static void On(WebApplication app, Store s, string method, string path, bool auth, Func<Call, IResult> handler)
        {
            app.MapMethods(path, new[] { method }, async (HttpContext http) =>
            {
                string body;
                using (var reader = new StreamReader(http.Request.Body))
                {
                    body = await reader.ReadToEndAsync();
                }
                lock (s.Gate)
                {
                    var call = new Call { http = http, body = body };
                    if (auth)
                    {
                        string header = http.Request.Headers.Authorization.ToString();
                        int id;
                        if (header.StartsWith("Bearer ") && s.Tokens.TryGetValue(header.Substring(7).Trim(), out id))
                        {
                            call.who = s.ById(id);
                        }
                        if (call.who == null)
                        {
                            return Results.Unauthorized();
                        }
                    }
                    return handler(call);
                }
            });
        }

        public static void Map(WebApplication app, Store s)
        {
            // The token endpoint's form body comes as text/plain, so it is parsed by hand. The
            // Basic header is the client's placeholder and is not checked.
            On(app, s, "POST", "accesstoken", false, call =>
            {
                var form = QueryHelpers.ParseQuery(call.body);
                string username = form["username"], password = form["password"], loginType = form["login_type"];
                if (form["grant_type"] != "password")
                {
                    return TokenError("unsupported_grant_type", "Only the password grant is supported");
                }
                Customer c;
                if (loginType == "native")
                {
                    c = s.ByEmail(username);
                    if (c == null || string.IsNullOrEmpty(c.password) || c.password != password)
                    {
                        return TokenError("failedloginexception", "The email or password is incorrect");
                    }
                }
                else if (loginType == "fb")
                {
                    // The password is the Facebook access token; the seed says whom Facebook would name.
                    FacebookUser fb = s.Seed.facebookUsers.FirstOrDefault(f => f.token == password);
                    if (fb == null)
                    {
                        return TokenError("failedloginexception", "Facebook could not confirm this login");
                    }
                    c = s.ByEmail(fb.email);
                    if (c == null)
                    {
                        return TokenError("incompletecustomerexception", JsonConvert.SerializeObject(new { fb.first_name, fb.last_name, fb.email }));
                    }
                }
                else
                {
                    return TokenError("failedloginexception", "This login type is not served");
                }
                string token = "t-" + Guid.NewGuid().ToString("N");
                s.Tokens[token] = c.customerID;
                return Json(new AuthToken { access_token = token, token_type = "bearer", expires_in = 86399 });
            });

            On(app, s, "POST", "api/customer/login", true, call =>
            {
                Customer sent = call.Body<Customer>();
                if (sent.MobileDebuggingInfo != null)
                {
                    s.DebuggingInfo[call.who.customerID] = JsonConvert.SerializeObject(sent.MobileDebuggingInfo, Store.Json);
                }
                call.who.lastLogin = DateTime.UtcNow;
                return Json(Public(call.who));
            });

            // Sign-up errors are 404: the only code whose body the app shows for this call.
            On(app, s, "PUT", "api/customer/signup", false, call =>
            {
                Customer c = call.Body<Customer>();
                if (string.IsNullOrWhiteSpace(c.email) || !c.email.Contains("@"))
                {
                    return Fail("Please enter a valid email", 404);
                }
                if (string.IsNullOrEmpty(c.password))
                {
                    return Fail("Please enter a password", 404);
                }
                if (string.IsNullOrWhiteSpace(c.first_name))
                {
                    return Fail("Please enter your name", 404);
                }
                if (s.ByEmail(c.email) != null)
                {
                    return Fail("An account with this email already exists", 404);
                }
                return Json(Public(s.AddCustomer(c, false, null)));
            });

            On(app, s, "PUT", "api/customer/update", true, call =>
            {
                Customer c = call.Body<Customer>(), who = call.who;
                if (c.customerID != 0 && c.customerID != who.customerID)
                {
                    return NotYours;
                }
                if (!string.IsNullOrWhiteSpace(c.first_name)) who.first_name = c.first_name;
                if (!string.IsNullOrWhiteSpace(c.last_name)) who.last_name = c.last_name;
                if (c.phone_number != null) who.phone_number = Store.Digits(c.phone_number);
                who.address_name_1 = c.address_name_1; who.street_address_1 = c.street_address_1; who.zip_1 = c.zip_1; who.suite_1 = c.suite_1;
                who.address_name_2 = c.address_name_2; who.street_address_2 = c.street_address_2; who.zip_2 = c.zip_2; who.suite_2 = c.suite_2;
                who.address_name_3 = c.address_name_3; who.street_address_3 = c.street_address_3; who.zip_3 = c.zip_3; who.suite_3 = c.suite_3;
                return Results.Ok();
            });

            On(app, s, "POST", "api/customer/profile", true, call => Json(Public(call.who)));
            On(app, s, "POST", "api/customer/addresses", true, call => Json(Public(call.who)));

            // Mails a password-reset code and answers the customerID as a bare number.
            On(app, s, "POST", "api/customer/requestverificationcode", false, call =>
            {
                if (call.Query("requestType") != "resetpassword")
                {
                    return Fail("Unknown request type");
                }
                Customer c = s.ByEmail(call.Body<string>());
                if (c == null)
                {
                    return Fail("No account was found for this email");
                }
                s.Mail(c, "reset", null);
                return Results.Content(c.customerID.ToString(), "application/json");
            });

            // One endpoint for both codes: either proves the e-mail, so the customer is verified.
            On(app, s, "POST", "api/customer/confirmverifycode", false, call =>
            {
                ResetPasswordCode sent = call.Body<ResetPasswordCode>();
                MailedCode match;
                string error = s.CheckCode(sent.customerID, sent.code, null, out match);
                if (error != null)
                {
                    return Fail(error == "expired" ? "This code has expired. Please request a new one" : "Invalid code. Please try again");
                }
                s.ById(sent.customerID).verified = true;
                if (match.kind == "verify")
                {
                    s.Codes.Remove(match);
                }
                match.confirmed = true;
                return Results.Ok();
            });

            On(app, s, "POST", "api/customer/resetpassword", false, call =>
            {
                Customer sent = call.Body<Customer>();
                Customer c = s.ById(sent.customerID);
                MailedCode code = s.Codes.FirstOrDefault(m => c != null && m.customerID == c.customerID && m.kind == "reset" && m.confirmed && m.expireOn >= DateTime.UtcNow);
                if (code == null || (sent.email != null && !string.Equals(sent.email, c.email, StringComparison.OrdinalIgnoreCase)))
                {
                    return Fail("Please confirm the code we emailed you first");
                }
                if (string.IsNullOrEmpty(sent.password))
                {
                    return Fail("Please enter a valid password");
                }
                c.password = sent.password;
                s.Codes.Remove(code);
                return Results.Ok();
            });

            On(app, s, "POST", "api/customer/contactus", true, call =>
            {
                if (!call.Mine("customerID")) return NotYours;
                string message = call.Body<string>();
                if (string.IsNullOrWhiteSpace(message))
                {
                    return Fail("Please enter a message");
                }
                s.SupportMessages.Add(call.who.email + ": " + message);
                Console.WriteLine("[support message from {0}] {1}", call.who.email, message);
                return Results.Ok();
            });

            On(app, s, "PUT", "api/customer/UpdateReferralLink", true, call =>
            {
                if (!call.Mine("customerID")) return NotYours;
                string alias = call.Query("referralUrlAlias");
                if (string.IsNullOrWhiteSpace(alias))
                {
                    return Fail("The referral link is missing");
                }
                call.who.referralUrlAlias = alias;
                return Results.Ok();
            });

            // current: not yet dropped off or cancelled; history: dropped off or cancelled. Newest first.
            On(app, s, "GET", "api/customer/orders", true, call =>
            {
                if (!call.Mine("customerID")) return NotYours;
                string type = call.Query("orderType");
                if (type != "current" && type != "history")
                {
                    return Fail("Unknown order type");
                }
                Func<Order, bool> done = o => o.statusID == (int)Enums.OrderStatus.DROPPED || o.statusID == (int)Enums.OrderStatus.CANCELLED;
                return Json(s.Orders.Where(o => o.customerID == call.who.customerID && done(o) == (type == "history"))
                    .OrderByDescending(o => o.orderID).Select(s.Info).ToList());
            });

            On(app, s, "GET", "api/order", true, call =>
            {
                Order o = s.OrderOf(call.Int("orderID"), call.who.customerID);
                return o == null ? Fail("Order not found", 404) : Json(o);
            });

            On(app, s, "POST", "api/order/new", true, call =>
            {
                Order o = call.Body<Order>();
                if (o.customerID != 0 && o.customerID != call.who.customerID)
                {
                    return NotYours;
                }
                string error;
                List<GarmentInfo> lines = s.Lines(o.GarmentInfo, 0, out error);
                if (error != null)
                {
                    return Fail(error);
                }
                if (o.dropoff_date < o.pickup_date)
                {
                    return Fail("The drop-off must come after the pick-up");
                }
                Promo sent = o.UsedPromo == null ? null : o.UsedPromo.Promo;
                Promo promo = sent == null ? null : s.FindPromo(sent.code) ?? s.Seed.promos.FirstOrDefault(p => p.promoID == sent.promoID);
                if (sent != null)
                {
                    string promoError = s.PromoError(promo, call.who.customerID);
                    if (promoError != null)
                    {
                        return Fail(PromoMessage(promoError));
                    }
                }
                o.customerID = call.who.customerID;
                o.statusID = (int)Enums.OrderStatus.INITIATED;
                o.hasPaid = false;
                o.paymentMethod = null;
                o.GarmentInfo = lines;
                s.RedeemPromo(s.NewOrder(o), promo);
                return Results.Ok();
            });

            On(app, s, "PUT", "api/order/update", true, call =>
            {
                Order sent = call.Body<Order>();
                Order o = s.OrderOf(sent.orderID, call.who.customerID);
                if (o == null)
                {
                    return Fail("Order not found", 404);
                }
                if (o.statusID == (int)Enums.OrderStatus.DROPPED || o.statusID == (int)Enums.OrderStatus.CANCELLED)
                {
                    return Fail("This order can no longer be changed");
                }
                string error;
                List<GarmentInfo> lines = s.Lines(sent.GarmentInfo, o.orderID, out error);
                if (error != null)
                {
                    return Fail(error);
                }
                o.GarmentInfo = lines;
                o.pickup_date = sent.pickup_date; o.dropoff_date = sent.dropoff_date;
                o.instructions = sent.instructions; o.hasWashNFold = sent.hasWashNFold; o.addressIndex = sent.addressIndex;
                o.isDelivery = sent.isDelivery; o.deliverToHomeAddress = sent.deliverToHomeAddress; o.didSkip = sent.didSkip;
                o.deliveryFee = sent.deliveryFee;
                return Results.Ok();
            });

            // A customer may only cancel, and only before the pick-up; cancelling frees the promo.
            On(app, s, "PUT", "api/order/updatestatus", true, call =>
            {
                Order o = s.OrderOf(call.Int("orderID"), call.who.customerID);
                if (o == null)
                {
                    return Fail("Order not found", 404);
                }
                if (call.Int("statusID") != (int)Enums.OrderStatus.CANCELLED)
                {
                    return Fail("Only the plant can set that status", 403);
                }
                if (o.statusID != (int)Enums.OrderStatus.INITIATED)
                {
                    return Fail("This order can no longer be cancelled");
                }
                o.statusID = (int)Enums.OrderStatus.CANCELLED;
                o.UsedPromo = null;
                return Json(Store.StatusLabel(o.statusID));
            });

            On(app, s, "GET", "api/promo/validate", true, call =>
            {
                if (!call.Mine("customerID")) return NotYours;
                Promo p = s.FindPromo(call.Query("code"));
                string error = s.PromoError(p, call.who.customerID);
                return error != null ? Fail(PromoMessage(error)) : Json(p);
            });

            On(app, s, "GET", "api/metadata", true, call =>
                Json(s.Seed.garments.Select(g => new GarmentInfo { id = g.id, name = g.name, price = g.price, count = 0 }).ToList()));

            On(app, s, "GET", "api/metadata/deliveryinfo", true, call =>
            {
                string zip = call.Query("zipCode");
                DeliveryMetadataV2 info = s.DeliveryInfo(zip);
                return info == null ? Fail("Sorry, we do not serve zip code " + zip + " yet") : Json(info);
            });

            On(app, s, "GET", "api/payment/fetchstripecustomer", true, call =>
                call.Mine("customerID") ? Json(s.Wallet(call.who.customerID)) : NotYours);

            On(app, s, "POST", "api/payment/addstripesource", true, call =>
            {
                if (!call.Mine("customerID")) return NotYours;
                HamperStripeCard card = s.AddCard(call.who.customerID, call.Query("token"));
                return card == null ? FailText("This card could not be saved: the card token is not valid") : Json(card);
            });

            On(app, s, "DELETE", "api/payment", true, call =>
            {
                if (!call.Mine("customerId")) return NotYours;
                HamperStripeCard card = s.DeleteCard(call.who.customerID, call.Query("cardId"));
                return card == null ? FailText("Card not found", 404) : Json(card);
            });

            // Billing: declined unless a test has set the store to pay.
            On(app, s, "POST", "api/payment/chargestripesource", true, call =>
            {
                Order o = s.OrderOf(call.Int("orderID"), call.who.customerID);
                if (o == null)
                {
                    return FailText("Order not found", 404);
                }
                if (o.hasPaid || o.statusID == (int)Enums.OrderStatus.CANCELLED)
                {
                    return FailText(o.hasPaid ? "This order has already been paid" : "A cancelled order cannot be paid");
                }
                HamperStripeCustomer wallet = s.Wallet(call.who.customerID);
                HamperStripeCard card = wallet.cards.FirstOrDefault(c => c.id == wallet.default_card);
                if (card == null)
                {
                    return FailText("Please add a card first");
                }
                if (!s.ChargesSucceed)
                {
                    return FailText("Your card was declined", 402);
                }
                o.hasPaid = true;
                o.paymentMethod = JsonConvert.SerializeObject(card);
                Console.WriteLine("[billing] order {0} charged {1:0.00} to {2} {3}", o.orderID, s.Info(o).total, card.brand, card.last4);
                return Results.Ok();
            });
        }

        private static string PromoMessage(string error)
        {
            return error == "expired" ? "This promo code has expired"
                : error == "used" ? "You have already used this promo code" : "Invalid promo code";
        }
    }
}
