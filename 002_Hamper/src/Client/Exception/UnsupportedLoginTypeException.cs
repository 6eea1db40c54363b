using System;

namespace Hamper.Client.Exception
{

    /* Exception thrown when the program does not support the login type provided
     */ 
    public class UnsupportedLoginTypeException : System.Exception
    {
        /// <summary>
        /// Fixed message only; it carries no detail of which login type was rejected.
        /// </summary>
        public UnsupportedLoginTypeException() : base("Unsupported login type") 
        { 
        
        }
    }
}
