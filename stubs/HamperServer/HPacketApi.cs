// Stand-in for the backend server (not part of the project): the older HPacket protocol that
// 001's DataProvider posts to "/" (shared/reference/v1_protocol.md): a length-prefixed JSON
// HPacket each way. A reply is the request packet with the parts the server fills in replaced,
// so every part it does not replace is echoed.
//
// IDENTIFICATION BY E-MAIL: the client RSA-encrypts passwords (and the Facebook token) with the
// real server's public key, and only the real server holds the private key. This stand-in
// cannot decrypt them, so on this protocol it identifies a customer by e-mail alone and does not
// check passwords; a password set through this protocol is not usable on the REST API.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Hamper.Core.Comm;
using Hamper.Core.Comm.Packet;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;
using Core = Hamper.Core.Models;
using Web = Hamper.Web.Models;

namespace HamperServer
{
    public static class HPacketApi
    {
        private static readonly string[] CustomerFields =
        {
            "first_name", "last_name", "email", "phone_number",
            "address_name_1", "street_address_1", "zip_1", "suite_1",
            "address_name_2", "street_address_2", "zip_2", "suite_2",
            "address_name_3", "street_address_3", "zip_3", "suite_3"
        };

        public static void Map(WebApplication app, Store s)
        {
            app.MapPost("/", async (HttpContext http) =>
            {
                var body = new MemoryStream();
                await http.Request.Body.CopyToAsync(body);
                body.Position = 0;
                HPacket packet = JsonConvert.DeserializeObject<HPacket>(new BinaryReader(body).ReadString(), Store.Json);
                lock (s.Gate)
                {
                    packet.response = Handle(s, packet);
                }
                var reply = new MemoryStream();
                new BinaryWriter(reply).Write(JsonConvert.SerializeObject(packet, Store.Json));
                return Results.Bytes(reply.ToArray(), "application/octet-stream");
            });
        }

        private static ResponseCode Handle(Store s, HPacket p)
        {
            bool byEmail = p.command == Command.ValidateLogin || p.command == Command.ValidateFacebookLogin;
            Web.Customer c = p.customer == null ? null
                : p.customer.customerID != 0 && !byEmail ? s.ById(p.customer.customerID) : s.ByEmail(p.customer.email);
            switch (p.command)
            {
                case Command.ValidateLogin:
                case Command.ValidateFacebookLogin:
                    if (c == null) return ResponseCode.CUSTOMER_NOT_FOUND;
                    ToCore(c, p.customer);
                    if (!c.verified) return ResponseCode.CUSTOMER_NOT_VERIFIED;
                    c.lastLogin = DateTime.UtcNow;
                    p.customer.lastLogin = c.lastLogin.Value.ToLocalTime();
                    if (p.metadata != null && p.metadata.debuggingInfo != null)
                    {
                        s.DebuggingInfo[c.customerID] = JsonConvert.SerializeObject(p.metadata.debuggingInfo);
                    }
                    return ResponseCode.SUCCESS;

                case Command.AddCustomer:
                    if (s.ByEmail(p.customer.email) != null) return ResponseCode.CUSTOMER_EXISTS;
                    var added = new Web.Customer { verified = p.customer.verified };
                    Copy(p.customer, added, CustomerFields);
                    ToCore(s.AddCustomer(added, false, s.Seed.v1VerificationCode), p.customer);
                    return ResponseCode.SUCCESS;

                case Command.UpdateCustomer:
                    if (c == null) return ResponseCode.CUSTOMER_NOT_FOUND;
                    Web.Customer other = s.ByEmail(p.customer.email);
                    if (other != null && other != c) return ResponseCode.CUSTOMER_EXISTS;
                    Copy(p.customer, c, CustomerFields);
                    c.phone_number = Store.Digits(c.phone_number);
                    ToCore(c, p.customer);
                    return ResponseCode.SUCCESS;

                case Command.RemoveCustomer:
                    if (c == null) return ResponseCode.CUSTOMER_NOT_FOUND;
                    s.RemoveCustomer(c);
                    return ResponseCode.SUCCESS;

                case Command.SendDebuggingInfo:
                    if (c == null) return ResponseCode.CUSTOMER_NOT_FOUND;
                    s.DebuggingInfo[c.customerID] = JsonConvert.SerializeObject(p.metadata == null ? null : p.metadata.debuggingInfo);
                    return ResponseCode.SUCCESS;

                case Command.SendSupportMessage:
                    if (c == null) return ResponseCode.CUSTOMER_NOT_FOUND;
                    if (string.IsNullOrWhiteSpace(p.supportMessage)) return ResponseCode.UNKNOWN;
                    s.SupportMessages.Add(c.email + ": " + p.supportMessage);
                    Console.WriteLine("[support message from {0}] {1}", c.email, p.supportMessage);
                    return ResponseCode.SUCCESS;

                case Command.AttemptVerifyCustomer:
                case Command.SendVerifyCustomerCode:
                case Command.SendResetPasswordCode:
                case Command.ValidateResetPasswordCode:
                case Command.ResetCustomerPassword:
                    return Codes(s, p);

                case Command.FetchOrders:
                    if (c == null) return ResponseCode.CUSTOMER_NOT_FOUND;
                    p.customer.orderList = s.Orders.Where(o => o.customerID == c.customerID).OrderBy(o => o.orderID).Select(o => ToCore(s, o)).ToList();
                    return ResponseCode.SUCCESS;

                case Command.ValidateBoxLogin:
                    if (c == null && p.customer != null && !string.IsNullOrEmpty(p.customer.phone_number))
                    {
                        c = s.Customers.FirstOrDefault(x => x.phone_number == Store.Digits(p.customer.phone_number));
                    }
                    if (c == null) return ResponseCode.CUSTOMER_NOT_FOUND;
                    Web.Order boxOrder = p.order == null ? null : s.OrderOf(p.order.orderID, c.customerID);
                    if (boxOrder == null) return ResponseCode.ORDER_NOT_FOUND;
                    ToCore(c, p.customer);
                    p.order = ToCore(s, boxOrder);
                    return ResponseCode.SUCCESS;

                case Command.FetchGarmentPrices:
                    p.order = p.order ?? new Core.Order(0);
                    p.order.garmentInfo = new Core.GarmentInfo(true);
                    p.order.garmentInfo.garments.AddRange(s.Seed.garments.Select(g => new Core.Garment(g.id, g.name, g.price.Value, 0)));
                    return ResponseCode.SUCCESS;

                case Command.FetchZipCodes:
                    p.metadata = p.metadata ?? new Core.Metadata();
                    p.metadata.zipCodes = s.Zips();
                    return ResponseCode.SUCCESS;

                case Command.FetchDeliveryServiceTimes:
                    p.metadata = p.metadata ?? new Core.Metadata();
                    p.metadata.deliveryServiceTimes = s.Seed.v1DeliveryServiceTime;
                    return ResponseCode.SUCCESS;

                case Command.AddOrder:
                case Command.FetchOrder:
                case Command.CancelOrder:
                case Command.RemoveOrder:
                case Command.ApplyPromo:
                    return Orders(s, p);

                default:
                    return ResponseCode.UNKNOWN;
            }
        }

        /// <summary>Verification and password-reset codes, found by the customer's e-mail.</summary>
        private static ResponseCode Codes(Store s, HPacket p)
        {
            Core.VerifyCustomer v = p.verify_customer;
            Web.Customer c = v == null ? null : s.ByEmail(v.email);
            if (c == null) return ResponseCode.CUSTOMER_NOT_FOUND;
            MailedCode match;
            switch (p.command)
            {
                case Command.SendVerifyCustomerCode:
                    if (c.verified) return ResponseCode.SUCCESS;
                    s.Mail(c, "verify", s.Seed.v1VerificationCode);
                    return ResponseCode.SUCCESS;
                case Command.SendResetPasswordCode:
                    s.Mail(c, "reset", null);
                    return ResponseCode.SUCCESS;
                case Command.AttemptVerifyCustomer:
                case Command.ValidateResetPasswordCode:
                    string kind = p.command == Command.AttemptVerifyCustomer ? "verify" : "reset";
                    string error = s.CheckCode(c.customerID, v.code, kind, out match);
                    if (error != null) return error == "expired" ? ResponseCode.EXPIRED_VALIDATION_CODE : ResponseCode.INVALID_VALIDATION_CODE;
                    c.verified = true;
                    if (kind == "verify") s.Codes.Remove(match);
                    match.confirmed = true;
                    return ResponseCode.SUCCESS;
                default:
                    // The new password is encrypted for the real server; the stand-in cannot read it.
                    if (s.CheckCode(c.customerID, v.code, "reset", out match) != null || !match.confirmed) return ResponseCode.INVALID_VALIDATION_CODE;
                    s.Codes.Remove(match);
                    return ResponseCode.SUCCESS;
            }
        }

        private static ResponseCode Orders(Store s, HPacket p)
        {
            Core.Order sent = p.order;
            if (sent == null) return ResponseCode.INVALID_ORDER;
            Web.Order o = sent.orderID == 0 ? null : s.OrderOf(sent.orderID, sent.customerID);
            // A new order (id 0) may be saved, or have a promo code checked before its first save.
            if (o == null && (sent.orderID != 0 || (p.command != Command.AddOrder && p.command != Command.ApplyPromo))) return ResponseCode.ORDER_NOT_FOUND;
            if (o == null && s.ById(sent.customerID) == null) return ResponseCode.CUSTOMER_NOT_FOUND;
            switch (p.command)
            {
                case Command.FetchOrder:
                    p.order = ToCore(s, o);
                    return ResponseCode.SUCCESS;

                case Command.RemoveOrder:
                    s.Orders.Remove(o);
                    return ResponseCode.SUCCESS;

                case Command.CancelOrder:
                    if (o.statusID == (int)Core.OrderStatus.CANCELLED) return ResponseCode.INVALID_ORDER;
                    o.statusID = (int)Core.OrderStatus.CANCELLED;
                    o.UsedPromo = null;
                    p.order = ToCore(s, o);
                    return ResponseCode.SUCCESS;

                case Command.ApplyPromo:
                    // Only checks the code; a save (AddOrder) is what attaches and redeems it.
                    Web.Promo promo = s.FindPromo(sent.promo == null ? null : sent.promo.code);
                    string error = s.PromoError(promo, o == null ? sent.customerID : o.customerID);
                    if (error != null) return error == "expired" ? ResponseCode.EXPIRED_PROMO_CODE : error == "used" ? ResponseCode.PROMO_PREVIOUSLY_USED : ResponseCode.INVALID_CODE;
                    sent.promo = ToCore(promo);
                    return ResponseCode.SUCCESS;

                default:
                    string lineError;
                    List<Web.GarmentInfo> lines = s.Lines((sent.garmentInfo == null ? new List<Core.Garment>() : sent.garmentInfo.garments)
                        .Select(g => new Web.GarmentInfo { id = g.id, count = g.count }), 0, out lineError);
                    if (lineError != null) return ResponseCode.INVALID_ORDER;
                    if (o == null)
                    {
                        o = s.NewOrder(new Web.Order { customerID = sent.customerID });
                    }
                    o.GarmentInfo = lines;
                    lines.ForEach(g => g.orderID = o.orderID);
                    o.dropoff_boxID = sent.dropoff_boxID; o.pickup_boxID = sent.pickup_boxID;
                    o.dropoff_date = sent.dropoff_date.ToUniversalTime(); o.pickup_date = sent.pickup_date.ToUniversalTime();
                    o.rfID = sent.rfID; o.statusID = (int)sent.status; o.instructions = sent.instructions;
                    o.hasPaid = sent.hasPaid; o.isDelivery = sent.isDelivery; o.didSkip = sent.didSkip;
                    o.confirmation = sent.confirmation; o.deliverToHomeAddress = sent.deliverToHomeAddress;
                    o.addressIndex = sent.addressIndex; o.deliveryFee = (decimal)sent.deliveryFee;
                    // A save never fails because of its promo: one the customer may not use is not attached.
                    s.RedeemPromo(o, sent.promo == null ? null : s.FindPromo(sent.promo.code));
                    p.order = ToCore(s, o);
                    return ResponseCode.SUCCESS;
            }
        }

        #region mapping between the store (Hamper.Web.Models) and this protocol (Hamper.Core.Models)
        /// <summary>Copies the named members that are set; the 001 setters validate what they get.</summary>
        private static void Copy(object from, object to, IEnumerable<string> names)
        {
            foreach (string name in names)
            {
                object value = from.GetType().GetProperty(name).GetValue(from);
                try
                {
                    if (value != null) to.GetType().GetProperty(name).SetValue(to, value);
                }
                catch (System.Reflection.TargetInvocationException)
                {
                    // A value the 001 validator rejects (e.g. a phone number saved over REST) is left out.
                }
            }
        }

        /// <summary>Fills the packet's customer from the store; dates go out in local time, as the client keeps them.</summary>
        private static void ToCore(Web.Customer c, Core.Customer to)
        {
            to.customerID = c.customerID;
            // Every profile field goes out, empty when never set, as the real server's columns do:
            // the 001 setters reject null, and the older view models copy the customer through JSON.
            foreach (string name in CustomerFields) typeof(Core.Customer).GetProperty(name).SetValue(to, "");
            Copy(c, to, CustomerFields);
            to.verified = c.verified;
            to.createdOn = c.createdOn.ToLocalTime();
            if (c.lastLogin != null) to.lastLogin = c.lastLogin.Value.ToLocalTime();
        }

        private static Core.Promo ToCore(Web.Promo p)
        {
            return new Core.Promo
            {
                promoID = p.promoID, code = p.code, discount_amount = p.discount_amount, expiration = p.expiration.ToLocalTime(),
                uses = p.uses ?? 0, is_percentage = p.is_percentage == true
            };
        }

        /// <summary>The stored order with its garments, promo, garment count and total.</summary>
        private static Core.Order ToCore(Store s, Web.Order o)
        {
            var c = new Core.Order(o.orderID)
            {
                customerID = o.customerID, dropoff_boxID = o.dropoff_boxID ?? "", pickup_boxID = o.pickup_boxID ?? "",
                dropoff_date = o.dropoff_date.ToLocalTime(), pickup_date = o.pickup_date.ToLocalTime(), rfID = o.rfID,
                status = (Core.OrderStatus)o.statusID, instructions = o.instructions ?? "", hasPaid = o.hasPaid,
                isDelivery = o.isDelivery, didSkip = o.didSkip, confirmation = o.confirmation ?? "",
                deliverToHomeAddress = o.deliverToHomeAddress, addressIndex = o.addressIndex ?? 0,
                deliveryFee = (double)(o.deliveryFee ?? 0),
                promo = o.UsedPromo == null ? new Core.Promo() : ToCore(o.UsedPromo.Promo),
                garmentCount = o.GarmentInfo.Sum(g => g.count ?? 0),
                total = (double)s.Info(o).total.Value
            };
            c.garmentInfo.garments.AddRange(o.GarmentInfo.Select(g => new Core.Garment(g.id, g.name, g.price.Value, g.count.Value)));
            return c;
        }
        #endregion
    }
}
