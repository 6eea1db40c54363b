// Stand-in for the card-scanning Java library's classes (package io.card.payment) on the Java side of JNI: only
// what 005_ZalteLor's binding reaches (Appearance's static fields, ActivityHelper.holoSupported(), SupportedLocale
// with one English locale and a few string keys). The stand-in VM in Jni.cs finds them by JNI name and signature;
// the values are this stand-in's own.
using System;
using Android.Graphics;
using Android.Graphics.Drawables;

namespace JavaSide
{
    /// <summary>io.card.payment.ui.Appearance: colours (ARGB), button states, action bar drawable, button typeface.</summary>
    [JavaClass("io/card/payment/ui/Appearance")]
    public static class Appearance
    {
        [JavaMember("I")] public static int PAY_BLUE_COLOR = unchecked((int)0xFF0079C1);
        [JavaMember("I")] public static int PAL_BLUE_COLOR = unchecked((int)0xFF009CDE);
        [JavaMember("I")] public static int PAL_BLUE_COLOR_OPACITY_66 = unchecked((int)0xA8009CDE);
        [JavaMember("I")] public static int DEFAULT_BACKGROUND_COLOR = unchecked((int)0xFFF5F5F5);
        [JavaMember("I")] public static int BUTTON_PRIMARY_NORMAL_COLOR = PAL_BLUE_COLOR;
        [JavaMember("I")] public static int BUTTON_PRIMARY_FOCUS_COLOR = PAL_BLUE_COLOR_OPACITY_66;
        [JavaMember("I")] public static int BUTTON_PRIMARY_PRESSED_COLOR = PAY_BLUE_COLOR;
        [JavaMember("I")] public static int BUTTON_PRIMARY_DISABLED_COLOR = unchecked((int)0xFFAAAAAA);
        [JavaMember("I")] public static int BUTTON_SECONDARY_NORMAL_COLOR = unchecked((int)0xFF717074);
        [JavaMember("I")] public static int BUTTON_SECONDARY_FOCUS_COLOR = unchecked((int)0xFF5A5A5E);
        [JavaMember("I")] public static int BUTTON_SECONDARY_PRESSED_COLOR = unchecked((int)0xFF4A4A4C);
        [JavaMember("I")] public static int BUTTON_SECONDARY_DISABLED_COLOR = unchecked((int)0xFFD7D7D7);
        [JavaMember("I")] public static int TEXT_COLOR_ERROR = unchecked((int)0xFFB32317);
        [JavaMember("I")] public static int TEXT_COLOR_LABEL = unchecked((int)0xFF515151);
        [JavaMember("I")] public static int TEXT_COLOR_LIGHT = unchecked((int)0xFF949494);

        // State lists of Android attributes (android.R.attr.state_pressed, state_focused, state_enabled);
        // a minus sign means "not in that state".
        [JavaMember("[I")] public static int[] BUTTON_STATE_PRESSED = { 0x010100a7 };
        [JavaMember("[I")] public static int[] BUTTON_STATE_FOCUSED = { 0x0101009c };
        [JavaMember("[I")] public static int[] BUTTON_STATE_NORMAL = { 0x0101009e };
        [JavaMember("[I")] public static int[] BUTTON_STATE_DISABLED = { -0x0101009e };

        [JavaMember("Landroid/graphics/drawable/Drawable;")]
        public static Drawable ACTIONBAR_BACKGROUND = new ColorDrawable(Color.Rgb(0x00, 0x79, 0xC1));

        [JavaMember("Landroid/graphics/Typeface;")]
        public static Typeface TYPEFACE_BUTTON = Typeface.DefaultBold;
    }

    /// <summary>io.card.payment.ui.ActivityHelper, the one method the binding calls.</summary>
    [JavaClass("io/card/payment/ui/ActivityHelper")]
    public static class ActivityHelper
    {
        /// <summary>Holo themes came with API level 11; the answer is the stand-in phone's (Build.VERSION.SDK_INT).</summary>
        [JavaMember("()Z")]
        public static bool holoSupported() => Android.OS.Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.Honeycomb;
    }

    /// <summary>io.card.payment.i18n.SupportedLocale&lt;E extends Enum&lt;?&gt;&gt;, erased: a name, and texts by key and region.</summary>
    [JavaClass("io/card/payment/i18n/SupportedLocale")]
    public interface SupportedLocale
    {
        [JavaMember("()Ljava/lang/String;")]
        string getName();

        [JavaMember("(Ljava/lang/Enum;Ljava/lang/String;)Ljava/lang/String;")]
        string getAdaptedDisplay(Enum key, string region);
    }

    /// <summary>io.card.payment.i18n.StringKey: a few of the keys of the scanner's texts.</summary>
    [JavaClass("io/card/payment/i18n/StringKey")]
    public enum StringKey
    {
        [JavaMember("Lio/card/payment/i18n/StringKey;")] CANCEL,
        [JavaMember("Lio/card/payment/i18n/StringKey;")] DONE,
        [JavaMember("Lio/card/payment/i18n/StringKey;")] ENTRY_POSTAL_CODE,
    }

    /// <summary>An English locale; the postal code is named as the region (a country code) names it.</summary>
    [JavaClass("io/card/payment/i18n/locales/EnglishLocale")]
    public class EnglishLocale : SupportedLocale
    {
        [JavaMember("()V")]
        public EnglishLocale() { }

        [JavaMember("()Ljava/lang/String;")]
        public string getName() => "en";

        /// <summary>A key of another enum fails, as Java's cast to StringKey would (here InvalidCastException).</summary>
        [JavaMember("(Ljava/lang/Enum;Ljava/lang/String;)Ljava/lang/String;")]
        public string getAdaptedDisplay(Enum key, string region)
        {
            switch ((StringKey)key)
            {
                case StringKey.CANCEL: return "Cancel";
                case StringKey.DONE: return "Done";
                default: return region == "US" ? "ZIP" : region == "GB" ? "Postcode" : "Postal Code";
            }
        }
    }
}
