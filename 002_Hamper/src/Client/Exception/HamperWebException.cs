using System;
using System.Net.Http;

namespace Hamper.Client.Exception
{
    /* Exception related to web call
     * Contain HttpResponseMessage that caused failure
     * HamperWebException.HttpResponse.Content.ReadAsStringAsync().Result to view response contents
     */
    public class HamperWebException : System.Exception
    {
        /// <summary>
        /// Public field, so callers may read or replace it directly; it stays null unless the
        /// throwing code sets it.
        /// </summary>
        public HttpResponseMessage HttpResponse;

        /// <summary>
        /// Get the HttpResponseMessage that caused the failure
        /// </summary>
        /// <returns>HttpResponseMessage responsible for the exception failure</returns>
        public HttpResponseMessage GetHttpResponse()
        {
            // Returns the field as it stands, null included.
            return this.HttpResponse;
        }
    }
}
