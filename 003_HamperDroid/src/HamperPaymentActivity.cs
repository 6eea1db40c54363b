/*
 * Activity that only displays the payment layout, with no logic of its own.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;


namespace Hamper.Droid
{
    [Activity(Label = "PaymentActivity")]
	public class HamperPaymentActivity : Activity
    {
		protected override void OnCreate (Bundle savedInstanceState)
		{
			base.OnCreate (savedInstanceState);

			SetContentView(Resource.Layout.fragment_payment);
		}
	}
}
