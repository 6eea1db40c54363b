// Stand-in for the Android platform's Android.Content (Context, Intent, shared preferences, the
// clipboard), Android.Content.PM (package info) and Android.Content.Res (resources read from the
// app's Resources folder). Only what the app calls.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;
using Android.App;
using Android.Content.PM;
using Android.Content.Res;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Views.InputMethods;

namespace Android.Content
{
    public abstract class Context : Java.Lang.Object
    {
        public const string ClipboardService = "clipboard";
        public const string InputMethodService = "input_method";
        public const string LayoutInflaterService = "layout_inflater";

        public abstract Context ApplicationContext { get; }
        public abstract PackageManager PackageManager { get; }
        public abstract string PackageName { get; }
        public abstract Resources Resources { get; }
        public abstract Resources.Theme Theme { get; }
        public abstract Java.Lang.Object GetSystemService(string name);
        public abstract void StartActivity(Intent intent);
        public void StartActivity(Type type) => StartActivity(new Intent(this, type));
    }

    public class ContextWrapper : Context
    {
        static readonly Resources resources = new Resources();
        static readonly PackageManager packageManager = new PackageManager();
        static readonly InputMethodManager inputMethodManager = new InputMethodManager();
        Resources.Theme theme;

        public override Context ApplicationContext => (Context)AndroidRuntime.Application ?? this;
        public override PackageManager PackageManager => packageManager;
        public override string PackageName => AndroidRuntime.PackageName;
        public override Resources Resources => resources;
        public override Resources.Theme Theme => theme ??= new Resources.Theme();

        public override Java.Lang.Object GetSystemService(string name)
        {
            switch (name)
            {
                case InputMethodService: return inputMethodManager;
                case ClipboardService: return AndroidRuntime.Clipboard;
                case LayoutInflaterService: return new LayoutInflater(this);
                default: return null;
            }
        }

        /// <summary>
        /// Android throws when an activity is started from a context that is not an activity unless
        /// the intent carries NewTask. This stub launches regardless of the flags.
        /// </summary>
        public override void StartActivity(Intent intent) => AndroidRuntime.Launch(intent, null, -1, null);
    }

    public class ContextThemeWrapper : ContextWrapper { }

    [Flags]
    public enum ActivityFlags { ClearTask = 32768, ClearTop = 67108864, NewTask = 268435456 }

    /// <summary>What to start: an activity class of the app (Component), or an action another app would handle.</summary>
    public class Intent : Java.Lang.Object
    {
        public const string ActionMain = "android.intent.action.MAIN";
        public const string ActionSend = "android.intent.action.SEND";
        public const string ActionView = "android.intent.action.VIEW";
        public const string CategoryBrowsable = "android.intent.category.BROWSABLE";
        public const string CategoryDefault = "android.intent.category.DEFAULT";
        public const string ExtraText = "android.intent.extra.TEXT";

        Bundle extras;

        public Intent() { }
        public Intent(string action) { Action = action; }
        public Intent(Context packageContext, System.Type type) { Component = type; }

        public System.Type Component { get; set; }
        public string Action { get; private set; }
        public string Type { get; private set; }
        public ActivityFlags Flags { get; private set; }
        /// <summary>A copy of the extras, or null when none were put.</summary>
        public virtual Bundle Extras => extras == null ? null : new Bundle(extras);

        public virtual Intent AddFlags(ActivityFlags flags) { Flags |= flags; return this; }
        public virtual Intent SetFlags(ActivityFlags flags) { Flags = flags; return this; }
        public virtual Intent SetAction(string action) { Action = action; return this; }
        public virtual Intent SetType(string type) { Type = type; return this; }
        public virtual Intent PutExtra(string name, string value) { Put(name, value); return this; }
        public virtual Intent PutExtra(string name, bool value) { Put(name, value); return this; }
        public virtual Intent PutExtras(Bundle extras) { foreach (var k in extras.KeySet()) Put(k, extras.Get(k)); return this; }
        public virtual string GetStringExtra(string name) => extras?.GetString(name);
        public virtual bool GetBooleanExtra(string name, bool defaultValue) => extras == null ? defaultValue : extras.GetBoolean(name, defaultValue);
        void Put(string name, object value) => (extras ??= new Bundle()).Put(name, value);
    }

    public interface ISharedPreferences : IJavaObject
    {
        ISharedPreferencesEditor Edit();
        int GetInt(string key, int defValue);
        string GetString(string key, string defValue);
    }

    public interface ISharedPreferencesEditor : IJavaObject
    {
        void Apply();
        bool Commit();
        ISharedPreferencesEditor PutInt(string key, int value);
        ISharedPreferencesEditor PutString(string key, string value);
    }

    /// <summary>Preferences kept as JSON in DEVICE/shared_prefs/NAME.json, so a relaunch sees them.</summary>
    internal sealed class SharedPreferences : Java.Lang.Object, ISharedPreferences
    {
        static readonly Dictionary<string, SharedPreferences> open = new Dictionary<string, SharedPreferences>();
        readonly string path;
        readonly Dictionary<string, JsonElement> values;

        SharedPreferences(string path)
        {
            this.path = path;
            values = File.Exists(path) ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(path)) : new Dictionary<string, JsonElement>();
        }

        internal static ISharedPreferences Open(string name)
        {
            var path = Path.Combine(AndroidRuntime.DeviceDir, "shared_prefs", name + ".json");
            lock (open)
            {
                if (!open.TryGetValue(path, out var prefs)) open[path] = prefs = new SharedPreferences(path);
                return prefs;
            }
        }

        internal static void CloseAll() { lock (open) open.Clear(); }

        public int GetInt(string key, int defValue)
        {
            // A stored value of the wrong kind, such as a string under the key, gives the default
            // here. Android throws ClassCastException for such a read.
            lock (values) return values.TryGetValue(key, out var v) && v.ValueKind == JsonValueKind.Number ? v.GetInt32() : defValue;
        }

        public string GetString(string key, string defValue)
        {
            lock (values) return values.TryGetValue(key, out var v) && v.ValueKind == JsonValueKind.String ? v.GetString() : defValue;
        }

        public ISharedPreferencesEditor Edit() => new Editor(this);

        sealed class Editor : Java.Lang.Object, ISharedPreferencesEditor
        {
            readonly SharedPreferences prefs;
            readonly Dictionary<string, JsonElement> changes = new Dictionary<string, JsonElement>();
            public Editor(SharedPreferences prefs) { this.prefs = prefs; }
            public ISharedPreferencesEditor PutInt(string key, int value) { changes[key] = JsonSerializer.SerializeToElement(value); return this; }
            public ISharedPreferencesEditor PutString(string key, string value) { changes[key] = JsonSerializer.SerializeToElement(value); return this; }
            /// <summary>
            /// Android's apply writes to disk in the background. Here it writes the whole file
            /// synchronously before returning.
            /// </summary>
            public void Apply() => Commit();
            public bool Commit()
            {
                lock (prefs.values)
                {
                    foreach (var kv in changes) prefs.values[kv.Key] = kv.Value;
                    Directory.CreateDirectory(Path.GetDirectoryName(prefs.path));
                    File.WriteAllText(prefs.path, JsonSerializer.Serialize(prefs.values));
                }
                // Android's commit returns false when the write fails. Here a failed write throws
                // instead, so the result is always true.
                return true;
            }
        }
    }

    public class ClipboardManager : Java.Lang.Object
    {
        public virtual string Text { get; set; }
    }
}

namespace Android.Content.PM
{
    public enum ScreenOrientation { Unspecified = -1, Landscape = 0, Portrait = 1 }

    [Flags]
    public enum PackageInfoFlags { None = 0 }

    public class PackageInfo : Java.Lang.Object
    {
        public string PackageName { get; set; }
        public string VersionName { get; set; }
    }

    public class PackageManager : Java.Lang.Object
    {
        /// <summary>The app's own package, as its AndroidManifest.xml describes it.</summary>
        public virtual PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags)
        {
            // Asking for any package other than the app's own throws InvalidOperationException.
            // Android throws PackageManager.NameNotFoundException only for packages that are not
            // installed, and can return other installed apps.
            if (packageName != AndroidRuntime.PackageName) throw new InvalidOperationException("NameNotFoundException: " + packageName);
            return new PackageInfo { PackageName = packageName, VersionName = AndroidRuntime.VersionName };
        }
    }
}

namespace Android.Content.Res
{
    /// <summary>The app's resources, read from the Resources folder next to the program.</summary>
    public class Resources : Java.Lang.Object
    {
        public class Theme : Java.Lang.Object { }

        /// <summary>A dimension in pixels; the stand-in screen has one pixel per dp.</summary>
        public virtual float GetDimension(int id)
        {
            var text = Value("dimen", ResourceTable.Name("Dimension", id)).Value.Trim();
            // Only the leading number is kept and the unit is dropped, so "12sp", "12pt" and
            // "12px" all give 12. Android converts pt, in and mm, and scales dp and sp by the
            // screen density.
            var number = new string(text.TakeWhile(c => char.IsDigit(c) || c == '.' || c == '-').ToArray());
            return float.Parse(number, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// No lookup is made, so any id, even an unknown one, gives a drawable. Android throws
        /// Resources.NotFoundException for an id it cannot find.
        /// </summary>
        public virtual Drawable GetDrawable(int id) => new Drawable { ResourceId = id };
        /// <summary>
        /// The theme is ignored here, while Android resolves theme attributes inside the drawable.
        /// </summary>
        public virtual Drawable GetDrawable(int id, Theme theme) => GetDrawable(id);

        public virtual string[] GetStringArray(int id) =>
            Value("string-array", ResourceTable.Name("Array", id)).Elements("item").Select(i => ResourceTable.Unescape(i.Value)).ToArray();

        static System.Xml.Linq.XElement Value(string kind, string name) =>
            ResourceTable.Values().FirstOrDefault(e => e.Name.LocalName == kind && (string)e.Attribute("name") == name)
            ?? throw new InvalidOperationException("Resources.NotFoundException: " + kind + " " + name);
    }
}
