/*
 * Holds a numeric reset code for one customer, with its creation and expiry times.
 */
namespace Hamper.Web.Models {
	using System;
	
	public class ResetPasswordCode {
		public int customerID { get; set; }
		public int code { get; set; }
		public System.DateTime createdOn { get; set; }
		public System.DateTime expireOn { get; set; }
	
	    public virtual Customer Customer { get; set; }
	}
}
