/*
 * Keeps one customer's Stripe profile in memory and wraps the data-provider calls that fetch it,
 * add or delete cards, and charge an order. LoadStripeCustomer fills the cached customer once, and
 * later calls reuse it. DeleteStripeCard clears that flag so the next load fetches again.
 * buildHamperStripeCard checks raw form input and either returns a card object or reports the
 * first problem through a callback. The async methods catch exceptions and report outcomes through
 * success and error callbacks.
 */
using Hamper.Client.Api;
using Hamper.Web.Models;
using Hamper.Shared.UIHelpers;
using Hamper.Client.Exception;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Hamper.Shared.ViewModelsV2
{
    public class PaymentViewModel
    {
        private HamperStripeCustomer stripeCustomer;
        private ViewModelUIDelegate uiDelegate;
        /// <summary>
        /// This flag is set once a fetch succeeds and cleared by DeleteStripeCard, which makes
        /// LoadStripeCustomer go to the server again.
        /// </summary>
        private bool fetchedStripeCustomer;

        public PaymentViewModel(ViewModelUIDelegate uiDelegate)
        {
            // A placeholder customer lets the getters run before loading; they guard against its
            // card list being null.
            this.stripeCustomer = new HamperStripeCustomer();
            this.uiDelegate = uiDelegate;
            this.fetchedStripeCustomer = false;
        }

        public List<HamperStripeCard> getStripePaymentCards()
        {
            // A null card list becomes a new empty list on each call, so adding to it does not
            // change the stored customer.
            List<HamperStripeCard> stripeCards = new List<HamperStripeCard>();
            
            if (this.stripeCustomer.cards == null)
            {
                return stripeCards;
            }

            return this.stripeCustomer.cards;
        }

        private HamperStripeCard getDefaultSource()
        {
            if (this.stripeCustomer.cards != null)
            {
                // Returns the first card flagged as default, or null when no card is flagged or
                // the list is missing.
                foreach (var card in this.stripeCustomer.cards)
                {
                    if (card.isDefault)
                    {
                        return card;
                    }
                }
            }

            return null;
        }

        public string getDefaultSourceAsString(bool includeDefault)
        {
            HamperStripeCard defaultCard = getDefaultSource();
            if (defaultCard != null)
            {
                return defaultCard.getNumberAsString(includeDefault);
            }

            // Returns empty text, not null, when there is no default card, so callers can display
            // the result directly.
            return String.Empty;
        }

        public string getDefaultBrandAsString()
        {
            HamperStripeCard defaultCard = getDefaultSource();
            if (defaultCard != null)
            {
                return defaultCard.getBrand();
            }

            return String.Empty;
        }

        public bool hasCardsOnFile()
        {
            return this.stripeCustomer.cards.Count > 0;
        }

        public HamperStripeCard buildHamperStripeCard(string cardNumber, string expirationDate, string cvc, Action<string> OnAddCardError)
        {
            // Cleanse input
            cardNumber = cardNumber.Replace(" ", "").Replace("-", "").Trim();
            // Only spaces are removed from the date, so "12 / 25" becomes "12/25" before the
            // split.
            expirationDate = expirationDate.Replace(" ", "");
            
            // The card is filled in field by field and returned only if every check passes.
            var card = new HamperStripeCard(false);

            // This check runs after cleansing, so a number made only of spaces and dashes counts
            // as missing.
            if (string.IsNullOrEmpty(cardNumber) || string.IsNullOrEmpty(expirationDate) || string.IsNullOrEmpty(cvc))
            {
                OnAddCardError("Your card number, expiration date and CVC code is required.");
                return null;
            }

            // Number validation
            try
            {
                // ToUInt64 rejects letters and values above the 64-bit unsigned range; digit count
                // and checksum are not checked here.
                var convertedNumber = System.Convert.ToUInt64(cardNumber);
                card.number = cardNumber;
            }
            catch (Exception)
            {
                OnAddCardError("Your card number is invalid.");
                return null;
            }

            // Expiry month / year
            try
            {
                // A date without a slash makes the [1] index throw, which the catch reports as an
                // invalid date. "3/27" gives month 3 and year 27, and any parts after a second
                // slash are ignored.
                string month = expirationDate.Split('/')[0];
                string year = expirationDate.Split('/')[1];

                int intMonth = System.Convert.ToInt32(month);
                int intYear = System.Convert.ToInt32(year);

                if (intMonth < 1 || intMonth > 12)
                {
                    throw new ArgumentException("invalid expiration month");
                }

                // just need to check the 100's value here, as this api is for the next 99 years ;)
                if (year.Length != 2)
                {
                    throw new ArgumentException("invalid expiration year");
                }

                card.exp_month = intMonth;
                // The year is stored as written, so "12/25" gives exp_year 25, not 2025.
                card.exp_year = intYear;
            }
            catch (Exception)
            {
                OnAddCardError("Your expiration date is invalid.");
                return null;
            }

            // CVC
            try
            {
                // Parsed only to reject non-digits; the text is kept, so "012" keeps its zero.
                var convertedCvc = System.Convert.ToInt32(cvc);
                card.cvc = cvc;
            }
            catch (Exception)
            {
                OnAddCardError("Your CVC code is invalid");
                return null;
            }

            return card;
        }

        public async Task AddStripeCard(int customerID, string token, Action OnSuccess, Action<string> OnError)
        {
            try
            {
                // cardList is the same list object as the customer's, so Add updates the cache
                // too. The card is added only after the server call succeeds.
                var cardList = this.stripeCustomer.cards;

                var resultCard = await DataProviderApi.AddStripeSource(customerID, token);
                cardList.Add(resultCard);

                // A card added to an empty list is marked default in the cache, so
                // getDefaultSource finds it without a reload.
                if (this.stripeCustomer.cards.Count == 1)
                {
                    this.stripeCustomer.cards[0].isDefault = true;
                }

                OnSuccess();
            }
            catch (HamperWebException e)
            {
                // The error text is the HTTP response body, read by blocking on the async read.
                OnError(e.HttpResponse.Content.ReadAsStringAsync().Result);
            }
            catch (Exception)
            {
                OnError("Unable to process this request. Something went wrong.");
            }
        }

        public async Task LoadStripeCustomer(int customerID, Action OnSuccess, Action<string> OnError)
        {
            try
            {
                // After one successful fetch, later calls skip the server and only signal success.
                if (!this.fetchedStripeCustomer)
                {
                    this.stripeCustomer = await DataProviderApi.FetchStripeCustomer(customerID);
                    this.fetchedStripeCustomer = true;
                }
                OnSuccess();
            }
            catch (HamperWebException e)
            {
                // Unlike the other methods, this reports the exception message rather than the
                // response body.
                OnError(e.Message);
            }
            catch (Exception)
            {
                OnError("Unable to process this request. Something went wrong.");
            }
        }

        public async Task DeleteStripeCard(int customerId, string cardId, Action OnSuccess, Action<string> OnError)
        {
            try {
                await DataProviderApi.DeleteStripeSource(customerId, cardId);

                // The card is removed locally only after the server deletion succeeds; an unknown
                // id leaves the list unchanged.
                var index = this.stripeCustomer.cards.FindIndex(card => card.id == cardId);

                if (index >= 0) 
                {
                    this.stripeCustomer.cards.RemoveAt(index);
                }

                this.fetchedStripeCustomer = false; // Refetch next time

                OnSuccess();
            }
            catch (HamperWebException e)
            {
                OnError(e.HttpResponse.Content.ReadAsStringAsync().Result);
            }
            catch (Exception)
            {
                OnError("Unable to process this request. Something went wrong.");
            }
        }

        public async Task ChargeDefaultCard(int orderID, Action OnSuccess, Action<string> OnError)
        {
            try
            {
                // Only the order id is sent; the local card list is neither consulted nor changed.
                await DataProviderApi.ChargeStripeSource(orderID);
                OnSuccess();
            }
            catch (HamperWebException e)
            {
                OnError(e.HttpResponse.Content.ReadAsStringAsync().Result);
            }
            catch (Exception)
            {
                OnError("Unable to process this request. Something went wrong.");
            }
        }

        /// <summary>
        /// Reports whether LoadStripeCustomer will reuse the cached customer instead of fetching
        /// it.
        /// </summary>
        public bool getFetchedHamperStripeCard()
        {
            return this.fetchedStripeCustomer;
        }
    }
}
