/*
 * Lists the customer's saved cards and opens AddPaymentActivity to add one or act on one. The
 * fragment asks the payment view model to load the Stripe customer, then binds the returned card
 * list to the adapter. It shows an empty-state panel instead when the list has no cards. OnResume
 * rebinds from the view model's card list when it reports cards as fetched, and loads again
 * otherwise. PaymentHelper maps a card brand to its icon for each row.
 */
using System;
using System.Linq;

using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Content;

using HC = Hamper.Web.Models;
using System.Collections.Generic;

namespace Hamper.Droid
{
	public class PaymentHelper {
		/// <summary>
		/// Matching ignores case, so "Visa" and "VISA" both give the visa icon. Null, empty or
		/// unknown brands get the generic icon.
		/// </summary>
		public static int GetPaymenMethodImageId(string brand) {
			var image = 1;

			if (string.IsNullOrEmpty (brand))
				return Resource.Drawable.abc_ic_go;

			switch (brand.ToLower ()) {
			case "visa":
				image = Resource.Drawable.visa;
				break;
			case "discover":
				image = Resource.Drawable.discover;
				break;
			case "mastercard":
				image = Resource.Drawable.mastercard;
				break;
			case "american express":
				image = Resource.Drawable.amex;
				break;
			default:
				image = Resource.Drawable.abc_ic_go;
				break;
			}

			return image;
		}
	}

	public class PaymentFragment : BaseFragment
	{
		ListView lvPayment;
		LinearLayout paymentEmptyState;
		Button btnPayment;
		PaymentListAdapter adapter;

		public override void OnCreate (Bundle savedInstanceState)
		{
			base.OnCreate (savedInstanceState);
		}

		public override View OnCreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			var view = inflater.Inflate (Resource.Layout.fragment_payment, container, false);
			lvPayment = view.FindViewById<ListView> (Resource.Id.lvPayments);
			btnPayment = view.FindViewById<Button> (Resource.Id.btnAddPayment);
			paymentEmptyState = view.FindViewById<LinearLayout> (Resource.Id.llNoPaymentState);

			btnPayment.Click += (sender, e) => {
				// Opens AddPaymentActivity in its editable add mode.
				var intent = new Intent (this.Activity, typeof(AddPaymentActivity));
				intent.PutExtra("newPayment", true);
				StartActivity (intent);
			};

			adapter = new PaymentListAdapter (this.Activity);			
			lvPayment.Adapter = adapter;			
			// Both load callbacks dismiss this dialog.
			ShowProgressDialog ("Loading Payment Methods....");

			vmController.paymentViewModel.LoadStripeCustomer (vmController.customerViewModel.getCustomerId (),
				OnLoadStripeCustomerSuccess, OnLoadStripeCustomerError);
			return view;
		}

		public override void OnResume() {
			base.OnResume ();

			// When cards are already fetched, the list is rebound from the view model without a
			// network call.
			if (vmController.paymentViewModel.getFetchedHamperStripeCard () == false) {
				vmController.paymentViewModel.LoadStripeCustomer (
					vmController.customerViewModel.getCustomerId (),
					OnLoadStripeCustomerSuccess,
					OnLoadStripeCustomerError);
			} else {
				// updates table
				var payments = vmController.paymentViewModel.getStripePaymentCards();
				HandlePaymentListEmptyState (payments);
				adapter.UpdateTable (payments);
				adapter.NotifyDataSetChanged ();
			}
		}

		private void HandlePaymentListEmptyState(List<HC.HamperStripeCard> payments) {
			// payments must not be null. Invisible hides a view but keeps its layout space.
			if (payments.Any ()) {
				paymentEmptyState.Visibility = ViewStates.Invisible;
				lvPayment.Visibility = ViewStates.Visible;
			} else {
				paymentEmptyState.Visibility = ViewStates.Visible;
				lvPayment.Visibility = ViewStates.Invisible;
			}
		}

		public void OnLoadStripeCustomerSuccess	() {
			DismissProgressDialog ();

			var payments = vmController.paymentViewModel.getStripePaymentCards();
			HandlePaymentListEmptyState (payments);
			adapter.UpdateTable (payments);
			adapter.NotifyDataSetChanged ();
		}

		/// <summary>
		/// On error the list is left as it was; only the progress dialog is closed.
		/// </summary>
		public void OnLoadStripeCustomerError(string message) {
			DismissProgressDialog ();
		}

		private class PaymentListAdapter : BaseAdapter<HC.HamperStripeCard> {
			Activity activity;
			/// <summary>
			/// Starts empty, so Count is 0 until UpdateTable is called.
			/// </summary>
			List<HC.HamperStripeCard> data = new List<HC.HamperStripeCard>();

			public PaymentListAdapter(Activity activity) : base() {
				this.activity = activity;
			}

			public override HC.HamperStripeCard this [int position] {
				get { return data [position]; }
			}

			public override int Count {
				get { return data.Count (); }
			}

			public override long GetItemId (int position)
			{
				return 0;
			}

			/// <summary>
			/// A holder is created and stored in Tag only when a row is first inflated. Recycled
			/// rows reuse the holder from Tag. The click listener is replaced on every call, so it
			/// always refers to the card now at this position.
			/// </summary>
			public override View GetView (int position, View convertView, ViewGroup parent)
			{
				Holder holder = new Holder();
				if (convertView == null) {
					convertView = activity.LayoutInflater.Inflate (Resource.Layout.cell_payment, null);
					holder.Initialize (activity, convertView);
					convertView.Tag = holder;
				}

				holder = (Holder)convertView.Tag;
				holder.Bind (data [position].getNumberAsString(true), data [position].brand);
				convertView.SetOnClickListener (new PaymentClickListener(activity, data[position]));

				return convertView;
			}

			/// <summary>
			/// Only swaps the list reference. Callers call NotifyDataSetChanged afterwards so the
			/// view refreshes.
			/// </summary>
			public void UpdateTable(List<HC.HamperStripeCard> stripePaymentCards) {
				data = stripePaymentCards;
			}

			private class PaymentClickListener : Java.Lang.Object, View.IOnClickListener {
				Activity activity;
				HC.HamperStripeCard stripeCard;

				public PaymentClickListener(Activity activity, HC.HamperStripeCard card) {
					this.activity = activity;
					stripeCard = card;
				}

				public void OnClick (View v)
				{
					// The card is serialized to JSON and sent with "newPayment" false.
					// AddPaymentActivity deserializes it and opens in its read-only options mode.
					var intent = new Intent (activity, typeof(AddPaymentActivity));
					var stripeJson = JsonConverter.JsonHelper.ConvertObjectToJson<HC.HamperStripeCard> (stripeCard);
					intent.PutExtra ("stripeCard", stripeJson);
					intent.PutExtra ("newPayment", false);
					activity.StartActivity (intent);
				}
			}
		}

		/// <summary>
		/// Derives from Java.Lang.Object so it can be stored in View.Tag.
		/// </summary>
		public class Holder : Java.Lang.Object {
			TextView cardNumber;
			ImageView cardImage;

			Activity activity;

			public void Initialize(Activity activity, View view) {
				this.activity = activity;

				cardNumber = view.FindViewById<TextView>(Resource.Id.tvCardNumber);
				cardImage = view.FindViewById<ImageView> (Resource.Id.ivCreditCardType);
			}

			public void Bind(string cardNum, string brand) {
				cardNumber.Text = cardNum;				
				// The icon comes from PaymentHelper's brand mapping.
				cardImage.SetImageResource (PaymentHelper.GetPaymenMethodImageId(brand));
			}
		}
	}
}
