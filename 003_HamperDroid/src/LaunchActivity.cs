using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Net;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Java.Security.Cert;
using Xamarin.Facebook.Login;

namespace Hamper.Droid
{
	[Activity(Theme="@style/LaunchTheme", MainLauncher = true, ScreenOrientation=ScreenOrientation.Portrait)]
	[IntentFilter(new[]{Intent.ActionView},
		DataScheme = "droidHamper",
					DataHost = "open",
		Categories = new[]{Intent.CategoryDefault, Intent.CategoryBrowsable}
	)]
	public class LaunchActivity : LoginBaseActivity
	{
		protected override void OnCreate(Android.OS.Bundle savedInstanceState) {
			base.OnCreate (savedInstanceState);

            Hamper.Shared.UIHelpers.LoginUIDelegate uiDelegate = new Hamper.Shared.UIHelpers.LoginUIDelegate(OnLoginSuccess,
																									       OnErrorLogin,
				                                                                                           OnCustomerNotVerified,
				                                                                                           onCustomerNotFound);
			if (!AttemptAutoLogin(uiDelegate))
			{
				StartActivity (typeof (HamperActivity));
				// Finishing removes this launch screen from the back stack, so Back from
				// HamperActivity does not come back here.
				Finish ();
			}
		}

		protected void OnErrorLogin(string errorMessage)
		{
			StartActivity (typeof (HamperActivity));
			Finish ();
		}

		protected void onCustomerNotFound()
		{
			// An unknown customer is handled exactly like a login error; the null message is fine
			// because OnErrorLogin never reads its argument.
			OnErrorLogin (null);
		}
	}
}
