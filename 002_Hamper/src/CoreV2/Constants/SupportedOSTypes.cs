/*
 * Checks a string against the two OS names by exact, case-sensitive match, so "ios" or null is
 * rejected.
 */
using System;

namespace Hamper.CoreV2.Constants {
	public class SupportedOSTypes {
		public const string IOS = "IOS";
		public const string Android = "Android";

		private static string[] SUPPORTED_OS_TYPES = {
			IOS,
			Android
		};

		public static bool IsOSSupported(string s) {
			return Array.IndexOf(SUPPORTED_OS_TYPES, s) >= 0;
		}
	}
}
