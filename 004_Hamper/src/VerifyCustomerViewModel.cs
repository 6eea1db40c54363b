/*
 * Runs the password reset in three calls that share one VerifyCustomer object.
 * SendResetPasswordVerificationCode stores the email and sends it to DataProvider,
 * VerifyResetPasswordCode stores and checks the code, and ResetCustomerPassword sends the new
 * password, so later steps rely on fields set by earlier ones on the same instance.
 * VerifyNewCustomerCode sends the same object for a new-account check. Each step reports problems
 * through dialogs and returns false, and when the backend flag is off each step succeeds without a
 * call. ResetViewModel discards everything stored so far.
 */
using System;
using Hamper.Core.Comm;
using Hamper.Core.Lib;
using Hamper.Core.Models;
using Hamper.Core.Util.Exception;
using Hamper.Shared.GlobalConfigs;
using Hamper.Shared.UIHelpers;

namespace Hamper
{
	public class VerifyCustomerViewModel : BaseViewModel
	{
		//ICustomer objects are shared across all platforms -- refer to Shared Layer library
		public VerifyCustomer verify_customer;

		//constructor
		public VerifyCustomerViewModel(ViewModelUIDelegate uiDelegate)
            : base(uiDelegate)
		{
			this.verify_customer = new VerifyCustomer();
		}

		public bool SendResetPasswordVerificationCode(string email)
		{
			//test mode, return true immediately
			if (!AppConfig.USE_DATAPROVIDER_BACKEND) 
			{
				return true;
			}

			// The empty check runs before the setter, so an empty email gets its own message.
			if (string.IsNullOrEmpty (email)) 
			{
				this.uiDelegate.ShowErrorDialogAction("Account Verification", "Please enter your email.");
				return false;
			}

			try
			{
				// The setter validates: INVALID_USERNAME gets a format message, and any other
				// reason gets a generic one.
				verify_customer.email = email;
			}
			catch (Core.Util.Exception.HamperInvalidInputException e) 
			{
				ResponseCode response = e.response;

				//reporting error to user via dialogues
				if(response == ResponseCode.INVALID_USERNAME)
				{
					this.uiDelegate.ShowErrorDialogAction("Reset Password Error", "E-mail is in an invalid format. Please try again");
				} 
				else 
				{
					this.uiDelegate.ShowErrorDialogAction("Reset Password Error", "Something went wrong. Please try again");
				}

				//return if invalid
				return false;
			}

			// Responses other than the three checked below return false with no dialog.
			ResponseCode sendResponse = DataProvider.ResetPasswordSendCode (ref verify_customer, null);

			if(sendResponse == ResponseCode.CUSTOMER_NOT_FOUND)
			{
				this.uiDelegate.ShowErrorDialogAction("Account Verification", "Customer not found");
			}
			else if (sendResponse == ResponseCode.UNKNOWN) 
			{
				this.uiDelegate.ShowErrorDialogAction("Account Verification", "Unknown Error");
			}
			else if(sendResponse == ResponseCode.SUCCESS)
			{
				return true;
			}

			return false;
		}

		public bool VerifyResetPasswordCode(string code)
		{
			//test mode, return true immediately
			if (!AppConfig.USE_DATAPROVIDER_BACKEND) 
			{
				return true;
			}

			if (string.IsNullOrEmpty (code)) 
			{
				this.uiDelegate.ShowErrorDialogAction("Account Verification", "Please enter your confirmation code");
				return false;
			}

			try 
			{
				// Convert.ToInt32 parses base-10 text, so "0042" becomes 42, while "12a" or a
				// value beyond int range throws and falls to the general catch below.
				verify_customer.code = Convert.ToInt32 (code);
			}
			catch (Core.Util.Exception.HamperInvalidInputException e) 
			{
				ResponseCode response = e.response;

				//reporting error to user via dialogues
				if(response == ResponseCode.INVALID_CODE)
				{
					this.uiDelegate.ShowErrorDialogAction("Account Verification", "Code is in an invalid format. Please try again");
				} 
				else 
				{
					this.uiDelegate.ShowErrorDialogAction("Account Verification", "Something went wrong. Please try again");
				}

				//stop here
				return false;
			} 
			catch (Exception) 
			{
				// This handles parse failures; it has to follow the narrower catch, because C#
				// rejects a catch-all placed before it.
				this.uiDelegate.ShowErrorDialogAction("Account Verification", "Something went wrong. Please try again");
				return false;
			}

			// Sends the email from the first step together with this code.
			ResponseCode verifyResponse = DataProvider.ResetPasswordVerifyCode (ref verify_customer, null);

			// CUSTOMER_NOT_FOUND is shown to the user as an invalid code, with the same text as
			// INVALID_VALIDATION_CODE.
			if(verifyResponse == ResponseCode.CUSTOMER_NOT_FOUND)
			{
				this.uiDelegate.ShowErrorDialogAction("Account Verification", "Invalid verification code. Please try again");
			}
			else if(verifyResponse == ResponseCode.EXPIRED_VALIDATION_CODE)
			{
				this.uiDelegate.ShowErrorDialogAction("Account Verification", "Code Expired. Please try again");
			}
			else if(verifyResponse == ResponseCode.INVALID_VALIDATION_CODE)
			{
				this.uiDelegate.ShowErrorDialogAction("Account Verification", "Invalid verification code. Please try again");
			}
			else if(verifyResponse == ResponseCode.SUCCESS)
			{
				return true;
			}

			return false;
		}

		public bool ResetCustomerPassword(string pass, string confirmPass)
		{
			//test mode, return true immediately
			if (!AppConfig.USE_DATAPROVIDER_BACKEND) 
			{
				return true;
			}

			if (string.IsNullOrEmpty (pass) || string.IsNullOrEmpty (confirmPass)) 
			{
				this.uiDelegate.ShowErrorDialogAction("Account Verification", "Please enter your new password");
				return false;
			}

			// A non-zero result means the two entries differ.
			if (pass.CompareTo (confirmPass) != 0) 
			{
				this.uiDelegate.ShowErrorDialogAction("Account Verification", "The new password you entered does not match");
				return false;
			}

			verify_customer.new_password = pass;

			// Any response other than SUCCESS shows the same generic error.
			ResponseCode response = DataProvider.ResetCustomerPassword (ref verify_customer, null);

			if (response == ResponseCode.SUCCESS) 
			{
         		this.uiDelegate.ShowSuccessDialogAction();

				return true;
			}

			this.uiDelegate.ShowErrorDialogAction("Account Verification", "Unknown Error");

			return false;
		}

		public ResponseCode VerifyNewCustomerCode()
		{
			// Shows no dialogs; the caller receives the raw response code.
			if (AppConfig.USE_DATAPROVIDER_BACKEND) {
				return DataProvider.AttemptVerifyAddCustomer (ref verify_customer, null);
			} else {
				return ResponseCode.SUCCESS;
			}
		}

		public void ResetViewModel()
		{
			// Clears the email, code and new password stored by earlier steps.
			this.verify_customer = new VerifyCustomer();
		}
	}
}
