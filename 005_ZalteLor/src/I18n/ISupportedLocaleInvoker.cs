using System;
using Android.Runtime;

namespace ZalteLor.I18n
{
	/// <summary>
	/// Wraps a Java object that implements io.card.payment.i18n.SupportedLocale. The runtime makes one when a
	/// handle is asked for as an ISupportedLocale (ISupportedLocale's [Register] names this type), and each member
	/// calls the Java method through JNIEnv. The Get...Handler methods named in ISupportedLocale's [Register]
	/// attributes serve the other direction: Java calling a .NET implementation of the interface.
	/// </summary>
	[global::Android.Runtime.Register ("io/card/payment/i18n/SupportedLocale", DoNotGenerateAcw=true)]
	internal class ISupportedLocaleInvoker : global::Java.Lang.Object, ISupportedLocale {

		static IntPtr java_class_handle;
		static IntPtr interface_ref {
			get {
				return JNIEnv.FindClass ("io/card/payment/i18n/SupportedLocale", ref java_class_handle);
			}
		}

		/// <summary>
		/// The Java class of the wrapped object. Method IDs are looked up on it, once per wrapper, since two
		/// locales may be of different classes.
		/// </summary>
		IntPtr class_ref;

		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override global::System.Type ThresholdType {
			get { return typeof (ISupportedLocaleInvoker); }
		}

		public static ISupportedLocale GetObject (IntPtr handle, JniHandleOwnership transfer)
		{
			return global::Java.Lang.Object.GetObject<ISupportedLocale> (handle, transfer);
		}

		static IntPtr Validate (IntPtr handle)
		{
			if (!JNIEnv.IsInstanceOf (handle, interface_ref))
				throw new InvalidCastException (string.Format ("Unable to convert instance of type '{0}' to type '{1}'.",
							JNIEnv.GetClassNameFromInstance (handle), "io.card.payment.i18n.SupportedLocale"));
			return handle;
		}

		/// <summary>
		/// Takes the handle as the base constructor does (transfer says who releases it) and keeps a global
		/// reference to the object's class.
		/// </summary>
		public ISupportedLocaleInvoker (IntPtr handle, JniHandleOwnership transfer) : base (Validate (handle), transfer)
		{
			IntPtr local_ref = JNIEnv.GetObjectClass (((global::Java.Lang.Object) this).Handle);
			class_ref = JNIEnv.NewGlobalRef (local_ref);
			JNIEnv.DeleteLocalRef (local_ref);
		}

		protected override void Dispose (bool disposing)
		{
			if (class_ref != IntPtr.Zero)
				JNIEnv.DeleteGlobalRef (class_ref);
			class_ref = IntPtr.Zero;
			base.Dispose (disposing);
		}

		IntPtr id_getName;
		public string Name {
			get {
				if (id_getName == IntPtr.Zero)
					id_getName = JNIEnv.GetMethodID (class_ref, "getName", "()Ljava/lang/String;");
				// The returned local reference is handed to GetString, which releases it.
				return JNIEnv.GetString (JNIEnv.CallObjectMethod (((global::Java.Lang.Object) this).Handle, id_getName), JniHandleOwnership.TransferLocalRef);
			}
		}

		IntPtr id_getAdaptedDisplay_Ljava_lang_Enum_Ljava_lang_String_;
		public string GetAdaptedDisplay (global::Java.Lang.Object p0, string p1)
		{
			if (id_getAdaptedDisplay_Ljava_lang_Enum_Ljava_lang_String_ == IntPtr.Zero)
				id_getAdaptedDisplay_Ljava_lang_Enum_Ljava_lang_String_ = JNIEnv.GetMethodID (class_ref, "getAdaptedDisplay", "(Ljava/lang/Enum;Ljava/lang/String;)Ljava/lang/String;");
			// The string argument becomes a Java string for the call only; p0 is passed by its own handle.
			IntPtr native_p1 = JNIEnv.NewString (p1);
			try {
				Span<JValue> __args = stackalloc JValue [2];
				__args [0] = new JValue (p0);
				__args [1] = new JValue (native_p1);
				return JNIEnv.GetString (JNIEnv.CallObjectMethod (((global::Java.Lang.Object) this).Handle, id_getAdaptedDisplay_Ljava_lang_Enum_Ljava_lang_String_, __args), JniHandleOwnership.TransferLocalRef);
			} finally {
				JNIEnv.DeleteLocalRef (native_p1);
			}
		}

		static Delegate cb_getName;
		static Delegate GetGetNameHandler ()
		{
			if (cb_getName == null)
				cb_getName = (Func<IntPtr, IntPtr, IntPtr>) n_GetName;
			return cb_getName;
		}

		/// <summary>
		/// Java calling getName() on a .NET implementation: the handles are borrowed (DoNotTransfer), and the
		/// result goes back as a new local reference that Java then owns.
		/// </summary>
		static IntPtr n_GetName (IntPtr jnienv, IntPtr native__this)
		{
			ISupportedLocale __this = global::Java.Lang.Object.GetObject<ISupportedLocale> (native__this, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.NewString (__this.Name);
		}

		static Delegate cb_getAdaptedDisplay_Ljava_lang_Enum_Ljava_lang_String_;
		static Delegate GetGetAdaptedDisplay_Ljava_lang_Enum_Ljava_lang_String_Handler ()
		{
			if (cb_getAdaptedDisplay_Ljava_lang_Enum_Ljava_lang_String_ == null)
				cb_getAdaptedDisplay_Ljava_lang_Enum_Ljava_lang_String_ = (Func<IntPtr, IntPtr, IntPtr, IntPtr, IntPtr>) n_GetAdaptedDisplay_Ljava_lang_Enum_Ljava_lang_String_;
			return cb_getAdaptedDisplay_Ljava_lang_Enum_Ljava_lang_String_;
		}

		static IntPtr n_GetAdaptedDisplay_Ljava_lang_Enum_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0, IntPtr native_p1)
		{
			ISupportedLocale __this = global::Java.Lang.Object.GetObject<ISupportedLocale> (native__this, JniHandleOwnership.DoNotTransfer);
			global::Java.Lang.Object p0 = global::Java.Lang.Object.GetObject<global::Java.Lang.Object> (native_p0, JniHandleOwnership.DoNotTransfer);
			string p1 = JNIEnv.GetString (native_p1, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.NewString (__this.GetAdaptedDisplay (p0, p1));
		}
	}
}
