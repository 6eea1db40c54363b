// Stand-in for the Android platform's small services: Android.OS (Bundle, Build, SystemClock),
// Android.Graphics(.Drawables), Android.Preferences, and the namespaces the app only imports
// (Android.Net, Android.Provider, Android.Util, Android.Text.Method/Style, Java.IO,
// Java.Security.Cert). Only what the app calls.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Android.Content;
using Android.Runtime;

namespace Android.OS
{
    /// <summary>A key/value bag; a missing key reads as false, 0 or null.</summary>
    public sealed class Bundle : Java.Lang.Object
    {
        readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public Bundle() { }
        public Bundle(Bundle other) { if (other != null) foreach (var kv in other.values) values[kv.Key] = kv.Value; }

        public ICollection<string> KeySet() => values.Keys;
        public bool ContainsKey(string key) => values.ContainsKey(key);
        public object Get(string key) => values.TryGetValue(key, out var v) ? v : null;
        internal void Put(string key, object value) => values[key] = value;

        public bool GetBoolean(string key) => GetBoolean(key, false);
        public bool GetBoolean(string key, bool defaultValue) => Get(key) is bool b ? b : defaultValue;
        public int GetInt(string key) => GetInt(key, 0);
        public int GetInt(string key, int defaultValue) => Get(key) is int i ? i : defaultValue;
        public string GetString(string key) => Get(key) as string;
        public void PutBoolean(string key, bool value) => values[key] = value;
        public void PutInt(string key, int value) => values[key] = value;
        public void PutString(string key, string value) => values[key] = value;
    }

    public enum BuildVersionCodes { Honeycomb = 11, Kitkat = 19, Lollipop = 21, M = 23 }

    /// <summary>The stand-in phone runs API level 23.</summary>
    public class Build : Java.Lang.Object
    {
        public class VERSION : Java.Lang.Object
        {
            public static string Sdk => ((int)SdkInt).ToString();
            public static BuildVersionCodes SdkInt => BuildVersionCodes.M;
        }
    }

    public sealed class SystemClock : Java.Lang.Object
    {
        static readonly Stopwatch sinceBoot = Stopwatch.StartNew();
        /// <summary>Milliseconds since boot; the phone booted a minute before the app started.</summary>
        public static long ElapsedRealtime() => 60000 + sinceBoot.ElapsedMilliseconds;
    }

    public interface IBinder : IJavaObject { }

    public class Binder : Java.Lang.Object, IBinder { }
}

namespace Android.Graphics
{
    public struct Color
    {
        public Color(int r, int g, int b, int a = 255) { R = (byte)r; G = (byte)g; B = (byte)b; A = (byte)a; }
        public byte A, R, G, B;
        public static Color Transparent => new Color(0, 0, 0, 0);
        public static Color White => new Color(255, 255, 255);
        public static Color Black => new Color(0, 0, 0);
        public static Color Rgb(int red, int green, int blue) => new Color(red, green, blue);
        public override string ToString() => A == 255 ? $"#{R:X2}{G:X2}{B:X2}" : $"#{A:X2}{R:X2}{G:X2}{B:X2}";
    }

    public enum TypefaceStyle { Normal = 0, Bold = 1, Italic = 2, BoldItalic = 3 }

    public class Typeface : Java.Lang.Object
    {
        public Typeface() { }
        public Typeface(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }
        public TypefaceStyle Style { get; private set; }
        public static Typeface Default { get; } = new Typeface();
        public static Typeface DefaultBold { get; } = new Typeface { Style = TypefaceStyle.Bold };
    }
}

namespace Android.Graphics.Drawables
{
    /// <summary>Something drawable; the stand-in draws nothing, so it only remembers where it came from.</summary>
    public class Drawable : Java.Lang.Object
    {
        public Drawable() { }
        public Drawable(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }
        public int ResourceId { get; internal set; }
    }

    public class ColorDrawable : Drawable
    {
        public ColorDrawable(Color color) { Color = color; }
        public Color Color { get; }
    }
}

namespace Android.Preferences
{
    public class PreferenceManager : Java.Lang.Object
    {
        /// <summary>The app's default preferences, kept in a file in the device folder.</summary>
        public static ISharedPreferences GetDefaultSharedPreferences(Context context) =>
            SharedPreferences.Open(context.PackageName + "_preferences");
    }
}

// Namespaces that the app imports without using a member; each needs a type to exist.
namespace Android.Net { public abstract class Uri : Java.Lang.Object { } }
namespace Android.Provider { public class Browser : Java.Lang.Object { } }
namespace Android.Util { public sealed class Log { } }
namespace Android.Text.Method { public class PasswordTransformationMethod : Java.Lang.Object { } }
namespace Android.Text.Style { public class StyleSpan : Java.Lang.Object { } }
namespace Java.IO { public class File : Java.Lang.Object { } }
namespace Java.Security.Cert { public abstract class Certificate : Java.Lang.Object { } }
