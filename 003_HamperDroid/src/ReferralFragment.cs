/*
 * Shows the user's referral link and credit balance, and lets the user copy or share the referral
 * message. OnCreate asks the branch view model for the credits and the link. Each answer redraws
 * the two labels through UpdateReferralUI, which OnResume also calls. Copying and sharing both
 * read the share message from the view model at click time.
 */
using System;

using Android.App;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Content;
using Com.Stripe.Android.View;
using Android.Text;

namespace Hamper.Droid
{
    public class ReferralFragment : BaseFragment
    {
        LinearLayout branchReferralAliasContainer;
        TextView branchReferralAliasTextView;
        TextView hamperCreditsTextView;
        Button shareButton;
        ImageButton branchReferralAliasShareButton;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Both requests refresh the labels when they finish. A cached answer comes before
            // OnCreateView has set the views; OnResume then shows it.
            vmController.branchViewModel.GetBranchCredits(() =>
            {
                UpdateReferralUI();
            });

            vmController.branchViewModel.GetBranchReferralLink(vmController.customerViewModel.getBranchCustomerInfo(), () =>
            {
                UpdateReferralUI();
            });
        }

        public override void OnResume()
        {
            base.OnResume();
            UpdateReferralUI();
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.referral_layout, container, false);
            branchReferralAliasContainer = view.FindViewById<LinearLayout>(Resource.Id.branchReferralAliasContainer);
            branchReferralAliasTextView = view.FindViewById<TextView>(Resource.Id.branchReferralAliasTextView);
            branchReferralAliasShareButton = view.FindViewById<ImageButton>(Resource.Id.branchReferralAliasShareButton);
            hamperCreditsTextView = view.FindViewById<TextView>(Resource.Id.hamperCreditsTextView);
            shareButton = view.FindViewById<Button>(Resource.Id.shareButton);
            // Tapping either the alias row or its small share icon copies to the clipboard rather
            // than opening a share sheet.
            branchReferralAliasContainer.Click += CopyBranchLink;
            branchReferralAliasShareButton.Click += CopyBranchLink;
            shareButton.Click += ShareButton;
            return view;

        }

        void CopyBranchLink(object sender, EventArgs e)
        {
            // The confirmation appears before the clipboard is written.
            errorDialog.ShowSuccessDialog(Activity, "Copied to clipboard");
            var clipboard = (Android.Content.ClipboardManager)Context.GetSystemService(Context.ClipboardService);
            // The clipboard gets the full share message, not the link text shown in the label.
            clipboard.Text = vmController.branchViewModel.getBranchShareMessage();
        }

        void UpdateReferralUI()
        {
            // The views exist only after OnCreateView, so callbacks that arrive earlier are
            // skipped here.
            if (branchReferralAliasTextView == null)
                return;
            branchReferralAliasTextView.Text = vmController.branchViewModel.getBranchReferralLinkForUI();
            // Appends a fixed ".00", so a credit amount of 25 shows as $25.00.
            hamperCreditsTextView.Text = "$" + vmController.branchViewModel.getBranchCreditAmount() + ".00";
        }

        void ShareButton(object sender, EventArgs eventArgs)
        {
            var sendIntent = new Intent();
            sendIntent.SetAction(Intent.ActionSend);
            sendIntent.PutExtra(Intent.ExtraText, vmController.branchViewModel.getBranchShareMessage());
            sendIntent.SetType("text/plain");
            // Sent without a chooser, so the system picks or asks for the app that handles plain
            // text.
            StartActivity(sendIntent);
        }
    }
}
