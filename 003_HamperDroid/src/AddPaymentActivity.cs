/*
 * Adds, shows or deletes a saved card. The mode comes from the launching intent. With "newPayment"
 * (true by default) the form is editable and the button saves. Otherwise the card arrives as JSON
 * in "stripeCard", the form is read-only, and the button opens an options dialog whose Delete
 * entry removes the card. Saving first builds a card through the payment view model, then
 * exchanges it for a Stripe token, then registers that token's id with the current customer.
 * Errors from both save and delete end in OnAddCardError.
 */
using System;
using Android.App;
using Android.OS;
using Android.Widget;
using Stripe;
using HC = Hamper.Web.Models;
using System.Threading.Tasks;
using System.Collections.Generic;

namespace Hamper.Droid
{
	[Activity (Label = "AddPaymentActivity" , Theme = "@style/MyTheme", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]			
	public class AddPaymentActivity : HamperBaseActivity
	{
		/// <summary>
		/// Only affects the button label here: "Charge" instead of "Save" when adding.
		/// </summary>
		bool chargeUponSuccess = false;
		bool isAddingNewPayment = false;
		TextView saveButtonTextView;
		EditText card, expDate, cvc, zip;
		Button button;
		HC.HamperStripeCard stripeCard;

		protected override void OnCreate (Bundle savedInstanceState)
		{
			base.OnCreate (savedInstanceState);
			SetContentView (Resource.Layout.fragment_add_payment);

			button = FindViewById<Button> (Resource.Id.btnAddPayment);
			saveButtonTextView = FindViewById<TextView> (Resource.Id.tvSaveButton);
			card = FindViewById<EditText> (Resource.Id.etCardNumber);
			expDate = FindViewById<EditText> (Resource.Id.etExpDate);
			cvc = FindViewById<EditText> (Resource.Id.etCVC);
			zip = FindViewById<EditText> (Resource.Id.etZip);
			button.Click += async (sender, e) => {
				await ButtonClick(sender, e);
			};

			var stripeCardJson = Intent.GetStringExtra ("stripeCard");
			// If this extra is absent, stripeCard stays null. The options branch below reads it,
			// so callers that pass "newPayment" false must also pass "stripeCard", as
			// PaymentClickListener does.
			if (stripeCardJson != null) stripeCard = JsonConverter.JsonHelper.ConvertJsonToObject<HC.HamperStripeCard> (stripeCardJson);

			// if we clicked a payment card, we want to either add or delete
			// otherwise, display the payment entry view to record new payment
			isAddingNewPayment = Intent.GetBooleanExtra ("newPayment", true);
			chargeUponSuccess = Intent.GetBooleanExtra ("chargeUponSuccess", false);

			if (isAddingNewPayment) {
				saveButtonTextView.Text = chargeUponSuccess ? "Charge" : "Save";
			} else {
				saveButtonTextView.Text = "Options";
				card.Text = stripeCard.getNumberAsString (false);
				expDate.Text = stripeCard.getExpDateDisplayString();
				cvc.Text = stripeCard.getCvcDisplayString();
				card.Enabled = false;
				cvc.Enabled = false;
				expDate.Enabled = false;
				zip.Enabled = false;
			}

			InputValidationLogic (expDate, 7);
			ExpirationDateFormatting (expDate);
		}

		async Task ButtonClick(object sender, EventArgs e)
		{
			if (isAddingNewPayment) await Save ();
			else OptionActionDialog ();
		}

		void OptionActionDialog()
		{
			List<string> list = new List<string> ();
			list.Add ("Delete");

			// The dialog reports the chosen item's text. Only "Delete" leads to an action, in
			// ActionSelected.
			ActionDialogFragment fragment = new ActionDialogFragment ("Payment Method", "Select an option", "Cancel", list);
			fragment.ActionSelectedClicked += async delegate(object sender, string e) {
				await ActionSelected (sender, e);
			};
			fragment.Show (FragmentManager.BeginTransaction (), "ActionDialog");
		}

		async Task ActionSelected(object sender, string e) {
			if (e.Equals ("Delete")) await Delete ();
		}

		async Task Save()
		{
			RunOnUiThread (() => {
				this.ShowProgressDialog ("Saving...");
			});

			try {				

				// OnAddCardError is handed to the builder as its error path. When it returns null,
				// no token is requested and this method does nothing more.
				stripeCard = vmController.paymentViewModel.buildHamperStripeCard(
					card.Text,
					expDate.Text,
					cvc.Text,
					OnAddCardError);

				if(stripeCard != null) {
					// Number and expiry come from the built card, but the CVC is read straight
					// from its field. Only the resulting token's Id is sent to the customer's
					// account.
					var token = await StripeClient.CreateToken (
						new Card {
							Number = stripeCard.number,
							ExpiryMonth = stripeCard.exp_month,
							ExpiryYear = stripeCard.exp_year,
							CVC = cvc.Text
						});
					
					await vmController.paymentViewModel.AddStripeCard(vmController.customerViewModel.getCustomerId(), token.Id, 
						() => OnAddCardSuccess(), (s) => OnAddCardError(s));
				}
			} catch (Exception e) {
				OnAddCardError (e.Message);
			}
		}

		async Task Delete()
		{			
			// Uses the id of the card that was passed in the intent. Failures reuse the add-card
			// error handler.
			await vmController.paymentViewModel.DeleteStripeCard(vmController.customerViewModel.getCustomerId(),
				stripeCard.id, () => OnDeleteCardSuccess(), (s) => OnAddCardError(s));
		}

		public void OnAddCardSuccess () {
			// Runs on the UI thread because it finishes the activity. Result.Ok tells the
			// launching screen that a card was added.
			RunOnUiThread (() => {
				this.DismissProgressDialog ();
				var intent = new Android.Content.Intent (this, typeof (ReceiptFragment));
				SetResult (Result.Ok, intent);
				Finish ();
			});
		}

		public void OnAddCardError (string message) {
			DismissProgressDialog ();
			errorDialog.ShowErrorDialog (this, message);
		}

		/// <summary>
		/// Finish is called before the toast. The toast still shows because it uses this activity
		/// as its context.
		/// </summary>
		public void OnDeleteCardSuccess() {
			DismissProgressDialog ();
			Finish ();
			Toast.MakeText (this, "Success", ToastLength.Long).Show ();
		}
	}
}
