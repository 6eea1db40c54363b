/*
 * Placeholder shown when an order list is empty. The list type travels in the fragment arguments
 * under "index" and picks between the current-orders and previous-orders wording. The "tap here"
 * prompt is the same in both cases.
 */
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using JsonConverter;
using Hamper.Web.Models;
using Android.Content;
using Android.Util;

namespace Hamper.Droid
{
    public class EmptyStateFragment : Fragment
    {
        TextView tvEmptyState, tvTapHere;
        int orderListType;

        /// <summary>
        /// This is an instance method, so a caller needs some EmptyStateFragment to call it. It
        /// returns a new fragment that carries the type in its arguments.
        /// </summary>
        public Fragment newInstance(int orderListType)
        {
            var fragment = new EmptyStateFragment();
            var args = new Bundle();
            args.PutInt("index", orderListType);
            fragment.Arguments = args;
            return fragment;
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Arguments must have been set, as newInstance does. A fragment built with the plain
            // constructor has none.
            orderListType = Arguments.GetInt("index");
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.fragment_emptystate, container, false);
            tvEmptyState = view.FindViewById<TextView>(Resource.Id.tvEmptyCurrentOrder);
            tvTapHere = view.FindViewById<TextView>(Resource.Id.tvTapHere);

            // 0 selects the current-orders text. Every other value, for example 1, gives the
            // previous-orders text.
            if (orderListType == 0)
                tvEmptyState.Text = "You have no\ncurrent orders.";
            else
                tvEmptyState.Text = "You have no\nprevious orders.";

            tvTapHere.Text = "Tap here to\nschedule an order.";
            return view;
        }
    }
}
