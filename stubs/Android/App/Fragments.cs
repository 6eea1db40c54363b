// Stand-in for the Android platform's fragments (Android.App.Fragment, ListFragment,
// DialogFragment, FragmentManager, FragmentTransaction) and dialogs (Dialog, AlertDialog,
// ProgressDialog). A committed transaction runs on the UI thread after the current work, as on
// Android: Add/Replace run OnCreate, OnCreateView (the view goes into the container),
// OnActivityCreated and, on a resumed activity, OnResume. Only what the app calls.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.Res;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace Android.App
{
    public enum PopBackStackFlags { None = 0, Inclusive = 1 }
    public enum DialogFragmentStyle { Normal = 0, NoTitle = 1 }

    public class Fragment : Java.Lang.Object
    {
        internal bool resumed;

        public Fragment() { }

        public Activity Activity { get; internal set; }
        public Bundle Arguments { get; set; }
        public Context Context => Activity;
        public FragmentManager FragmentManager { get; internal set; }
        public Resources Resources => Activity?.Resources;
        /// <summary>The view OnCreateView returned.</summary>
        public View View { get; internal set; }
        /// <summary>The id of the container the fragment was added to (0 for none).</summary>
        public int Id { get; internal set; }
        public string Tag { get; internal set; }
        public bool IsAdded { get; internal set; }
        public bool IsResumed => resumed;

        public virtual void OnCreate(Bundle savedInstanceState) { }
        public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => null;
        public virtual void OnActivityCreated(Bundle savedInstanceState) { }
        public virtual void OnResume() { }
        public virtual void OnPause() { }
        public virtual void OnDestroy() { }
        public virtual void OnActivityResult(int requestCode, Result resultCode, Intent data) { }

        public void StartActivity(Intent intent) => Activity.StartActivity(intent);
        /// <summary>The result comes back to this fragment's OnActivityResult.</summary>
        public void StartActivityForResult(Intent intent, int requestCode) => AndroidRuntime.Launch(intent, Activity, requestCode, this);

        internal virtual void PerformAdd(ViewGroup container)
        {
            OnCreate(null);
            View = OnCreateView(Activity.LayoutInflater, container, null);
            if (View != null && container != null) container.AddView(View);
            OnActivityCreated(null);
        }

        internal void PerformResume() { if (resumed) return; resumed = true; OnResume(); }
        internal void PerformPause() { if (!resumed) return; resumed = false; OnPause(); }

        internal virtual void PerformRemove()
        {
            PerformPause();
            View?.Parent?.RemoveView(View);
            OnDestroy();
            IsAdded = false;
        }
    }

    public class ListFragment : Fragment
    {
        ListView list;
        IListAdapter adapter;

        public IListAdapter ListAdapter
        {
            get => adapter;
            set { adapter = value; if (list != null) list.Adapter = value; }
        }

        public ListView ListView => list;

        /// <summary>A ListView whose item clicks come to OnListItemClick.</summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Android's ListFragment puts the list inside a layout that also holds a progress
            // indicator and an empty-text view, but this stub returns the bare ListView, so no
            // empty view or progress indicator is ever shown.
            list = new ListView(Activity) { Id = Android.Resource.Id.List, Adapter = adapter };
            list.ItemClick += (s, e) => OnListItemClick(list, e.View, e.Position, e.Id);
            return list;
        }

        public virtual void OnListItemClick(ListView l, View v, int position, long id) { }
    }

    /// <summary>A fragment shown as a dialog: Show runs OnCreate, OnCreateDialog, OnCreateView (its view becomes the dialog's content), OnActivityCreated, then shows the dialog.</summary>
    public class DialogFragment : Fragment
    {
        bool dismissed;

        public DialogFragment() { }

        public Dialog Dialog { get; private set; }
        public DialogFragmentStyle Style { get; private set; }
        public int Theme { get; private set; }

        /// <summary>
        /// The style is only stored, since OnCreateDialog here passes on just the theme. Android's
        /// DialogFragment requests a window without a title for NoTitle and chooses a default theme
        /// when the theme is 0, and this stub does neither.
        /// </summary>
        public virtual void SetStyle(DialogFragmentStyle style, int theme) { Style = style; Theme = theme; }
        public virtual Dialog OnCreateDialog(Bundle savedInstanceState) => new Dialog(Activity, Theme);

        public virtual int Show(FragmentTransaction transaction, string tag) => transaction.Add(this, tag).Commit();
        /// <summary>
        /// Android's DialogFragment.show(FragmentManager, String) returns nothing, while this
        /// overload passes on the commit's number.
        /// </summary>
        public int Show(FragmentManager manager, string tag) => Show(manager.BeginTransaction(), tag);

        public virtual void Dismiss()
        {
            if (dismissed) return;
            dismissed = true;
            Dialog?.Dismiss();
            // The fragment comes off the manager at once, during Dismiss. Android's
            // DialogFragment.dismiss instead commits a remove transaction, so there the fragment
            // is removed after the current work.
            FragmentManager?.RemoveNow(this);
        }

        internal override void PerformAdd(ViewGroup container)
        {
            dismissed = false;
            OnCreate(null);
            Dialog = OnCreateDialog(null);
            var view = OnCreateView(Activity.LayoutInflater, null, null);
            if (view != null) { View = view; Dialog.SetContentView(view); }
            Dialog.dismissed = Dismiss;
            Dialog.Fragment = this;
            OnActivityCreated(null);
            Dialog.Show();
        }

        internal override void PerformRemove()
        {
            base.PerformRemove();
            dismissed = true;
            Dialog?.Dismiss();
        }
    }

    public class FragmentManager : Java.Lang.Object
    {
        readonly Activity activity;
        readonly List<Fragment> added = new List<Fragment>();

        internal FragmentManager(Activity activity) { this.activity = activity; }

        /// <summary>The fragments added, oldest first.</summary>
        public IReadOnlyList<Fragment> Fragments => added.ToArray();

        public virtual FragmentTransaction BeginTransaction() => new FragmentTransaction(this);

        /// <summary>Nothing calls AddToBackStack, so the back stack is always empty and there is nothing to pop.</summary>
        public virtual void PopBackStack(string name, PopBackStackFlags flags) { }

        internal void AddNow(int containerId, Fragment fragment, string tag)
        {
            if (activity.IsDestroyed) return;
            ViewGroup container = null;
            if (containerId != 0)
                container = activity.FindViewById<View>(containerId) as ViewGroup
                    ?? throw new InvalidOperationException("No view found for id " + AndroidRuntime.IdName(containerId) + " for fragment " + fragment.GetType().Name);
            fragment.Activity = activity;
            fragment.FragmentManager = this;
            fragment.Id = containerId;
            fragment.Tag = tag;
            fragment.IsAdded = true;
            added.Add(fragment);
            fragment.PerformAdd(container);
            if (activity.IsResumed && fragment.IsAdded) fragment.PerformResume();
        }

        internal void ReplaceNow(int containerId, Fragment fragment)
        {
            foreach (var old in added.Where(f => f.Id == containerId).ToList()) RemoveNow(old);
            AddNow(containerId, fragment, null);
        }

        internal void RemoveNow(Fragment fragment)
        {
            if (added.Remove(fragment)) fragment.PerformRemove();
        }

        internal void DispatchResume() { foreach (var f in added.ToList()) f.PerformResume(); }
        internal void DispatchPause() { foreach (var f in added.ToList()) f.PerformPause(); }
        internal void DispatchDestroy() { foreach (var f in added.AsEnumerable().Reverse().ToList()) RemoveNow(f); }
    }

    public class FragmentTransaction : Java.Lang.Object
    {
        static int commits;
        readonly FragmentManager manager;
        readonly List<Action> ops = new List<Action>();

        internal FragmentTransaction(FragmentManager manager) { this.manager = manager; }

        public virtual FragmentTransaction Add(int containerViewId, Fragment fragment) { ops.Add(() => manager.AddNow(containerViewId, fragment, null)); return this; }
        public virtual FragmentTransaction Add(Fragment fragment, string tag) { ops.Add(() => manager.AddNow(0, fragment, tag)); return this; }
        public virtual FragmentTransaction Replace(int containerViewId, Fragment fragment) { ops.Add(() => manager.ReplaceNow(containerViewId, fragment)); return this; }
        public virtual FragmentTransaction Remove(Fragment fragment) { ops.Add(() => manager.RemoveNow(fragment)); return this; }

        /// <summary>Runs the operations on the UI thread after the current work; returns the commit's number.</summary>
        public virtual int Commit()
        {
            var work = ops.ToArray();
            AndroidRuntime.Post(() => { foreach (var op in work) op(); });
            // The number counts every commit across all managers, starting at 1. Android's commit
            // returns a back stack entry id only after AddToBackStack and a negative number
            // otherwise, so callers here never see a negative value.
            return ++commits;
        }
    }

    /// <summary>A window over the activity. Show puts it on AndroidRuntime.Dialogs; Dismiss and Hide take it off.</summary>
    public class Dialog : Java.Lang.Object
    {
        internal Action dismissed;

        public Dialog(Context context) : this(context, 0) { }
        public Dialog(Context context, int theme) { Context = context; Theme = theme; }

        public Context Context { get; }
        public int Theme { get; }
        /// <summary>The DialogFragment that shows this dialog, if any.</summary>
        public DialogFragment Fragment { get; internal set; }
        public Window Window { get; } = new Window();
        public View ContentView { get; private set; }
        public bool IsShowing { get; private set; }
        public bool CanceledOnTouchOutside { get; private set; } = true;

        public virtual void SetContentView(View view) => ContentView = view;
        public T FindViewById<T>(int id) where T : View => ContentView?.FindViewById<T>(id);
        public virtual void SetCanceledOnTouchOutside(bool cancel) => CanceledOnTouchOutside = cancel;

        public virtual void Show()
        {
            if ((Context as Activity)?.IsDestroyed == true) return;
            IsShowing = true;
            AndroidRuntime.ShowDialog(this);
        }

        public virtual void Hide() { IsShowing = false; AndroidRuntime.HideDialog(this); }

        public virtual void Dismiss()
        {
            Hide();
            dismissed?.Invoke();
        }

        /// <summary>What Back does to a showing dialog.</summary>
        public virtual void Cancel() => Dismiss();
    }

    public class AlertDialog : Dialog
    {
        protected internal AlertDialog(Context context, int theme = 0) : base(context, theme) { }

        public string Message { get; private set; }
        public void SetMessage(string message) => Message = message;

        public class Builder : Java.Lang.Object
        {
            readonly Context context;
            View view;

            public Builder(Context context) { this.context = context; }

            public virtual Builder SetView(View view) { this.view = view; return this; }

            public virtual AlertDialog Create()
            {
                var dialog = new AlertDialog(context);
                if (view != null) dialog.SetContentView(view);
                return dialog;
            }
        }
    }

    public class ProgressDialog : AlertDialog
    {
        public ProgressDialog(Context context, int theme) : base(context, theme) { }

        public Drawable IndeterminateDrawable { get; private set; }
        public virtual void SetIndeterminateDrawable(Drawable d) => IndeterminateDrawable = d;
    }
}
