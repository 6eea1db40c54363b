/*
 * Checks user-supplied fields one at a time. Each Validate method returns nothing on success and
 * signals failure by throwing HamperInvalidInputException with a ResponseCode that names the
 * rejected field. Most string checks run in the same order: null is rejected, the empty string is
 * accepted with no further tests, and only a non-empty value meets the length or format rules. No
 * method changes the caller's value.
 */
using System;
using System.Text.RegularExpressions;

using Hamper.Core.Util;
using Hamper.Core.Util.Exception;
using Hamper.Core.Comm;
namespace Hamper.Core.Util.Validator
{
	public class FieldValidator
	{
        #region constants
        /// <summary>
        /// ValidateEmail anchors the pattern to the whole string and ignores case.
        /// </summary>
        private const string email_regex = @"[a-z0-9!#$%&'*+/=?^_`{|}~-]+(?:\.[a-z0-9!#$%&'*+/=?^_`{|}~-]+)*@(?:[a-z0-9](?:[a-z0-9-]*[a-z0-9])?\.)+[a-z0-9](?:[a-z0-9-]*[a-z0-9])?";
        #endregion

        #region public methods
		/// <summary>
		/// Names of up to 50 characters pass, and 51 or more throw INVALID_INPUT_NAME. The content
		/// is not checked.
		/// </summary>
		public static void ValidateName(string name)
		{
            if (name == null)
            {
                throw new HamperInvalidInputException(ResponseCode.INVALID_INPUT_NAME, "invalid name detected: null");
            }
            else if (name == "")
            {
                // this is just an empty name
            }
            else if (name.Length > 50)
            {
                throw new HamperInvalidInputException(ResponseCode.INVALID_INPUT_NAME, "invalid name detected: " + name);
            }
        }

        /// <summary>
        /// Null is rejected and empty is allowed. Any other value must match email_regex as a
        /// whole.
        /// </summary>
        public static void ValidateEmail(string email)
        {
            if (email == null)
            {
                throw new HamperInvalidInputException(ResponseCode.INVALID_USERNAME, "invalid email detected: null");
            }
            else if (email == "")
            {
                // this is just an empty email
            }
            else
            {
                Regex reg = new Regex("^" + email_regex + "$", RegexOptions.IgnoreCase);
                Match mat = reg.Match(email);
                // Email failures are reported with the INVALID_USERNAME code.
                if (!mat.Success)
                {
                    throw new HamperInvalidInputException(ResponseCode.INVALID_USERNAME, "invalid email detected: '" + email + "'");
                }
            }
        }

		/// <summary>
		/// Only null is rejected; any non-null string of any length or content passes.
		/// </summary>
		public static void ValidatePassword(string password)
		{
            if (password == null)
            {
                throw new HamperInvalidInputException(ResponseCode.INVALID_INPUT_PASSWORD, "invalid password detected: null");
            }
            else if (password == "")
            {
                // this is just an empty password
            }
        }

        public static void ValidatePhoneNumber(string phone_number)
		{
            // preprocess phone_number to strip everything out
            phone_number = phone_number?.Replace(" ", "");
            phone_number = phone_number?.Replace("-", "");
            phone_number = phone_number?.Replace("(", "");
            phone_number = phone_number?.Replace(")", "");
            phone_number = phone_number?.Trim();
            // The ?. steps carry null through unchanged, so null reaches this check instead of
            // throwing. The stripped copy is local, and the caller's string keeps its punctuation.
            if (phone_number == null)
            {
                throw new HamperInvalidInputException(ResponseCode.INVALID_INPUT_PHONE_NUMBER, "invalid phone number detected: null");
            }
            else if (phone_number == "")
            {
                // this is just an empty phone number
            }
            else
            {
                // phone number needs to be length 10
                if (phone_number.Length != 10)
                {
                    throw new HamperInvalidInputException(ResponseCode.INVALID_INPUT_PHONE_NUMBER, "invalid phone number detected: " + phone_number);
                }

                // phone number must be parsable as a number
                try
                {
                    // For example, "(555) 123-4567" strips to "5551234567", ten characters that
                    // float.Parse reads, so it passes, while "555-1234" fails on length. The
                    // parsed value is discarded; only a FormatException rejects, and the messages
                    // show the stripped text.
                    float.Parse(phone_number);
                }
                catch (FormatException e)
                {
                    throw new HamperInvalidInputException(ResponseCode.INVALID_INPUT_PHONE_NUMBER, "invalid phone number detected: " + phone_number);
                }

            }
        }

        public static void ValidateDate(System.Nullable<DateTime> date)
        {
            
        }

        /// <summary>
        /// Addresses of up to 50 characters pass, and 51 or more throw INVALID_INPUT_ADDRESS. The
        /// content is not checked.
        /// </summary>
        public static void ValidateStreetAddress(string street_address)
        {
            if (street_address == null)
            {
                throw new HamperInvalidInputException(ResponseCode.INVALID_INPUT_ADDRESS, "invalid street address: null");
            }
            else if (street_address == "")
            {
                // this is just an empty address
            }
                
            else if (street_address.Length > 50)
            {
                throw new HamperInvalidInputException(ResponseCode.INVALID_INPUT_ADDRESS, "invalid street address: " + street_address);
            }
        }


        public static void ValidateZipCode(string zip_code)
        {
            if (zip_code == null)
            {
                throw new HamperInvalidInputException(ResponseCode.INVALID_INPUT_ZIP_CODE, "invalid zip code: null");
            }
            else if (zip_code == "")
            {
                // this is just an empty zip code
            }
            else
            {
                // zip code can be no more than 5
                if (zip_code.Length > 5)
                {
                    throw new HamperInvalidInputException(ResponseCode.INVALID_INPUT_ZIP_CODE, "invalid zip code: " + zip_code);
                }

                // zip code must be parsable to int
                try
                {
                    // The length is capped, not fixed, so "123" passes as well as "02134". Leading
                    // zeros are fine because the parsed value is thrown away and only a
                    // FormatException rejects.
                    int.Parse(zip_code);
                }
                catch (FormatException e)
                {
                    throw new HamperInvalidInputException(ResponseCode.INVALID_INPUT_ZIP_CODE, "invalid zip code: " + zip_code);
                }
            }
        }

        /// <summary>
        /// Up to 8 characters of any kind pass. Failures reuse INVALID_INPUT_ADDRESS, the same code
        /// ValidateStreetAddress throws, so the code alone does not tell the two apart.
        /// </summary>
        public static void ValidateSuiteAptNumber(string suite_apt_number)
        {
            if (suite_apt_number == null)
            {
                throw new HamperInvalidInputException(ResponseCode.INVALID_INPUT_ADDRESS, "invalid suite/apt number: null");
            }
            else if (suite_apt_number == "")
            {
                // this is just an empty suite/apt number
            }
            else
            {
                // apartment/suite # can only be 8 or less characters 
                if (suite_apt_number.Length > 8)
                {
                    throw new HamperInvalidInputException(ResponseCode.INVALID_INPUT_ADDRESS, "invalid suite/apt number: " + suite_apt_number);
                }
            }
        }


        /// <summary>
        /// Accepts 0 through 999999: negatives throw here, and the length test on the decimal text
        /// rejects values with seven or more digits.
        /// </summary>
        public static void ValidateCode(int code)
        {
            if ( code < 0)
                    throw new HamperInvalidInputException(ResponseCode.INVALID_CODE, "invalid code. code was null or 0: " + code);
            
            try
            {
                Convert.ToInt32(code);
            }
            catch (System.Exception ex)
            {
                throw new HamperInvalidInputException(ResponseCode.INVALID_CODE, "invalid code : "+ code +" | Other exception occurred " + ex.Message);
            }
            // For example, 999999 is six characters and passes, while 1000000 is seven and throws
            // INVALID_CODE.
            String codeString = code.ToString();
            //Validate code length is no more than 6
            if( codeString.Length > 6 )
                throw new HamperInvalidInputException(ResponseCode.INVALID_CODE, "invalid code. length was not 6 or 0: " + code);
        }
        #endregion
    }
}
