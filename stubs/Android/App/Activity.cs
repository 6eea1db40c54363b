// Stand-in for the Android platform's Android.App: activities and the application object with
// their lifecycle (driven by AndroidRuntime), and the attributes that describe them in the
// manifest. Only what the app calls.
using System;
using System.Threading;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;

namespace Android.App
{
    public enum Result { Canceled = 0, Ok = -1, FirstUser = 1 }

    /// <summary>One screen. AndroidRuntime creates it, sets Intent, and runs OnCreate, OnResume, OnPause and OnDestroy.</summary>
    public class Activity : ContextThemeWrapper
    {
        FragmentManager fragmentManager;
        LayoutInflater inflater;
        internal Activity caller;
        internal int requestCode = -1;
        internal Fragment resultFragment;
        internal Result resultCode = Result.Canceled;
        internal Intent resultData;
        internal bool resumed;

        public Activity() { }

        /// <summary>The root of the view tree given to SetContentView (null before).</summary>
        public View ContentView { get; private set; }
        public FragmentManager FragmentManager => fragmentManager ??= new FragmentManager(this);
        public virtual Intent Intent { get; set; }
        public bool IsFinishing { get; private set; }
        public bool IsDestroyed { get; private set; }
        public bool IsResumed => resumed;
        public LayoutInflater LayoutInflater => inflater ??= new LayoutInflater(this);
        public string Title { get; set; }

        public T FindViewById<T>(int id) where T : View => ContentView?.FindViewById<T>(id);

        public virtual void SetContentView(int layoutResID) => SetContentView(LayoutInflater.Inflate(layoutResID, null));
        public virtual void SetContentView(View view) => ContentView = view;

        /// <summary>Closes the screen once the current work is done; the one below resumes and gets any result.</summary>
        public virtual void Finish()
        {
            if (IsFinishing) return;
            IsFinishing = true;
            AndroidRuntime.Post(() => AndroidRuntime.FinishNow(this));
        }

        public virtual void OnBackPressed() => Finish();
        public virtual bool OnOptionsItemSelected(IMenuItem item) => false;

        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnRestoreInstanceState(Bundle savedInstanceState) { }
        protected virtual void OnResume() { }
        protected virtual void OnPause() { }
        protected virtual void OnDestroy() { }
        protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data) { }

        /// <summary>Posts to the UI thread's SynchronizationContext when there is one; otherwise runs at once.</summary>
        public void RunOnUiThread(Action action)
        {
            // Android's runOnUiThread runs the action at once when it is called on the UI thread;
            // this stub instead posts it whenever a context exists, so even a call made on the UI
            // thread runs later.
            var ui = SynchronizationContext.Current ?? AndroidRuntime.UiContext;
            if (ui != null) ui.Post(_ => action(), null); else action();
        }

        public void SetResult(Result resultCode) => SetResult(resultCode, null);
        public void SetResult(Result resultCode, Intent data) { this.resultCode = resultCode; resultData = data; }

        public override void StartActivity(Intent intent) => StartActivityForResult(intent, -1);
        public virtual void StartActivityForResult(Intent intent, int requestCode) => AndroidRuntime.Launch(intent, this, requestCode, null);

        internal void PerformCreate(Bundle state) => OnCreate(state);

        internal void PerformResume()
        {
            if (resumed || IsDestroyed) return;
            resumed = true;
            OnResume();
            fragmentManager?.DispatchResume();
        }

        internal void PerformPause()
        {
            if (!resumed) return;
            resumed = false;
            fragmentManager?.DispatchPause();
            OnPause();
        }

        internal void PerformDestroy()
        {
            if (IsDestroyed) return;
            IsFinishing = true;
            fragmentManager?.DispatchDestroy();
            OnDestroy();
            IsDestroyed = true;
        }

        internal void PerformActivityResult(int requestCode, Result resultCode, Intent data) => OnActivityResult(requestCode, resultCode, data);
    }

    public class Application : ContextWrapper
    {
        public Application() { }
        /// <summary>
        /// Both arguments are ignored in this stub; in Xamarin.Android this constructor hands the
        /// handle and its ownership to the Java object base.
        /// </summary>
        protected Application(IntPtr javaReference, JniHandleOwnership transfer) { }

        /// <summary>The running application object.</summary>
        public static Context Context => AndroidRuntime.Application;

        public virtual void OnCreate() { }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public bool MainLauncher { get; set; }
        public ScreenOrientation ScreenOrientation { get; set; }
        public string Theme { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Assembly)]
    public sealed class ApplicationAttribute : Attribute
    {
        public bool Debuggable { get; set; }
        public string Theme { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class MetaDataAttribute : Attribute
    {
        public MetaDataAttribute(string name) { Name = name; }
        public string Name { get; }
        public string Value { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions) { Actions = actions; }
        public string[] Actions { get; }
        public string[] Categories { get; set; }
        public string DataHost { get; set; }
        public string DataScheme { get; set; }
    }
}
