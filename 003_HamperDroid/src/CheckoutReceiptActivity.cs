/*
 * Checkout screen that shows a promo card, a payment card and a price breakdown, all read from the
 * shared view models, and then schedules the order. UpdateUI redraws all three cards from
 * view-model state. OnResume calls it once straight away and again after branch credits are
 * fetched asynchronously. The promo button moves through three states: Enter shows the code field,
 * Apply submits the typed code, and Remove drops an applied promo and fetches credits again.
 * Applying a promo sets the branch credit amount to zero. Scheduling shows a progress dialog,
 * which each schedule callback dismisses.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Content.Res;

using Hamper.Shared.Controller;
using Hamper.Shared.UIHelpers;
using static Android.Widget.AdapterView;

namespace Hamper.Droid
{
    [Activity(Label = "CheckoutReceiptActivity", ScreenOrientation = ScreenOrientation.Portrait, Theme = "@style/MyTheme")]
    public class CheckoutReceiptActivity : HamperBaseActivity
    {
        TextView tvPromoTitle, tvPromoDisplay, tvGarmentCount, tvSubtotal, tvFee, tvDiscount, tvTax, tvTotal, tvPaymentCardNumber;
        EditText etPromoField;
        Button btnPromo, btnCheckOut, btnAddPayment;
        ImageView paymentCardImage;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activity_checkout_receipt);

            tvPromoTitle = FindViewById<TextView>(Resource.Id.checkout_receipt_promo_title);
            tvPromoDisplay = FindViewById<TextView>(Resource.Id.checkout_receipt_promo_display);
            etPromoField = FindViewById<EditText>(Resource.Id.checkout_receipt_promo_field);
            btnPromo = FindViewById<Button>(Resource.Id.checkout_receipt_promo_button);
            // The field starts hidden because ValidateOrRemoveCode reads its visibility to choose
            // between showing the field and submitting its text.
            etPromoField.Visibility = ViewStates.Invisible;

            tvPaymentCardNumber = FindViewById<TextView>(Resource.Id.checkout_receipt_payment_title);
            paymentCardImage = FindViewById<ImageView>(Resource.Id.checkout_receipt_payment_image);
            btnAddPayment = FindViewById<Button>(Resource.Id.checkout_receipt_payment_button);

            tvGarmentCount = FindViewById<TextView>(Resource.Id.garment_count);
            tvSubtotal = FindViewById<TextView>(Resource.Id.subtotal);
            tvFee =FindViewById<TextView>(Resource.Id.tv_fee);
            tvDiscount = FindViewById<TextView>(Resource.Id.receipt_tv_discount);
            tvTax = FindViewById<TextView>(Resource.Id.receipt_tv_tax);
            tvTotal = FindViewById<TextView>(Resource.Id.receipt_tv_total);
            btnCheckOut = FindViewById<Button>(Resource.Id.btn_complete_checkout);

            btnCheckOut.Click += CompleteOrder;
            btnPromo.Click += ValidateOrRemoveCode;
            btnAddPayment.Click += ShowAddPaymentActivity;
        }

        protected override void OnResume()
        {
            base.OnResume();

            // This runs on every resume, including the return from AddPaymentActivity, so a newly
            // added card appears. The UI is drawn at once with current values (below), then
            // redrawn when the credit amount arrives.
            vmController.branchViewModel.GetBranchCredits(() =>
            {
                vmController.scheduleOrderViewModel.setBranchCreditAmount(vmController.branchViewModel.getBranchCreditAmount());

                // The success dialog appears only when the schedule view model reports that it is
                // using branch credit after the amount is set.
                if (vmController.scheduleOrderViewModel.isUsingBranchCredit())
                {
                    errorDialog.ShowSuccessDialog(this, "Your credits have been applied");
                }
                UpdateUI(false);
            });

            UpdateUI(false);
        }

        /// <summary>
        /// There are three cases, tested in order. If a promo is applied, it is removed and credits
        /// are reloaded. If the field is hidden, it is shown for editing. Otherwise the typed code
        /// is submitted with the customer id.
        /// </summary>
        private void ValidateOrRemoveCode(object sender, EventArgs e)
        {
            if (vmController.scheduleOrderViewModel.didApplyPromo())
            {
                // A removed promo no longer blocks credit, so credits are fetched again and
                // applied before the redraw.
                vmController.scheduleOrderViewModel.removeAppliedPromo();

                vmController.branchViewModel.GetBranchCredits(() =>
                {
                    vmController.scheduleOrderViewModel.setBranchCreditAmount(vmController.branchViewModel.getBranchCreditAmount());
                    UpdateUI(false);
                });
            }
            else if (etPromoField.Visibility == ViewStates.Invisible)
            {
                PopulatePromoCard(true);
            }
            else
            {
                vmController.scheduleOrderViewModel.ApplyPromoCode(vmController.customerViewModel.getCustomerId(), etPromoField.Text, OnPromoAppliedSuccessCallback, OnPromoAppliedErrorCallback);
            }
        }

        /// <summary>
        /// isEditingPromo only matters when no promo is applied, because an applied promo always
        /// wins in PopulatePromoCard.
        /// </summary>
        private void UpdateUI(bool isEditingPromo)
        {
            PopulatePromoCard(isEditingPromo);
            PopulatePaymentCard();
            UpdateSubtotalTaxTotal();
        }

        private void PopulatePromoCard(bool isEditingPromo)
        { 
            if (vmController.scheduleOrderViewModel.didApplyPromo())
            {
                btnPromo.Text = "Remove";
                tvPromoDisplay.Text = vmController.scheduleOrderViewModel.getAppliedPromoString();

                etPromoField.Visibility = ViewStates.Invisible;
                tvPromoDisplay.Visibility = ViewStates.Visible;
            }
            else if (!isEditingPromo)
            {
                btnPromo.Text = "Enter";

                etPromoField.Text = "";
                etPromoField.Visibility = ViewStates.Invisible;
                tvPromoDisplay.Text = "";
                tvPromoDisplay.Visibility = ViewStates.Visible;
            }
            else
            {
                // The edit state clears the field each time it is entered, so an earlier attempt
                // is not shown again.
                btnPromo.Text = "Apply";
                etPromoField.Text = "";
                etPromoField.Visibility = ViewStates.Visible;
                tvPromoDisplay.Text = "";
                tvPromoDisplay.Visibility = ViewStates.Invisible;
            }
        }

        private void PopulatePaymentCard()
        {
            // The card shows the default source text and a brand image when any card is on file.
            // Otherwise only the add button is visible.
            if (vmController.paymentViewModel.hasCardsOnFile())
            {
                tvPaymentCardNumber.Visibility = ViewStates.Visible;
                btnAddPayment.Visibility = ViewStates.Invisible;
                tvPaymentCardNumber.Text = vmController.paymentViewModel.getDefaultSourceAsString(includeDefault: false);
                paymentCardImage.Visibility = ViewStates.Visible;
                // The image resource id comes from the default card's brand string.
                paymentCardImage.SetImageResource(PaymentHelper.GetPaymenMethodImageId(vmController.paymentViewModel.getDefaultBrandAsString()));
            }
            else
            {
                tvPaymentCardNumber.Visibility = ViewStates.Invisible;
                paymentCardImage.Visibility = ViewStates.Invisible;
                btnAddPayment.Visibility = ViewStates.Visible;
            }
        }

        private void ShowAddPaymentActivity(object sender, EventArgs eventArgs)
        {
            Intent intent = new Intent(ApplicationContext, typeof(AddPaymentActivity));
            StartActivity(intent);
        }

        /// <summary>
        /// Scheduling is blocked only when there are no cards on file; whatever source is the
        /// default is then used.
        /// </summary>
        private void CompleteOrder(object sender, EventArgs e)
        {
            if (!vmController.paymentViewModel.hasCardsOnFile())
            {
                errorDialog.ShowErrorDialog(this, "Please select a payment method");
            }
            else
            {
                ShowProgressDialog("Scheduling order...");
                vmController.scheduleOrderViewModel.ScheduleNewOrder(OnScheduleNewOrderSuccessCallback, OnScheduleNewOrderErrorCallback);
            }
        }

        private void UpdateSubtotalTaxTotal()
        {
            tvGarmentCount.Text = vmController.scheduleOrderViewModel.getGarmentCount().ToString();
            // The custom format puts a literal dollar sign before two decimal places, so 12.5
            // shows as "$12.50".
            tvSubtotal.Text = System.String.Format("{0:$0.00}", vmController.scheduleOrderViewModel.getSubtotal());
            tvFee.Text = System.String.Format("{0:$0.00}", vmController.scheduleOrderViewModel.getDeliveryFee());
            // The discount is worked out from the delivery fee and negated for display. With one
            // format section the sign comes first, so a 2.50 discount shows as "-$2.50".
            tvDiscount.Text = System.String.Format("{0:$0.00}", vmController.scheduleOrderViewModel.getPromoDiscountAmount(vmController.scheduleOrderViewModel.getDeliveryFee()) * -1);
            tvTax.Text = System.String.Format("{0:$0.00}", vmController.scheduleOrderViewModel.getTax());
            tvTotal.Text = System.String.Format("{0:$0.00}", vmController.scheduleOrderViewModel.getOrderTotal());
        }

        protected void OnScheduleNewOrderSuccessCallback()
        {
            vmController.orderViewModel.markCurrentOrdersAsDirty();

            Intent i = new Intent(ApplicationContext, typeof(HomeDrawerActivity));
            // NewTask with ClearTop returns to an existing HomeDrawerActivity and clears the
            // activities above it, this checkout included.
            i.SetFlags(ActivityFlags.NewTask | ActivityFlags.ClearTop);
            StartActivity(i);
            errorDialog.ShowToast("Your order has been successfully scheduled");

            // The progress dialog from CompleteOrder is dismissed only after navigation and the
            // toast.
            DismissProgressDialog();
        }

        protected void OnScheduleNewOrderErrorCallback(string errorMessage)
        {
            DismissProgressDialog();
            errorDialog.ShowErrorDialog(this, errorMessage);
        }

        protected void OnPromoAppliedSuccessCallback()
        {
            // Promo and branch credit are not combined here: applying a promo sets the credit
            // amount to zero, and ValidateOrRemoveCode restores it when the promo is removed.
            vmController.scheduleOrderViewModel.setBranchCreditAmount(0);
            errorDialog.ShowSuccessDialog(this, "Your promo has been applied");
            UpdateUI(false);
        }

        /// <summary>
        /// Only the title is shown and the detail is ignored. The card then goes back to the Enter
        /// state, which clears the typed code.
        /// </summary>
        protected void OnPromoAppliedErrorCallback(string errorMessageTitle, string errorMessageDetail)
        {
            DismissProgressDialog();
            errorDialog.ShowErrorDialog(this, errorMessageTitle);
            PopulatePromoCard(false);
        }
    }
}
