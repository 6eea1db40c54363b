/*
 * Contact form screen. The send button forwards the typed message to the customer view model and
 * shows a progress dialog. The success callback shows a confirmation, clears the field and
 * dismisses the dialog. The error callback shows the error and dismisses the dialog.
 */
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace Hamper.Droid
{
	public class ContactUsFragment : BaseFragment
	{
		EditText etMessage;
		Button btnSendMessage;

		public override void OnCreate (Bundle savedInstanceState)
		{
			base.OnCreate (savedInstanceState);
		}

		public override View OnCreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			var view = inflater.Inflate (Resource.Layout.layout_contact_us, container, false);
			etMessage = view.FindViewById<EditText> (Resource.Id.etMessage);

			btnSendMessage = view.FindViewById<Button> (Resource.Id.btnSendMessage);
			btnSendMessage.Click += (sender, e) => {
				// An empty message is ignored silently: no request, no dialog.
				if (!string.IsNullOrEmpty (etMessage.Text)) {
					this.ShowProgressDialog ("Sending Message...");
					vmController.customerViewModel.ContactUs (
						etMessage.Text,
						() => OnContactUsSuccessCallback (),
						(s) => OnContactUsErrorCallback (s));
				}
			};

			return view;
		}

		protected void OnContactUsSuccessCallback ()
		{
			// Clearing the field after success keeps the same message from being sent again by
			// accident.
			errorDialog.ShowSuccessDialog (this.Activity, "Your message has been sent. You should receive an e-mail reply from Hamper Support within 24 hours");
			etMessage.Text = "";
			this.DismissProgressDialog ();
		}

		protected void OnContactUsErrorCallback (string errorMessage)
		{
			errorDialog.ShowErrorDialog (this.Activity, errorMessage);
			this.DismissProgressDialog ();
		}
	}
}
