/*
 * Binds a Java class as a managed type that exposes no members. It only resolves and caches the
 * Java class handle through class_ref, reports that handle as its threshold class, and wraps
 * existing Java references through the protected constructor.
 */
using System;
using Android.Runtime;

namespace ZalteLor.UI
{
	// Metadata.xml XPath class reference: path="/api/package[@name='io.card.payment.ui']/class[@name='ViewUtil']"
	[global::Android.Runtime.Register ("io/card/payment/ui/ViewUtil", DoNotGenerateAcw=true)]
	public class ViewUtil : global::Java.Lang.Object {
	
		internal static IntPtr java_class_handle;
		internal static IntPtr class_ref {
			get {
				return JNIEnv.FindClass ("io/card/payment/ui/ViewUtil", ref java_class_handle);
			}
		}

		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override global::System.Type ThresholdType {
			get { return typeof (ViewUtil); }
		}

		protected ViewUtil (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}
	}
}
