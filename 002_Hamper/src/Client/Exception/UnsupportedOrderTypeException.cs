using System;

namespace Hamper.Client.Exception
{
    /* Exception thrown when the order type is not supported
     */ 
    public class UnsupportedOrderTypeException : System.Exception
    {
        /// <summary>
        /// Fixed message only; which order type failed is not recorded.
        /// </summary>
        public UnsupportedOrderTypeException() : base("order type not supported")
        {            
        }
    }
}
