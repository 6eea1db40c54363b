/*
 * Tests a .NET binding that reads static UI appearance values through JNI and wraps a Java locale
 * interface. The first test compares each property with the Java-side field and checks that
 * handle-backed objects are identical. It then changes Java fields to show that reads are not
 * cached. The second test wraps a Java locale object in the generated invoker and calls it. It
 * then uses the interface's Register attributes to find the marshalling handlers and call a .NET
 * implementation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.Runtime;
using Xunit;
using ZalteLor.I18n;
using ZalteLor.UI;

namespace Hamper.Tests
{
    /// <summary>005_ZalteLor's binding on the stand-in JNI: the values asserted are the ones the Java-side stand-in holds.</summary>
    public class ZalteLorTests
    {
        [Fact]
        public void AppearanceAndHoloSupportedComeThroughJni()
        {
            // The unchecked cast is needed because hex literals above 0x7FFFFFFF are uint in C#,
            // so 0xFF0079C1 becomes a negative int.
            Assert.Equal(unchecked((int)0xFF0079C1), Appearance.PayBlueColor);
            Assert.Equal(unchecked((int)0xFF009CDE), Appearance.PalBlueColor);
            Assert.Equal(unchecked((int)0xA8009CDE), Appearance.PalBlueColorOpacity66);
            Assert.Equal(unchecked((int)0xFFF5F5F5), Appearance.DefaultBackgroundColor);
            Assert.Equal(unchecked((int)0xFF009CDE), Appearance.ButtonPrimaryNormalColor);
            Assert.Equal(unchecked((int)0xA8009CDE), Appearance.ButtonPrimaryFocusColor);
            Assert.Equal(unchecked((int)0xFF0079C1), Appearance.ButtonPrimaryPressedColor);
            Assert.Equal(unchecked((int)0xFFAAAAAA), Appearance.ButtonPrimaryDisabledColor);
            Assert.Equal(unchecked((int)0xFF717074), Appearance.ButtonSecondaryNormalColor);
            Assert.Equal(unchecked((int)0xFF5A5A5E), Appearance.ButtonSecondaryFocusColor);
            Assert.Equal(unchecked((int)0xFF4A4A4C), Appearance.ButtonSecondaryPressedColor);
            Assert.Equal(unchecked((int)0xFFD7D7D7), Appearance.ButtonSecondaryDisabledColor);
            Assert.Equal(unchecked((int)0xFFB32317), Appearance.TextColorError);
            Assert.Equal(unchecked((int)0xFF515151), Appearance.TextColorLabel);
            Assert.Equal(unchecked((int)0xFF949494), Appearance.TextColorLight);
            Assert.Equal(new[] { 16842919 }, Appearance.ButtonStatePressed);
            Assert.Equal(new[] { 16842908 }, Appearance.ButtonStateFocused);
            Assert.Equal(new[] { 16842910 }, Appearance.ButtonStateNormal);
            // The disabled state holds the negated value of the ButtonStateNormal entry; xUnit
            // compares these arrays element by element.
            Assert.Equal(new[] { -16842910 }, Appearance.ButtonStateDisabled);
            // The objects behind the handles are the Java side's own.
            Assert.NotNull(Appearance.ActionbarBackground);
            // Assert.Same checks reference identity, so the property must return the very object
            // the Java field holds.
            Assert.Same(JavaSide.Appearance.ACTIONBAR_BACKGROUND, Appearance.ActionbarBackground);
            Assert.NotNull(Appearance.TypefaceButton);
            Assert.Same(JavaSide.Appearance.TYPEFACE_BUTTON, Appearance.TypefaceButton);
            Assert.True(ActivityHelper.HoloSupported());

            // Each read goes to the Java side: a change there shows on the next read.
            JavaSide.Appearance.TEXT_COLOR_ERROR = 0x12345678;
            // A new array replaces the field, so the next read must reflect Java-side state rather
            // than a value kept on the .NET side.
            JavaSide.Appearance.BUTTON_STATE_NORMAL = new[] { 1, 2 };
            // The finally block restores the shared static fields even when an assert fails, so
            // later tests still see the values checked at the top.
            try
            {
                Assert.Equal(0x12345678, Appearance.TextColorError);
                Assert.Equal(new[] { 1, 2 }, Appearance.ButtonStateNormal);
            }
            finally
            {
                // These must equal the literals asserted above, or a second run of this test
                // fails.
                JavaSide.Appearance.TEXT_COLOR_ERROR = unchecked((int)0xFFB32317);
                JavaSide.Appearance.BUTTON_STATE_NORMAL = new[] { 16842910 };
            }
        }

        /// <summary>A .NET SupportedLocale, for the Java-to-.NET direction of the invoker's handlers.</summary>
        class FrenchLocale : Java.Lang.Object, ISupportedLocale
        {
            public string Name => "fr";
            /// <summary>
            /// Joining both arguments shows that each one crossed the handler; ENTRY_POSTAL_CODE
            /// with "CA" gives "ENTRY_POSTAL_CODE/CA".
            /// </summary>
            public string GetAdaptedDisplay(Java.Lang.Object p0, string p1) => p0 + "/" + p1;
        }

        [Fact]
        public void SupportedLocaleInvokerCallsTheJavaLocale()
        {
            // The Java object is built with its no-argument constructor; TransferLocalRef hands
            // the local reference to the wrapper.
            IntPtr localeClass = JNIEnv.FindClass("io/card/payment/i18n/locales/EnglishLocale");
            IntPtr created = JNIEnv.NewObject(localeClass, JNIEnv.GetMethodID(localeClass, "<init>", "()V"));
            ISupportedLocale locale = Java.Lang.Object.GetObject<ISupportedLocale>(created, JniHandleOwnership.TransferLocalRef);
            // The Java object has no .NET peer, so GetObject must return the generated invoker
            // type.
            Assert.Equal("ZalteLor.I18n.ISupportedLocaleInvoker", locale.GetType().FullName);
            Assert.Equal("en", locale.Name);

            IntPtr keys = JNIEnv.FindClass("io/card/payment/i18n/StringKey");
            // Reads a static field by name and type signature, turning a key constant into a
            // wrapped Java object.
            Java.Lang.Object Key(string name) => Java.Lang.Object.GetObject<Java.Lang.Object>(
                JNIEnv.GetStaticObjectField(keys, JNIEnv.GetStaticFieldID(keys, name, "Lio/card/payment/i18n/StringKey;")),
                JniHandleOwnership.TransferLocalRef);
            Java.Lang.Object postalCode = Key("ENTRY_POSTAL_CODE");
            Assert.Equal("ENTRY_POSTAL_CODE", postalCode.ToString());
            // The region argument chooses the wording, and null falls back to the general text.
            Assert.Equal("ZIP", locale.GetAdaptedDisplay(postalCode, "US"));
            Assert.Equal("Postcode", locale.GetAdaptedDisplay(postalCode, "GB"));
            Assert.Equal("Postal Code", locale.GetAdaptedDisplay(postalCode, null));
            Assert.Equal("Cancel", locale.GetAdaptedDisplay(Key("CANCEL"), "US"));

            // A Java object that is no SupportedLocale is not wrapped as one.
            Assert.Throws<InvalidCastException>(() =>
                Java.Lang.Object.GetObject<ISupportedLocale>(JNIEnv.NewString("en"), JniHandleOwnership.TransferLocalRef));
            locale.Dispose();
            // Dispose releases the JNI reference and leaves Handle at zero.
            Assert.Equal(IntPtr.Zero, locale.Handle);

            // The handlers ISupportedLocale's [Register] attributes name exist, and reach a .NET implementation.
            var handlers = new Dictionary<string, Delegate>();
            foreach (RegisterAttribute register in typeof(ISupportedLocale).GetMethods().Select(m => m.GetCustomAttribute<RegisterAttribute>()))
            {
                // Connector has the form "method:type"; the second part names the type and the
                // first names the static, non-public handler getter on it. Type.GetType with true
                // throws if the type is missing.
                string[] connector = register.Connector.Split(':');
                MethodInfo getHandler = Type.GetType(connector[1], true).GetMethod(connector[0], BindingFlags.Static | BindingFlags.NonPublic);
                handlers[register.Name] = (Delegate)getHandler.Invoke(null, null);
            }
            var french = new FrenchLocale();
            // Handlers take the JNI environment pointer and the native this first; IntPtr.Zero is
            // passed as the environment. The returned local string reference is consumed by
            // GetString.
            IntPtr name = ((Func<IntPtr, IntPtr, IntPtr>)handlers["getName"])(IntPtr.Zero, french.Handle);
            Assert.Equal("fr", JNIEnv.GetString(name, JniHandleOwnership.TransferLocalRef));
            IntPtr region = JNIEnv.NewString("CA");
            IntPtr display = ((Func<IntPtr, IntPtr, IntPtr, IntPtr, IntPtr>)handlers["getAdaptedDisplay"])(IntPtr.Zero, french.Handle, postalCode.Handle, region);
            Assert.Equal("ENTRY_POSTAL_CODE/CA", JNIEnv.GetString(display, JniHandleOwnership.TransferLocalRef));
        }
    }
}
