/*
 * Names a card brand from the number's leading digits and length alone, with no checksum test; the
 * number must be digits only, with no spaces or dashes.
 */
using System.Text.RegularExpressions;

namespace Hamper.Shared.Utils
{
	public class PaymentUtils
	{
		// English only...can improve this list with translations
		// Import definitions from: http://www.regular-expressions.info/creditcard.html
		// More detailed here: http://www.experts-exchange.com/Programming/Languages/.NET/Visual_CSharp/Q_23608864.html
		static Regex regVisa     = new Regex("^4[0-9]{12}(?:[0-9]{3})?$");
		static Regex regMaster   = new Regex("^5[1-5][0-9]{14}$");
		static Regex regExpress  = new Regex("^3[47][0-9]{13}$");
		static Regex regDiners   = new Regex("^3(?:0[0-5]|[68][0-9])[0-9]{11}$");
		static Regex regDiscover = new Regex("^6(?:011|5[0-9]{2})[0-9]{12}$");
		static Regex regJCB      = new Regex("^(?:2131|1800|35\\d{3})\\d{11}$");

		/// <summary>
		/// Tests run in the order shown, the first match wins, and null is returned when none
		/// matches. For example, 16 digits starting with 4 give "visa", and 15 digits starting with
		/// 37 give "american express".
		/// </summary>
		static public string GetCreditCardType(string CreditCardNumber)
		{
			if(regVisa.IsMatch(CreditCardNumber))
				return "visa";
			if(regMaster.IsMatch(CreditCardNumber))
				return "mastercard";
			if( regExpress.IsMatch(CreditCardNumber))
				return "american express";
			if(regDiners.IsMatch(CreditCardNumber))
				return "diners";
			if(regDiscover.IsMatch(CreditCardNumber))
				return "discover";
			if(regJCB.IsMatch(CreditCardNumber))
				return "jcb";
			return null;
		}

		public PaymentUtils ()
		{
		}
	}
}
