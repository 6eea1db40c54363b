using System;

namespace Hamper.Client.Object {
	/// <summary>
	/// User credentials access token
	/// </summary>
	public class AuthToken {
		public string access_token;
		public string token_type;
		public int expires_in;

		public AuthToken() {
			this.access_token = null;
			this.token_type = null;
			// -1 marks a lifetime not yet received.
			this.expires_in = -1;
		}

		/// <summary>
		/// Return true iff AuthToken is valid.
		/// </summary>
		public bool IsValid() {
			// Only the token text is checked; expires_in and token_type have no effect on
			// validity.
			if (String.IsNullOrEmpty(this.access_token)) {
				return false;
			}

			return true;
		}
	}
}
