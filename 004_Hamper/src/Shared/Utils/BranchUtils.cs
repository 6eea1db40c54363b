using System;
using Hamper.Web.Models;
using BranchXamarinSDK;

namespace Hamper.Shared.Utils
{
	public class BranchUtils
	{

		/// <summary>
		/// The attempt number picks the alias style. Attempts 0 and 1 give name, last initial and
		/// the last two phone digits. Attempt 2 gives name, last initial and four random hex
		/// characters. Attempt 3 or higher returns null.
		/// </summary>
		public static string GetBranchShareUrlAlias(Customer customer, int urlRequestAttempts)
		{
			//grab this customer's first name
			string firstName = customer.first_name;
			if (string.IsNullOrEmpty (firstName)) {
				return null;
			}
			// Uppercase the first letter of the customer's first name
			if (firstName.Length == 1) {
				firstName = firstName.ToCharArray () [0].ToString ().ToUpper ();
			} else if (firstName.Length >= 2) {
				// Only the first letter is changed. The rest of the name keeps its case, so "aNN"
				// becomes "ANN".
				firstName = firstName.ToCharArray () [0].ToString ().ToUpper () + customer.first_name.Remove (0, 1);
			}

			//grab the last initial
			string lastName = customer.last_name;
			string lastInitial = string.IsNullOrEmpty (lastName) ? "" : lastName.ToCharArray () [0].ToString ().ToUpper ();

			//produce xamarinsdk-specific address
			if (urlRequestAttempts < 2) {
				
				//grab customer's number (use last only)
				string phoneNumber = customer.phone_number;

				//grab identifying digits from customer phone number
				string strngToAttchToAlias = "";
				// Numbers shorter than 10 characters add no digits, so the alias is only the name
				// and last initial.
				if (phoneNumber != null && phoneNumber.Length >= 10) {
					//attach the last 2 digits of the phone number to share alias
					strngToAttchToAlias = phoneNumber.ToCharArray () [phoneNumber.Length - 2].ToString () + phoneNumber.ToCharArray () [phoneNumber.Length - 1].ToString ();
				}

				string sharingUrlAlias = firstName + lastInitial + strngToAttchToAlias;

				return sharingUrlAlias;	

			} else if (urlRequestAttempts < 3) {
				
				//failed last time...generate a new address
				string randomAlias = Guid.NewGuid ().ToString ("n").Substring (0, 4);

				string sharingUrlAlias = firstName + lastInitial + randomAlias;

				return sharingUrlAlias;	

			} 
				
			//return null if we have exhausted all possibilities
			return null;
		}

		public static void GenerateBranchUrlAndCallback(Customer customer, int urlRequestAttempts, Action<BranchUniversalObject, BranchLinkProperties> GenerateBranchUrlCallback)
		{
			//create site controller content
			BranchUniversalObject objectToShare = new BranchUniversalObject ();
			objectToShare.canonicalIdentifier = customer.customerID.ToString ();
			objectToShare.title = string.Format("{0} sent you free dry cleaning & laundry (up to $10) with Hamper!", customer.first_name);
			objectToShare.contentDescription = "Open the Hamper app to schedule a dry cleaning order today";
			objectToShare.imageUrl = "https://www.laundryapp.example/assets/img/logo.png";


			//site controller properties - development & specific
			BranchLinkProperties analytics = new BranchLinkProperties();
			analytics.feature = "sharing";
			analytics.channel = "facebook";
			analytics.controlParams.Add("$desktop_url", "https://www.laundryapp.example");
			// A null alias, from a missing first name or too many attempts, sends a link with no
			// alias.
			analytics.alias = BranchUtils.GetBranchShareUrlAlias (customer, urlRequestAttempts);

			//produce branch url
			GenerateBranchUrlCallback (objectToShare, analytics);
		}
	}
}
