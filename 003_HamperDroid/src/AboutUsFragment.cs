/*
 * Shows a static about screen. It inflates the layout and fills one text view with the installed
 * app's version name, read from the package manager. It fills the other with fixed descriptive
 * text. Both views are looked up and filled each time the view is created, and nothing else is
 * kept between recreations.
 */
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace Hamper.Droid
{
	public class AboutUsFragment : Fragment
	{
		TextView etVersion;
		TextView etAboutUs;

		public override void OnCreate (Bundle savedInstanceState)
		{
			base.OnCreate (savedInstanceState);
		}

		public override View OnCreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			var view = inflater.Inflate (Resource.Layout.layout_about_us, container, false);
			etVersion = view.FindViewById<TextView> (Resource.Id.etAppVersion);
			etAboutUs = view.FindViewById<TextView> (Resource.Id.etAboutUs);

			// Flags of 0 ask for only the basic package info. VersionName is the version name
			// declared for the running app, so the label follows each release without a code
			// change.
			etVersion.Text = this.Activity.PackageManager.GetPackageInfo (this.Activity.PackageName, 0).VersionName;
			etAboutUs.Text = "Hamper is an on demand dry cleaning delivery app that lets you remove the hassle out of dry cleaning.  Hamper was started with one goal in mind: to provide our customers with a convenient and hassle-free solution to the headache that is dry cleaning, while offering high quality cleaning at a very affordable price.\n\nOur mission is to offer our users a convenient and affordable way to get premium garment care.\n\nSince 1988, we have provided Houston with crisp, professional dry cleaning. Our small dry cleaners has grown a lot since then, but one thing has remained the same... people.\n\nIn 2015, we realized that Houstonians were spending more time in traffic, and less time with their families. So we came up with a concept to completely flip the dry cleaning experience. We wanted on-demand dry cleaning available everywhere, all day.  Yes... even Sundays, holidays and late nights.";

			return view;
		}
	}
}
