/*
 * Holds one order and converts it to and from a byte array. Serialize writes the scalar fields in
 * a fixed order, then the garment list as a flag, a length and a nested GarmentInfo block, then
 * the promo as a JSON string. Deserialize reads them back in exactly that order, so the two
 * methods must change together. deliveryFee, garmentCount and total are not in the layout, so
 * Deserialize leaves them as they were.
 */
using System;
using System.Linq;

using System.IO;

using Newtonsoft.Json;

using Hamper.Core.Util;
using Hamper.Core.Util.Validator;

namespace Hamper.Core.Models
{
    public class Order
    {
        public int orderID;

        public int customerID;

        public string dropoff_boxID;

        public string pickup_boxID;

        public DateTime dropoff_date;

        public DateTime pickup_date;

        public int rfID;

        public OrderStatus status { get; set; }

        public string instructions = "";

        public bool hasPaid;

        public bool isDelivery;

        public double deliveryFee;

        public bool didSkip;

        public string confirmation;

        public bool deliverToHomeAddress;

        public int addressIndex;

        public Promo promo;

        public GarmentInfo garmentInfo;

        public int garmentCount;

        public double total;


        /// <summary>
        /// Sets the defaults for a new order: INITIATED status, the current time for both dates,
        /// isDelivery, deliverToHomeAddress and didSkip all true, an empty promo, and a garment
        /// list in the layout that includes counts (IsFetchingPrices false).
        /// </summary>
        public Order(int orderID = 0)
        {
            this.orderID = orderID;
            customerID = 0;
            dropoff_boxID = "";            
            pickup_boxID = "";
            dropoff_date = DateTime.Now;
            pickup_date = DateTime.Now;
            rfID = 0;
            status = OrderStatus.INITIATED;
            instructions = "";
            hasPaid = false;
            isDelivery = true;
            deliveryFee = 0.0f;
            didSkip = true;
            confirmation = "";
            deliverToHomeAddress = true;
            addressIndex = 0;
            promo = new Promo();
            garmentInfo = new GarmentInfo(false);
            garmentCount = 0;
            total = 0.0f;
        }

        public byte[] Serialize()
        {
            using (MemoryStream ms = new MemoryStream())
            {
                BinaryWriter w = new BinaryWriter(ms);

                w.Write(orderID);
                w.Write(customerID);
                w.Write(dropoff_boxID);
                w.Write(pickup_boxID);
                w.Write(dropoff_date.Ticks);
                w.Write(pickup_date.Ticks);
                w.Write(rfID);
                // The status is stored as its underlying int, so renumbering OrderStatus members
                // changes how stored orders read back.
                w.Write((int)status);
                w.Write(instructions);
                w.Write(hasPaid);
                w.Write(isDelivery);
                w.Write(didSkip);
                w.Write(confirmation);
                w.Write(deliverToHomeAddress);
                w.Write(addressIndex);

                // The flag is written first because Deserialize needs it to build the GarmentInfo
                // that decodes the nested block. The length lets the reader take exactly that many
                // bytes. Example: two 18-byte garments make a 2 × (4 + 18) = 44-byte block,
                // written as 44 followed by those bytes.
                w.Write(garmentInfo.IsFetchingPrices);
                var garment_bytes = garmentInfo.Serialize();
                w.Write(garment_bytes.Length);
                w.Write(garment_bytes);

                // The promo is written as JSON rather than through Promo.Serialize, so uses and
                // is_percentage are kept. Null properties are left out of the JSON.
                Newtonsoft.Json.JsonSerializerSettings settings = new Newtonsoft.Json.JsonSerializerSettings();
                settings.NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore;
                w.Write(Newtonsoft.Json.JsonConvert.SerializeObject(promo, settings));

                return ms.ToArray();
            }
        }

        public void Deserialize(byte[] data)
        {
            if (data == null || data.Length == 0) { return; }

            using (var ms = new MemoryStream(data))
            {
                var reader = new BinaryReader(ms);

                orderID = reader.ReadInt32();
                customerID = reader.ReadInt32();
                dropoff_boxID = reader.ReadString();
                pickup_boxID = reader.ReadString();
                dropoff_date = new DateTime(reader.ReadInt64());
                pickup_date = new DateTime(reader.ReadInt64());
                rfID = reader.ReadInt32();
                status = (OrderStatus)reader.ReadInt32();
                instructions = reader.ReadString();
                hasPaid = reader.ReadBoolean();
                isDelivery = reader.ReadBoolean();
                didSkip = reader.ReadBoolean();
                confirmation = reader.ReadString();
                deliverToHomeAddress = reader.ReadBoolean();
                addressIndex = reader.ReadInt32();

                bool IsFetchingPrices = reader.ReadBoolean();
                int length = reader.ReadInt32();
                garmentInfo = new GarmentInfo(IsFetchingPrices);
                garmentInfo.Deserialize(reader.ReadBytes(length));

                Newtonsoft.Json.JsonSerializerSettings settings = new Newtonsoft.Json.JsonSerializerSettings();
                settings.NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore;
                // Ignoring unknown members lets JSON that carries extra properties still load into
                // Promo.
                settings.MissingMemberHandling = Newtonsoft.Json.MissingMemberHandling.Ignore;
                promo = Newtonsoft.Json.JsonConvert.DeserializeObject<Promo>(reader.ReadString(), settings);
            }
        }
    }
}
