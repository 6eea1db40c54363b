/*
 * Exposes the static fields of a Java class as read-only C# properties: ints, int arrays surfaced
 * as IList<int>, one Drawable and one Typeface. Each getter returns what Java holds at the moment
 * of the call. Every getter follows the same path. class_ref resolves and caches the Java class
 * handle. A per-field static IntPtr caches the JNI field ID on first use. A JNIEnv static-field
 * read then fetches the value. No property has a setter, and instances come only from existing
 * Java references passed to the protected constructor.
 */
using System;
using System.Collections.Generic;
using Android.Runtime;

namespace ZalteLor.UI
{
	// Metadata.xml XPath class reference: path="/api/package[@name='io.card.payment.ui']/class[@name='Appearance']"
	[global::Android.Runtime.Register ("io/card/payment/ui/Appearance", DoNotGenerateAcw=true)]
	public class Appearance : global::Java.Lang.Object {
	
		/// <summary>
		/// Cached JNI field ID for ACTIONBAR_BACKGROUND. IntPtr.Zero means it has not been looked
		/// up yet, so the first get pays for the lookup and later gets reuse the stored ID.
		/// </summary>
		static IntPtr ACTIONBAR_BACKGROUND_jfieldId;

		// Metadata.xml XPath field reference: path="/api/package[@name='io.card.payment.ui']/class[@name='Appearance']/field[@name='ACTIONBAR_BACKGROUND']"
		[Register ("ACTIONBAR_BACKGROUND")]
		public static global::Android.Graphics.Drawables.Drawable ActionbarBackground {
			get {
				// The ID is resolved by field name plus JNI type signature. If the signature does
				// not match the Java field's declared type, the lookup fails, so the name and the
				// signature must stay in step with the Java class.
				if (ACTIONBAR_BACKGROUND_jfieldId == IntPtr.Zero)
					ACTIONBAR_BACKGROUND_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "ACTIONBAR_BACKGROUND", "Landroid/graphics/drawable/Drawable;");
				// Reads the field as a raw local JNI reference. Only the field ID is cached, so
				// the object itself is fetched again on every get.
				IntPtr __ret = JNIEnv.GetStaticObjectField (class_ref, ACTIONBAR_BACKGROUND_jfieldId);
				// TransferLocalRef hands ownership of that local reference to GetObject. The
				// getter therefore must not release the handle again after this call.
				return global::Java.Lang.Object.GetObject<global::Android.Graphics.Drawables.Drawable> (__ret, JniHandleOwnership.TransferLocalRef);
			}
		}

		/// <summary>
		/// Uses the same lazy-cache scheme as ACTIONBAR_BACKGROUND_jfieldId. Each Java field keeps
		/// its own ID field, because JNI field IDs belong to a single field, not to the class.
		/// </summary>
		static IntPtr BUTTON_PRIMARY_DISABLED_COLOR_jfieldId;

		// Metadata.xml XPath field reference: path="/api/package[@name='io.card.payment.ui']/class[@name='Appearance']/field[@name='BUTTON_PRIMARY_DISABLED_COLOR']"
		[Register ("BUTTON_PRIMARY_DISABLED_COLOR")]
		public static int ButtonPrimaryDisabledColor {
			get {
				// The "I" signature marks a primitive Java int. GetStaticIntField returns it
				// directly, with no reference to own or release, unlike the object-valued
				// properties.
				if (BUTTON_PRIMARY_DISABLED_COLOR_jfieldId == IntPtr.Zero)
					BUTTON_PRIMARY_DISABLED_COLOR_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "BUTTON_PRIMARY_DISABLED_COLOR", "I");
				// The int is passed through exactly as Java stores it, with no conversion on the
				// managed side.
				return JNIEnv.GetStaticIntField (class_ref, BUTTON_PRIMARY_DISABLED_COLOR_jfieldId);
			}
		}

		static IntPtr BUTTON_PRIMARY_FOCUS_COLOR_jfieldId;

		// Metadata.xml XPath field reference: path="/api/package[@name='io.card.payment.ui']/class[@name='Appearance']/field[@name='BUTTON_PRIMARY_FOCUS_COLOR']"
		[Register ("BUTTON_PRIMARY_FOCUS_COLOR")]
		public static int ButtonPrimaryFocusColor {
			get {
				if (BUTTON_PRIMARY_FOCUS_COLOR_jfieldId == IntPtr.Zero)
					BUTTON_PRIMARY_FOCUS_COLOR_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "BUTTON_PRIMARY_FOCUS_COLOR", "I");
				// Every read goes back to Java, so a later change to the Java static field is seen
				// by the next get.
				return JNIEnv.GetStaticIntField (class_ref, BUTTON_PRIMARY_FOCUS_COLOR_jfieldId);
			}
		}

		static IntPtr BUTTON_PRIMARY_NORMAL_COLOR_jfieldId;

		// Metadata.xml XPath field reference: path="/api/package[@name='io.card.payment.ui']/class[@name='Appearance']/field[@name='BUTTON_PRIMARY_NORMAL_COLOR']"
		[Register ("BUTTON_PRIMARY_NORMAL_COLOR")]
		public static int ButtonPrimaryNormalColor {
			get {
				if (BUTTON_PRIMARY_NORMAL_COLOR_jfieldId == IntPtr.Zero)
					BUTTON_PRIMARY_NORMAL_COLOR_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "BUTTON_PRIMARY_NORMAL_COLOR", "I");
				return JNIEnv.GetStaticIntField (class_ref, BUTTON_PRIMARY_NORMAL_COLOR_jfieldId);
			}
		}

		static IntPtr BUTTON_PRIMARY_PRESSED_COLOR_jfieldId;

		// Metadata.xml XPath field reference: path="/api/package[@name='io.card.payment.ui']/class[@name='Appearance']/field[@name='BUTTON_PRIMARY_PRESSED_COLOR']"
		[Register ("BUTTON_PRIMARY_PRESSED_COLOR")]
		public static int ButtonPrimaryPressedColor {
			get {
				if (BUTTON_PRIMARY_PRESSED_COLOR_jfieldId == IntPtr.Zero)
					BUTTON_PRIMARY_PRESSED_COLOR_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "BUTTON_PRIMARY_PRESSED_COLOR", "I");
				return JNIEnv.GetStaticIntField (class_ref, BUTTON_PRIMARY_PRESSED_COLOR_jfieldId);
			}
		}

		/// <summary>
		/// The four secondary-button properties repeat the pattern of the four primary ones. Each
		/// has its own cached ID and its own field name.
		/// </summary>
		static IntPtr BUTTON_SECONDARY_DISABLED_COLOR_jfieldId;

		// Metadata.xml XPath field reference: path="/api/package[@name='io.card.payment.ui']/class[@name='Appearance']/field[@name='BUTTON_SECONDARY_DISABLED_COLOR']"
		[Register ("BUTTON_SECONDARY_DISABLED_COLOR")]
		public static int ButtonSecondaryDisabledColor {
			get {
				if (BUTTON_SECONDARY_DISABLED_COLOR_jfieldId == IntPtr.Zero)
					BUTTON_SECONDARY_DISABLED_COLOR_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "BUTTON_SECONDARY_DISABLED_COLOR", "I");
				return JNIEnv.GetStaticIntField (class_ref, BUTTON_SECONDARY_DISABLED_COLOR_jfieldId);
			}
		}

		static IntPtr BUTTON_SECONDARY_FOCUS_COLOR_jfieldId;

		// Metadata.xml XPath field reference: path="/api/package[@name='io.card.payment.ui']/class[@name='Appearance']/field[@name='BUTTON_SECONDARY_FOCUS_COLOR']"
		[Register ("BUTTON_SECONDARY_FOCUS_COLOR")]
		public static int ButtonSecondaryFocusColor {
			get {
				if (BUTTON_SECONDARY_FOCUS_COLOR_jfieldId == IntPtr.Zero)
					BUTTON_SECONDARY_FOCUS_COLOR_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "BUTTON_SECONDARY_FOCUS_COLOR", "I");
				return JNIEnv.GetStaticIntField (class_ref, BUTTON_SECONDARY_FOCUS_COLOR_jfieldId);
			}
		}

		static IntPtr BUTTON_SECONDARY_NORMAL_COLOR_jfieldId;

		// Metadata.xml XPath field reference: path="/api/package[@name='io.card.payment.ui']/class[@name='Appearance']/field[@name='BUTTON_SECONDARY_NORMAL_COLOR']"
		[Register ("BUTTON_SECONDARY_NORMAL_COLOR")]
		public static int ButtonSecondaryNormalColor {
			get {
				if (BUTTON_SECONDARY_NORMAL_COLOR_jfieldId == IntPtr.Zero)
					BUTTON_SECONDARY_NORMAL_COLOR_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "BUTTON_SECONDARY_NORMAL_COLOR", "I");
				return JNIEnv.GetStaticIntField (class_ref, BUTTON_SECONDARY_NORMAL_COLOR_jfieldId);
			}
		}

		static IntPtr BUTTON_SECONDARY_PRESSED_COLOR_jfieldId;

		// Metadata.xml XPath field reference: path="/api/package[@name='io.card.payment.ui']/class[@name='Appearance']/field[@name='BUTTON_SECONDARY_PRESSED_COLOR']"
		[Register ("BUTTON_SECONDARY_PRESSED_COLOR")]
		public static int ButtonSecondaryPressedColor {
			get {
				if (BUTTON_SECONDARY_PRESSED_COLOR_jfieldId == IntPtr.Zero)
					BUTTON_SECONDARY_PRESSED_COLOR_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "BUTTON_SECONDARY_PRESSED_COLOR", "I");
				return JNIEnv.GetStaticIntField (class_ref, BUTTON_SECONDARY_PRESSED_COLOR_jfieldId);
			}
		}

		/// <summary>
		/// The four BUTTON_STATE_* properties read Java int arrays instead of single ints.
		/// </summary>
		static IntPtr BUTTON_STATE_DISABLED_jfieldId;

		// Metadata.xml XPath field reference: path="/api/package[@name='io.card.payment.ui']/class[@name='Appearance']/field[@name='BUTTON_STATE_DISABLED']"
		[Register ("BUTTON_STATE_DISABLED")]
		public static IList<int> ButtonStateDisabled {
			get {
				// "[I" is the JNI signature for an int array. The field is therefore read as an
				// object reference through GetStaticObjectField, not through GetStaticIntField.
				if (BUTTON_STATE_DISABLED_jfieldId == IntPtr.Zero)
					BUTTON_STATE_DISABLED_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "BUTTON_STATE_DISABLED", "[I");
				// FromJniHandle takes over the local reference (TransferLocalRef) and wraps the
				// Java array as an IList<int>. Its length and elements are whatever Java holds.
				return JavaArray<int>.FromJniHandle (JNIEnv.GetStaticObjectField (class_ref, BUTTON_STATE_DISABLED_jfieldId), JniHandleOwnership.TransferLocalRef);
			}
		}

		static IntPtr BUTTON_STATE_FOCUSED_jfieldId;

		// Metadata.xml XPath field reference: path="/api/package[@name='io.card.payment.ui']/class[@name='Appearance']/field[@name='BUTTON_STATE_FOCUSED']"
		[Register ("BUTTON_STATE_FOCUSED")]
		public static IList<int> ButtonStateFocused {
			get {
				if (BUTTON_STATE_FOCUSED_jfieldId == IntPtr.Zero)
					BUTTON_STATE_FOCUSED_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "BUTTON_STATE_FOCUSED", "[I");
				return JavaArray<int>.FromJniHandle (JNIEnv.GetStaticObjectField (class_ref, BUTTON_STATE_FOCUSED_jfieldId), JniHandleOwnership.TransferLocalRef);
			}
		}

		static IntPtr BUTTON_STATE_NORMAL_jfieldId;

		// Metadata.xml XPath field reference: path="/api/package[@name='io.card.payment.ui']/class[@name='Appearance']/field[@name='BUTTON_STATE_NORMAL']"
		[Register ("BUTTON_STATE_NORMAL")]
		public static IList<int> ButtonStateNormal {
			get {
				if (BUTTON_STATE_NORMAL_jfieldId == IntPtr.Zero)
					BUTTON_STATE_NORMAL_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "BUTTON_STATE_NORMAL", "[I");
				return JavaArray<int>.FromJniHandle (JNIEnv.GetStaticObjectField (class_ref, BUTTON_STATE_NORMAL_jfieldId), JniHandleOwnership.TransferLocalRef);
			}
		}

		static IntPtr BUTTON_STATE_PRESSED_jfieldId;

		// Metadata.xml XPath field reference: path="/api/package[@name='io.card.payment.ui']/class[@name='Appearance']/field[@name='BUTTON_STATE_PRESSED']"
		[Register ("BUTTON_STATE_PRESSED")]
		public static IList<int> ButtonStatePressed {
			get {
				if (BUTTON_STATE_PRESSED_jfieldId == IntPtr.Zero)
					BUTTON_STATE_PRESSED_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "BUTTON_STATE_PRESSED", "[I");
				return JavaArray<int>.FromJniHandle (JNIEnv.GetStaticObjectField (class_ref, BUTTON_STATE_PRESSED_jfieldId), JniHandleOwnership.TransferLocalRef);
			}
		}

		static IntPtr DEFAULT_BACKGROUND_COLOR_jfieldId;

		// Metadata.xml XPath field reference: path="/api/package[@name='io.card.payment.ui']/class[@name='Appearance']/field[@name='DEFAULT_BACKGROUND_COLOR']"
		[Register ("DEFAULT_BACKGROUND_COLOR")]
		public static int DefaultBackgroundColor {
			get {
				if (DEFAULT_BACKGROUND_COLOR_jfieldId == IntPtr.Zero)
					DEFAULT_BACKGROUND_COLOR_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "DEFAULT_BACKGROUND_COLOR", "I");
				// Read the same way as the button colors. No fallback value is supplied on the
				// managed side.
				return JNIEnv.GetStaticIntField (class_ref, DEFAULT_BACKGROUND_COLOR_jfieldId);
			}
		}

		static IntPtr PAL_BLUE_COLOR_jfieldId;

		// Metadata.xml XPath field reference: path="/api/package[@name='io.card.payment.ui']/class[@name='Appearance']/field[@name='PAL_BLUE_COLOR']"
		[Register ("PAL_BLUE_COLOR")]
		public static int PalBlueColor {
			get {
				if (PAL_BLUE_COLOR_jfieldId == IntPtr.Zero)
					PAL_BLUE_COLOR_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "PAL_BLUE_COLOR", "I");
				// Like every int property here, this getter caches only the field ID, never the
				// value it reads.
				return JNIEnv.GetStaticIntField (class_ref, PAL_BLUE_COLOR_jfieldId);
			}
		}

		static IntPtr PAL_BLUE_COLOR_OPACITY_66_jfieldId;

		// Metadata.xml XPath field reference: path="/api/package[@name='io.card.payment.ui']/class[@name='Appearance']/field[@name='PAL_BLUE_COLOR_OPACITY_66']"
		[Register ("PAL_BLUE_COLOR_OPACITY_66")]
		public static int PalBlueColorOpacity66 {
			get {
				if (PAL_BLUE_COLOR_OPACITY_66_jfieldId == IntPtr.Zero)
					PAL_BLUE_COLOR_OPACITY_66_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "PAL_BLUE_COLOR_OPACITY_66", "I");
				// The property name keeps the digits of the Java field name as they are. The value
				// is read as a plain int like the other properties of that type.
				return JNIEnv.GetStaticIntField (class_ref, PAL_BLUE_COLOR_OPACITY_66_jfieldId);
			}
		}

		static IntPtr PAY_BLUE_COLOR_jfieldId;

		// Metadata.xml XPath field reference: path="/api/package[@name='io.card.payment.ui']/class[@name='Appearance']/field[@name='PAY_BLUE_COLOR']"
		[Register ("PAY_BLUE_COLOR")]
		public static int PayBlueColor {
			get {
				if (PAY_BLUE_COLOR_jfieldId == IntPtr.Zero)
					PAY_BLUE_COLOR_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "PAY_BLUE_COLOR", "I");
				return JNIEnv.GetStaticIntField (class_ref, PAY_BLUE_COLOR_jfieldId);
			}
		}

		static IntPtr TEXT_COLOR_ERROR_jfieldId;

		// Metadata.xml XPath field reference: path="/api/package[@name='io.card.payment.ui']/class[@name='Appearance']/field[@name='TEXT_COLOR_ERROR']"
		[Register ("TEXT_COLOR_ERROR")]
		public static int TextColorError {
			get {
				if (TEXT_COLOR_ERROR_jfieldId == IntPtr.Zero)
					TEXT_COLOR_ERROR_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "TEXT_COLOR_ERROR", "I");
				return JNIEnv.GetStaticIntField (class_ref, TEXT_COLOR_ERROR_jfieldId);
			}
		}

		static IntPtr TEXT_COLOR_LABEL_jfieldId;

		// Metadata.xml XPath field reference: path="/api/package[@name='io.card.payment.ui']/class[@name='Appearance']/field[@name='TEXT_COLOR_LABEL']"
		[Register ("TEXT_COLOR_LABEL")]
		public static int TextColorLabel {
			get {
				if (TEXT_COLOR_LABEL_jfieldId == IntPtr.Zero)
					TEXT_COLOR_LABEL_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "TEXT_COLOR_LABEL", "I");
				return JNIEnv.GetStaticIntField (class_ref, TEXT_COLOR_LABEL_jfieldId);
			}
		}

		static IntPtr TEXT_COLOR_LIGHT_jfieldId;

		// Metadata.xml XPath field reference: path="/api/package[@name='io.card.payment.ui']/class[@name='Appearance']/field[@name='TEXT_COLOR_LIGHT']"
		[Register ("TEXT_COLOR_LIGHT")]
		public static int TextColorLight {
			get {
				if (TEXT_COLOR_LIGHT_jfieldId == IntPtr.Zero)
					TEXT_COLOR_LIGHT_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "TEXT_COLOR_LIGHT", "I");
				return JNIEnv.GetStaticIntField (class_ref, TEXT_COLOR_LIGHT_jfieldId);
			}
		}

		/// <summary>
		/// Follows the object path used by ActionbarBackground, with a signature naming
		/// android.graphics.Typeface.
		/// </summary>
		static IntPtr TYPEFACE_BUTTON_jfieldId;

		// Metadata.xml XPath field reference: path="/api/package[@name='io.card.payment.ui']/class[@name='Appearance']/field[@name='TYPEFACE_BUTTON']"
		[Register ("TYPEFACE_BUTTON")]
		public static global::Android.Graphics.Typeface TypefaceButton {
			get {
				if (TYPEFACE_BUTTON_jfieldId == IntPtr.Zero)
					TYPEFACE_BUTTON_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "TYPEFACE_BUTTON", "Landroid/graphics/Typeface;");
				IntPtr __ret = JNIEnv.GetStaticObjectField (class_ref, TYPEFACE_BUTTON_jfieldId);
				// Ownership of the local reference passes to GetObject here as well. The result is
				// typed as the managed Typeface wrapper.
				return global::Java.Lang.Object.GetObject<global::Android.Graphics.Typeface> (__ret, JniHandleOwnership.TransferLocalRef);
			}
		}
	
		/// <summary>
		/// Java class handle filled in by JNIEnv.FindClass on the first class_ref access and reused
		/// afterward. Every field lookup and read above depends on it.
		/// </summary>
		internal static IntPtr java_class_handle;
		internal static IntPtr class_ref {
			get {
				// The slash-separated name is the JNI form of the Java class name and matches the
				// name in the Register attribute on this class. Every field ID above is looked up
				// against this class.
				return JNIEnv.FindClass ("io/card/payment/ui/Appearance", ref java_class_handle);
			}
		}

		/// <summary>
		/// ThresholdClass and ThresholdType tell the Java.Lang.Object base which Java class and
		/// which managed type this wrapper binds.
		/// </summary>
		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override global::System.Type ThresholdType {
			get { return typeof (Appearance); }
		}

		/// <summary>
		/// Wraps an existing Java reference. The transfer argument says whether the wrapper takes
		/// over the handle or only borrows it. With no public constructor, C# code cannot create a
		/// new Java instance through this class.
		/// </summary>
		protected Appearance (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}
	}
}
