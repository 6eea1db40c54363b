/*
 * Carries a list position together with a list type value.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace Hamper.Droid
{
    public class OrderCardArgs
    {
        public int position { get; set; }
        public int listType { get; set; }
    }
}
