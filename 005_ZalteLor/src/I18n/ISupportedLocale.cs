/*
 * Declares a managed binding for a Java interface that takes an enum type parameter, so Java
 * objects implementing it can be called from C# through the invoker type named in the Register
 * attribute. Name maps to Java's getName. GetAdaptedDisplay sends a Java enum value and a string
 * to getAdaptedDisplay and returns that method's string result.
 */
using System;
using Android.Runtime;

namespace ZalteLor.I18n
{
	// Metadata.xml XPath interface reference: path="/api/package[@name='io.card.payment.i18n']/interface[@name='SupportedLocale']"
	[Java.Interop.JavaTypeParameters(new string[] { "E extends java.lang.Enum<?>" })]
	[Register ("io/card/payment/i18n/SupportedLocale", "", "ZalteLor.I18n.ISupportedLocaleInvoker")]
	public interface ISupportedLocale : IJavaObject {

		// Read-only. Each get calls Java's no-argument getName, whose JNI signature returns a
		// java.lang.String.
		string Name {
			// Metadata.xml XPath method reference: path="/api/package[@name='io.card.payment.i18n']/interface[@name='SupportedLocale']/method[@name='getName' and count(parameter)=0]"
			[Register ("getName", "()Ljava/lang/String;", "GetGetNameHandler:ZalteLor.I18n.ISupportedLocaleInvoker, ZalteLor")]
			get;
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='io.card.payment.i18n']/interface[@name='SupportedLocale']/method[@name='getAdaptedDisplay' and count(parameter)=2 and parameter[1][@type='E'] and parameter[2][@type='java.lang.String']]"
		[Register ("getAdaptedDisplay", "(Ljava/lang/Enum;Ljava/lang/String;)Ljava/lang/String;", "GetGetAdaptedDisplay_Ljava_lang_Enum_Ljava_lang_String_Handler:ZalteLor.I18n.ISupportedLocaleInvoker, ZalteLor")]
		string GetAdaptedDisplay (Java.Lang.Object p0, string p1);

	}
}
