using Newtonsoft.Json;

namespace Hamper.Client.Exception
{
    /// <summary>
    /// Carries a HamperResponse that is null unless the thrower sets it.
    /// </summary>
    public class HamperResponseException : System.Exception
    {
        // An object of type HamperResponse that represents the error information
        public HamperResponse response { get; set; }
    }

    /* An object representing the raw response from the server
     * Deserialized from JSON
     */ 
    public class HamperResponse
    {
        // Error enumeration
        public enum ExceptionType
        {
            FailedLoginException,
            IncompleteCustomerException,
            UnknownException
        }

        // Underlying fields
        public string error;                    // Error type
        /// <summary>
        /// Field names match the server's JSON keys, so renaming them would stop deserialization
        /// filling them.
        /// </summary>
        public string error_description;        // Error description

        /// <summary>
        /// Get the ExceptionType that represents the error
        /// The error type is mapped to the ExceptionType enumeration
        /// </summary>
        /// <returns>An value of type ExceptionType indicating the type of server exception</returns>
        public ExceptionType GetErrorType()
        {
            // Matching is exact and case-sensitive, so "FailedLoginException" falls to
            // UnknownException.
            switch(this.error)
            {
                case "failedloginexception":
                    return ExceptionType.FailedLoginException;
                case "incompletecustomerexception":
                    return ExceptionType.IncompleteCustomerException;
                // A null error, an empty string or any unlisted code maps to UnknownException
                // rather than throwing.
                default:
                    return ExceptionType.UnknownException;
            }
        }

        /// <summary>
        /// Get the description of the server error
        /// </summary>
        /// <returns>A string containing the error description</returns>
        public string GetErrorDescription()
        {
            // May be null when the server sent no description.
            return this.error_description;
        }
    }
}
