/*
 * Checks core pieces without the phone. It covers field validators, which throw
 * HamperInvalidInputException carrying a ResponseCode per field, plus StringUtils phone formatting
 * and the order-status JSON converter. It also covers the binary Serialize/Deserialize of
 * Customer, Order and Garment, HPacket's wire form, the RSA helpers and ServiceContainer. Only
 * ServiceContainerTests joins the "server" collection, so it does not run alongside the tests
 * there that register into the same static container.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Hamper.Core.Comm;
using Hamper.Core.Comm.Packet;
using Hamper.Core.Models;
using Hamper.Core.Util;
using Hamper.Core.Util.Config;
using Hamper.Core.Util.Exception;
using Hamper.Core.Util.Misc;
using Hamper.Core.Util.Validator;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Hamper.Tests
{
    public class FieldValidatorTests
    {
        /// <summary>
        /// Assert.Throws matches the exact type, so the validator itself must throw
        /// HamperInvalidInputException, not a subclass or a NullReferenceException; its response
        /// code is returned for comparison.
        /// </summary>
        static ResponseCode CodeOf(Action validate)
        {
            return Assert.Throws<HamperInvalidInputException>(validate).response;
        }

        [Fact]
        public void EachFieldRejectsWithItsOwnCode()
        {
            // Each value fails its own validator: a 51-character name or street, an address
            // without an at sign, a null password, a six-digit zip. A phone or zip fails with one
            // code whether too short or not digits.
            Assert.Equal(ResponseCode.INVALID_INPUT_NAME, CodeOf(() => FieldValidator.ValidateName(new string('a', 51))));
            Assert.Equal(ResponseCode.INVALID_USERNAME, CodeOf(() => FieldValidator.ValidateEmail("not-an-address")));
            Assert.Equal(ResponseCode.INVALID_INPUT_PASSWORD, CodeOf(() => FieldValidator.ValidatePassword(null)));
            Assert.Equal(ResponseCode.INVALID_INPUT_PHONE_NUMBER, CodeOf(() => FieldValidator.ValidatePhoneNumber("12345")));
            Assert.Equal(ResponseCode.INVALID_INPUT_PHONE_NUMBER, CodeOf(() => FieldValidator.ValidatePhoneNumber("(abc) def-ghij")));
            Assert.Equal(ResponseCode.INVALID_INPUT_ADDRESS, CodeOf(() => FieldValidator.ValidateStreetAddress(new string('a', 51))));
            Assert.Equal(ResponseCode.INVALID_INPUT_ZIP_CODE, CodeOf(() => FieldValidator.ValidateZipCode("770033")));
            Assert.Equal(ResponseCode.INVALID_INPUT_ZIP_CODE, CodeOf(() => FieldValidator.ValidateZipCode("77a03")));
            Assert.Equal(ResponseCode.INVALID_INPUT_ADDRESS, CodeOf(() => FieldValidator.ValidateSuiteAptNumber("123456789")));
            // Codes -1 and 1000000 fail while 111111 passes below, so accepted codes lie between
            // them.
            Assert.Equal(ResponseCode.INVALID_CODE, CodeOf(() => FieldValidator.ValidateCode(-1)));
            Assert.Equal(ResponseCode.INVALID_CODE, CodeOf(() => FieldValidator.ValidateCode(1000000)));
        }

        [Fact]
        public void NullIsRejectedWithTheValidatorsOwnException()
        {
            // Null is caught by each validator's own check instead of failing inside the
            // framework.
            Assert.Equal(ResponseCode.INVALID_INPUT_PHONE_NUMBER, CodeOf(() => FieldValidator.ValidatePhoneNumber(null)));
            Assert.Equal(ResponseCode.INVALID_INPUT_ADDRESS, CodeOf(() => FieldValidator.ValidateSuiteAptNumber(null)));
            Assert.Equal(ResponseCode.INVALID_USERNAME, CodeOf(() => FieldValidator.ValidateEmail(null)));
        }

        [Fact]
        public void EmptyAndWellFormedValuesPass()
        {
            FieldValidator.ValidatePhoneNumber("(713) 555-0100");
            // An empty phone number passes, unlike null.
            FieldValidator.ValidatePhoneNumber("");
            FieldValidator.ValidateEmail("jane.doe@mail.example");
            FieldValidator.ValidateZipCode("77003");
            FieldValidator.ValidateSuiteAptNumber("12B");
            FieldValidator.ValidateCode(111111);
        }

        [Fact]
        public void VerificationCodeSetterChecksTheNewValue()
        {
            var verify = new VerifyCustomer();
            // The code property's setter runs the same check, so a bad value throws at assignment.
            Assert.Throws<HamperInvalidInputException>(() => verify.code = -5);
            verify.code = 111111;
            Assert.Equal(111111, verify.code);
        }
    }

    public class StringUtilsTests
    {
        [Fact]
        public void PhoneNumbersFormatAndUnformat()
        {
            // Ten digits become area code, exchange and line, with spaces around the hyphen; the
            // seven-character input comes back unchanged, and unformatting keeps only the digits.
            Assert.Equal("(713) 555 - 0100", StringUtils.FormatPhoneNumber("7135550100"));
            Assert.Equal("555-0100", StringUtils.FormatPhoneNumber("555-0100"));
            Assert.Equal("7135550100", StringUtils.UnformatPhoneNumber("(713) 555 - 0100"));
            Assert.Equal("", StringUtils.UnformatPhoneNumber(""));
        }

        /// <summary>
        /// Minimal holder so the converter can be applied to one field through its attribute.
        /// </summary>
        class Stamped { [JsonConverter(typeof(OrderStatusEnumConverter))] public OrderStatus status; }

        [Fact]
        public void OrderStatusConverterWritesAStatusOtherThanDropped()
        {
            // The status is written as its name in quotes, not its number.
            Assert.Equal("{\"status\":\"PICKED_UP\"}", JsonConvert.SerializeObject(new Stamped { status = OrderStatus.PICKED_UP }));
        }
    }

    public class BinaryFormTests
    {
        [Fact]
        public void CustomerRoundTrips()
        {
            // Every field is set, the third address with empty strings, so empty text goes through
            // the round trip too; a sample of fields is then checked.
            var customer = new Customer
            {
                customerID = 42, first_name = "Jane", last_name = "Doe", email = "jane@mail.example", phone_number = "7135550100",
                address_name_1 = "Home", street_address_1 = "1 Main St", zip_1 = "77003", suite_1 = "4",
                address_name_2 = "Office", street_address_2 = "2 Work Ave", zip_2 = "77002", suite_2 = "",
                address_name_3 = "", street_address_3 = "", zip_3 = "", suite_3 = "", password = "secret", verified = true,
                lastLogin = new DateTime(2026, 1, 2, 3, 4, 5), createdOn = new DateTime(2025, 6, 7)
            };

            var copy = new Customer();
            // Deserialize fills an existing instance from the bytes Serialize wrote.
            copy.Deserialize(customer.Serialize());

            Assert.Equal(42, copy.customerID);
            Assert.Equal("Doe", copy.last_name);
            Assert.Equal("2 Work Ave", copy.street_address_2);
            Assert.Equal("secret", copy.password);
            Assert.True(copy.verified);
            Assert.Equal(new DateTime(2026, 1, 2, 3, 4, 5), copy.lastLogin);
            Assert.Equal(new DateTime(2025, 6, 7), copy.createdOn);
        }

        [Fact]
        public void OrderRoundTripsWithGarmentsAndPromo()
        {
            // The constructor argument becomes orderID, as the check below shows.
            var order = new Order(7) { customerID = 42, status = OrderStatus.PICKED_UP, instructions = "starch", addressIndex = 2 };
            order.garmentInfo.garments.Add(new Garment(37, "Wash & Fold", 1.5, 3));
            order.garmentInfo.garments.Add(new Garment(1, "Shirt", 2.25, 1));
            order.promo.code = "SAVE10";
            order.promo.discount_amount = 10;
            order.promo.is_percentage = true;

            var copy = new Order();
            copy.Deserialize(order.Serialize());

            Assert.Equal(7, copy.orderID);
            Assert.Equal(OrderStatus.PICKED_UP, copy.status);
            Assert.Equal("starch", copy.instructions);
            Assert.Equal(2, copy.addressIndex);
            Assert.Equal(2, copy.garmentInfo.garments.Count);
            Assert.Equal(3, copy.garmentInfo.garments[0].count);
            Assert.Equal("Shirt", copy.garmentInfo.garments[1].name);
            Assert.Equal("SAVE10", copy.promo.code);
            Assert.True(copy.promo.is_percentage);
        }

        [Fact]
        public void GarmentLeavesOutTheCountOnlyWhenFetchingPrices()
        {
            var garment = new Garment(5, "Suit", 12.5, 4);

            var priced = new Garment();
            // The flag given to Serialize must be given to Deserialize too: true writes the
            // prices-only form, false adds the count.
            byte[] pricesOnly = garment.Serialize(true);
            priced.Deserialize(pricesOnly, true);
            Assert.Equal(12.5, priced.price);
            Assert.Equal(0, priced.count);

            var counted = new Garment();
            byte[] withCount = garment.Serialize(false);
            counted.Deserialize(withCount, false);
            Assert.Equal(4, counted.count);
            // The two forms differ by one int, four bytes.
            Assert.Equal(pricesOnly.Length + sizeof(int), withCount.Length);
        }
    }

    public class HPacketTests
    {
        [Fact]
        public void WireFormIsLengthPrefixedJsonWithoutNulls()
        {
            // Only command and order are given; response takes its default, and customer and
            // supportMessage stay null.
            var packet = new HPacket(Command.ApplyPromo, order: new Order(3));
            byte[] bytes = packet.Serialize();

            string json;
            // BinaryReader.ReadString reads a 7-bit-encoded length and then that many UTF-8 bytes;
            // a 300-byte JSON text, for example, takes a two-byte prefix. Ending at the last byte
            // shows nothing follows the JSON.
            using (var reader = new BinaryReader(new MemoryStream(bytes)))
            {
                json = reader.ReadString();
                Assert.Equal(bytes.Length, reader.BaseStream.Position);
            }
            var parsed = JObject.Parse(json);
            Assert.Equal((int)Command.ApplyPromo, (int)parsed["command"]);
            // A packet built without a response carries NO_DB_RESPONSE.
            Assert.Equal((int)ResponseCode.NO_DB_RESPONSE, (int)parsed["response"]);
            Assert.Equal(3, (int)parsed["order"]["orderID"]);
            // A missing key reads as a null reference while a written JSON null would not, so null
            // fields are left out of the text.
            Assert.Null(parsed["customer"]);
            Assert.Null(parsed["supportMessage"]);
        }

        [Fact]
        public void DeserializeReplacesEveryField()
        {
            var reply = new HPacket(Command.FetchOrder, order: new Order(9), response: ResponseCode.SUCCESS);
            var request = new HPacket(Command.AddCustomer, customer: new Customer(), supportMessage: "hello");

            // Deserialize overwrites an existing packet: fields absent from the reply become null
            // instead of keeping the request's values.
            request.Deserialize(reply.Serialize());

            Assert.Equal(Command.FetchOrder, request.command);
            Assert.Equal(ResponseCode.SUCCESS, request.response);
            Assert.Equal(9, request.order.orderID);
            Assert.Null(request.customer);
            Assert.Null(request.supportMessage);
        }
    }

    public class AsymmetricEncryptionTests
    {
        [Theory]
        [InlineData(1024)]
        [InlineData(2048)]
        public void CiphertextOpensWithThePrivateHalf(int keySize)
        {
            using (RSA keyPair = RSA.Create(keySize))
            {
                // false exports only the public parameters, the form the helpers take.
                string publicXml = keyPair.ToXmlString(false);
                // The 2048-bit helper gets non-ASCII text so its UTF-8 encoding is checked too.
                string cipher = keySize == 2048
                    ? AsymmetricEncryption.EncryptText_2048("fb-token-é", publicXml)
                    : AsymmetricEncryption.EncryptText("p@ssw0rd", publicXml);

                // The result is Base64 and opens with PKCS#1 v1.5 padding.
                byte[] plain = keyPair.Decrypt(Convert.FromBase64String(cipher), RSAEncryptionPadding.Pkcs1);
                Assert.Equal(keySize == 2048 ? "fb-token-é" : "p@ssw0rd", Encoding.UTF8.GetString(plain));
            }
        }

        [Fact]
        public void BothConfiguredKeysLoad()
        {
            // The lengths fix the key sizes: a 1024-bit key gives 128 bytes, 172 Base64 characters
            // (43 groups of 4); a 2048-bit key gives 256 bytes, 344 characters.
            Assert.Equal(172, AsymmetricEncryption.EncryptText("x", SecurityConfig.publicKey).Length);
            Assert.Equal(344, AsymmetricEncryption.EncryptText_2048("x", SecurityConfig.publicKey_2048).Length);
        }
    }

    [Collection("server")]
    public class ServiceContainerTests
    {
        class Probe { public int Id; }

        [Fact]
        public void ResolvesOneInstanceUntilReRegistered()
        {
            // Counts factory calls to show Resolve builds the instance once.
            int made = 0;
            ServiceContainer.Register<Probe>(() => new Probe { Id = ++made });
            Assert.Same(ServiceContainer.Resolve<Probe>(), ServiceContainer.Resolve<Probe>());
            Assert.Equal(1, made);

            // Registering again replaces both the factory and the instance resolved before.
            ServiceContainer.Register<Probe>(() => new Probe { Id = 100 });
            Assert.Equal(100, ServiceContainer.Resolve<Probe>().Id);
        }

        [Fact]
        public void UnregisteredTypeThrows()
        {
            // Throws matches the exact type, so the container throws a plain Exception.
            Assert.Throws<Exception>(() => ServiceContainer.Resolve<ServiceContainerTests>());
        }
    }
}
