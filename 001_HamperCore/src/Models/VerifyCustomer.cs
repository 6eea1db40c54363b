/*
 * Carries a customer id, email, new password, numeric code, and creation and expiry times. Email
 * and code go through FieldValidator on assignment, but their initial values, empty string and 0,
 * come from field initializers and skip that check. Both dates start at DateTime.MinValue.
 */
using System;

using Hamper.Core.Util.Validator;

namespace Hamper.Core.Models
{
    public class VerifyCustomer
    {
        public int customerID = 0;
        private String _email = "";
        public String email
        {
            get
            {
                return _email;
            }
            set
            {
                FieldValidator.ValidateEmail(value);
                _email = value;
            }
        }

        public String new_password = "";
        private int _code = 0;

        public int code
        {
            get
            {
                return _code;
            }
            set
            {
                FieldValidator.ValidateCode(value);
                _code = value;
            }
        }

        public DateTime createdOn = new DateTime();
        public DateTime expireOn = new DateTime();
    }
}
