using Android.App;

namespace Hamper.Droid
{
    /// <summary>
    /// Screen for scheduling a new order, or editing one when the "isEdit" extra is true. Its
    /// content comes in a later step.
    /// </summary>
    [Activity(Label = "PlaceOrderActivity", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait, Theme = "@style/MyTheme")]
    public class PlaceOrderActivity : HamperBaseActivity
    {
    }
}
