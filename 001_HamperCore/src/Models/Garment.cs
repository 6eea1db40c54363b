/*
 * Represents one garment line (id, name, price and count) with a binary form that GarmentInfo
 * uses. The IsFetchingPrices flag selects one of two layouts. For any given byte array, Serialize
 * and Deserialize must be called with the same flag value.
 */
using System.Linq;

using System.IO;

namespace Hamper.Core.Models
{
    public class Garment
    {
        public int  id;
        public string name;
        public double price;
        public int count;

        /// <summary>
        /// Marks an empty garment with id and price set to -1, and count left at 0.
        /// </summary>
        public Garment()
        {
            id = -1;
            name = "";
            price = -1;
        }

        public Garment(int id, string name, double price, int count)
        {
            this.id = id;
            this.name = name;
            this.price = price;
            this.count = count;
        }

        public byte[] Serialize(bool IsFetchingPrices)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                BinaryWriter w = new BinaryWriter(ms);

                w.Write(id);
                w.Write(name);
                // Both layouts write id, name and price, and only the false branch adds a 4-byte
                // count. Example: the name "Shirt" gives 4 + 1 + 5 + 8 = 18 bytes with the flag
                // set and 22 bytes without it.
                if (IsFetchingPrices)
                {
                    w.Write(price);
                }
                else
                {
                    w.Write(price);
                    w.Write(count); 
                }

                return ms.ToArray();
            }
        }

        public void Deserialize(byte[] data, bool IsFetchingPrices)
        {
            if (data == null || data.Length == 0) { return; }

            using (var ms = new MemoryStream(data))
            {
                var reader = new BinaryReader(ms);

                id = reader.ReadInt32();
                name = reader.ReadString();
                if (IsFetchingPrices)
                {
                    price = reader.ReadDouble();
                }
                else
                {
                    price = reader.ReadDouble();
                    count = reader.ReadInt32(); 
                }
            }
        }
    }

    
}
