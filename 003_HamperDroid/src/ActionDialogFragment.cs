/*
 * Shows a bottom-aligned dialog with a title, a subtitle, one list button per action string and a
 * closing button, and reports which action was chosen. OnCreateDialog builds the view and hands
 * the actions and the public ActionSelectedClicked handler to the nested list adapter. The adapter
 * gives each row a click listener. That listener raises the chosen action and then asks the
 * fragment to dismiss. The handler has to be set before the dialog is created, because its value
 * is copied into the adapter at that point.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidView = Android.Views;
using AndroidGraphics = Android.Graphics;


namespace Hamper.Droid
{
    public class ActionDialogFragment : BaseDialogFragment
    {
        Button btnAction;
        TextView tvTitle, tvSubtitle;
        ListView lvAction;
        LinearLayout mainLayout;
        string title;
        string subtitle;
        string buttonText;
        List<string> actions;
        /// <summary>
        /// Read once in OnCreateDialog. A value assigned afterwards reaches no adapter that is
        /// already built, and a null value at that moment subscribes nothing.
        /// </summary>
        public EventHandler<string> ActionSelectedClicked;
        /// <summary>
        /// The system recreates the fragment through this constructor. The texts, actions and
        /// handler live only in fields, so the recreated dialog lists no actions.
        /// </summary>
        public ActionDialogFragment() : this(null, null, null, new List<string>())
        {
        }

        public ActionDialogFragment(string title, string subtitle, string buttonText, List<string> actions)
        {
            this.title = title;
            this.subtitle = subtitle;
            this.buttonText = buttonText;
            this.actions = actions;

        }

        /// <summary>
        /// Builds a fresh fragment from the same texts and the same list object. The
        /// ActionSelectedClicked handler is not carried over, so the caller must set it again.
        /// </summary>
        public BaseDialogFragment NewInstance()
        {
            return new ActionDialogFragment(title, subtitle, buttonText, actions);
        }

        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            var builder = new AlertDialog.Builder(Activity);
            var inflater = Activity.LayoutInflater;
            var view = inflater.Inflate(Resource.Layout.fragment_action_dialog, null);
            if (view != null)
            {
                btnAction = view.FindViewById<Button>(Resource.Id.btnAction);
                lvAction = view.FindViewById<ListView>(Resource.Id.lvActions);
                mainLayout = view.FindViewById<LinearLayout>(Resource.Id.dialogMainLayout);
                tvTitle = view.FindViewById<TextView>(Resource.Id.tvTitle);
                tvSubtitle = view.FindViewById<TextView>(Resource.Id.tvSubtitle);
                // On KitKat and older the layout gets an opaque white background. Newer versions
                // keep whatever background the layout itself defines.
                if (Android.OS.Build.VERSION.SdkInt <= BuildVersionCodes.Kitkat)
                {
                    mainLayout.Background = new ColorDrawable(Android.Graphics.Color.White);
                }
                builder.SetView(view);
            }
            tvTitle.Text = title;
            tvSubtitle.Text = subtitle;
            btnAction.Text = buttonText;
            var dia = builder.Create();
            // The bottom button only closes the dialog and reports no action.
            btnAction.Click += (a,c) => Dismiss();
            dia.Window.SetGravity(GravityFlags.Bottom);
            dia.Window.RequestFeature(WindowFeatures.NoTitle);
            // A transparent window background lets only the inflated layout's own background show.
            dia.Window.SetBackgroundDrawable(new ColorDrawable(AndroidGraphics.Color.Transparent));
            var adapter = new ActionListAdapter(Activity, actions);
            // Subscribes the delegate the field holds right now, not the field itself.
            adapter.ActionSelectedClicked += ActionSelectedClicked;
            // Rows dismiss the dialog through this after their action has been reported.
            adapter.CancelDialogClicked += (sender, e) => Dismiss();
            lvAction.Adapter = adapter;
            return dia;
        }

        public class ActionListAdapter : BaseAdapter<string>
        {
            Activity activity;
            public event EventHandler<string> ActionSelectedClicked;
            public event EventHandler CancelDialogClicked;
            List<string> data;

            public ActionListAdapter(Activity activity, List<string> data)
            {
                this.activity = activity;
                this.data = data;
            }
            public override string this[int position] => data[position];

            public override int Count => data.Count();

            /// <summary>
            /// Every row reports id 0, so rows are told apart by position only.
            /// </summary>
            public override long GetItemId(int position)
            {
                return 0;
            }
            public override View GetView(int position, View convertView, ViewGroup parent)
            {
                // A reused row keeps its inflated layout, and only the text and the listener are
                // replaced below.
                if (convertView == null)
                {
                    convertView = activity.LayoutInflater.Inflate(Resource.Layout.list_dialog_action, null);
                }
                string action = data[position];
                Button actionButton = convertView.FindViewById<Button>(Resource.Id.listBtnAction);
                actionButton.Text = action;
                // A new listener is made on each binding and replaces the previous one on a reused
                // button. The one-second click guard therefore restarts whenever a row is rebound.
                var buttonClickListener = new ActionDialogFragment.ActionListAdapter.ButtonClickListener(action);
                buttonClickListener.ActionSelected += ActionSelectedClicked;
                buttonClickListener.CancelDialog += CancelDialogClicked;
                actionButton.SetOnClickListener(buttonClickListener);
                return convertView;
            }
            class ButtonClickListener : Java.Lang.Object, AndroidView.View.IOnClickListener
            {
                public event EventHandler<string> ActionSelected;
                public event EventHandler CancelDialog;
                long mLastClickTime = 0;
                readonly string actionName;
                public ButtonClickListener(string action)
                {
                    actionName = action;
                }
                public void OnClick(AndroidView.View v)
                {
                    // Ignores a click that comes less than 1000 ms after the last accepted one. If
                    // a click is accepted at 5000, one at 5600 (600 ms later) is dropped without
                    // moving the mark, and one at 6200 (1200 ms later) goes through.
                    if (global::Android.OS.SystemClock.ElapsedRealtime() - mLastClickTime < 1000) return;
                    mLastClickTime = Android.OS.SystemClock.ElapsedRealtime();
                    // The action is reported before the cancel event, so the selection handler
                    // runs while the dialog is still showing.
                    ActionSelected?.Invoke(this, actionName);
                    CancelDialog?.Invoke(this, System.EventArgs.Empty);
                }
            }

        }

        /// <summary>
        /// Both of these overrides only defer to the base class, because the dialog's content comes
        /// from OnCreateDialog.
        /// </summary>
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        public override Android.Views.View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return base.OnCreateView(inflater, container, savedInstanceState);
        }
    }
}
