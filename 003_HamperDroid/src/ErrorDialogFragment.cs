/*
 * Builds a custom error dialog that shows a title and a message above either one OK button or an
 * OK/Cancel pair. Callers pass the text, and optionally the two-button choice, through a
 * constructor. OnCreate sets the style first, then OnCreateDialog inflates the layout, fills in
 * the text, picks the button row and wires the clicks. Either OK button raises its own event and
 * then dismisses the dialog, while Cancel only dismisses it.
 */
using System;
using Android.App;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Preferences;
using Android.Views;
using Android.Widget;

namespace Hamper.Droid
{
    public class ErrorDialogFragment : DialogFragment
    {
        private TextView tvTitle, tvMessage;
        private Button btnOk, btnCancelFrame, btnOkFrame;
        private string title, message;
        /// <summary>
        /// When true, OnCreateDialog calls ShowTwoButtonFrame so the OK/Cancel pair replaces the
        /// single OK button.
        /// </summary>
        private bool show2BtnFrame;
        private LinearLayout twoButtonLayout, oneButtonLayout;

        private LinearLayout mainLayout;

        /// <summary>
        /// Raised only by the single OK button. OkFrameClicked is raised only by the OK button of
        /// the two-button row, and Cancel raises neither.
        /// </summary>
        public event EventHandler OkClicked;
        public event EventHandler OkFrameClicked;

        /// <summary>
        /// The system recreates the fragment through this constructor. Title and message live only
        /// in fields, not Arguments, so the recreated dialog shows neither.
        /// </summary>
        public ErrorDialogFragment()
        {
        }

        public ErrorDialogFragment(string title, string message)
        {
            this.title = title;
            this.message = message;
        }

        public ErrorDialogFragment(string title, string message, bool show2BtnFrame)
        {
            this.title = title;
            this.message = message;
            this.show2BtnFrame = show2BtnFrame;
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // OnCreate runs before OnCreateDialog, so this style is already set when the dialog is
            // built.
            SetStyle(DialogFragmentStyle.NoTitle, Resource.Style.CenterDialogStyle);
        }

        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            AlertDialog.Builder alert = new AlertDialog.Builder(Activity);
            var inflater = Activity.LayoutInflater;
            // The view is inflated without a parent because SetView below hands it to the
            // AlertDialog.
            View view = inflater.Inflate(Resource.Layout.ErrorDialog, null);

            if (view != null)
            {
                tvTitle = view.FindViewById<TextView>(Resource.Id.tv_title);
                tvMessage = view.FindViewById<TextView>(Resource.Id.tv_content);
                btnOk = view.FindViewById<Button>(Resource.Id.ok_btn);
                btnOkFrame = view.FindViewById<Button>(Resource.Id.ok_btn_frame);
                btnCancelFrame = view.FindViewById<Button>(Resource.Id.cancel_btn_frame);
                oneButtonLayout = view.FindViewById<LinearLayout>(Resource.Id.layout_one_btn);
                twoButtonLayout = view.FindViewById<LinearLayout>(Resource.Id.layout_two_btn);
                mainLayout = view.FindViewById<LinearLayout>(Resource.Id.main_layout);

                // On API 19 and lower the main layout is given a solid white background. On later
                // versions the background from the layout resource is left as it is.
                if (Build.VERSION.SdkInt <= BuildVersionCodes.Kitkat)
                {
                    mainLayout.Background = new ColorDrawable(Color.White);
                }

                // The dialog starts with the two-button row hidden, so the single OK button shows
                // unless show2BtnFrame switches the rows.
                twoButtonLayout.Visibility = ViewStates.Gone;
                alert.SetView(view);

                tvTitle.Text = title;
                tvMessage.Text = message;

                // When LineCount reports one line or fewer, the message is centered. Longer
                // messages keep the layout's gravity.
                if (tvMessage.LineCount <= 1)
                    tvMessage.Gravity = GravityFlags.Center;

                if (show2BtnFrame)
                    ShowTwoButtonFrame();
                
                // The event is raised before Dismiss, so subscribers run before the dialog closes.
                btnOk.Click += (a, b) =>
                { 
                    OkButtonClicked();
                    Dismiss();
                };

                btnOkFrame.Click += (a, b) =>
                {
                    OkFrameButtonClicked();
                    Dismiss();
                };

                btnCancelFrame.Click += (a, b) =>
                {
                    Dismiss();
                };
            }

            var dialog = alert.Create();
            // Without a title feature and with a transparent window background, only the inflated
            // layout is drawn.
            dialog.Window.RequestFeature(WindowFeatures.NoTitle);
            dialog.Window.SetBackgroundDrawable(new ColorDrawable(Color.Transparent));

            return dialog;

        }

        /// <summary>
        /// This uses the layout fields that OnCreateDialog assigns, so calling it before
        /// OnCreateDialog throws a NullReferenceException.
        /// </summary>
        public void ShowTwoButtonFrame()
        {
            twoButtonLayout.Visibility = ViewStates.Visible;
            oneButtonLayout.Visibility = ViewStates.Gone;
        }

        /// <summary>
        /// With no subscribers, the null check makes a click do nothing beyond Dismiss.
        /// </summary>
        private void OkButtonClicked()
        {
            if (OkClicked != null)
            {
                OkClicked(this, EventArgs.Empty);
            }
        }

        private void OkFrameButtonClicked()
        {
            if (OkFrameClicked != null)
            {
                OkFrameClicked(this, EventArgs.Empty);
            }
        }
    }
}
