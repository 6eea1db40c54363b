// Stand-in for the Android platform's runtime: what the OS does for an app (starting the
// application object and the launcher activity, the activity stack, the main looper's queue, the
// window manager's dialogs and toasts) plus the hooks a console host uses to drive it. This class
// has no counterpart in the real SDK; it is the one place a host (or a test) talks to.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using Android.Content;
using Android.Runtime;
using Android.Support.Design.Widget;
using Android.Views;
using Android.Widget;

namespace Android.App
{
    /// <summary>
    /// Drives the stand-in phone. Start with Launch(); find views by id name with FindView; act with
    /// Click, Type, ClickItem, SelectMenuItem, SelectOptionsItem, FacebookLogin and Back; read
    /// TopActivity, TopDialog, LastToast or Screen(). Work the app posts (fragment transactions,
    /// activity starts and finishes) goes to UiContext when the host installed one (captured at
    /// start); otherwise it waits in an internal queue that Pump() runs, as every driving call here
    /// does before it returns.
    /// </summary>
    public static class AndroidRuntime
    {
        static readonly List<Activity> stack = new List<Activity>();
        static readonly List<Dialog> dialogs = new List<Dialog>();
        static readonly List<string> toasts = new List<string>();
        static readonly List<Intent> external = new List<Intent>();
        static Intent otherApp;
        static readonly Queue<Action> pending = new Queue<Action>();
        static string deviceDir, resourcesDir;
        static XElement manifest;

        /// <summary>The app's assembly (found through its ResourceDesigner attribute when not set).</summary>
        public static Assembly AppAssembly { get; set; }
        /// <summary>Folder for preferences and the account store: HAMPER_DEVICE_DIR, else TEMP/hamper-device.</summary>
        public static string DeviceDir
        {
            get => deviceDir ??= Environment.GetEnvironmentVariable("HAMPER_DEVICE_DIR") ?? Path.Combine(Path.GetTempPath(), "hamper-device");
            set => deviceDir = value;
        }
        /// <summary>The app's Resources folder (by default next to the program or the app assembly).</summary>
        public static string ResourcesDir
        {
            get => resourcesDir ??= new[] { AppContext.BaseDirectory, Path.GetDirectoryName(FindAppAssembly()?.Location ?? "") }
                .Select(d => Path.Combine(d ?? "", "Resources")).FirstOrDefault(Directory.Exists) ?? Path.Combine(AppContext.BaseDirectory, "Resources");
            set { resourcesDir = value; manifest = null; ResourceTable.Clear(); }
        }
        /// <summary>The UI thread's context; captured from SynchronizationContext.Current at start when not set.</summary>
        public static SynchronizationContext UiContext { get; set; }
        public static Application Application { get; private set; }
        /// <summary>The activity stack, bottom first.</summary>
        public static IReadOnlyList<Activity> Activities => stack.ToArray();
        public static Activity TopActivity => stack.LastOrDefault();
        /// <summary>Showing dialogs, oldest first.</summary>
        public static IReadOnlyList<Dialog> Dialogs => dialogs.ToArray();
        public static Dialog TopDialog => dialogs.LastOrDefault();
        public static IReadOnlyList<string> Toasts => toasts.ToArray();
        public static string LastToast => toasts.LastOrDefault();
        /// <summary>Intents no activity of the app handles (such as a share), which another app would get.</summary>
        public static IReadOnlyList<Intent> ExternalIntents => external.ToArray();
        public static ClipboardManager Clipboard { get; } = new ClipboardManager();
        /// <summary>The view that has focus (the last one typed into).</summary>
        public static View FocusedView { get; internal set; }

        public static string PackageName => (string)Manifest?.Attribute("package") ?? FindAppAssembly()?.GetName().Name ?? "app";
        public static string VersionName => (string)Manifest?.Attribute(LayoutInflater.AndroidNs + "versionName") ?? "1.0";

        static XElement Manifest
        {
            get
            {
                if (manifest != null) return manifest;
                var path = Path.Combine(Path.GetDirectoryName(ResourcesDir.TrimEnd(Path.DirectorySeparatorChar)) ?? "", "AndroidManifest.xml");
                return manifest = File.Exists(path) ? XDocument.Load(path).Root : null;
            }
        }

        /// <summary>Creates the [Application] class of the app and runs its OnCreate (once).</summary>
        public static Application StartApplication(Assembly app = null)
        {
            if (Application != null) return Application;
            if (app != null) AppAssembly = app;
            var asm = FindAppAssembly() ?? throw new InvalidOperationException("No app assembly: pass it, or set AndroidRuntime.AppAssembly");
            UiContext ??= SynchronizationContext.Current;
            var type = asm.GetTypes().FirstOrDefault(t => typeof(Application).IsAssignableFrom(t) && t.GetCustomAttribute<ApplicationAttribute>() != null) ?? typeof(Application);
            var ctor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new[] { typeof(IntPtr), typeof(JniHandleOwnership) }, null);
            Application = (Application)(ctor != null ? ctor.Invoke(new object[] { IntPtr.Zero, JniHandleOwnership.DoNotTransfer }) : Activator.CreateInstance(type, true));
            Application.OnCreate();
            return Application;
        }

        /// <summary>Starts the application and its MainLauncher activity, as tapping the app's icon does.</summary>
        public static Activity Launch(Assembly app = null)
        {
            StartApplication(app);
            var main = FindAppAssembly().GetTypes().FirstOrDefault(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true)
                ?? throw new InvalidOperationException("No activity has MainLauncher = true");
            Launch(new Intent(Intent.ActionMain) { Component = main }, null, -1, null);
            return Settle(TopActivity);
        }

        /// <summary>Starts an activity of the app by class name (as an intent from outside would).</summary>
        public static Activity StartActivity(string activityName)
        {
            StartApplication();
            var type = FindAppAssembly().GetTypes().FirstOrDefault(t => typeof(Activity).IsAssignableFrom(t) && (t.Name == activityName || t.FullName == activityName))
                ?? throw new ArgumentException("No activity " + activityName);
            Launch(new Intent { Component = type }, null, -1, null);
            return Settle(TopActivity);
        }

        /// <summary>Back: returns from the other app a share opened, else cancels the top dialog if one shows, else the top activity's OnBackPressed.</summary>
        public static void Back()
        {
            if (otherApp != null) otherApp = null;
            else if (TopDialog != null) TopDialog.Cancel();
            else TopActivity?.OnBackPressed();
            Settle(0);
        }

        /// <summary>The app's id of this name, else the framework's (Android.Resource.Id: "home", "list").</summary>
        public static int IdOf(string name)
        {
            var id = ResourceTable.Id("Id", name);
            var framework = typeof(Android.Resource.Id).GetFields().FirstOrDefault(f => f.Name.ToLowerInvariant() == name);
            return id != 0 || framework == null ? id : (int)framework.GetValue(null);
        }

        public static string IdName(int id) =>
            ResourceTable.Name("Id", id) ?? typeof(Android.Resource.Id).GetFields().FirstOrDefault(f => (int)f.GetValue(null) == id)?.Name.ToLowerInvariant() ?? id.ToString();

        /// <summary>A view by id in the top dialog, else in the top activity.</summary>
        public static View FindView(int id)
        {
            foreach (var d in dialogs.AsEnumerable().Reverse())
                if (d.FindViewById<View>(id) is View v) return v;
            return TopActivity?.FindViewById<View>(id);
        }

        public static View FindView(string idName) => FindView(IdOf(idName));

        /// <summary>Taps a view; false when it is missing, disabled, not shown or has no click handler.</summary>
        public static bool Click(string idName) => Settle(FindView(idName)?.PerformClick() ?? false);

        /// <summary>Replaces an EditText's text, typed one character at a time.</summary>
        public static bool Type(string idName, string text) => Settle(FindView(idName) is EditText e && e.Type(text));

        /// <summary>Taps row N of a list.</summary>
        public static bool ClickItem(string idName, int position) => Settle(FindView(idName) is ListView l && l.PerformItemClick(position));

        /// <summary>Picks a drawer (navigation view) item by its id name.</summary>
        public static bool SelectMenuItem(string idName)
        {
            var id = IdOf(idName);
            var nav = Descendants(TopActivity?.ContentView).OfType<NavigationView>().FirstOrDefault(n => n.Menu.FindItem(id) != null);
            return Settle(nav != null && nav.PerformItemSelected(id));
        }

        /// <summary>Taps an action bar item; Android.Resource.Id.Home is the toolbar's navigation (drawer) button.</summary>
        public static bool SelectOptionsItem(int itemId) =>
            Settle(TopActivity?.OnOptionsItemSelected(new MenuItem(itemId, IdName(itemId))) ?? false);

        /// <summary>Taps the Facebook login button; Facebook answers with this access token (null cancels).</summary>
        public static bool FacebookLogin(string token)
        {
            var button = Descendants(TopActivity?.ContentView).OfType<Xamarin.Facebook.Login.Widget.LoginButton>().FirstOrDefault(b => b.IsShown);
            if (button == null) return false;
            Xamarin.Facebook.Login.LoginManager.Instance.HostAccessToken = token;
            return Settle(button.PerformClick());
        }

        /// <summary>Queues work for the UI thread: to UiContext, or to the internal queue Pump() runs.</summary>
        public static void Post(Action action)
        {
            if (UiContext != null) UiContext.Post(_ => action(), null);
            else lock (pending) pending.Enqueue(action);
        }

        /// <summary>Runs the internal queue until it is empty; returns how many items ran.</summary>
        public static int Pump()
        {
            int n = 0;
            while (true)
            {
                Action next;
                lock (pending) { if (pending.Count == 0) return n; next = pending.Dequeue(); }
                next();
                n++;
            }
        }

        public static bool HasPendingWork { get { lock (pending) return pending.Count > 0; } }

        static T Settle<T>(T result)
        {
            if (UiContext == null) Pump();
            return result;
        }

        /// <summary>Ends every activity and forgets all state, as a fresh boot would (the device folder stays).</summary>
        public static void Reset()
        {
            foreach (var a in stack.AsEnumerable().Reverse().ToList()) Destroy(a);
            dialogs.Clear(); toasts.Clear(); external.Clear(); otherApp = null;
            lock (pending) pending.Clear();
            Application = null; FocusedView = null; UiContext = null;
            SharedPreferences.CloseAll();
        }

        /// <summary>The top activity's visible views (type, id, text, state), the dialogs, the last toast and the other app a share opened (until Back).</summary>
        public static string Screen()
        {
            var sb = new StringBuilder();
            var top = TopActivity;
            sb.AppendLine(top == null ? "(no activity)" : "activity " + top.GetType().Name + (top.Title != null ? " \"" + top.Title + "\"" : ""));
            Describe(top?.ContentView, sb, 1);
            foreach (var d in dialogs)
            {
                sb.AppendLine("dialog " + (d.Fragment?.GetType() ?? d.GetType()).Name + (d is AlertDialog a && a.Message != null ? " \"" + a.Message + "\"" : ""));
                Describe(d.ContentView, sb, 1);
            }
            if (LastToast != null) sb.AppendLine("toast \"" + LastToast + "\"");
            if (otherApp is Intent x) sb.AppendLine("sent to another app: " + x.Action + " " + x.Type + " \"" + x.GetStringExtra(Intent.ExtraText) + "\"");
            return sb.ToString();
        }

        static void Describe(View v, StringBuilder sb, int depth, string prefix = "")
        {
            if (v == null || v.Visibility != ViewStates.Visible) return;
            var text = (v as TextView)?.Text;
            bool shown = v.Id != 0 && v.Id != -1 || !string.IsNullOrEmpty(text) || prefix != "";
            if (shown)
            {
                sb.Append(' ', depth * 2).Append(prefix).Append(v.GetType().Name);
                if (v.Id != 0 && v.Id != -1) sb.Append(' ').Append(IdName(v.Id));
                if (!string.IsNullOrEmpty(text)) sb.Append(" \"").Append(text.Replace("\n", "\\n")).Append('"');
                if (v is EditText e && string.IsNullOrEmpty(text) && e.Hint != null) sb.Append(" hint \"").Append(e.Hint).Append('"');
                if (!v.Enabled) sb.Append(" (disabled)");
                if (v is Android.Webkit.WebView w) sb.Append(' ').Append(w.Url);
                if (v is ImageView i && i.ImageResource != 0) sb.Append(" image ").Append(ResourceTable.Name("Drawable", i.ImageResource) ?? ResourceTable.Name("Mipmap", i.ImageResource));
                sb.AppendLine();
                depth++;
            }
            if (v is ViewGroup g)
                for (int i = 0; i < g.ChildCount; i++)
                    Describe(g.GetChildAt(i), sb, depth, v is ListView ? "row " + i + ": " : "");
            if (v is NavigationView nav)
                for (int i = 0; i < nav.Menu.Size(); i++)
                {
                    var item = nav.Menu.GetItem(i);
                    sb.Append(' ', depth * 2).Append("menu ").Append(IdName(item.ItemId)).Append(" \"").Append(item).Append('"').AppendLine(item.IsChecked ? " (checked)" : "");
                }
        }

        /// <summary>A view and everything under it.</summary>
        public static IEnumerable<View> Descendants(View root)
        {
            if (root == null) yield break;
            yield return root;
            if (root is ViewGroup g)
                for (int i = 0; i < g.ChildCount; i++)
                    foreach (var v in Descendants(g.GetChildAt(i))) yield return v;
        }

        internal static Assembly FindAppAssembly() =>
            AppAssembly ??= AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetCustomAttribute<ResourceDesignerAttribute>()?.IsApplication == true);

        internal static void Launch(Intent intent, Activity caller, int requestCode, Fragment fragment) =>
            Post(() => LaunchNow(intent, caller, requestCode, fragment));

        static void LaunchNow(Intent intent, Activity caller, int requestCode, Fragment fragment)
        {
            var type = intent.Component;
            if (type == null) { external.Add(otherApp = intent); return; }
            if (!typeof(Activity).IsAssignableFrom(type)) throw new InvalidOperationException("ActivityNotFoundException: " + type.FullName);
            if (intent.Flags.HasFlag(ActivityFlags.ClearTask))
                foreach (var a in stack.AsEnumerable().Reverse().ToList()) Destroy(a);
            else if (intent.Flags.HasFlag(ActivityFlags.ClearTop) && stack.FindLastIndex(a => a.GetType() == type) is int i && i >= 0)
                foreach (var a in stack.Skip(i).Reverse().ToList()) Destroy(a);
            TopActivity?.PerformPause();
            var activity = (Activity)Activator.CreateInstance(type);
            activity.Intent = intent;
            activity.caller = caller;
            activity.requestCode = requestCode;
            activity.resultFragment = fragment;
            stack.Add(activity);
            activity.PerformCreate(null);
            if (!activity.IsFinishing && TopActivity == activity) activity.PerformResume();
        }

        internal static void FinishNow(Activity activity)
        {
            if (activity.IsDestroyed) return;
            bool wasTop = TopActivity == activity;
            Destroy(activity);
            var caller = activity.caller;
            if (activity.requestCode >= 0 && caller != null && !caller.IsDestroyed)
            {
                if (activity.resultFragment != null) activity.resultFragment.OnActivityResult(activity.requestCode, activity.resultCode, activity.resultData);
                else caller.PerformActivityResult(activity.requestCode, activity.resultCode, activity.resultData);
            }
            if (wasTop) TopActivity?.PerformResume();
        }

        /// <summary>Hands an activity a result (as another app's screen would), on the UI thread.</summary>
        internal static void DeliverResult(Activity activity, int requestCode, Result resultCode, Intent data) =>
            Post(() => { if (!activity.IsDestroyed) activity.PerformActivityResult(requestCode, resultCode, data); });

        static void Destroy(Activity activity)
        {
            stack.Remove(activity);
            activity.PerformPause();
            activity.PerformDestroy();
            dialogs.RemoveAll(d => d.Context == activity);
            if (FocusedView?.Context == activity) FocusedView = null;
        }

        internal static void ShowDialog(Dialog dialog) { dialogs.Remove(dialog); dialogs.Add(dialog); }
        internal static void HideDialog(Dialog dialog) => dialogs.Remove(dialog);
        internal static void ShowToast(string text) { toasts.Add(text); Console.WriteLine("[toast] " + text); }
    }

    /// <summary>Reads the app's generated Resource class and its Resources folder.</summary>
    internal static class ResourceTable
    {
        static readonly Dictionary<string, int> dynamicIds = new Dictionary<string, int>();
        static readonly Dictionary<int, string> dynamicNames = new Dictionary<int, string>();
        static readonly Dictionary<string, XElement> files = new Dictionary<string, XElement>();
        static List<XElement> values;

        internal static void Clear() { files.Clear(); values = null; }

        static IEnumerable<FieldInfo> Fields(string kind)
        {
            var asm = AndroidRuntime.FindAppAssembly();
            var name = asm?.GetCustomAttribute<ResourceDesignerAttribute>()?.FullName;
            var type = name == null ? null : asm.GetType(name + "+" + kind);
            return type?.GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => f.FieldType == typeof(int)) ?? Enumerable.Empty<FieldInfo>();
        }

        public static string Name(string kind, int id) =>
            Fields(kind).FirstOrDefault(f => (int)f.GetValue(null) == id)?.Name ?? (kind == "Id" && dynamicNames.TryGetValue(id, out var n) ? n : null);

        public static int Id(string kind, string name)
        {
            var field = Fields(kind).FirstOrDefault(f => f.Name == name);
            if (field != null) return (int)field.GetValue(null);
            return kind == "Id" && dynamicIds.TryGetValue(name, out var id) ? id : 0;
        }

        /// <summary>The id for "@+id/name" or "@id/name"; a name the Resource class lacks gets an id of its own.</summary>
        public static int IdFor(string reference)
        {
            var name = reference.Substring(reference.IndexOf('/') + 1);
            var id = Id("Id", name);
            if (id != 0) return id;
            dynamicIds[name] = id = 0x7f7f0000 + dynamicIds.Count;
            dynamicNames[id] = name;
            return id;
        }

        /// <summary>Resources/FOLDER/NAME.axml or .xml, parsed once.</summary>
        public static XElement Load(string folder, string name)
        {
            var key = folder + "/" + name;
            lock (files)
            {
                if (files.TryGetValue(key, out var root)) return root;
                var path = new[] { ".axml", ".xml" }.Select(ext => Path.Combine(AndroidRuntime.ResourcesDir, folder, name + ext)).FirstOrDefault(File.Exists)
                    ?? throw new InvalidOperationException("Resources.NotFoundException: " + key + " (in " + AndroidRuntime.ResourcesDir + ")");
                return files[key] = XDocument.Load(path).Root;
            }
        }

        public static XElement Layout(int id) =>
            Load("layout", Name("Layout", id) ?? throw new InvalidOperationException("Resources.NotFoundException: layout 0x" + id.ToString("x")));

        /// <summary>Every entry of Resources/values/*.xml.</summary>
        public static IEnumerable<XElement> Values() =>
            values ??= Directory.GetFiles(Path.Combine(AndroidRuntime.ResourcesDir, "values"), "*.xml").SelectMany(f => XDocument.Load(f).Root.Elements()).ToList();

        public static string Unescape(string s) => s.Trim().Replace("\\'", "'").Replace("\\\"", "\"").Replace("\\n", "\n");
    }
}
