// Stand-in for Branch's deep-link and referral SDK (BranchXamarinSDK), portable part. The real SDK
// talks to Branch's service; this one builds short links from the link properties and keeps the
// referral credit balance in memory. Only the members that the project calls are here.
using System;
using System.Collections.Generic;
using System.Threading;

namespace BranchXamarinSDK
{
    public class Branch
    {
        static Branch instance;
        public static bool Debug;

        readonly HashSet<string> aliasesTaken = new HashSet<string>();
        protected int credits;
        protected string identity;

        public static Branch GetInstance()
        {
            return instance ?? (instance = new Branch());
        }

        protected static void SetInstance(Branch branch)
        {
            instance = branch;
        }

        /// <summary>Builds https://link.example/ALIAS (or a random path when there is no alias); a taken alias is an error.</summary>
        public virtual void GetShortURL(IBranchUrlInterface callback, BranchUniversalObject universalObject, BranchLinkProperties linkProperties)
        {
            string alias = string.IsNullOrEmpty(linkProperties.alias) ? Guid.NewGuid().ToString("n").Substring(0, 8) : linkProperties.alias;
            if (!aliasesTaken.Add(alias))
            {
                Later(() => callback.UrlRequestError(new BranchError { ErrorCode = -105, ErrorMessage = "Alias " + alias + " is already taken" }));
                return;
            }
            Later(() => callback.ReceivedUrl("https://link.example/" + alias));
        }

        public virtual void LoadRewards(IBranchRewardsInterface callback)
        {
            Later(callback.RewardsLoaded);
        }

        public virtual int GetCredits()
        {
            return credits;
        }

        public virtual void RedeemRewards(IBranchRewardsInterface callback, int amount, string bucket = "default")
        {
            if (amount > credits)
            {
                Later(() => callback.RewardsRequestError(new BranchError { ErrorCode = -116, ErrorMessage = "Not enough credits in " + bucket }));
                return;
            }
            credits -= amount;
            Later(callback.RewardsRedeemed);
        }

        /// <summary>
        /// Branch answers over the network, so a callback comes after the call has returned: posted
        /// to the caller's thread (its SynchronizationContext, the app's UI thread); without one, at once.
        /// </summary>
        static void Later(Action callback)
        {
            SynchronizationContext context = SynchronizationContext.Current;
            if (context != null) context.Post(_ => callback(), null);
            else callback();
        }

        public virtual void UserCompletedAction(string action, Dictionary<string, object> metadata = null)
        {
            if (Debug) Console.WriteLine("Branch: " + identity + " completed " + action);
        }

        public virtual void SetIdentity(string user, IBranchIdentityInterface callback)
        {
            identity = user;
            callback.IdentitySet(new Dictionary<string, object> { { "identity", user } });
        }

        public virtual void Logout(IBranchIdentityInterface callback = null)
        {
            identity = null;
            credits = 0;
            if (callback != null) callback.LogoutComplete();
        }
    }

    public class BranchError
    {
        public int ErrorCode { get; set; }
        public string ErrorMessage { get; set; }
    }

    public class BranchUniversalObject
    {
        public string canonicalIdentifier;
        public string title;
        public string contentDescription;
        public string imageUrl;
    }

    public class BranchLinkProperties
    {
        public string feature;
        public string channel;
        public string alias;
        public Dictionary<string, string> controlParams = new Dictionary<string, string>();
    }

    public class CreditHistoryEntry
    {
    }

    public interface IBranchUrlInterface
    {
        void ReceivedUrl(string uri);
        void UrlRequestError(BranchError error);
    }

    public interface IBranchRewardsInterface
    {
        void RewardsLoaded();
        void RewardsRedeemed();
        void CreditHistory(List<CreditHistoryEntry> history);
        void RewardsRequestError(BranchError error);
    }

    public interface IBranchSessionInterface
    {
        void InitSessionComplete(Dictionary<string, object> data);
        void SessionRequestError(BranchError error);
    }

    public interface IBranchIdentityInterface
    {
        void IdentitySet(Dictionary<string, object> data);
        void LogoutComplete();
        void IdentityRequestError(BranchError error);
    }
}
