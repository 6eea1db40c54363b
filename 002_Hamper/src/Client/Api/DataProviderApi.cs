/*
 * Wraps the service's HTTP endpoints as static async calls that send and receive JSON for
 * customers, orders, promos, metadata, boxes and payments. Configure builds the single shared
 * HttpClient and the debugging record, so it has to run before any other call, and every request
 * resolves its relative path against the client's base address. A static bearer token is attached
 * to most requests; it is obtained by ObtainAuthToken during Login or BoxLogin, or loaded with
 * RestoreAuthToken, and Reset discards it. Each request method treats any status outside 200–299
 * as failure and throws HamperWebException carrying the raw response. Success bodies are
 * deserialized, mostly with null JSON values ignored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Hamper.Client.Object;
using Hamper.Web.Models;
using Hamper.Client.Exception;
using Hamper.CoreV2.Enum;
using Hamper.CoreV2.Constants;

namespace Hamper.Client.Api
{
    /// <summary>
    /// All state lives in static fields, so every caller in the process shares one client, one
    /// token and one debugging record; a second login replaces the token the first one stored.
    /// </summary>
    public class DataProviderApi
    {
        /// <summary>
        /// Starts as an empty token so IsValid can be asked before any login; ObtainAuthToken,
        /// RestoreAuthToken and Reset each replace it.
        /// </summary>
        private static AuthToken authToken = new AuthToken();
        /// <summary>
        /// Stays null until Configure runs, so calling any request method first throws a
        /// NullReferenceException.
        /// </summary>
        private static HttpClient client = null;
        /// <summary>
        /// Created by Configure and filled by setDebuggingInfo; Login attaches this same instance
        /// to the customer it sends.
        /// </summary>
        private static Hamper.Web.Models.MobileDebuggingInfo mobileDebuggingInfo;
        /// <summary>
        /// Copied into the debugging record on every Login request.
        /// </summary>
        private static string DPL_VERSION = "2.2.2";
        /// <summary>
        /// Each base address ends in a slash so relative request paths are appended to it rather
        /// than replacing its last segment.
        /// </summary>
        private const string LOCALHOST_SERVER_STR = "http://192.168.0.18:61659/";
        private const string HAMPER_X_DEV_SERVER_STR = "http://dev-server.example:8889/";
        private const string HAMPER_X_SERVER_STR = "https://release-server.example:7790/";
        /// <summary>
        /// Each call builds a new client and a new, empty debugging record, so setDebuggingInfo
        /// must come after it; the cached token is left alone. An unrecognized enum value falls
        /// back to the local address, the same as the default argument.
        /// </summary>
        public static void Configure(Enums.DataProviderServer dataProviderServer = Enums.DataProviderServer.LOCALHOST)
        {
            client = new HttpClient();
            mobileDebuggingInfo = new Hamper.Web.Models.MobileDebuggingInfo();

            // A request still running after 35 seconds is cancelled by HttpClient, and the
            // awaiting method sees a TaskCanceledException instead of a response.
            client.Timeout = TimeSpan.FromSeconds(35);
            switch (dataProviderServer)
            {
                case Enums.DataProviderServer.LOCALHOST:
                    client.BaseAddress = new Uri(LOCALHOST_SERVER_STR);
                    break;
                case Enums.DataProviderServer.HAMPER_X_DEV:
                    client.BaseAddress = new Uri(HAMPER_X_DEV_SERVER_STR);
                    break;
                case Enums.DataProviderServer.HAMPER_X_RELEASE:
                    client.BaseAddress = new Uri(HAMPER_X_SERVER_STR);
                    break;
                default:
                    client.BaseAddress = new Uri(LOCALHOST_SERVER_STR);
                    break;
            }
            // HAMPER_SERVER_URL, when set, replaces the address chosen above (e.g. the local stand-in).
            string serverUrl = Environment.GetEnvironmentVariable("HAMPER_SERVER_URL");
            // Trailing slashes are trimmed and exactly one is added back, so a value ending in
            // "/api" or "/api//" becomes ".../api/" and "accesstoken" then resolves to
            // ".../api/accesstoken". Without that slash, relative paths would replace the "api"
            // segment. An unset or empty variable keeps the enum choice, and a value that is not
            // an absolute URI throws UriFormatException.
            if (!String.IsNullOrEmpty(serverUrl)) client.BaseAddress = new Uri(serverUrl.TrimEnd('/') + "/");
        }


        /// <summary>
        /// Writes into the record created by Configure, so it throws a NullReferenceException if
        /// Configure has not run; the values travel with the next Login.
        /// </summary>
        public static void setDebuggingInfo(string os, string appVersion, string systemVersion, string advertisingId)
        {
            mobileDebuggingInfo.OS = os;
            mobileDebuggingInfo.APP_VERSION = appVersion;
            mobileDebuggingInfo.SYSTEM_VERSION = systemVersion;
            mobileDebuggingInfo.ADVERTISING_IDENTIFIER = advertisingId;
        }

        /// <summary>
        /// Returns the current token as JSON so a caller can store it and later pass it to
        /// RestoreAuthToken; before any login this is the empty token.
        /// </summary>
        public static string GetSerializedAuthToken()
        {
            return JsonConvert.SerializeObject(authToken);
        }

        /// <summary>
        /// Any deserialization failure, including a null or malformed string, is swallowed and the
        /// current token is kept. The input "null" deserializes to null and likewise leaves the
        /// token unchanged.
        /// </summary>
        public static void RestoreAuthToken(string authToken)
        {
            try
            {
                DataProviderApi.authToken = JsonConvert.DeserializeObject<AuthToken>(authToken) ?? DataProviderApi.authToken;
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// get the access_token from the authorization server (login endpoint)
        /// </summary>
        /// <param name="username"></param>
        /// <param name="password"></param>
        /// <returns> true/false </returns>
        private static async Task<bool> ObtainAuthToken(string username, string password, string login_type)
        {
            // Either stores a new token and returns true or throws, so callers never see false
            // from it. The form fields each pass through Uri.EscapeDataString, with null treated
            // as empty. A password such as "a&b" is therefore sent as "a%26b" and cannot split
            // into an extra field.
            HttpResponseMessage response = null;

            // setup form content
            var postData = new StringContent(String.Format("grant_type=password&username={0}&password={1}&login_type={2}",
                Uri.EscapeDataString(username ?? ""), Uri.EscapeDataString(password ?? ""), Uri.EscapeDataString(login_type ?? "")));

            // add it to the request
            var request = new HttpRequestMessage(HttpMethod.Post, "accesstoken") { Content = postData };
            // The token request authenticates with a fixed Basic header, while the later API calls
            // use the bearer token this request returns.
            request.Headers.Authorization = new AuthenticationHeaderValue("Basic", "YOUR_BASIC_AUTH_CREDENTIALS");

            // get the response content
            response = await client.SendAsync(request);

            // On success the whole token is replaced. With NullValueHandling.Ignore, fields that
            // come back as JSON null keep the defaults of the new AuthToken instead of being set
            // to null.
            if (response.IsSuccessStatusCode)
            {
                authToken = JsonConvert.DeserializeObject<AuthToken>(response.Content.ReadAsStringAsync().Result,
                    new JsonSerializerSettings
                    {
                        NullValueHandling = NullValueHandling.Ignore
                    });
                return true;
            }

            else if (response.StatusCode == System.Net.HttpStatusCode.BadRequest)
            {
                // A 400 response is parsed as the service's error body and rethrown as
                // HamperResponseException so callers can read the server's reason; an empty body
                // deserializes to null, leaving the exception's response null.
                string responseStr = response.Content.ReadAsStringAsync().Result;
                var hamperResponse = JsonConvert.DeserializeObject<Hamper.Client.Exception.HamperResponse>(responseStr,
                    new JsonSerializerSettings
                    {
                        NullValueHandling = NullValueHandling.Ignore
                    });
                throw new HamperResponseException
                {
                    response = hamperResponse
                };
            }

            // Any other failure status, such as 401 or 500, ends as HamperWebException with the
            // raw response attached.
            throw new HamperWebException
            {
                HttpResponse = response
            };
        }

        /// <summary>
        /// Reset the data provider client
        /// </summary>
        public static void Reset()
        {
            // Only the token is reset; the client, base address and debugging record from
            // Configure stay as they are. Call it before logging in as a different account,
            // because Login and BoxLogin reuse any token that IsValid accepts.
            authToken = new AuthToken();
        }

        /// <summary>
        /// log in and return the customer sent back by the server
        /// </summary>
        /// <param name="customer"></param>
        /// <returns></returns>
        public static async Task<Customer> Login(Customer customer, string loginType)
        {
            // The login type is checked before any network call, so an unsupported value throws
            // UnsupportedLoginTypeException without contacting the server.
            if (!SupportedLoginTypes.IsLoginSupported(loginType))
                throw new UnsupportedLoginTypeException();

            // While a cached token passes IsValid, it is reused and the customer's email and
            // password are not sent to the token endpoint. Otherwise ObtainAuthToken either stores
            // a new token or throws, so the login request below always runs with a usable token.
            bool success = authToken.IsValid() ? true : await ObtainAuthToken(customer.email, customer.password, loginType);

            if (success)
            {
                // The shared debugging record itself is attached, not a copy, so the DPL_VERSION
                // assignment below also changes the static record.
                customer.MobileDebuggingInfo = mobileDebuggingInfo;
                // The caller's customer object keeps this UTC timestamp and the attached debugging
                // record after the method returns.
                customer.lastLogin = System.DateTime.Now.ToUniversalTime();     // record customer login date as UTC

                if (customer.MobileDebuggingInfo != null)   //To handle Fortify defect
                {
                    customer.MobileDebuggingInfo.DPL_VERSION = DPL_VERSION;
                }

                // Null properties are left out of the JSON, so fields the caller never set are not
                // sent as explicit nulls.
                var postData = new StringContent(JsonConvert.SerializeObject(customer,
                    new JsonSerializerSettings
                    {
                        NullValueHandling = NullValueHandling.Ignore
                    }), Encoding.UTF8, "application/json");

                var request = new HttpRequestMessage(HttpMethod.Post, "api/customer/login") { Content = postData };

                // Uses the token just obtained or reused, which is why the token step has to come
                // first.
                request.Headers.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", authToken.access_token);

                HttpResponseMessage response = await client.SendAsync(request);
                if (response.IsSuccessStatusCode)
                {
                    string customerJson = await response.Content.ReadAsStringAsync();

                    // Returns a new Customer built from the server's reply rather than updating
                    // the object passed in; a body of JSON null returns null.
                    customer = JsonConvert.DeserializeObject<Customer>(customerJson,
                        new JsonSerializerSettings
                        {
                            NullValueHandling = NullValueHandling.Ignore
                        });

                    return customer;
                }
                else
                {
                    throw new HamperWebException
                    {
                        HttpResponse = response
                    };
                }
            }
            else
            {
                return customer;
            }
        }

        /*
        * Signup
        */
        public static async Task<int> SignUp(Customer customer)
        {
            // Both timestamps are set on the caller's object before serialization. Because nulls
            // are ignored, lastLogin = null drops the property from the JSON entirely.
            customer.createdOn = System.DateTime.Now.ToUniversalTime();    //New account creation time
            customer.lastLogin = null;                                     //No last login as new account

            var postData = new StringContent(JsonConvert.SerializeObject(customer,
                new JsonSerializerSettings
                {
                    NullValueHandling = NullValueHandling.Ignore
                }), Encoding.UTF8, "application/json");

            // Sign-up is a PUT with no Authorization header, so it works before any token exists.
            HttpResponseMessage response = await client.PutAsync("api/customer/signup", postData);

            if (response.IsSuccessStatusCode)
            {
                string responseJson = await response.Content.ReadAsStringAsync();

                customer = JsonConvert.DeserializeObject<Customer>(responseJson,
                    new JsonSerializerSettings
                    {
                        NullValueHandling = NullValueHandling.Ignore
                    });

                // Only the new customerID is taken from the reply; the caller's customer object is
                // not updated with it.
                return customer.customerID;
            }
            else
            {
                throw new HamperWebException
                {
                    HttpResponse = response
                };
            }

        }

        /*
        * Update
        */
        public static async Task Update(Customer customer)
        {
            // Sends the whole customer as JSON with the bearer token. No response body is read, so
            // success means only a 2xx status.
            var postData = new StringContent(JsonConvert.SerializeObject(customer,
                new JsonSerializerSettings
                {
                    NullValueHandling = NullValueHandling.Ignore
                }), Encoding.UTF8, "application/json");

            HttpResponseMessage response = null;

            var request = new HttpRequestMessage(HttpMethod.Put, "api/customer/update") { Content = postData };
            request.Headers.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", authToken.access_token);

            response = await client.SendAsync(request);

            if (response.IsSuccessStatusCode)
            {
                // Nothing to do here
            }
            else
            {
                throw new HamperWebException
                {
                    HttpResponse = response
                };
            }
        }

        /*
        * Fetch customer profile
        */
        public static async Task<Customer> FetchCustomerProfile(Customer customer)
        {
            // Stays null if the reply is JSON null, and the caller's customer then comes back
            // unchanged.
            Customer responseCustomer = null;

            var postData = new StringContent(JsonConvert.SerializeObject(customer,
                new JsonSerializerSettings
                {
                    NullValueHandling = NullValueHandling.Ignore
                }), Encoding.UTF8, "application/json");


            var request = new HttpRequestMessage(HttpMethod.Post, "api/customer/profile") { Content = postData };

            request.Headers.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", authToken.access_token);

            HttpResponseMessage response = await client.SendAsync(request);

            if (response.IsSuccessStatusCode)
            {
                // If data is able to get read without exception,it means response got back from the remote server was Http.Ok
                string customerJson = await response.Content.ReadAsStringAsync();

                // Unlike most calls here, this uses default settings, so null values in the reply
                // are assigned rather than skipped.
                responseCustomer = JsonConvert.DeserializeObject<Customer>(customerJson);

                if (responseCustomer != null)
                {
                    // Only phone_number is copied onto the caller's object, which is also the
                    // instance returned; every other field keeps what the caller sent.
                    customer.phone_number = responseCustomer.phone_number;
                }
            }
            else
            {
                throw new HamperWebException
                {
                    HttpResponse = response
                };
            }

            return customer;
        }

        /*
        * Fetch customer addresses (zip1, zip2, zip3 etc.)
        */
        public static async Task<Customer> FetchCustomerAddresses(Customer customer)
        {
            // Same request-and-merge pattern as FetchCustomerProfile, but here the address fields
            // of the reply are copied.
            Customer responseCustomer = null;

            var postData = new StringContent(JsonConvert.SerializeObject(customer,
                new JsonSerializerSettings
                {
                    NullValueHandling = NullValueHandling.Ignore
                }), Encoding.UTF8, "application/json");


            var request = new HttpRequestMessage(HttpMethod.Post, "api/customer/addresses") { Content = postData };

            request.Headers.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", authToken.access_token);

            HttpResponseMessage response = await client.SendAsync(request);

            if (response.IsSuccessStatusCode)
            {
                // If data is able to get read without exception,it means response got back from the remote server was Http.Ok
                string customerJson = await response.Content.ReadAsStringAsync();

                responseCustomer = JsonConvert.DeserializeObject<Customer>(customerJson);

                if (responseCustomer != null)
                {
                    // Copies twelve fields verbatim, four for each of three address slots. A slot
                    // that the server returns as null clears the caller's value for that slot.
                    customer.address_name_1 = responseCustomer.address_name_1;
                    customer.address_name_2 = responseCustomer.address_name_2;
                    customer.address_name_3 = responseCustomer.address_name_3;
                    customer.street_address_1 = responseCustomer.street_address_1;
                    customer.street_address_2 = responseCustomer.street_address_2;
                    customer.street_address_3 = responseCustomer.street_address_3;
                    customer.suite_1 = responseCustomer.suite_1;
                    customer.suite_2 = responseCustomer.suite_2;
                    customer.suite_3 = responseCustomer.suite_3;
                    customer.zip_1 = responseCustomer.zip_1;
                    customer.zip_2 = responseCustomer.zip_2;
                    customer.zip_3 = responseCustomer.zip_3;
                }
            }
            else
            {
                throw new HamperWebException
                {
                    HttpResponse = response
                };
            }

            return customer;
        }

        public static async Task<int> SendResetPasswordCode(string email)
        {
            // The email is serialized as a JSON string literal, so the body is the address in
            // quotes rather than an object.
            var postData = new StringContent(JsonConvert.SerializeObject(email), Encoding.UTF8, "application/json");

            // No Authorization header is sent, so this works without a token.
            HttpResponseMessage response = await client.PostAsync("api/customer/requestverificationcode?requestType=resetpassword", postData);

            if (response.IsSuccessStatusCode)
            {
                try
                {
                    // The body must be a bare integer such as 42. A quoted "42", an empty body or
                    // any other text makes Convert.ToInt32 throw, and the method returns 0
                    // instead.
                    return Convert.ToInt32(await response.Content.ReadAsStringAsync());
                }
                catch (System.Exception)
                {
                    return 0;
                }
            }
            else
            {
                throw new HamperWebException
                {
                    HttpResponse = response
                };
            }
        }

        public static async Task<bool> ConfirmResetPasswordCode(ResetPasswordCode verifyCustomer)
        {
            // Returns true on any 2xx status and throws otherwise, so false is never returned;
            // like the other reset-password calls, it sends no bearer token.
            var postData = new StringContent(JsonConvert.SerializeObject(verifyCustomer,
                new JsonSerializerSettings
                {
                    NullValueHandling = NullValueHandling.Ignore
                }), Encoding.UTF8, "application/json");

            HttpResponseMessage response = await client.PostAsync("api/customer/confirmverifycode/", postData);

            if (response.IsSuccessStatusCode)
            {
                return true;
            }
            else
            {
                throw new HamperWebException
                {
                    HttpResponse = response
                };
            }
        }

        public static async Task ResetCustomerPassword(Customer customer)
        {
            // Posts the customer without a bearer token; any 2xx status counts as success and the
            // body is ignored.
            var postData = new StringContent(JsonConvert.SerializeObject(customer,
                new JsonSerializerSettings
                {
                    NullValueHandling = NullValueHandling.Ignore
                }), Encoding.UTF8, "application/json");

            HttpResponseMessage response = await client.PostAsync("api/customer/resetpassword/", postData);

            if (response.IsSuccessStatusCode)
            {

            }
            else
            {
                throw new HamperWebException
                {
                    HttpResponse = response
                };
            }
        }
        /*
        * Delete
        */
        public static async Task<bool> DeleteCustomer(Customer customer)
        {
            // Posts the customer JSON without a bearer token and returns true on 2xx, throwing
            // otherwise, so false is never returned.
            var postData = new StringContent(JsonConvert.SerializeObject(customer,
                new JsonSerializerSettings
                {
                    NullValueHandling = NullValueHandling.Ignore
                }), Encoding.UTF8, "application/json");

            HttpResponseMessage response = await client.PostAsync("api/customer/delete/", postData);

            if (response.IsSuccessStatusCode)
            {
                return true;
            }
            else
            {
                throw new HamperWebException
                {
                    HttpResponse = response
                };
            }
        }

        /*
        * sign out (log out)
        */
        public static async Task<bool> SignOut()
        {
            HttpResponseMessage response = null;

            // The logout request only informs the server. The local token is not cleared, so call
            // Reset as well if the next Login has to fetch a new token.
            var request = new HttpRequestMessage(HttpMethod.Get, "api/customer/logout");
            request.Headers.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", authToken.access_token);

            response = await client.SendAsync(request);


            if (response.IsSuccessStatusCode)
            {
                return true;
            }
            else
            {
                throw new HamperWebException
                {
                    HttpResponse = response
                };
            }
        }

        public static async Task ContactUs(int customerID, string supportMsgStr)
        {
            HttpResponseMessage response = null;


            // The support message is serialized as a JSON string literal, quotes and escapes
            // included, while customerID travels in the query string.
            var postData = new StringContent(JsonConvert.SerializeObject(supportMsgStr,
                new JsonSerializerSettings
                {
                    NullValueHandling = NullValueHandling.Ignore
                }), Encoding.UTF8, "application/json");

            var request = new HttpRequestMessage(HttpMethod.Post, string.Format("api/customer/contactus?customerID={0}", customerID));
            request.Headers.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", authToken.access_token);

            request.Content = postData;
            response = await client.SendAsync(request);


            if (response.IsSuccessStatusCode)
            {
            }
            else
            {
                throw new HamperWebException
                {
                    HttpResponse = response
                };
            }
        }

        /*
        * Fetch order
        */
        public static async Task<Order> FetchOrder(int orderID)
        {
            HttpResponseMessage response = null;

            // The order ID goes in the query string, and the bearer token means a login or
            // restored token is needed first.
            var request = new HttpRequestMessage(HttpMethod.Get, string.Format("api/order?orderID={0}", orderID));
            request.Headers.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", authToken.access_token);

            response = await client.SendAsync(request);

            if (response.IsSuccessStatusCode)
            {
                // The dates arrive from the server and are converted to local time before the
                // order is returned. This reverses the UTC conversion that ScheduleNewOrder and
                // UpdateOrder apply before sending.
                Order order = JsonConvert.DeserializeObject<Order>(response.Content.ReadAsStringAsync().Result,
                    new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });

                order.pickup_date = order.pickup_date.ToLocalTime();
                order.dropoff_date = order.dropoff_date.ToLocalTime();

                return order;
            }
            else
            {
                throw new HamperWebException
                {
                    HttpResponse = response
                };
            }
        }

        /*
        * Fetch active and past orders for a customer
        */
        public static async Task<List<OrderInfo>> FetchOrders(int customerID, string orderType)
        {
            // Replaced by the deserialized reply on success; on failure the method throws, so this
            // empty list is never returned.
            List<OrderInfo> orders = new List<OrderInfo>();

            // The order type is validated locally, and UnsupportedOrderTypeException is thrown
            // before any request is made.
            if (!SupportedOrderType.IsOrderTypeSupported(orderType))
                throw new UnsupportedOrderTypeException();

            HttpResponseMessage response = null;

            // Both the customer ID and the already validated order type are placed in the query
            // string.
            var request = new HttpRequestMessage(HttpMethod.Get, string.Format("api/customer/orders?customerID={0}&orderType={1}", customerID, orderType));
            request.Headers.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", authToken.access_token);

            response = await client.SendAsync(request);

            if (response.IsSuccessStatusCode)
            {
                string jsonResponse = await response.Content.ReadAsStringAsync();

                orders = JsonConvert.DeserializeObject<List<OrderInfo>>(jsonResponse);

                // Converts each order's pickup and dropoff dates to local time in place, the same
                // conversion FetchOrder applies to a single order.
                for (int i = 0; i < orders.Count; i++)
                {
                    orders[i].pickup_date = orders[i].pickup_date.ToLocalTime();
                    orders[i].dropoff_date = orders[i].dropoff_date.ToLocalTime();
                }

                return orders;
            }
            else
            {
                throw new HamperWebException
                {
                    HttpResponse = response
                };
            }
        }

        /*
        * Schedule new order
        */
        public static async Task ScheduleNewOrder(Order order)
        {
            // The caller's order is changed in place, so after this call its dates hold UTC values
            // rather than the local ones passed in.
            order.pickup_date = order.pickup_date.ToUniversalTime();
            order.dropoff_date = order.dropoff_date.ToUniversalTime();

            HttpResponseMessage response = null;

            var postData = new StringContent(JsonConvert.SerializeObject(order,
                new JsonSerializerSettings
                {
                    NullValueHandling = NullValueHandling.Ignore
                }), Encoding.UTF8, "application/json");

            var request = new HttpRequestMessage(HttpMethod.Post, "api/order/new") { Content = postData };

            request.Headers.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", authToken.access_token);

            response = await client.SendAsync(request);

            if (response.IsSuccessStatusCode)
            {

            }
            else
            {
                throw new HamperWebException
                {
                    HttpResponse = response
                };
            }
        }

        /*
        * Update order
        * Updates pickup date/ time and dropoff date/ time and order status at the same time
        */
        public static async Task UpdateOrder(Order order)
        {
            HttpResponseMessage response = null;

            // Same in-place UTC conversion as ScheduleNewOrder, but the order is sent as a PUT to
            // the update endpoint and no reply body is read.
            order.pickup_date = order.pickup_date.ToUniversalTime();
            order.dropoff_date = order.dropoff_date.ToUniversalTime();

            var postData = new StringContent(JsonConvert.SerializeObject(order,
                new JsonSerializerSettings
                {
                    NullValueHandling = NullValueHandling.Ignore
                }), Encoding.UTF8, "application/json");

            var request = new HttpRequestMessage(HttpMethod.Put, "api/order/update") { Content = postData };

            request.Headers.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", authToken.access_token);

            response = await client.SendAsync(request);

            if (response.IsSuccessStatusCode)
            {
                // Nothing to do here
            }
            else
            {
                throw new HamperWebException
                {
                    HttpResponse = response
                };
            }
        }

        /*
        * Update order status
        */
        public static async Task<string> UpdateOrderStatus(Order order)
        {
            HttpResponseMessage response = null;
            var postData = new StringContent(JsonConvert.SerializeObject(order,
                new JsonSerializerSettings
                {
                    NullValueHandling = NullValueHandling.Ignore
                }), Encoding.UTF8, "application/json");

            // The order ID and status ID go in the query string and the whole order goes in the
            // body. The dates are not converted here, unlike in UpdateOrder.
            var request = new HttpRequestMessage(HttpMethod.Put, string.Format("api/order/updatestatus?orderID={0}&statusID={1}", order.orderID, order.statusID)) { Content = postData };

            request.Headers.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", authToken.access_token);

            response = await client.SendAsync(request);

            if (response.IsSuccessStatusCode)
            {
                // Returns the raw response body without parsing it, so any JSON quoting in it is
                // kept.
                return await response.Content.ReadAsStringAsync();
            }
            else
            {
                throw new HamperWebException
                {
                    HttpResponse = response
                };
            }
        }

        /*
        * Validate Promo
        */
        public static async Task<Promo> ValidatePromo(int customerID, string code)
        {
            HttpResponseMessage response = null;


            // The code is escaped for the query string, so "SAVE 10%" becomes "SAVE%2010%25". A
            // null code makes Uri.EscapeDataString throw ArgumentNullException before any request.
            var request = new HttpRequestMessage(HttpMethod.Get, string.Format("api/promo/validate?customerID={0}&code={1}", customerID, Uri.EscapeDataString(code)));
            request.Headers.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", authToken.access_token);

            response = await client.SendAsync(request);


            if (response.IsSuccessStatusCode)
            {
                string promoJson = await response.Content.ReadAsStringAsync();

                // A body of JSON null yields a null promo rather than an exception.
                return JsonConvert.DeserializeObject<Promo>(promoJson,
                    new JsonSerializerSettings
                    {
                        NullValueHandling = NullValueHandling.Ignore
                    });
            }
            else
            {
                throw new HamperWebException
                {
                    HttpResponse = response
                };
            }
        }

        /*
        * Fetch garment prices
        */
        public static async Task<List<GarmentInfo>> FetchGarmentPrices()
        {
            // On success this list is replaced by the deserialized reply, so a JSON null body
            // returns null rather than the empty list.
            List<GarmentInfo> garmentPrices = new List<GarmentInfo>();

            // Garment prices are read from the metadata endpoint with the bearer token.
            var request = new HttpRequestMessage(HttpMethod.Get, "api/metadata");
            request.Headers.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", authToken.access_token);

            HttpResponseMessage response = await client.SendAsync(request);

            if (response.IsSuccessStatusCode)
            {
                string jsonStr = await response.Content.ReadAsStringAsync();

                garmentPrices = JsonConvert.DeserializeObject<List<GarmentInfo>>(jsonStr,
                    new JsonSerializerSettings
                    {
                        NullValueHandling = NullValueHandling.Ignore
                    });
            }
            else
            {
                throw new HamperWebException
                {
                    HttpResponse = response
                };
            }

            return garmentPrices;
        }

        /*
        * Fetch Delivery Metadata
        */
        public static async Task<DeliveryMetadataV2> FetchDeliveryMetadata(string zipCode)
        {
            // The zip code is placed in the query string as given.
            var request = new HttpRequestMessage(HttpMethod.Get, string.Format("api/metadata/deliveryinfo?zipCode={0}", zipCode));
            request.Headers.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", authToken.access_token);

            HttpResponseMessage response = await client.SendAsync(request);

            DeliveryMetadataV2 deliveryMetadata;
            if (response.IsSuccessStatusCode)
            {
                string jsonStr = await response.Content.ReadAsStringAsync();

                deliveryMetadata = JsonConvert.DeserializeObject<DeliveryMetadataV2>(jsonStr,
                    new JsonSerializerSettings
                    {
                        NullValueHandling = NullValueHandling.Ignore
                    });
            }
            else
            {
                throw new HamperWebException
                {
                    HttpResponse = response
                };
            }

            return deliveryMetadata;
        }

        /*
        * Hamper Box
        */

        /// <summary>
        /// get the new authtoken and login the box
        /// </summary>
        /// <param name="deviceUuid"></param> the unique id of the box
        /// <param name="secret"></param> the secret of the box
        /// <returns></returns>
        public static async Task<HamperBox> BoxLogin(string deviceUuid, string secret)
        {
            HttpResponseMessage response = null;

            // Same token flow as Login, with the device UUID and secret used as username and
            // password and the login type fixed to "box". A token still valid from an earlier
            // login is reused as it is.
            bool success = authToken.IsValid() ? true : await ObtainAuthToken(deviceUuid, secret, "box");

            if (success)
            {
                // The body is the JSON serialization of an empty string, which is two quote
                // characters, while the device UUID goes in the query string.
                var postData = new StringContent(JsonConvert.SerializeObject("",
                    new JsonSerializerSettings
                    {
                        NullValueHandling = NullValueHandling.Ignore
                    }),
                    Encoding.UTF8, "application/json");

                var request = new HttpRequestMessage(HttpMethod.Post, string.Format("api/box/login?deviceUuid={0}", deviceUuid)) { Content = postData };
                request.Headers.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", authToken.access_token);

                response = await client.SendAsync(request);

                if (response.IsSuccessStatusCode)
                {
                    // Deserializes the box record from the reply with nulls ignored; a JSON null
                    // body yields null.
                    return JsonConvert.DeserializeObject<HamperBox>(response.Content.ReadAsStringAsync().Result,
                        new JsonSerializerSettings
                        {
                            NullValueHandling = NullValueHandling.Ignore
                        });
                }
                else
                {
                    throw new HamperWebException
                    {
                        HttpResponse = response
                    };
                }
            }

            return null;
        }

        public static async Task<Customer> GetCustomer(string phoneNumber)
        {
            HttpResponseMessage response = null;

            // The phone number is serialized as a JSON string literal and sent as the request
            // content.
            var postData = new StringContent(JsonConvert.SerializeObject(phoneNumber,
                    new JsonSerializerSettings
                    {
                        NullValueHandling = NullValueHandling.Ignore
                    }),
            Encoding.UTF8, "application/json");

            // Unlike the other lookups here, this GET carries its identifying value in the request
            // content rather than in the query string.
            var request = new HttpRequestMessage(HttpMethod.Get, string.Format("api/box/getcustomer", postData)) { Content = postData };
            request.Headers.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", authToken.access_token);

            response = await client.SendAsync(request);

            if (response.IsSuccessStatusCode)
            {
                return JsonConvert.DeserializeObject<Customer>(response.Content.ReadAsStringAsync().Result,
                    new JsonSerializerSettings
                    {
                        NullValueHandling = NullValueHandling.Ignore
                    });
            }
            else
            {
                throw new HamperWebException
                {
                    HttpResponse = response
                };
            }
        }

        /*
        * Update order
        */
        public static async Task UpdateOrder(TempOrder tempOrder)
        {
            // This overload takes a TempOrder and posts it with the bearer token to the box-order
            // creation endpoint. Its dates are left unconverted, unlike in the Order overload, and
            // no reply body is read.
            HttpResponseMessage response = null;


            var postData = new StringContent(JsonConvert.SerializeObject(tempOrder,
                new JsonSerializerSettings
                {
                    NullValueHandling = NullValueHandling.Ignore
                }), Encoding.UTF8, "application/json");

            var request = new HttpRequestMessage(HttpMethod.Post, string.Format("api/boxorder/new", postData)) { Content = postData };

            request.Headers.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", authToken.access_token);

            response = await client.SendAsync(request);

            if (response.IsSuccessStatusCode)
            {
            }
            else
            {
                throw new HamperWebException
                {
                    HttpResponse = response
                };
            }
        }

        /*
        * Fetch stripe customer
        */
        public static async Task<HamperStripeCustomer> FetchStripeCustomer(int customerID)
        {
            HttpResponseMessage response = null;

            // The customer ID goes in the query string, and the reply is deserialized with nulls
            // ignored.
            var request = new HttpRequestMessage(HttpMethod.Get, string.Format("api/payment/fetchstripecustomer?customerID={0}", customerID));
            request.Headers.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", authToken.access_token);

            response = await client.SendAsync(request);

            HamperStripeCustomer stripeCustomer;
            if (response.IsSuccessStatusCode)
            {
                stripeCustomer = JsonConvert.DeserializeObject<HamperStripeCustomer>(response.Content.ReadAsStringAsync().Result,
                    new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
            }
            else
            {
                throw new HamperWebException
                {
                    HttpResponse = response
                };
            }

            return stripeCustomer;
        }

        /*
        * Charge Stripe source
        */
        public static async Task ChargeStripeSource(int orderID)
        {
            HttpResponseMessage response = null;

            // The charge is a POST that carries only the order ID in the query string and no body;
            // only the status is checked.
            var request = new HttpRequestMessage(HttpMethod.Post, string.Format("api/payment/chargestripesource?orderID={0}", orderID));
            request.Headers.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", authToken.access_token);

            response = await client.SendAsync(request);


            if (response.IsSuccessStatusCode)
            {
                return;
            }
            else
            {
                throw new HamperWebException
                {
                    HttpResponse = response
                };
            }
        }

        /*
        * Payment
        */
        public static async Task<HamperStripeCard> AddStripeSource(int customerID, string token)
        {
            HttpResponseMessage response = null;

            // Starts as new HamperStripeCard(false) and is replaced by the deserialized reply on
            // success. Any failure throws, so this initial value is never returned.
            HamperStripeCard stripeCard = new HamperStripeCard(false);

            // Both the customer ID and the token are placed in the query string; the token is
            // inserted as given.
            var request = new HttpRequestMessage(HttpMethod.Post, string.Format("api/payment/addstripesource?customerID={0}&token={1}", customerID, token));
            request.Headers.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", authToken.access_token);

            response = await client.SendAsync(request);

            if (response.IsSuccessStatusCode)
            {
                stripeCard = JsonConvert.DeserializeObject<HamperStripeCard>(response.Content.ReadAsStringAsync().Result,
                    new JsonSerializerSettings
                    {
                        NullValueHandling = NullValueHandling.Ignore
                    });


            }
            else
            {
                throw new HamperWebException
                {
                    HttpResponse = response
                };
            }

            return stripeCard;
        }


        public static async Task DeleteStripeSource(int customerId, string cardId)
        {
            HttpResponseMessage response = null;

            // Removal is a DELETE with both IDs in the query string, and only the status code
            // decides success.
            var request = new HttpRequestMessage(HttpMethod.Delete, string.Format("api/payment?customerId={0}&cardId={1}", customerId, cardId));
            request.Headers.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", authToken.access_token);

            response = await client.SendAsync(request);

            if (response.IsSuccessStatusCode)
            {
                HamperStripeCard stripeCard = JsonConvert.DeserializeObject<HamperStripeCard>(response.Content.ReadAsStringAsync().Result,
                    new JsonSerializerSettings
                    {
                        NullValueHandling = NullValueHandling.Ignore
                    });



            }
            else
            {
                throw new HamperWebException
                {
                    HttpResponse = response
                };
            }
        }


        /*
        * UpdateReferralLink
        */
        public static async Task UpdateReferralLink(int customerID, string referralUrlAlias)
        {
            HttpResponseMessage response = null;

            // The alias is escaped, so spaces or "&" cannot break the query string. A null alias
            // throws ArgumentNullException before the request is sent.
            var request = new HttpRequestMessage(HttpMethod.Put, string.Format("api/customer/UpdateReferralLink?customerID={0}&referralUrlAlias={1}", customerID, Uri.EscapeDataString(referralUrlAlias)));
            request.Headers.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", authToken.access_token);

            response = await client.SendAsync(request);


            if (response.IsSuccessStatusCode)
            {
            }
            else
            {
                throw new HamperWebException
                {
                    HttpResponse = response
                };
            }
        }
    }
}
