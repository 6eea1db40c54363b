/*
 * Wraps a list of garments and writes them as consecutive blocks, each a 4-byte length followed by
 * the bytes from Garment.Serialize. The IsFetchingPrices flag is fixed at construction and passed
 * to every garment, so reading must use the same flag that was used for writing.
 */
using System.Collections.Generic;
using System.Linq;

using System.IO;

namespace Hamper.Core.Models
{
    public class GarmentInfo
    {
        public List<Garment> garments;
        public bool IsFetchingPrices;

        public GarmentInfo(bool IsFetchingPrices)
        {
            garments = new List<Garment>();
            this.IsFetchingPrices = IsFetchingPrices;
        }

        public byte[] Serialize()
        {
            using (MemoryStream ms = new MemoryStream())
            {
                BinaryWriter w = new BinaryWriter(ms);
                foreach (Garment g in garments)
                {
                    byte[] garment_bytes = g.Serialize(IsFetchingPrices);
                    w.Write(garment_bytes.Length);
                    w.Write(garment_bytes);
                }

                return ms.ToArray();
            }
        }

        /// <summary>
        /// Adds to the existing list instead of replacing it, so calling it twice on one instance
        /// duplicates the garments. Null or empty input leaves the list unchanged.
        /// </summary>
        public void Deserialize(byte[] data)
        {
            if (data == null || data.Length == 0) { return; }

            using (var ms = new MemoryStream(data))
            {
                var reader = new BinaryReader(ms);
                
                while(reader.BaseStream.Position != reader.BaseStream.Length)
                {
                    Garment g = new Garment();
                    int byte_block_length = reader.ReadInt32();
                    // A zero or negative length ends the loop, and any bytes after it are ignored.
                    if (byte_block_length <= 0)
                    {
                        break;
                    }
                    g.Deserialize(reader.ReadBytes(byte_block_length), IsFetchingPrices);
                    garments.Add(g);
                }
            }
        }
    }
}
