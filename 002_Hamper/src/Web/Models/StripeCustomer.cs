/*
 * Models a payment customer and its cards, and turns each card into display strings or into a JSON
 * card object with Newtonsoft.Json.
 */
using System.Collections.Generic;

using Newtonsoft.Json;

namespace Hamper.Web.Models {
	public class HamperStripeCustomer {
		public HamperStripeCustomer() {
			this.customer = null;
			this.default_card = null;

			this.cards = new List<HamperStripeCard>();
		}

		public string customer { get; set; }
		public string default_card { get; set; }
		/// <summary>
		/// cards has only a getter, so the list is created once in the constructor and changed only
		/// by adding to it.
		/// </summary>
		public List<HamperStripeCard> cards { get; }
	}

	public class HamperStripeCard {
		public HamperStripeCard(bool isDefault) {
			this.isDefault = isDefault;
		}

		private string getNumberAsString() {
			string firstFour = "••• ";

			// last4 is an int, so it is padded back to four digits: 42 shows as "••• 0042".
			return firstFour + last4.ToString("D4");
		}

		public string getBrand() {
			return brand;
		}

		public string getDefaultAsString() {
			if (this.isDefault == false) {
				return "";
			}

			return "(Default)";
		}

		/// <summary>
		/// A "PayPal" brand returns just "PayPal"; otherwise the masked number, and when
		/// includeDefault is true a space and the default label, e.g. last4 7, default: "••• 0007
		/// (Default)"; non-default leaves a trailing space.
		/// </summary>
		public string getNumberAsString(bool includeDefault) {
			if (this.getBrand() == "PayPal") {
				return "PayPal";
			}

			return this.getNumberAsString() + (includeDefault ? " " + this.getDefaultAsString() : "");
		}

		/// <summary>
		/// Month and year are not padded: month 3, year 27 gives "3/27".
		/// </summary>
		public string getExpDateDisplayString() {
			return this.exp_month.ToString() + "/" + this.exp_year.ToString();
		}

		public string getCvcDisplayString() {
			return "•••";
		}

		/// <summary>
		/// Fills a card object with the number, expiry and cvc as strings, then serializes it; a
		/// null number or cvc becomes a JSON null.
		/// </summary>
		public string getAsSourceString() {
			var card = new Dictionary<string, string>();

			card.Add("object", "card");
			card.Add("number", this.number);
			card.Add("exp_month", this.exp_month.ToString());
			card.Add("exp_year", this.exp_year.ToString());
			card.Add("cvc", this.cvc);

			return JsonConvert.SerializeObject(card);
		}

		public bool isDefault { get; set; }
		public string id { get; set; }
		public string brand { get; set; }
		public string number { get; set; }
		public int last4 { get; set; }
		public int exp_month { get; set; }
		public int exp_year { get; set; }
		public string cvc { get; set; }
	}
}
