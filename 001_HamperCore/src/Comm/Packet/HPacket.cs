/*
 * Carries one request or reply: a command, the optional customer, order, verification, token and
 * metadata parts it needs, and a response code. Serialize turns the whole object into JSON and
 * writes it as a length-prefixed string. Deserialize reads that same framing back, decodes a fresh
 * HPacket and copies its fields onto this instance. So one object serves first as the request sent
 * and then as the reply received.
 */
using Hamper.Core.Models;
using System;
using System.IO;
using System.Linq;

using Hamper.Core.Util;
using Newtonsoft.Json;
using Hamper.Core.Comm.Security;
using System.Linq.Expressions;

namespace Hamper.Core.Comm.Packet
{
    public class HPacket
    {
        public Command command;

        public Customer customer;
        public Order order;
        public VerifyCustomer verify_customer;
        public String fb_access_token;
        public String supportMessage;
        public HToken token;
        public Metadata metadata;
        public ResponseCode response;

        public byte[] payload;

        /// <summary>
        /// Every argument is optional, so callers usually pass only the response code and fill the
        /// other fields with an object initializer.
        /// </summary>
        public HPacket(
            Command command = Command.Invalid,
            Customer customer = null, Order order = null, VerifyCustomer verify_customer = null, String fb_access_token = null, String supportMessage = null,
            HToken token = null, Metadata metadata = null,
            ResponseCode response = ResponseCode.NO_DB_RESPONSE)
        {
            this.command = command;

            this.customer = customer;
            this.order = order;
            this.verify_customer = verify_customer;
            this.fb_access_token = fb_access_token;
            this.supportMessage = supportMessage;

            this.token = token;
            this.metadata = metadata;
            this.response = response;
        }

        /// <summary>
        /// Copies every field except payload by reference from the decoded packet, so this instance
        /// takes on the reply's objects, not copies of them.
        /// </summary>
        private void Clone(HPacket packet)
        {
            this.command = packet.command;

            this.customer = packet.customer;
            this.order = packet.order;
            this.verify_customer = packet.verify_customer;
            this.fb_access_token = packet.fb_access_token;
            this.supportMessage = packet.supportMessage;

            this.token = packet.token;
            this.metadata = packet.metadata;
            this.response = packet.response;
        }

        public byte[] Serialize()
        {
            using (var stream = new MemoryStream())
            using (var writer = new BinaryWriter(stream))
            {
                // Null fields are left out, so unset parts of the request never appear in the
                // JSON. Only the command is logged, so no credentials or tokens reach the log.
                string jsonSerialized = JsonConvert.SerializeObject(this, new JsonSerializerSettings() { NullValueHandling = NullValueHandling.Ignore });

                Logger.Instance.Info("sending " + command, this.GetType().Name);

                // BinaryWriter writes the string as a length prefix followed by its UTF-8 bytes,
                // which is the framing Deserialize expects.
                writer.Write(jsonSerialized);

                // return final packet
                return stream.ToArray();
            }
        }

        public void Deserialize(byte[] data)
        {
            using (var stream = new MemoryStream(data))
            using (var reader = new BinaryReader(stream))
            {
                // ReadString first reads the length prefix and then that many bytes; input without
                // this framing throws instead of decoding.
                string jsonDeserialized = reader.ReadString();
                HPacket json_extracted_packet = JsonConvert.DeserializeObject<HPacket>(jsonDeserialized, new JsonSerializerSettings() { NullValueHandling = NullValueHandling.Ignore });
                // Every field of this packet is replaced. A part the reply leaves out becomes null
                // even if the request had set it.
                Clone(json_extracted_packet);
            }
        }
    }

}
