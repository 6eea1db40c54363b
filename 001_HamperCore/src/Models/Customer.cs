/*
 * Holds one customer's account record: names, contact details, three address slots, password,
 * verified flag, login and creation times, and a list of orders. Most setters hand the value to a
 * FieldValidator check before storing it. Deserialize assigns through those same setters, so every
 * field it reads gets the same checks as a direct assignment. Serialize and Deserialize share one
 * fixed binary layout that is read and written in the same order, and the order list is not part
 * of it. The two date getters return the current time for an unset value, and Serialize depends on
 * that.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Hamper.Core.Util.Validator;
using Newtonsoft.Json;
using System.IO;

namespace Hamper.Core.Models
{
    public class Customer
    {
        private int _customerID;

        public int customerID 
        {
            get 
            { 
                return _customerID; 
            }
            set 
            { 
                _customerID = value; 
            }
        }

        private string _first_name;
					
        private string _last_name;
				
        private string _email;
			
        private string _phone_number;
				
        /// <summary>
        /// Each of the three address slots follows one pattern: the address name is stored
        /// unchecked, while street, zip and suite each go through their own FieldValidator method.
        /// </summary>
        private string _address_name_1;
				
        private string _street_address_1;
				
        private string _zip_1;
				
        private string _suite_1;
				
        private string _address_name_2;
				
        private string _street_address_2;
				
        private string _zip_2;
				
        private string _suite_2;
				
        private string _address_name_3;
				
        private string _street_address_3;
				
        private string _zip_3;
				
        private string _suite_3;
				
        private string _password;
				
        private bool _verified;
				
        /// <summary>
        /// These backing fields are nullable so the getters can tell an unset value from a set one;
        /// see lastLogin and createdOn below.
        /// </summary>
        private DateTime? _lastLogin;
				
        private DateTime? _createdOn;

        /// <summary>
        /// Stays null until order or AddOrder first creates the list, and the orderList setter can
        /// put null back.
        /// </summary>
        private List<Order> _orderList;

        public string email
        {
            get
            {
                return _email;
            }
            set
            {
                // Validation runs before the assignment, so if the validator throws, the previous
                // email is kept.
                FieldValidator.ValidateEmail(value);
                _email = value;
            }
        }

        public string password 
        {
            get
            {
                return _password;
            }
            set
            {
                FieldValidator.ValidatePassword(value);
                _password = value;
            }
        }

        public string first_name 
        {
            get
            {
                return _first_name;
            }
            set
            {
                FieldValidator.ValidateName(value);
                _first_name = value;                
            }
        }

        public string last_name 
        {
            get
            {
                return _last_name;
            }
            set
            {
                FieldValidator.ValidateName(value);
                _last_name = value;                
            }
        }

        public string phone_number 
        {
            get
            {
                return _phone_number;
            }
            set
            {
                FieldValidator.ValidatePhoneNumber(value);
                _phone_number = value;                
            }
        }

        public string address_name_1 
        {
            get
            {
                return _address_name_1;
            }
            set
            {
                // Unlike the street, zip and suite fields, address names accept any value, null
                // included.
                _address_name_1 = value;                
            }
        }

        public string street_address_1 
        {
            get
            {
                return _street_address_1;
            }
            set
            {
                FieldValidator.ValidateStreetAddress(value);
                _street_address_1 = value;                
            }
        }

        public string zip_1 
        {
            get
            {
                return _zip_1;
            }
            set
            {
                FieldValidator.ValidateZipCode(value);
                _zip_1 = value;                
            }
        }

        public string suite_1 
        {
            get
            {
                return _suite_1;
            }
            set
            {
                FieldValidator.ValidateSuiteAptNumber(value);
                _suite_1 = value;                
            }
        }

        public string address_name_2 
        {
            get
            {
                return _address_name_2;
            }
            set
            {
                _address_name_2 = value;                
            }
        }

        public string street_address_2 
        {
            get
            {
                return _street_address_2;
            }
            set
            {
                FieldValidator.ValidateStreetAddress(value);
                _street_address_2 = value;                
            }
        }

        public string zip_2 
        {
            get
            {
                return _zip_2;
            }
            set
            {
                FieldValidator.ValidateZipCode(value);
                _zip_2 = value;                
            }
        }

        public string suite_2 
        {
            get
            {
                return _suite_2;
            }
            set
            {
                FieldValidator.ValidateSuiteAptNumber(value);
                _suite_2 = value;                
            }
        }

        public string address_name_3 
        {
            get
            {
                return _address_name_3;
            }
            set
            {
                _address_name_3 = value;                
            }
        }

        public string street_address_3 
        {
            get
            {
                return _street_address_3;
            }
            set
            {
                FieldValidator.ValidateStreetAddress(value);
                _street_address_3 = value;                
            }
        }

        public string zip_3 
        {
            get
            {
                return _zip_3;
            }
            set
            {
                FieldValidator.ValidateZipCode(value);
                _zip_3 = value;                
            }
        }

        public string suite_3 
        {
            get
            {
                return _suite_3;
            }
            set
            {
                FieldValidator.ValidateSuiteAptNumber(value);
                _suite_3 = value;                
            }
        }

        public bool verified 
        {
            get
            {
                return _verified;
            }
            set
            {
                _verified = value;
            }
        }

        /// <summary>
        /// The property is declared nullable, but the getter never returns null. An unset value
        /// reads as DateTime.Now at the moment of each call, so two reads of an unset lastLogin
        /// give different times.
        /// </summary>
        public DateTime? lastLogin 
        {
            get
            {
                if (_lastLogin.HasValue)
                {
                    return _lastLogin.Value;
                }
                return System.DateTime.Now;
            }
            set
            {
                // The check receives the nullable value as it is, including the null that
                // Deserialize assigns when the stored ticks cannot form a DateTime.
                FieldValidator.ValidateDate(value);
                _lastLogin = value;
            }
        }

        /// <summary>
        /// This is a non-nullable DateTime over a nullable field, and an unset value reads as the
        /// current time, the same as lastLogin.
        /// </summary>
        public DateTime createdOn 
        {           
            get
            {
                if (_createdOn.HasValue)
                {
                    return _createdOn.Value;
                }
                return System.DateTime.Now;
            }
            set
            {
                FieldValidator.ValidateDate(value);
                _createdOn = value;
            }
        }

        public List<Order> orderList 
        { 
            get 
            { 
                return _orderList; 
            }
            set 
            { 
                _orderList = value; 
            }
        }

        /// <summary>
        /// Treats the first list entry as the current order, and returns null when the list is
        /// missing or empty.
        /// </summary>
        public Order order
        {
            get
            {
                if (_orderList == null || _orderList.Count == 0) { return null; }

                return _orderList[0];
            }
            set
            {
                // Setting replaces the whole list, so afterwards it holds exactly one entry, which
                // may be null, and any orders appended by AddOrder are dropped.
                if(_orderList == null){ _orderList = new List<Order>(); }

                _orderList.Clear(); //there should be no more than one current oder anyway
                _orderList.Insert(0, value);
            }
        }

        /// <summary>
        /// Appends without clearing or checking for duplicates, so after order has been set, the
        /// current order stays at index 0 and new entries follow it.
        /// </summary>
        public void AddOrder(Order o)
        {
            if (_orderList == null) { _orderList = new List<Order>(); }

            _orderList.Add(o);
        }

        /// <summary>
        /// Reads, field for field and in the same order, what Serialize writes: a 4-byte
        /// customerID, seventeen length-prefixed strings, lastLogin ticks, createdOn ticks, then a
        /// boolean. Reordering either method breaks every stored record.
        /// </summary>
        public void Deserialize(byte[] data)
        {
            
            // A null array makes the MemoryStream constructor throw, and an array shorter than the
            // layout ends in an EndOfStreamException from the reader.
            using (var ms = new MemoryStream(data))
            {
                var reader = new BinaryReader(ms);

                customerID = reader.ReadInt32();
                first_name = reader.ReadString();
                last_name = reader.ReadString();
                email = reader.ReadString();
                phone_number = reader.ReadString();
                address_name_1 = reader.ReadString();
                street_address_1 = reader.ReadString();
                zip_1 = reader.ReadString();
                suite_1 = reader.ReadString();
                address_name_2 = reader.ReadString();
                street_address_2 = reader.ReadString();
                zip_2 = reader.ReadString();
                suite_2 = reader.ReadString();
                address_name_3 = reader.ReadString();
                street_address_3 = reader.ReadString();
                zip_3 = reader.ReadString();
                suite_3 = reader.ReadString();
                password = reader.ReadString();
                // new DateTime(long) throws ArgumentOutOfRangeException for ticks below 0 or above
                // DateTime.MaxValue.Ticks. That case is caught and lastLogin is cleared, so it
                // later reads as the current time. The eight bytes are already consumed by then,
                // so createdOn still reads from the right offset.
                try
                {
                    lastLogin = new DateTime(reader.ReadInt64());
                }
                catch (Exception)
                {
                    lastLogin = null;
                }
                // createdOn has no such guard, so out-of-range ticks abort the whole Deserialize
                // with an exception.
                createdOn = new DateTime(reader.ReadInt64());
                verified = reader.ReadBoolean();
            }
        }

        /// <summary>
        /// Produces the byte array Deserialize expects. BinaryWriter.Write(string) throws on null,
        /// so every string property must be set, at least to an empty string, before calling this.
        /// orderList is not written.
        /// </summary>
        public byte[] Serialize()
        {
            using (MemoryStream ms = new MemoryStream())
            {
                BinaryWriter w = new BinaryWriter(ms);

                w.Write(customerID);
                w.Write(first_name);
                w.Write(last_name);
                w.Write(email);
                w.Write(phone_number);
                w.Write(address_name_1);
                w.Write(street_address_1);
                w.Write(zip_1);
                w.Write(suite_1);
                w.Write(address_name_2);
                w.Write(street_address_2);
                w.Write(zip_2);
                w.Write(suite_2);
                w.Write(address_name_3);
                w.Write(street_address_3);
                w.Write(zip_3);
                w.Write(suite_3);
                w.Write(password);
                // .Value cannot fail here because the getter fills an unset value with
                // DateTime.Now. An unset lastLogin or createdOn is therefore stored as the moment
                // of serialization.
                w.Write(lastLogin.Value.Ticks);
                w.Write(createdOn.Ticks);
                w.Write(verified);

                return ms.ToArray();
            }
        }
    }
}
