/*
 * Turns each client operation into one request and reply exchange with the server. Each public
 * method builds an HPacket with the matching Command, the caller's data and usually the auth
 * token. SendReceiveHPacket then serializes it, posts it through a fresh HamperClient and
 * overwrites the packet with the decoded reply. Methods that take ref arguments copy the reply's
 * customer, order, verify_customer or metadata back into them and return the reply's ResponseCode.
 * The customer methods unformat phone numbers before sending and reformat them afterwards.
 * Passwords are encrypted with the configured public key before they leave.
 */
using Hamper.Core.Comm;
using Hamper.Core.Comm.Packet;
using Hamper.Core.Comm.Security;
using Hamper.Core.Models;
using Hamper.Core.Util;
using Hamper.Core.Util.Config;
using Hamper.Core.Util.Misc;
using System;

namespace Hamper.Core.Lib
{
    /*
     *  API level class used by the applications.
     *  When dealing with client-server communication
     *  This API should be used
     */  
    public class DataProvider
    {
        /// <summary>
        /// Static and reassigned by every SendReceiveHPacket call, so all callers share this one
        /// field, which holds the client of the latest request.
        /// </summary>
        private static HamperClient hclient;

        private readonly HamperDebuggingInfo debugInfo_empty = new HamperDebuggingInfo();

        /// <summary>
        /// customer must be non-null, since its fields are read first. The caller's Customer object
        /// itself is changed before sending: its phone number is unformatted and its password
        /// replaced by ciphertext. The password stays ciphertext even when the exchange fails.
        /// </summary>
        public static ResponseCode ValidateLogin(ref Customer customer, HToken auth_token, HamperDebuggingInfo debuggingInfo = null)
        {   
            if (customer.phone_number != null) customer.phone_number = StringUtils.UnformatPhoneNumber(customer.phone_number);
            
            customer.password = AsymmetricEncryption.EncryptText(customer.password, SecurityConfig.publicKey);

            // Starting at NO_DB_RESPONSE matters because a failed exchange leaves the packet
            // untouched, so that code is what this method then returns.
            HPacket packet = new HPacket(response: ResponseCode.NO_DB_RESPONSE)
            {
                command = Command.ValidateLogin,
                customer = customer,
                token = auth_token,
                metadata = new Metadata() { debuggingInfo = debuggingInfo }
            };
            SendReceiveHPacket(ref packet);

            // After a decoded reply this is a new Customer from the server, so the caller's
            // variable now points to a different object. After a failed exchange it is the same
            // object that was sent.
            customer = packet.customer;
            if (customer.phone_number != null) customer.phone_number = StringUtils.FormatPhoneNumber(customer.phone_number);

            // send back response
            return packet.response;
        }

        /// <summary>
        /// Unlike ValidateLogin, no password is encrypted here. The customer and order go out as
        /// given, and both ref arguments are replaced from the reply.
        /// </summary>
        public static ResponseCode ValidateBoxLogin(ref Customer customer, ref Order order, HamperDebuggingInfo debuggingInfo = null)
        {
            if (customer.phone_number != null) customer.phone_number = StringUtils.UnformatPhoneNumber(customer.phone_number);

            HPacket packet = new HPacket(response: ResponseCode.NO_DB_RESPONSE)
            {
                command = Command.ValidateBoxLogin,
                customer = customer,
                order = order,
                metadata = new Metadata() { debuggingInfo = debuggingInfo }
            };
            SendReceiveHPacket(ref packet);

            customer = packet.customer;
            order = packet.order;
            if (customer.phone_number != null) customer.phone_number = StringUtils.FormatPhoneNumber(customer.phone_number);

            // send back response
            return packet.response;
        }

        /// <summary>
        /// Here the access token is encrypted, not a password, using the 2048 variant and its own
        /// key. The customer's password is sent as it stands.
        /// </summary>
        public static ResponseCode ValidateFacebookLogin(ref Customer customer, string fb_access_token, HamperDebuggingInfo debuggingInfo = null)
        {   
            if (customer.phone_number != null) customer.phone_number = StringUtils.UnformatPhoneNumber(customer.phone_number);

            HPacket packet = new HPacket(response: ResponseCode.NO_DB_RESPONSE)
            {
                command = Command.ValidateFacebookLogin,
                customer = customer,
                fb_access_token = AsymmetricEncryption.EncryptText_2048(fb_access_token, SecurityConfig.publicKey_2048),
                metadata = new Metadata() { debuggingInfo = debuggingInfo }
            };
            SendReceiveHPacket(ref packet);

            customer = packet.customer;
            if (customer.phone_number != null) customer.phone_number = StringUtils.FormatPhoneNumber(customer.phone_number);

            // send back response
            return packet.response;
        }

        /// <summary>
        /// No phone number formatting is done here, so the returned customer's phone number keeps
        /// whatever form the server sends.
        /// </summary>
        public static ResponseCode FetchOrders(ref Customer customer, HToken auth_token)
        {
            HPacket packet = new HPacket(response: ResponseCode.NO_DB_RESPONSE)
            {
                customer = customer,
                command = Command.FetchOrders,
                token = auth_token
            };
            SendReceiveHPacket(ref packet);

            customer = packet.customer;

            // send back response
            return packet.response;
        }

        /// <summary>
        /// Sends only the order and token. The caller's order variable becomes the server's order.
        /// </summary>
        public static ResponseCode FetchOrder(ref Order order, HToken auth_token)
        {
            HPacket packet = new HPacket(response: ResponseCode.NO_DB_RESPONSE)
            {
                command = Command.FetchOrder,
                order = order,
                token = auth_token
            };
            SendReceiveHPacket(ref packet);

            order = packet.order;

            // send back response
            return packet.response;
        }

        /// <summary>
        /// Prepares the customer as ValidateLogin does, unformatting the phone number and
        /// encrypting the password on the caller's object, but attaches no metadata.
        /// </summary>
        public static ResponseCode AddCustomer(ref Customer customer, HToken auth_token)
        {
            if (customer.phone_number != null) customer.phone_number = StringUtils.UnformatPhoneNumber(customer.phone_number);
            
            customer.password = AsymmetricEncryption.EncryptText(customer.password, SecurityConfig.publicKey);

            HPacket packet = new HPacket(response: ResponseCode.NO_DB_RESPONSE)
            {
                command = Command.AddCustomer,
                customer = customer,
                token = auth_token
            };
            SendReceiveHPacket(ref packet);

            customer = packet.customer;
            if (customer.phone_number != null) customer.phone_number = StringUtils.FormatPhoneNumber(customer.phone_number);

            // send back response
            return packet.response;
        }

        public static ResponseCode AddUpdateOrder(ref Order order, HToken auth_token)
        {
            // Clears the flag that FetchGarmentPrices sets to true, so the order goes out with
            // IsFetchingPrices false even if its GarmentInfo came from a price fetch.
            // order.garmentInfo must be non-null.
            order.garmentInfo.IsFetchingPrices = false;

            HPacket packet = new HPacket(response: ResponseCode.NO_DB_RESPONSE)
            {
                command = Command.AddOrder,
                order = order,
                token = auth_token
            };
            SendReceiveHPacket(ref packet);

            order = packet.order;
                        
            // send the response back
            return packet.response;
        }

        public static ResponseCode CancelOrder(ref Order order, HToken auth_token)
        {
            HPacket packet = new HPacket(response: ResponseCode.NO_DB_RESPONSE)
            {
                command = Command.CancelOrder,
                order = order,
                token = auth_token
            };

            SendReceiveHPacket(ref packet);

            order = packet.order;

            return packet.response;
        }
        
        /// <summary>
        /// The method name and the command differ: this sends Command.AttemptVerifyCustomer with
        /// the caller's VerifyCustomer.
        /// </summary>
        public static ResponseCode AttemptVerifyAddCustomer(ref VerifyCustomer verify_customer, HToken auth_token)
        {
            HPacket packet = new HPacket(response: ResponseCode.NO_DB_RESPONSE)
            {
                command = Command.AttemptVerifyCustomer,
                verify_customer = verify_customer,
                token = auth_token
            };
            SendReceiveHPacket(ref packet);

            verify_customer = packet.verify_customer;

            // send the response back
            return packet.response;
        }

        /// <summary>
        /// Same exchange as AttemptVerifyAddCustomer, but with Command.SendVerifyCustomerCode.
        /// </summary>
        public static ResponseCode SendVerifyCustomerCode(ref VerifyCustomer verify_customer, HToken auth_token)
        {
            HPacket packet = new HPacket(response: ResponseCode.NO_DB_RESPONSE)
            {
                command = Command.SendVerifyCustomerCode,
                verify_customer = verify_customer,
                token = auth_token
            };
            SendReceiveHPacket(ref packet);

            verify_customer = packet.verify_customer;

            // send the response back
            return packet.response;
        }
        
        /// <summary>
        /// The password is encrypted only when newFacebookUser is true. Otherwise whatever
        /// customer.password holds is sent unchanged.
        /// </summary>
        public static ResponseCode UpdateCustomer(ref Customer customer, HToken auth_token, bool newFacebookUser = false)
        {
            if (customer.phone_number != null) customer.phone_number = StringUtils.UnformatPhoneNumber(customer.phone_number);

            if (newFacebookUser)
            {
                customer.password = AsymmetricEncryption.EncryptText(customer.password, SecurityConfig.publicKey);
            }

            HPacket packet = new HPacket(response: ResponseCode.NO_DB_RESPONSE)
            {
                command = Command.UpdateCustomer,
                customer = customer,
                token = auth_token
            };
            
            SendReceiveHPacket(ref packet);

            customer = packet.customer;
            if (customer.phone_number != null) customer.phone_number = StringUtils.FormatPhoneNumber(customer.phone_number);

            return packet.response;
        }

        /// <summary>
        /// This and the next two methods each send the same VerifyCustomer shape, under
        /// SendResetPasswordCode, ValidateResetPasswordCode and ResetCustomerPassword in turn.
        /// </summary>
        public static ResponseCode ResetPasswordSendCode(ref VerifyCustomer verify_customer, HToken auth_token)
        {
            HPacket packet = new HPacket(response: ResponseCode.NO_DB_RESPONSE)
            {
                command = Command.SendResetPasswordCode,
                verify_customer = verify_customer,
                token = auth_token
            };

            SendReceiveHPacket(ref packet);
            verify_customer = packet.verify_customer;

            return packet.response;
        }

        public static ResponseCode ResetPasswordVerifyCode(ref VerifyCustomer verify_customer, HToken auth_token)
        {
            HPacket packet = new HPacket(response: ResponseCode.NO_DB_RESPONSE)
            {
                command = Command.ValidateResetPasswordCode,
                verify_customer = verify_customer,
                token = auth_token
            };

            SendReceiveHPacket(ref packet);
            verify_customer = packet.verify_customer;

            return packet.response;
        }

        public static ResponseCode ResetCustomerPassword(ref VerifyCustomer verify_customer, HToken auth_token)
        {
            // Only new_password is encrypted, and the caller's VerifyCustomer keeps the ciphertext
            // afterwards.
            verify_customer.new_password = AsymmetricEncryption.EncryptText(verify_customer.new_password, SecurityConfig.publicKey);

            HPacket packet = new HPacket(response: ResponseCode.NO_DB_RESPONSE)
            {
                command = Command.ResetCustomerPassword,
                verify_customer = verify_customer,
                token = auth_token
            };

            SendReceiveHPacket(ref packet);
            verify_customer = packet.verify_customer;

            return packet.response;
        }

        /// <summary>
        /// Sends a Customer that holds only the id. The reply is decoded into the local packet and
        /// its ResponseCode is not returned.
        /// </summary>
        public static void RemoveCustomer(int customerId, HToken auth_token)
        {
            HPacket packet = new HPacket(response: ResponseCode.NO_DB_RESPONSE)
            {
                command = Command.RemoveCustomer,
                customer = new Customer() { customerID = customerId },
                token = auth_token
            };
            SendReceiveHPacket(ref packet);
        }

        /// <summary>
        /// Sends an Order that holds only the order id and a Promo that holds only the promo id; as
        /// with RemoveCustomer, nothing about the reply is returned.
        /// </summary>
        public static void RemoveOrder(int orderID, int promoID, HToken auth_token)
        {
            HPacket packet = new HPacket(response: ResponseCode.NO_DB_RESPONSE)
            {
                command = Command.RemoveOrder,
                order = new Order(0) { orderID = orderID, promo = new Promo() { promoID = promoID } },
                token = auth_token
            };
            SendReceiveHPacket(ref packet);
        }

        /// <summary>
        /// Sends an otherwise empty order whose GarmentInfo is built with IsFetchingPrices. Only
        /// metadata.garmentInfo is changed on the caller's metadata.
        /// </summary>
        public static ResponseCode FetchGarmentPrices(ref Metadata metadata, HToken auth_token)
        {
            Order order = new Order(0) { garmentInfo = new GarmentInfo(IsFetchingPrices:true)};
            HPacket packet = new HPacket(response: ResponseCode.NO_DB_RESPONSE)
            {
                command = Command.FetchGarmentPrices,
                order = order,
                token = auth_token
            };

            SendReceiveHPacket(ref packet);
            // metadata must be non-null. If the exchange failed, packet.order is the order built
            // above, so metadata.garmentInfo becomes that new GarmentInfo still marked
            // IsFetchingPrices.
            metadata.garmentInfo = packet.order.garmentInfo;

            // send back response
            return packet.response;
        }

        public static ResponseCode ApplyPromoCode(ref Order order, HToken auth_token)
        {   
            HPacket packet = new HPacket(response: ResponseCode.NO_DB_RESPONSE)
            {
                command = Command.ApplyPromo,
                order = order,
                token = auth_token
            };
            SendReceiveHPacket(ref packet);

            order = packet.order;

            // send back response
            return packet.response;
        }

        /// <summary>
        /// No token is sent; the customer is identified by id alone, next to the debugging info.
        /// </summary>
        public static ResponseCode SendDebuggingInfo(int customerID, HamperDebuggingInfo debuggingInfo)
        {
            HPacket packet = new HPacket(response: ResponseCode.NO_DB_RESPONSE)
            {
                command = Command.SendDebuggingInfo,
                customer = new Customer() { customerID = customerID },
                metadata = new Metadata() { debuggingInfo = debuggingInfo }
            };

            SendReceiveHPacket(ref packet);

            // send back response
            return packet.response;
        }

        public static ResponseCode FetchZipCodes(ref Metadata metadata, HToken auth_token)
        {
            HPacket packet = new HPacket(response: ResponseCode.NO_DB_RESPONSE)
            {
                command = Command.FetchZipCodes,
                metadata = new Metadata()
            };

            SendReceiveHPacket(ref packet);
            // Only zipCodes is copied, so the caller's other Metadata fields are kept. After a
            // failed exchange packet.metadata is the fresh Metadata built above, so zipCodes gets
            // whatever a new Metadata holds.
            metadata.zipCodes = packet.metadata.zipCodes;

            // send back response
            return packet.response;
        }

        public static ResponseCode FetchDeliveryServiceTimes(ref Metadata metadata, HToken auth_token)
        {
            HPacket packet = new HPacket(response: ResponseCode.NO_DB_RESPONSE)
            {
                command = Command.FetchDeliveryServiceTimes,
                metadata = new Metadata()
            };

            SendReceiveHPacket(ref packet);
            // Same pattern as FetchZipCodes: only deliveryServiceTimes is copied from the reply's
            // metadata.
            metadata.deliveryServiceTimes = packet.metadata.deliveryServiceTimes;

            // send back response
            return packet.response;
        }

        /// <summary>
        /// No token is sent. The message travels in supportMessage next to a customer that holds
        /// the id.
        /// </summary>
        public static ResponseCode SendSupportMessage(int customerID, string message)
        {
            HPacket packet = new HPacket(response: ResponseCode.NO_DB_RESPONSE)
            {
                customer = new Customer() { customerID = customerID, email = ""},
                supportMessage = message,
                command = Command.SendSupportMessage
            };

            SendReceiveHPacket(ref packet);

            return packet.response;
        }

        private static void SendReceiveHPacket(ref HPacket packet)
        {
            // A new client is built on every call from AppConfig.GetServerIP(), so a changed
            // server address applies from the next request.
            hclient = new HamperClient(AppConfig.GetServerIP());
            try
            {
                byte[] received = hclient.Send(packet.Serialize());
                // When Send fails it returns null, and reading received.Length throws a
                // NullReferenceException. The catch below logs it, and packet stays exactly as
                // built, keeping NO_DB_RESPONSE.
                Logger.Instance.Info("receiving " + received.Length + " bytes", "DataProvider");

                // Overwrites the fields of the packet object the caller passed. Other exceptions,
                // such as a reply that fails to decode, are not caught here and reach the caller.
                packet.Deserialize(received);
            } catch (NullReferenceException e)
            {
                Logger.Instance.Error("can't send and receive" + e.Message, "DataProvider");
            }
        }
    }
}
