namespace Hamper.Web.Models {
	/// <summary>
	/// Keyed by customerID, so one row per customer is overwritten rather than appended.
	/// </summary>
	public class MobileDebuggingInfo {
		public int customerID { get; set; }
		public string OS { get; set; }
		public string APP_VERSION { get; set; }
		public string SYSTEM_VERSION { get; set; }
		public string ADVERTISING_IDENTIFIER { get; set; }
		public string DPL_VERSION { get; set; }
	
		public virtual Customer Customer { get; set; }
	}
}
