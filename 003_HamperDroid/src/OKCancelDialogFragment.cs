/*
 * Custom OK/Cancel dialog. It inflates its own layout and takes the title and message from
 * Arguments under "title" and "message". Button taps are raised as the OkClicked and CancelClicked
 * events. The window background is made transparent so that only the layout's own background
 * shows.
 */
using System;
using Android.App;
using Android.Graphics;
using Android.Widget;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Views;

namespace Hamper.Droid
{
	public class OKCancelDialogFragment : DialogFragment
	{
		TextView tvTitle;
		TextView tvMessage;

		Button OkButton;
		Button CancelButton;

		LinearLayout mainLayout;

		public event EventHandler OkClicked;
		public event EventHandler CancelClicked;

		public override void OnCreate (Android.OS.Bundle savedInstanceState)
		{
			base.OnCreate (savedInstanceState);
			// No title bar, and the transparent style applies to the fragment's dialog.
			SetStyle (DialogFragmentStyle.NoTitle, Resource.Style.MyTransparent);
		}

		public override Dialog OnCreateDialog (Bundle savedInstanceState)
		{
			AlertDialog.Builder dialogBuilder = new AlertDialog.Builder (this.Activity);
			LayoutInflater inflater = this.Activity.LayoutInflater;

			View dialogView = inflater.Inflate (Resource.Layout.dialog_okcancel, null);
			if (dialogView != null) {
				tvTitle = dialogView.FindViewById<TextView> (Resource.Id.tvTitle);
				tvMessage = dialogView.FindViewById<TextView> (Resource.Id.tvMessage);

				OkButton = dialogView.FindViewById<Button> (Resource.Id.btnOk);
				CancelButton = dialogView.FindViewById<Button> (Resource.Id.btnCancel);

				mainLayout = dialogView.FindViewById<LinearLayout> (Resource.Id.mainLayout);
				// On KitKat and older, the main layout gets an explicit white background.
				if (Build.VERSION.SdkInt <= BuildVersionCodes.Kitkat) {
					mainLayout.Background = new ColorDrawable (Color.White);
				}

				// Arguments must be set before the dialog is shown. A null title or message leaves
				// the layout's default text in place.
				if (Arguments.GetString ("title") != null)
					tvTitle.Text = Arguments.GetString ("title");
				if (Arguments.GetString ("message") != null)
					tvMessage.Text = Arguments.GetString ("message");

				// Events are raised with null EventArgs. These custom buttons do not close the
				// dialog themselves, so handlers have to dismiss it.
				OkButton.Click += (a, c) => {
					if (OkClicked != null) {
						OkClicked(this, null);
					}
				};
				CancelButton.Click += (a, c) => {
					if (CancelClicked != null) {
						CancelClicked(this, null);
					}
				};

				dialogBuilder.SetView (dialogView);
			}

			var dialog = dialogBuilder.Create ();
			// Together with the transparent window background, this removes the system title and
			// frame around the custom layout.
			dialog.Window.RequestFeature (WindowFeatures.NoTitle);
			dialog.Window.SetBackgroundDrawable (new ColorDrawable (Color.Transparent));

			return dialog;
		}
	}
	public class OKCancelDialogEventArgs
	{
	}
}
