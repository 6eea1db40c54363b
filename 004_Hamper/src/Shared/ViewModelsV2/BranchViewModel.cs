/*
 * Fetches and caches a customer's Branch referral link and reward credits, acting as the listener
 * for the Branch SDK's URL and rewards events. A request not served from cache stores the caller's
 * callback in a field and starts an SDK call that passes this object. The matching listener method
 * later invokes that stored callback. The customer's referralUrlAlias field doubles as the link
 * cache: null means not yet requested, and empty means pending or failed. Credits stay cached
 * through didFetchBranchCredits until a redeem or an error clears it.
 */
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using Hamper.Web.Models;
using BranchXamarinSDK;
using Hamper.Shared.Utils;
using Hamper.Client.Api;

namespace Hamper.Shared.ViewModelsV2
{
    public class BranchViewModel : IBranchUrlInterface, IBranchRewardsInterface
    {
        Action onGetBranchReferralLinkCallback, onGetBranchCreditsCallback, onRedeemBranchCreditsCallback;
        /// <summary>
        /// urlRequestAttempts counts link requests and goes to BranchUtils with each try; it is
        /// only ever incremented, so it spans every link request made through this instance.
        /// </summary>
        int branchCreditAmount, urlRequestAttempts;
        bool didFetchBranchCredits;
        Customer branchCustomer;
        Branch branchInstance;

        public BranchViewModel(ref BranchXamarinSDK.Branch branchInstance)
        {
            this.branchInstance = branchInstance;
            this.branchCreditAmount = 0;
            this.urlRequestAttempts = 0;
            this.onGetBranchReferralLinkCallback = null;
            this.onGetBranchCreditsCallback = null;
            this.didFetchBranchCredits = false;
        }

        /// <summary>
        /// Returns empty text until GetBranchReferralLink has supplied a customer; otherwise it
        /// embeds the first name and the current link, which may be empty.
        /// </summary>
        public string getBranchShareMessage()
        {
            if(this.branchCustomer == null)
            {
                return "";
            }

            return string.Format("{0} sent you free dry cleaning & laundry (up to $10) with Hamper! Sign up on a mobile device using this link: {1}", this.branchCustomer.first_name, this.getBranchReferralLinkForUI());

        }
        public int getBranchCreditAmount()
        {
            return this.branchCreditAmount;
        }

        public void setBranchCreditAmount(int branchCreditAmont)
        {
            this.branchCreditAmount = branchCreditAmont;
        }

        /// <summary>
        /// Reads the stored customer directly, so GetBranchReferralLink must have been called
        /// first.
        /// </summary>
        public string getBranchReferralLinkForUI()
        {
            return this.branchCustomer.referralUrlAlias;
        }

        public async Task GetBranchReferralLink(Customer branchCustomer, Action getBranchReferralLinkCallback)
        {
            this.branchCustomer = branchCustomer;

            // Any non-null alias counts as already known and answers at once, including an empty
            // one left by an in-flight or failed request.
            if (this.branchCustomer.referralUrlAlias != null)
            {
                getBranchReferralLinkCallback();
                return;
            }

            // Marking the alias empty before the SDK call makes a repeat call during the request
            // take the early return instead of starting a second request.
            this.branchCustomer.referralUrlAlias = "";
            this.urlRequestAttempts++;
            this.onGetBranchReferralLinkCallback = getBranchReferralLinkCallback;
            BranchUtils.GenerateBranchUrlAndCallback(this.branchCustomer, this.urlRequestAttempts,
                (universalObject, linkProperties) => {
                    branchInstance.GetShortURL(this, universalObject, linkProperties);
                });
        }

        public void ReceivedUrl(String uri)
        {
            this.branchCustomer.referralUrlAlias = uri;
            if(onGetBranchReferralLinkCallback != null)
            {
                this.onGetBranchReferralLinkCallback();
            }

            // Persists the new link only after the UI callback has run.
            DataProviderApi.UpdateReferralLink(this.branchCustomer.customerID, this.branchCustomer.referralUrlAlias);
        }

        public void UrlRequestError(BranchError error)
        {
            this.urlRequestAttempts++;
            // The first request is attempt 1. Each of the next two failures raises the count (to
            // 2, then 3) and retries. The third failure reaches 4 and gives up with an empty link.
            if(this.urlRequestAttempts > 3)
            {
                this.branchCustomer.referralUrlAlias = "";
                this.onGetBranchReferralLinkCallback();
                return;
            }
 
            BranchUtils.GenerateBranchUrlAndCallback(this.branchCustomer, this.urlRequestAttempts, 
                (universalObject, linkProperties) => {
                    branchInstance.GetShortURL(this, universalObject, linkProperties);
                });
        }

        public async Task GetBranchCredits(Action getBranchCreditsCallback)
        {
            this.onGetBranchCreditsCallback = getBranchCreditsCallback;

            // Cached credits answer immediately; otherwise the SDK loads them and RewardsLoaded
            // invokes the stored callback.
            if(this.didFetchBranchCredits && this.onGetBranchCreditsCallback != null)
            {
                this.onGetBranchCreditsCallback();
                return;
            }
            this.onGetBranchCreditsCallback = getBranchCreditsCallback;
            this.branchInstance.LoadRewards(this);
        }

        public async Task RedeemBranchCredits(Action redeemBranchCreditsCallback)
        {
            this.onRedeemBranchCreditsCallback = redeemBranchCreditsCallback;
            // Redeems the whole amount last loaded (0 if none) under the bucket name "default", so
            // credits should be loaded first.
            this.branchInstance.RedeemRewards(this, this.getBranchCreditAmount(), "default");
        }

        public void RewardsRedeemed()
        {
            // Clearing the flag makes the next GetBranchCredits reload the balance after the
            // redemption.
            this.didFetchBranchCredits = false;
            if(this.onRedeemBranchCreditsCallback != null)
            {
                this.onRedeemBranchCreditsCallback();
            }
        }

        public void CreditHistory(List<CreditHistoryEntry> history)
        {
        }

        public void RewardsLoaded()
        {
            // Reads the balance from the SDK now that loading has finished and caches it for
            // getBranchCreditAmount.
            int credits = this.branchInstance.GetCredits();
            this.setBranchCreditAmount(credits);
            this.didFetchBranchCredits = true;

            if(this.onGetBranchCreditsCallback != null)
            {
                this.onGetBranchCreditsCallback();
            }
        }

        /// <summary>
        /// A failed load or redeem sets the credit to 0 and has the next GetBranchCredits load it
        /// again. It calls only the redeem callback, not the credits callback.
        /// </summary>
        public void RewardsRequestError(BranchError error)
        {
            this.setBranchCreditAmount(0);
            this.didFetchBranchCredits = false;

            if(this.onRedeemBranchCreditsCallback != null)
            {
                this.onRedeemBranchCreditsCallback();
            }
        }
    }
}
