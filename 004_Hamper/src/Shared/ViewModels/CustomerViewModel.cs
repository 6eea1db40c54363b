/*
 * Holds the signed-in customer's state for the UI and passes input between the views, the
 * DataProvider backend and a ViewModelUIDelegate that shows dialogs or moves to the next screen.
 * Email and Facebook login fill the shared customer object by ref through DataProvider. Account
 * verification submits a code through verifyCustomer, whose email must first be set by an
 * unverified login or by VerifyCustomerCode(string). Orders are fetched lazily into
 * customer.orderList and split into current and history by status. Profile and address edits
 * change customer in place and roll it back from a JSON snapshot when validation or the backend
 * rejects them. When AppConfig.USE_DATAPROVIDER_BACKEND is false, several methods skip the backend
 * entirely.
 */
#define DATAPROVIDER_BACKEND

using System;
using System.Collections.Generic;
using System.Linq;
using Hamper.Shared.UIHelpers;
using Hamper.Core.Lib;

using Hamper.Core.Models;
using Hamper.Core.Comm;
using Hamper.Core.Comm.Security;
using Newtonsoft.Json;

using Hamper.Core.Util.Exception;
using DataModels = Hamper.Core.Models;
using Hamper.Shared.GlobalConfigs;

namespace Hamper.Shared.ViewModels
{
	public class CustomerViewModel: BaseViewModel
	{
		/// <summary>
		/// Starts a fresh session: an empty customer, orders marked for fetching on first use, and
		/// DROPPED and CANCELLED as the statuses that count as history.
		/// </summary>
		public CustomerViewModel (ViewModelUIDelegate uiDelegate) : 
			base (uiDelegate)
		{
			verifyCustomer = new VerifyCustomer ();
			fetchOrdersFromSource = true;
            History_Order_Status = new List<OrderStatus>()
            {
                OrderStatus.DROPPED,
                OrderStatus.CANCELLED
            };

            customer = new Customer ();
			verifyCustomer = new VerifyCustomer(); 
			debuggingInfo = new HamperDebuggingInfo ();
            CanCancelOrderMap = new Dictionary<int, bool>();
		}

		#region Fb Login

		/// <summary>
		/// Records whether the session came from Facebook; ValidateLogin clears this flag again on
		/// a password login or an unknown customer.
		/// </summary>
		public void SetFacebookInfo (bool didFacebookLogin)
		{
			this.didFacebookLogin = didFacebookLogin;
		}

		/// <summary>
		/// Validates the facebook login.
		/// </summary>
		/// <returns><c>true</c> if the user can continue; <c>false</c> otherwise.</returns>
		/// <param name="auth_token">Token.</param>
		/// <param name="isNewUser">If set to <c>true</c> is new user.</param>
		public bool ValidateFacebookLogin (string auth_token, ref bool isNewUser)
		{
			// With the backend disabled, any token is accepted and the UI is told the login
			// succeeded.
			if (!AppConfig.USE_DATAPROVIDER_BACKEND){
				uiDelegate.OnSuccessLoginAction ();
				return true;
			}

			// An empty token fails silently, without a dialog, so the caller decides what to show.
			if (string.IsNullOrEmpty (auth_token)) {
				return false;
			}

			// DataProvider fills the shared customer through the ref argument, so later calls such
			// as getCustomerID see the logged-in account.
			var response = DataProvider.ValidateFacebookLogin (ref customer, auth_token, debuggingInfo);
			switch (response) {
				// An unknown Facebook account still counts as a successful login, with isNewUser
				// set so the caller can route to registration; didFacebookLogin is left unchanged
				// here.
				case ResponseCode.CUSTOMER_NOT_FOUND:
					isNewUser = true;
					uiDelegate.OnSuccessLoginAction ();
					return true;
				case ResponseCode.INCOMPATIBLE_DPL_VERSION:
					uiDelegate.ShowErrorDialogAction ("Login Error", "Oops! Your Hamper application is outdated. Please update your Hamper application to the latest vesrion");
					break;
				case ResponseCode.SUCCESS:
					didFacebookLogin = true;
					isNewUser = false;
					uiDelegate.OnSuccessLoginAction ();
					return true;
				default:
					uiDelegate.ShowErrorDialogAction ("Login Error", "Invalid Facebook token. Unable to login");
					return false;
			}
			// Only the outdated-version case reaches this return, because every other case returns
			// inside the switch.
			return false;
		}

		#endregion Fb Login

		#region Login and Registration

		/// <summary>
		/// Validates the login.
		/// </summary>
		/// <returns><c>true</c> if credentials pass, <c>false</c> otherwise</returns>
		/// <param name="email">Username.</param>
		/// <param name="password">Password.</param>
		public bool ValidateLogin (string email, string password)
		{
			if (!AppConfig.USE_DATAPROVIDER_BACKEND){
				uiDelegate.OnSuccessLoginAction ();
				return true;
			}

			// The Customer setters can throw HamperInvalidInputException on a bad format, and the
			// exception's response code picks the message. Email is assigned before password, so a
			// rejected password still leaves the new email on customer.
			try {   
				customer.email = email;
				customer.password = password;
			} catch (HamperInvalidInputException ex) {
				switch (ex.response) {
				case ResponseCode.INVALID_USERNAME:
					uiDelegate.ShowErrorDialogAction ("Login Error", "E-mail is in an invalid format. Please try again");
					break;
				case ResponseCode.INVALID_PASSWORD:
					uiDelegate.ShowErrorDialogAction ("Login Error", "Password is in an invalid format. Please try again");
					break;
				default:
					uiDelegate.ShowErrorDialogAction ("Login Error", "Something went wrong. Please try again\t");
					break;
				}
				return false;

			}

			//empty fields
			if (customer.email == null || customer.email.Length == 0 || customer.password == null || customer.password.Length == 0) {
				// Setters that do not throw may still leave null or empty values; this stops them
				// before any backend call is made.
				uiDelegate.ShowErrorDialogAction ("Login Error", "Please fill out all required fields");
				return false;
			}

			ResponseCode response = DataProvider.ValidateLogin (ref customer, null, debuggingInfo);
			switch (response) {
			case ResponseCode.CUSTOMER_NOT_FOUND:
				didFacebookLogin = false;
				uiDelegate.OnCustomerNotfoundAction ();
				break;
			case ResponseCode.INVALID_PASSWORD:
				uiDelegate.ShowErrorDialogAction ("Login Error", "Invalid email or password. Please try again");
				break;
			// An unverified account gets no dialog and returns false; only the email is stored,
			// which is the precondition the VerifyCustomer methods check before submitting a code.
			case ResponseCode.CUSTOMER_NOT_VERIFIED:
				verifyCustomer.email = email;
				break;
			case ResponseCode.CUSTOMER_NEED_PASSWORD: //trying to use the wrong password
				uiDelegate.ShowErrorDialogAction ("Login Error", "Oops! Looks like there is already an account with this e-mail. Please log in through Facebook");
				break;
			case ResponseCode.INCOMPATIBLE_DPL_VERSION:
				uiDelegate.ShowErrorDialogAction ("Login Error", "Oops! Your Hamper application is outdated. Please update your Hamper application to the latest vesrion");
				break;
			case ResponseCode.SYS_DOWN:
				uiDelegate.ShowErrorDialogAction ("Login Error", "System is currently down");
				break;
			case ResponseCode.UNKNOWN:
				uiDelegate.ShowErrorDialogAction ("Login Error", "Unknown Error");
				break;
			case ResponseCode.SUCCESS:
				didFacebookLogin = false;
				uiDelegate.OnSuccessLoginAction ();
				return true;
			default:
				break;
			}
			return false;
		}

		/// <summary>
		/// Silent login for stored credentials: it ignores the backend flag, shows no dialogs, and
		/// reports only SUCCESS as true.
		/// </summary>
		public bool StayLoginValidateLogin (string email, string password)
		{
			try {   
				customer.email = email;
				customer.password = password;
			} catch (HamperInvalidInputException) {
				return false;
			}

			ResponseCode response = DataProvider.ValidateLogin (ref customer, null, debuggingInfo);
			if (response == ResponseCode.SUCCESS) {
				uiDelegate.OnSuccessLoginAction ();
				return true;
			}
			return false;
		}

		/// <summary>
		/// Sets the email that the code-submitting methods require; without it they reject any code
		/// as invalid.
		/// </summary>
		public void VerifyCustomerCode (string email)
		{
			verifyCustomer.email = email;
		}

		/// <summary>
		/// Submits a verification code and returns nothing; on SUCCESS it logs in through
		/// ValidateLogin with the supplied credentials, which shows its own dialogs.
		/// </summary>
		public void VerifyCustomer (int code, string email, string password)
		{
			if(!AppConfig.USE_DATAPROVIDER_BACKEND){
				return;
			}

			if (verifyCustomer.email == null || verifyCustomer.email.Length == 0) {
				uiDelegate.ShowErrorDialogAction ("Account Verification", "Invalid verification code. Please try again");
				return;
			}

			// Starting at UNKNOWN means that when the code setter or the call throws, the switch
			// below matches no case and only the catch's dialog is shown.
			ResponseCode response = ResponseCode.UNKNOWN;
			try { 
				verifyCustomer.code = code;
				response = DataProvider.AttemptVerifyAddCustomer (ref verifyCustomer, null);
			} catch (HamperInvalidInputException ex) {
				var curr = ex.response;
				if (curr == ResponseCode.INVALID_CODE) {
					uiDelegate.ShowErrorDialogAction ("Account Verification", "Invalid verification code. Please try again");
				} else {
					uiDelegate.ShowErrorDialogAction ("Account Verification", "Something went wrong. Please try again");
				}
			}

			switch (response) {
			case ResponseCode.CUSTOMER_NOT_FOUND:
				uiDelegate.ShowErrorDialogAction ("Account Verification", "Customer not found");
				break;
			case ResponseCode.INVALID_VALIDATION_CODE:
				uiDelegate.ShowErrorDialogAction ("Account Verification", "Invalid verification code. Please try again");
				break;
			case ResponseCode.SUCCESS:
				ValidateLogin (email, password);
				break;
			case ResponseCode.VERIFICATION_ATTEMPTS_LOCKED:
				uiDelegate.ShowErrorDialogAction ("Account Verification", "This account has been temporarily locked due to too many login attempts. Please try again later");
				break;
			}

		}

		/// <summary>
		/// Same flow as VerifyCustomer, but it returns the result of the follow-up login. It also
		/// rejects a code of 0 as missing, and reports a wrong code through the create-account
		/// dialog variant. With the backend disabled it goes straight to ValidateLogin.
		/// </summary>
		public bool VerifyCustomerCode (int code, string email, string password)
		{
			if(!AppConfig.USE_DATAPROVIDER_BACKEND){
				return ValidateLogin(email,password);
			}

			if (verifyCustomer.email == null || verifyCustomer.email.Length == 0 || code == 0) {
				uiDelegate.ShowErrorDialogAction ("Account Verification", "Invalid verification code. Please try again");
				return false;
			}

			ResponseCode response = ResponseCode.UNKNOWN;
			try { 
				verifyCustomer.code = code;
				response = DataProvider.AttemptVerifyAddCustomer (ref verifyCustomer, null);
			} catch (HamperInvalidInputException ex) {
				var curr = ex.response;
				if (curr == ResponseCode.INVALID_CODE) {
					uiDelegate.ShowErrorDialogAction ("Account Verification", "Invalid verification code. Please try again");
				} else {
					uiDelegate.ShowErrorDialogAction ("Account Verification", "Something went wrong. Please try again");
				}
			}

			switch (response) {
			case ResponseCode.CUSTOMER_NOT_FOUND:
				uiDelegate.ShowErrorDialogAction ("Account Verification", "Customer not found");
				break;
			case ResponseCode.INVALID_VALIDATION_CODE:
				uiDelegate.ShowErrorDialogActionCreateAccount ("Account Verification", "Invalid verification code. Please try again");
				break;
			case ResponseCode.SUCCESS:
				return ValidateLogin(email,password);
			case ResponseCode.VERIFICATION_ATTEMPTS_LOCKED:
				uiDelegate.ShowErrorDialogAction ("Account Verification", "This account has been temporarily locked due to too many login attempts. Please try again later");
				break;
			}
			return false;
		}
		#endregion Login and Registration

		#region CustomerInfo
		/// <summary>
		/// Joins the names with one space; a null part becomes empty, so first "Ann" with a null
		/// last name gives "Ann ".
		/// </summary>
		public string getCustomerName ()
		{
			return customer.first_name + " " + customer.last_name;
		}

		public int getCustomerID ()
		{
			return customer.customerID;
		}

		//for debbugging oder history
		public void printOrders ()
		{
			int i = 0;
			foreach (DataModels.Order order in customer.orderList) {
				i++;
			}

		}

		/// <summary>
		/// The list is replaced before fetching, so a failed fetch leaves it empty. The flag is
		/// cleared only on SUCCESS, so a failure is retried on the next GetCurrentOrders or
		/// GetHistoryOrders call.
		/// </summary>
		void FetchOrders(){
			if (AppConfig.USE_DATAPROVIDER_BACKEND) {
				customer.orderList = new List<DataModels.Order>();
				if (DataProvider.FetchOrders (ref customer, null) == ResponseCode.SUCCESS) {
					fetchOrdersFromSource = false;
				}
			} else
				customer.orderList = new List<DataModels.Order>();
		}
		/// <summary>
		/// Returns the orders whose status is not in History_Order_Status; GetHistoryOrders returns
		/// the rest, so the two together cover orderList exactly.
		/// </summary>
		public List<DataModels.Order> GetCurrentOrders ()
		{
			if (fetchOrdersFromSource) {
				FetchOrders();
			}

			List<DataModels.Order> curr = new List<DataModels.Order> ();
            CanCancelOrderMap.Clear();
			foreach (DataModels.Order order in customer.orderList) {
				if (!History_Order_Status.Contains (order.status)) {
					curr.Add (order);
				}
			}
			return curr;
		}

        /// <summary>
        /// Cancellation is allowed while the current time is at or before two hours ahead of
        /// pickup. For a 14:00 pickup it is allowed up to and including 12:00, and refused from
        /// just after 12:00.
        /// </summary>
        public bool CanCancelOrder(DataModels.Order o)
        {
            if(o == null)
                return false;

            if(o.pickup_date.AddHours(-2).CompareTo(DateTime.Now) >= 0)
                return true;
            return false;
        }

		/// <summary>
		/// Uses plain string inequality, so null and "" count as different values.
		/// </summary>
		public bool IsCustomerDifferent (string first, string last, string phone)
		{
			return (first != customer.first_name || last != customer.last_name || phone != customer.phone_number);
		}

		public bool IsAddressDifferent (string address, string apt, string zip)
		{
			return (address != customer.street_address_1 || apt != customer.suite_1 || zip != customer.zip_1);

		}

		/// <summary>
		/// Two JSON round-trip copies are made: originalCustomer for rollback and tmpCustomer as
		/// the payload sent to the backend. Edits go to both customer and the copy so that each
		/// matches.
		/// </summary>
		public bool UpdateCustomer (string first, string last, string phone)
		{
			var originalCustomer = JsonConvert.DeserializeObject <Customer> (JsonConvert.SerializeObject (customer));
			var tmpCustomer = JsonConvert.DeserializeObject <Customer> (JsonConvert.SerializeObject (customer));
			try { 
                // An empty phone leaves the existing phone number unchanged rather than clearing
                // it.
                if (String.IsNullOrEmpty(phone))
                {
                    customer.first_name = first;
                    customer.last_name = last;
                    tmpCustomer.first_name = first;
                    tmpCustomer.last_name = last;
                }
                else {
                    customer.first_name = first;
                    customer.last_name = last;
                    customer.phone_number = phone;

                    tmpCustomer.first_name = first;
                    tmpCustomer.last_name = last;
                    tmpCustomer.phone_number = phone;
                }
			} catch (HamperInvalidInputException ex) {
				switch (ex.response) {
				case ResponseCode.INVALID_INPUT_NAME:
					uiDelegate.ShowErrorDialogAction ("Account Failed", "Name is in an invalid format. Please try again");
					break;
				case ResponseCode.INVALID_USERNAME:
					uiDelegate.ShowErrorDialogAction ("Account Failed", "E-mail is in an invalid format. Please try again");
					break;
				case ResponseCode.INVALID_INPUT_PHONE_NUMBER:
					uiDelegate.ShowErrorDialogAction ("Account Failed", "Phone number is in an invalid format. Please try again");
					break;
				default:
					uiDelegate.ShowErrorDialogAction ("Account Verification", "Something went wrong. Please try again");
					break;
				}
				customer = JsonConvert.DeserializeObject <Customer> (JsonConvert.SerializeObject (originalCustomer));
				return false;
			}

			//empty fields
			if (CustomerHasEmptyField ()) {
				uiDelegate.ShowErrorDialogAction ("Edit Account Failed", "Please fill out all required fields");
				customer = JsonConvert.DeserializeObject <Customer> (JsonConvert.SerializeObject (originalCustomer));
				return false;
			}

			// With the backend disabled, the edits stay on customer and true is returned without
			// any request being sent.
			if (AppConfig.USE_DATAPROVIDER_BACKEND) {
				// Orders are removed only from the copy, so the request carries no order data
				// while customer keeps its orders.
				tmpCustomer.order = null;
				tmpCustomer.orderList = null;

				ResponseCode response = DataProvider.UpdateCustomer (ref tmpCustomer, null, false);
				// Response codes not listed here restore the snapshot and return false.
				switch (response) {
				// CUSTOMER_NOT_FOUND and UNKNOWN return false without restoring the snapshot, so
				// customer keeps the edited names. Other failure codes restore it.
				case ResponseCode.CUSTOMER_NOT_FOUND:
					uiDelegate.ShowErrorDialogAction ("Login Error", "Invalid email or password. Please try again");
					return false;
				case ResponseCode.UNKNOWN:
					uiDelegate.ShowErrorDialogAction ("Login Error", "Unknown Error");
					return false;
				case ResponseCode.SUCCESS:
					// SUCCESS drives the same UI callback as a login, then falls through to return
					// true.
					uiDelegate.OnSuccessLoginAction ();
					break;
				default:
					customer = JsonConvert.DeserializeObject <Customer> (JsonConvert.SerializeObject (originalCustomer));
					return false;
				}
			}	
			return true;
		}

        /// <summary>
        /// tag selects which fields the three strings fill. 0 sets first name, last name and phone;
        /// 1 to 3 set the street, zip and suite of that address slot. Any other tag changes nothing
        /// but still goes through the checks below.
        /// </summary>
        public bool UpdateCustomerAddress(string addressFirst, string zipLast, string aptStePhoneNumber, int tag)
		{
			var originalCustomer = JsonConvert.DeserializeObject <Customer> (JsonConvert.SerializeObject (customer));
			try { 
                if (tag == 0)
                {
                    customer.first_name = addressFirst;
                    customer.last_name = zipLast;
                    customer.phone_number = aptStePhoneNumber;
                }
                //for 3 addresses
                else if (tag == 1)
                {
                    customer.street_address_1 = addressFirst;
                    customer.zip_1 = zipLast;
                    customer.suite_1 = aptStePhoneNumber;
                }
                else if (tag == 2)
                {
                    customer.street_address_2 = addressFirst;
                    customer.zip_2 = zipLast;
                    customer.suite_2 = aptStePhoneNumber;
                }
                else if (tag == 3)
                {
                    customer.street_address_3 = addressFirst;
                    customer.zip_3 = zipLast;
                    customer.suite_3 = aptStePhoneNumber;
                }
            } catch (HamperInvalidInputException ex) {
				switch (ex.response) {
				case ResponseCode.INVALID_INPUT_NAME:
					uiDelegate.ShowErrorDialogAction ("Account Failed", "Name is in an invalid format. Please try again");
					break;
				case ResponseCode.INVALID_USERNAME:
					uiDelegate.ShowErrorDialogAction ("Account Failed", "E-mail is in an invalid format. Please try again");
					break;
				case ResponseCode.INVALID_INPUT_PHONE_NUMBER:
					uiDelegate.ShowErrorDialogAction ("Account Failed", "Phone number is in an invalid format. Please try again");
					break;
				default:
					uiDelegate.ShowErrorDialogAction ("Account Verification", "Something went wrong. Please try again");
					break;
				}
				customer = JsonConvert.DeserializeObject <Customer> (JsonConvert.SerializeObject (originalCustomer));
				return false;
			}

            //empty fields
            if (string.IsNullOrEmpty(addressFirst) || string.IsNullOrEmpty(zipLast))
            {
                uiDelegate.ShowErrorDialogAction("Create Account Failed", "Please fill out all required fields");
                customer = JsonConvert.DeserializeObject<Customer>(JsonConvert.SerializeObject(originalCustomer));
                return false;
            }

            if (tag == 0)
            {
                if (CustomerHasEmptyField())
                {
                    uiDelegate.ShowErrorDialogAction("Edit Account Failed", "Please fill out all required fields");
                    customer = JsonConvert.DeserializeObject<Customer>(JsonConvert.SerializeObject(originalCustomer));
                    return false;
                }
            }
            else
            {
                // For an address slot the zip must be one that MetadataViewModel lists as served;
                // a profile edit (tag 0) instead requires every field through
                // CustomerHasEmptyField.
                if (!CanCustomerRegister(zipLast))
                {
                    customer = JsonConvert.DeserializeObject<Customer>(JsonConvert.SerializeObject(originalCustomer));
                    return false;
                }
            }
            

            if (AppConfig.USE_DATAPROVIDER_BACKEND)
            {
                //Update Customer Address

                var tmpCustomer = JsonConvert.DeserializeObject<Customer>(JsonConvert.SerializeObject(customer));
                tmpCustomer.order = null;
                tmpCustomer.orderList = null;

                ResponseCode response = DataProvider.UpdateCustomer(ref tmpCustomer, null, false);
                // Codes other than these three fall out of the switch and reach the rollback
                // below.
                switch (response)
                {
                    case ResponseCode.CUSTOMER_NOT_FOUND:
                        uiDelegate.ShowErrorDialogAction("Login Error", "Invalid email or password. Please try again");
                        return false;
                    case ResponseCode.UNKNOWN:
                        uiDelegate.ShowErrorDialogAction("Login Error", "Unknown Error");
                        return false;
                    case ResponseCode.SUCCESS:
                        uiDelegate.ShowSuccessDialogAction();
                        return true;
                }
            }

			// Reached on an unhandled response code and whenever the backend is disabled, so both
			// paths restore the snapshot and return false.
			customer = JsonConvert.DeserializeObject <Customer> (JsonConvert.SerializeObject (originalCustomer));
			return false;
        }

		/// <summary>
		/// Returns only the orders whose status is listed in History_Order_Status, fetching first
		/// if no fetch has yet succeeded.
		/// </summary>
		public List<DataModels.Order> GetHistoryOrders ()
		{
			if (fetchOrdersFromSource) {
				FetchOrders();
			}

			List<DataModels.Order> curr = new List<DataModels.Order> ();
			foreach (DataModels.Order order in customer.orderList) {
				if (History_Order_Status.Contains(order.status)) {
					curr.Add (order);
				}
			}
			return curr;
		}
		#endregion CustomerInfo

		/// <summary>
		/// Clears login and verification state and forces a refetch of orders; debuggingInfo and
		/// the cancel map are kept.
		/// </summary>
		public void ResetViewModel()
		{
			didFacebookLogin = false;
			fetchOrdersFromSource = true;
			customer = new Customer();
			verifyCustomer = new VerifyCustomer();
		}

        /// <summary>
        /// Labels slot 1 as the home address, or returns an empty string when the slot has no
        /// street. Slots 2 and 3 below do the same as office and other.
        /// </summary>
        public string GetPrettyAddress1()
        {
            if (String.IsNullOrEmpty(customer.street_address_1))
            {
                return "";
            }

            return "Home - " + customer.street_address_1;
        }

        public string GetPrettyAddress2()
        {
            if (String.IsNullOrEmpty(customer.street_address_2))
            {
                return "";
            }

            return "Office - " + customer.street_address_2;
        }

        public string GetPrettyAddress3()
        {
            if (String.IsNullOrEmpty(customer.street_address_3))
            {
                return "";
            }

            return "Other - " + customer.street_address_3;
        }

        /// <summary>
        /// Name, phone, email and password are all required. Each address slot must have both a
        /// street and a zip or neither; for example, street_address_2 "1 Main" with an empty zip_2
        /// counts as an empty field.
        /// </summary>
        private bool CustomerHasEmptyField ()
		{
            return string.IsNullOrEmpty (customer.first_name) || string.IsNullOrEmpty (customer.last_name) || string.IsNullOrEmpty (customer.phone_number) || string.IsNullOrEmpty (customer.email) || string.IsNullOrEmpty (customer.password)
                || (String.IsNullOrEmpty(customer.street_address_1) != String.IsNullOrEmpty(customer.zip_1))
                || (String.IsNullOrEmpty(customer.street_address_2) != String.IsNullOrEmpty(customer.zip_2))
                || (String.IsNullOrEmpty(customer.street_address_3) != String.IsNullOrEmpty(customer.zip_3));

		}

        /// <summary>
        /// An empty zip passes. Any other zip must be in the served list from the MetadataViewModel
        /// resolved through ServiceContainer, and a rejected zip is named in a "Coming Soon!"
        /// dialog.
        /// </summary>
        private bool CanCustomerRegister(string zip)
        {
            bool canRegister = true;
            if (!String.IsNullOrEmpty(zip) && !ServiceContainer.Resolve<MetadataViewModel>().GetZipCodes().Contains(zip))
            {
                canRegister = false;
            }

            if (!canRegister)
            {
                uiDelegate.ShowErrorDialogAction("Coming Soon!", "Hamper currently does not service the following zip code: " + zip + ". Check back soon!");
            }

            return canRegister;
        }

        /// <summary>
        /// Checks both zips with the same rule but shows one dialog. When both fail, the message
        /// names the office zip because it is assigned last.
        /// </summary>
        private bool CanCustomerRegister(string homeZip, string officeZip)
        {
            bool canRegister = true;
            string errorString = "";
            if (!String.IsNullOrEmpty(homeZip) && !ServiceContainer.Resolve<MetadataViewModel>().GetZipCodes().Contains(homeZip))
            {
                errorString = "Hamper currently does not service the following zip code: " + homeZip + ". Check back soon!";
                canRegister = false;
            }

            if (!String.IsNullOrEmpty(officeZip) && !ServiceContainer.Resolve<MetadataViewModel>().GetZipCodes().Contains(officeZip))
            {
                errorString = "Hamper currently does not service the following zip code: " + officeZip + ". Check back soon!";
                canRegister = false;
            }

            if (!canRegister)
            {
                uiDelegate.ShowErrorDialogAction("Coming Soon!", errorString);
            }

            return canRegister;
        }

        /// <summary>
        /// An empty message is ignored, and any exception from the send is swallowed, so the caller
        /// never learns whether the message was delivered.
        /// </summary>
        public void SendSupportMessage(string message)
        {
            if (String.IsNullOrEmpty(message))
            {
                return;
            }

            try
            {
                DataProvider.SendSupportMessage(customer.customerID, message);
            }
            catch (Exception)
            {
                
            }
        }

        #region member variables

        /// <summary>
        /// Passed to the login calls so DataProvider can record diagnostic details.
        /// </summary>
        public HamperDebuggingInfo debuggingInfo;

        /// <summary>
        /// The shared customer that DataProvider fills by ref; every edit method changes it in
        /// place and may replace it with a restored snapshot.
        /// </summary>
        public Customer customer;
        /// <summary>
        /// Carries the email and code for account verification between the login and
        /// code-submission steps.
        /// </summary>
        public VerifyCustomer verifyCustomer; //for account creation

        /// <summary>
        /// True until a fetch succeeds; while it is true, the order getters fetch again before
        /// filtering.
        /// </summary>
        public bool fetchOrdersFromSource;
        public bool didFacebookLogin;
        public List<DataModels.Order> currentOrders;
        public List<DataModels.Order> historyOrders ;

        private Dictionary<int, bool> CanCancelOrderMap;
        /// <summary>
        /// The statuses that place an order in history rather than among current orders.
        /// </summary>
        private readonly List<OrderStatus> History_Order_Status;
        #endregion member variables

        public void Setup()
		{
		}

	}
}
