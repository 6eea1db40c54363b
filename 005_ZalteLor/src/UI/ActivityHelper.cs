/*
 * Wraps the Java class io/card/payment/ui/ActivityHelper through JNI and exposes its static
 * holoSupported method to managed code. The class handle and the method ID are looked up on first
 * use and kept in static fields, so later calls skip the lookup.
 */
using System;

using Android.Runtime;

namespace ZalteLor.UI {
	[global::Android.Runtime.Register ("io/card/payment/ui/ActivityHelper", DoNotGenerateAcw=true)]
	public class ActivityHelper : global::Java.Lang.Object {

		internal static IntPtr java_class_handle;
		internal static IntPtr class_ref {
			get {
				// Passing the field by ref lets FindClass store the resolved handle there and
				// return it on later calls.
				return JNIEnv.FindClass ("io/card/payment/ui/ActivityHelper", ref java_class_handle);
			}
		}

		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override global::System.Type ThresholdType {
			get { return typeof (ActivityHelper); }
		}

		/// <summary>
		/// Used by the runtime to wrap an existing Java object; transfer states who owns the
		/// handle.
		/// </summary>
		protected ActivityHelper (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		static IntPtr id_addActionBarIfSupported_Landroid_app_Activity_;
		static IntPtr id_holoSupported;
		static IntPtr id_setActivityTheme_Landroid_app_Activity_Z;
		static IntPtr id_setFlagSecure_Landroid_app_Activity_;
		static IntPtr id_setupActionBarIfSupported_Landroid_app_Activity_Landroid_widget_TextView_Ljava_lang_String_Ljava_lang_String_Landroid_graphics_drawable_Drawable_;

		[global::Android.Runtime.Register ("holoSupported", "()Z", "")]
		public static unsafe bool HoloSupported ()
		{
			// The "()Z" signature means no arguments and a boolean result.
			if (id_holoSupported == IntPtr.Zero)
				id_holoSupported = JNIEnv.GetStaticMethodID (class_ref, "holoSupported", "()Z");
			try {
				bool __ret = JNIEnv.CallStaticBooleanMethod  (class_ref, id_holoSupported);
				return __ret;
			} finally {
			}
		}

	}
}
