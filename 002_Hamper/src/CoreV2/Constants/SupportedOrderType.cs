/*
 * Accepts only the order types current and history, matched exactly and case-sensitively; any
 * other string, including null, is rejected.
 */
using System;

namespace Hamper.CoreV2.Constants {
	public class SupportedOrderType {
		public const string current = "current";
		public const string history = "history";

		private static string[] SUPPORTED_ORDER_TYPES = {
			current,
			history
		};

		public static bool IsOrderTypeSupported(string s) {
			return Array.IndexOf(SUPPORTED_ORDER_TYPES, s) >= 0;
		}
	}
}
