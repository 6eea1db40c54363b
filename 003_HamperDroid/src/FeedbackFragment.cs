/*
 * Shows a web page inside the fragment using a WebView with JavaScript enabled.
 */
using Android.App;
using Android.OS;
using Android.Views;
using Android.Webkit;
using Android.Widget;

namespace Hamper.Droid
{
	public class FeedbackFragment : Fragment
	{
		WebView webView;

		public override void OnCreate (Bundle savedInstanceState)
		{
			base.OnCreate (savedInstanceState);
		}

		public override View OnCreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			var view = inflater.Inflate (Resource.Layout.layout_feedback, container, false);
			webView = view.FindViewById<WebView>(Resource.Id.webView);
			webView.Settings.JavaScriptEnabled = true;
			// A plain WebViewClient keeps link navigation inside this WebView instead of handing
			// it to an external browser.
			webView.SetWebViewClient (new WebViewClient ());
			webView.LoadUrl ("https://goo.gl/2r53Mp");

			return view;
		}
	}
}
