/*
 * Names the accepted login types and checks a string against them by exact, case-sensitive match;
 * null or unknown strings return false.
 */
using System;

namespace Hamper.CoreV2.Constants {
	public class SupportedLoginTypes {
		public const string native = "native";
		public const string fb = "fb";
		public const string box = "box";

		private static string[] SUPPORTED_LOGIN_TYPES = {
			native,
			fb,
			box
		};

		public static bool IsLoginSupported(string s) {
			return Array.IndexOf(SUPPORTED_LOGIN_TYPES, s) >= 0;
		}
	}
}
