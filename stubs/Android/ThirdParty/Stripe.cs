// Stand-in for Stripe's Android card tokenizer (Stripe, and the Com.Stripe namespace the app
// imports): a plain billing service. CreateToken checks the card as Stripe's client does and
// answers without a network with a token whose id carries the brand (named as Stripe names it),
// last four digits and expiry ("tok_Visa_4242_12_2030") for the server stand-in to read.
using System;
using System.Linq;
using System.Threading.Tasks;

namespace Stripe
{
    public class Card
    {
        public string Number { get; set; }
        public int ExpiryMonth { get; set; }
        public int ExpiryYear { get; set; }
        public string CVC { get; set; }
    }

    public class Token
    {
        public string Id { get; set; }
    }

    public class StripeException : Exception
    {
        public StripeException(string message) : base(message) { }
    }

    public static class StripeClient
    {
        public static string DefaultPublishableKey { get; set; }

        /// <summary>A token for a valid card; a StripeException for an invalid one.</summary>
        public static Task<Token> CreateToken(Card card, string publishableKey = null)
        {
            try
            {
                var digits = new string((card.Number ?? "").Where(char.IsDigit).ToArray());
                if (digits.Length < 12 || digits.Length > 19 || !Luhn(digits)) throw new StripeException("Your card's number is invalid.");
                if (card.ExpiryMonth < 1 || card.ExpiryMonth > 12) throw new StripeException("Your card's expiration month is invalid.");
                int year = card.ExpiryYear < 100 ? 2000 + card.ExpiryYear : card.ExpiryYear;
                var now = DateTime.UtcNow;
                if (year < now.Year || year == now.Year && card.ExpiryMonth < now.Month) throw new StripeException("Your card's expiration year is invalid.");
                var cvc = card.CVC ?? "";
                if (cvc.Length < 3 || cvc.Length > 4 || !cvc.All(char.IsDigit)) throw new StripeException("Your card's security code is invalid.");
                return Task.FromResult(new Token { Id = $"tok_{Brand(digits)}_{digits.Substring(digits.Length - 4)}_{card.ExpiryMonth}_{year}" });
            }
            catch (StripeException e)
            {
                return Task.FromException<Token>(e);
            }
        }

        static string Brand(string n)
        {
            if (n.StartsWith("4")) return "Visa";
            if (n.StartsWith("34") || n.StartsWith("37")) return "American Express";
            if (n.StartsWith("6011") || n.StartsWith("65")) return "Discover";
            int two = int.Parse(n.Substring(0, 2)), four = int.Parse(n.Substring(0, 4));
            if (two >= 51 && two <= 55 || four >= 2221 && four <= 2720) return "MasterCard";
            return "Unknown";
        }

        static bool Luhn(string digits)
        {
            int sum = 0;
            for (int i = 0; i < digits.Length; i++)
            {
                int d = digits[digits.Length - 1 - i] - '0';
                if (i % 2 == 1) { d *= 2; if (d > 9) d -= 9; }
                sum += d;
            }
            return sum % 10 == 0;
        }
    }
}

// A namespace that the app imports without using a member; it needs a type to exist.
namespace Com.Stripe.Android.View { public class CardInputWidget { } }
