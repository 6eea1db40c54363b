// Stand-in for Branch's Android part (BranchXamarinSDK.BranchAndroid): starts the session of the
// portable Branch stand-in (stubs/Branch) for an Android context. Plain: no deep link ever opened
// the app, so the session's data says so.
using System.Collections.Generic;
using Android.Content;

namespace BranchXamarinSDK
{
    public class BranchAndroid : Branch
    {
        public static void GetAutoInstance(Context appContext)
        {
            if (!(GetInstance() is BranchAndroid)) SetInstance(new BranchAndroid());
        }

        /// <summary>Starts the session and reports it to the callback at once.</summary>
        public static void Init(Context context, string branchKey, IBranchSessionInterface callback)
        {
            GetAutoInstance(context);
            callback?.InitSessionComplete(new Dictionary<string, object> { { "+clicked_branch_link", false }, { "+is_first_session", false } });
        }
    }
}
