/*
 * Builds up one Customer across sign-up screens and sends it to the backend. Customer setters
 * report bad input by throwing HamperInvalidInputException, and each method here turns that into
 * an error dialog through the UI delegate and a false result. HomeAddress and OfficeAddress write
 * to the same object that AddCustomerToDB later passes to DataProvider, and ResetViewModel starts
 * over with an empty Customer. When AppConfig.USE_DATAPROVIDER_BACKEND is off, the backend methods
 * report success without calling DataProvider.
 */
using System;
using System.Linq;
using Hamper.Core.Comm;
using Hamper.Core.Lib;
using Hamper.Core.Models;
using Hamper.Shared.GlobalConfigs;
using Hamper.Shared.UIHelpers;

namespace Hamper
{
	public class CreateAccountViewModel : BaseViewModel
	{
		//ICustomer objects are shared across all platforms -- refer to Shared Layer library
		public Customer customer;

		//constructor
		public CreateAccountViewModel(ViewModelUIDelegate uiDelegate)
            : base(uiDelegate)
		{
			this.customer = new Customer();
		}

		public bool VerifiyEmail(string email)
		{	
			try {
				// The assignment itself validates, and on success the email stays on the shared
				// customer.
				customer.email = email;
			} 
			catch (Core.Util.Exception.HamperInvalidInputException e) 
			{
				// Only INVALID_USERNAME gets a dialog; any other reason still returns false,
				// silently.
				ResponseCode response = e.response;

				//reporting error to user via dialogues
				if(response == ResponseCode.INVALID_USERNAME)
				{
					this.uiDelegate.ShowErrorDialogAction("Create Account Failed", "E-mail is in an invalid format. Please try again");
				}

				//if verifying email, stop here
				return false;
			}

			return true;
		}

		/// <summary>
		/// Sets the five fields on the shared customer in order, and the first setter that throws
		/// stops the rest, so later fields keep whatever they held before. Only a SUCCESS response
		/// returns true.
		/// </summary>
		public bool AddCustomerToDB(string first, string last, string phone, string email, string pass, bool isFacebookCustomer)
		{
			//test mode, return true immediately
			if (!AppConfig.USE_DATAPROVIDER_BACKEND) {
				return true;
			}
			try 
			{
				customer.first_name		= first;
				customer.last_name 		= last;
				customer.phone_number 	= phone;
				customer.email 			= email;
				customer.password 		= pass;

				// Strips formatting after the setter has accepted the raw value, so "(123)
				// 456-7890" becomes "1234567890"; this second assignment goes through the setter
				// again.
				customer.phone_number = customer.phone_number.Replace("(", string.Empty).Replace(")", string.Empty).Replace(" ", string.Empty).Replace("-", string.Empty);
				// A Facebook sign-up is stored as verified and any other as unverified.
				customer.verified = isFacebookCustomer;
			} 
			catch (Core.Util.Exception.HamperInvalidInputException e) 
			{
				ResponseCode response = e.response;

				//reporting error to user via dialogues
				if(response == ResponseCode.INVALID_INPUT_NAME)
				{
					this.uiDelegate.ShowErrorDialogAction("Create Account Failed", "Name is in an invalid format. Please try again");
				}
				else if(response == ResponseCode.INVALID_USERNAME)
				{
					this.uiDelegate.ShowErrorDialogAction("Create Account Failed", "E-mail is in an invalid format. Please try again");
				}
				else if(response == ResponseCode.INVALID_INPUT_PHONE_NUMBER)
				{
					this.uiDelegate.ShowErrorDialogAction("Create Account Failed", "Phone number is in an invalid format. Please try again");
				}
				else if(response == ResponseCode.INVALID_INPUT_PASSWORD)
				{
					this.uiDelegate.ShowErrorDialogAction("Create Account Failed", "Password is in an invalid format. Please try again");
				}

				//stop here
				return false;
			}

			// The customer is passed by ref, so the provider may update or replace the view
			// model's object. Responses other than the three checked below fall through to false
			// with no dialog.
			ResponseCode addResponse = DataProvider.AddCustomer (ref customer, null);

			if (addResponse == ResponseCode.CUSTOMER_EXISTS) 
			{
				this.uiDelegate.ShowErrorDialogAction("Create Account Failed", "Customer with that e-mail address already exists");
			} 
			else if (addResponse == ResponseCode.UNKNOWN) 
			{
				this.uiDelegate.ShowErrorDialogAction("Create Account Failed", "Unknown Error");
			}
			else if (addResponse == ResponseCode.SUCCESS) 
			{
				this.uiDelegate.ShowSuccessDialogAction();
				return true;
			}

			return false;
		}

		/// <summary>
		/// Checks if customer can register given their zip codes
		/// </summary>
		/// <param name="homeZip">Home zip.</param>
		/// <param name="officeZip">Office zip.</param>
		private bool CanCustomerRegister(string homeZip, string officeZip)
		{
			// Null or empty zips are allowed, but a non-empty one must be in this list. For
			// example, home "77478" with office "" passes, while an office of "12345" fails and a
			// single dialog lists all six codes.
			string[] ALLOWED_ZIPS = { "77478", "77479", "77498", "77477", "77079", "77074" }; //enforced zips so far

			bool canRegister = true;
			if (!string.IsNullOrEmpty(homeZip) && !ALLOWED_ZIPS.Contains(homeZip)) 
			{
				canRegister = false;
			}

			if (!string.IsNullOrEmpty(officeZip) && !ALLOWED_ZIPS.Contains(officeZip)) 
			{
				canRegister = false;
			}

			if (!canRegister) 
			{
				this.uiDelegate.ShowErrorDialogAction ("Coming Soon!", "Hamper currently only services the following zip codes: " + String.Join(", ", ALLOWED_ZIPS));
			}

			return canRegister;
		}

		public ResponseCode FetchOrders()
		{
			//test mode, return true immediately
			if (!AppConfig.USE_DATAPROVIDER_BACKEND) 
			{
				return ResponseCode.SUCCESS;
			}

			// Passes the shared customer by ref so the provider can update it in place; test mode
			// reports SUCCESS without a call.
			return DataProvider.FetchOrders (ref customer, null);
		}

		public void HomeAddress(string name, string zip, string num)
		{
			// Slot 1 holds the home address and slot 2 the office address; nothing is sent until
			// AddCustomerToDB.
			customer.street_address_1 = name;
			customer.zip_1 = zip;
			customer.suite_1 = num;
		}

		public void OfficeAddress(string name, string zip, string num)
		{
			customer.street_address_2 = name;
			customer.zip_2 = zip;
			customer.suite_2 = num;
		}

		public void ResetViewModel()
		{
			// Replaces the whole object, which discards every field set so far, addresses
			// included.
			this.customer = new Customer();
		}

		private bool CustomerHasEmptyField()
		{
			// True when any one of the five sign-up fields is null or empty.
			return string.IsNullOrEmpty(customer.first_name) ||
				string.IsNullOrEmpty(customer.last_name) ||
				string.IsNullOrEmpty(customer.phone_number) ||
				string.IsNullOrEmpty(customer.email) ||
				string.IsNullOrEmpty(customer.password); 
		}
	}
}
