// Reads the card-scanning library's UI settings and one of its locales through 005_ZalteLor's binding; every
// value printed came from the Java side through JNIEnv.
using System;
using System.Collections.Generic;
using System.Reflection;
using Android.Runtime;
using ZalteLor.I18n;
using ZalteLor.UI;

Console.WriteLine ("io.card.payment.ui.Appearance:");
foreach (PropertyInfo property in typeof (Appearance).GetProperties (BindingFlags.Public | BindingFlags.Static))
	Console.WriteLine ($"  {property.Name} = {Show (property.GetValue (null))}");

Console.WriteLine ($"ActivityHelper.HoloSupported() = {ActivityHelper.HoloSupported ()}");

// A Java-side English locale, made through JNI and wrapped as an ISupportedLocale (by ISupportedLocaleInvoker).
IntPtr localeClass = JNIEnv.FindClass ("io/card/payment/i18n/locales/EnglishLocale");
IntPtr newLocale = JNIEnv.NewObject (localeClass, JNIEnv.GetMethodID (localeClass, "<init>", "()V"));
using ISupportedLocale locale = Java.Lang.Object.GetObject<ISupportedLocale> (newLocale, JniHandleOwnership.TransferLocalRef);
Console.WriteLine ($"SupportedLocale {JNIEnv.GetClassNameFromInstance (locale.Handle)}: Name = {locale.Name}");

// The key is a Java enum constant, read from its static field.
IntPtr keyClass = JNIEnv.FindClass ("io/card/payment/i18n/StringKey");
IntPtr keyField = JNIEnv.GetStaticFieldID (keyClass, "ENTRY_POSTAL_CODE", "Lio/card/payment/i18n/StringKey;");
using Java.Lang.Object key = Java.Lang.Object.GetObject<Java.Lang.Object> (JNIEnv.GetStaticObjectField (keyClass, keyField), JniHandleOwnership.TransferLocalRef);
foreach (string region in new [] { "US", "GB", null })
	Console.WriteLine ($"  GetAdaptedDisplay({key}, {region ?? "null"}) = {locale.GetAdaptedDisplay (key, region)}");

static string Show (object value) => value switch {
	null => "null",
	int argb => $"0x{argb:X8}",
	IList<int> states => "{ " + string.Join (", ", states) + " }",
	Android.Graphics.Drawables.ColorDrawable drawable => $"ColorDrawable {drawable.Color}",
	Android.Graphics.Typeface typeface => $"Typeface {typeface.Style}",
	_ => value.ToString (),
};
