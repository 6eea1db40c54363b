/*
 * Sets up the app's services once the Android process starts, before any screen is shown. OnCreate
 * picks live or test keys for Stripe and Branch depending on AppConfig.IsOnReleaseServer(), then
 * starts the Branch session with this object as its listener. It then registers the view-model
 * controller factory and points the data-provider API at the configured server. Branch reports the
 * session result through the two callback methods at the end.
 */
using System;

using Android.App;

using BranchXamarinSDK;
using Hamper.Shared.Controller;
using Hamper.Shared.UIHelpers;
using Hamper.Shared.GlobalConfigs;
using Hamper.Client.Api;
using Stripe;

namespace Hamper.Droid
{
    /// <summary>
    /// Android specific application class. Calls cross-platform code for OS-
    /// independent initialization of classes. Initializes user interface.
    /// </summary>
    [global::Android.App.Application(Theme = "@android:style/Theme.Holo.Light",
                                     Debuggable = false)]
    [MetaData("io.branch.sdk.auto_link_disable", Value = "false")]
    [MetaData("io.branch.sdk.TestMode", Value = "true")]
    public class Application : global::Android.App.Application, IBranchSessionInterface
    {
        /// <summary>
        /// The Android runtime uses this handle-based constructor to create the managed object for
        /// the Java application instance.
        /// </summary>
        public Application(IntPtr javaReference, 
                           global::Android.Runtime.JniHandleOwnership transfer) 
            : base(javaReference, transfer)
        {
        }

        /// <summary>
        /// Overwrite of base class function. Called after constructor and
        /// before view initialization. Calls cross-platform code for setup
        /// </summary>
        public override void OnCreate()
        {
            base.OnCreate();

            StripeClient.DefaultPublishableKey = AppConfig.IsOnReleaseServer() ? "<STRIPE_LIVE_PUBLISHABLE_KEY>" : "<STRIPE_TEST_PUBLISHABLE_KEY>";

            // Initsialize branch
            BranchAndroid.GetAutoInstance(this.ApplicationContext);

            String branchKey = AppConfig.IsOnReleaseServer() ? "<BRANCH_LIVE_KEY>" : "<BRANCH_TEST_KEY>";
            // Passing this as the listener sends the session result to InitSessionComplete or
            // SessionRequestError.
            BranchAndroid.Init(this, branchKey, this);

            // Get instance for using Branch's APIs
            Branch branchInstance = Branch.GetInstance();
            Branch.Debug = false;


            ViewModelUIDelegate uiDelegate = new ViewModelUIDelegate();
            // The factory captures the local branchInstance, so Branch has to be initialized
            // before the controller is first resolved.
            ServiceContainer.Register<ViewModelController>(() => new ViewModelController(uiDelegate, ref branchInstance));

            DataProviderApi.Configure(AppConfig.dataProviderServer);

            // Sends the platform name, the installed package's version name and the OS SDK level
            // with an empty last argument; Configure runs first.
            DataProviderApi.setDebuggingInfo("Android", 
                                                Android.App.Application.Context.PackageManager.GetPackageInfo(Android.App.Application.Context.PackageName, 0).VersionName,
                                                global::Android.OS.Build.VERSION.Sdk, "");

        }

        /// <summary>
        /// Branch session data is received here but not used.
        /// </summary>
        public void InitSessionComplete(System.Collections.Generic.Dictionary<string, object> data)
        {
        }

        public void SessionRequestError(BranchError error)
        {
            // Errors are only written to the console and the app keeps starting.
            System.Console.WriteLine("Branch session initialization error: " + error.ErrorCode);
            System.Console.WriteLine(error.ErrorMessage);

        }
        
    }
}
