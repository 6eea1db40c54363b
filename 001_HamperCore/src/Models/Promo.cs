/*
 * Holds a discount code record: id, code, discount amount, expiration, use count and a percentage
 * flag. Its own binary Serialize and Deserialize cover only id, code, amount and expiration, in
 * that order. uses and is_percentage are left out of that layout.
 */
using System;
using System.Linq;

using Hamper.Core.Util.Validator;
using Hamper.Core.Util;

using System.IO;

namespace Hamper.Core.Models
{
    public class Promo
    {
        private int _promoID;

        /// <summary>
        /// The defaults mark an empty promo: id and discount -1, an empty code, no expiration and
        /// zero uses.
        /// </summary>
        public Promo()
        {
            _promoID = -1;
            _code = "";
            _discount_amount = -1.0f;
            _expiration = null;
            _uses = 0;
            _is_percentage = false;
        }

        public int promoID 
        {
            get
            {
                return _promoID;
            }
            set
            {
                _promoID = value;
            }
        }

        private string _code;

        public string code
        {
            get
            {
                return _code;
            }
            set
            {
                _code = value;
            }
        }

        private double _discount_amount;

        public double discount_amount
        {
            get
            {
                return _discount_amount;
            }
            set
            {
                _discount_amount = value;
            }
        }

        private DateTime? _expiration;

        /// <summary>
        /// The nullable backing field is hidden behind a non-nullable getter. An unset expiration
        /// reads as the current time, so an empty promo looks as if it expires now, and Serialize
        /// stores that moment as its ticks.
        /// </summary>
        public DateTime expiration
        {
            get
            {
                if (_expiration.HasValue)
                {
                    return _expiration.Value;
                }
                return System.DateTime.Now;
            }
            set
            {
                _expiration = value;
            }
        }

        private int _uses;

        public int uses
        {
            get
            {
                return _uses;
            }
            set
            {
                _uses = value;
            }
        }

        private bool _is_percentage;

        public bool is_percentage
        {
            get
            {
                return _is_percentage;
            }
            set
            {
                _is_percentage = value;
            }
        }

        public byte[] Serialize()
        {
            using (MemoryStream ms = new MemoryStream())
            {
                BinaryWriter w = new BinaryWriter(ms);

                w.Write(promoID);
                w.Write(code);
                w.Write(discount_amount);
                w.Write(expiration.Ticks);

                return ms.ToArray();
            }
        }

        /// <summary>
        /// Reads the four fields Serialize writes, in the same order. Ticks out of range make the
        /// DateTime constructor throw, and uses and is_percentage keep their current values.
        /// </summary>
        public void Deserialize(byte[] data)
        {
            using (var ms = new MemoryStream(data))
            {
                var reader = new BinaryReader(ms);

                promoID = reader.ReadInt32();
                code = reader.ReadString();
                discount_amount = reader.ReadDouble();
                expiration = new DateTime(reader.ReadInt64());
            }
        }
    }
}
