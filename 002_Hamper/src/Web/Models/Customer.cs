/*
 * Holds a customer record with up to three saved addresses, and its orders, temporary orders and
 * used promos.
 */
namespace Hamper.Web.Models {
	using System;
	using System.Collections.Generic;

	public class Customer {
	    /// <summary>
	    /// All three collections start as empty sets, so code can add to a new customer's
	    /// collections without a null check.
	    /// </summary>
	    public Customer() {
	        this.Order = new HashSet<Order>();
	        this.TempOrder = new HashSet<TempOrder>();
	        this.UsedPromo = new HashSet<UsedPromo>();
	    }

		public int customerID { get; set; }
		public string first_name { get; set; }
		public string last_name { get; set; }
		public string email { get; set; }
		public string phone_number { get; set; }
		public string street_address_1 { get; set; }
		public string zip_1 { get; set; }
		public string suite_1 { get; set; }
		public string street_address_2 { get; set; }
		public string zip_2 { get; set; }
		public string suite_2 { get; set; }
		public string password { get; set; }
		public System.DateTime createdOn { get; set; }
		/// <summary>
		/// createdOn always has a value, while lastLogin may stay null.
		/// </summary>
		public Nullable<System.DateTime> lastLogin { get; set; }
		public bool verified { get; set; }
		/// <summary>
		/// Addresses use numbered slots 1 to 3, each with a street, zip and suite, and each with a
		/// matching address_name field below.
		/// </summary>
		public string street_address_3 { get; set; }
		public string zip_3 { get; set; }
		public string suite_3 { get; set; }
		public string address_name_1 { get; set; }
		public string address_name_2 { get; set; }
		public string address_name_3 { get; set; }
		public string stripeCid { get; set; }
		public string referralUrlAlias { get; set; }
	
	    /// <summary>
	    /// MobileDebuggingInfo and ResetPasswordCode are single references rather than collections,
	    /// so a customer has at most one of each, and either may be null.
	    /// </summary>
	    public virtual MobileDebuggingInfo MobileDebuggingInfo { get; set; }
	    public virtual ICollection<Order> Order { get; set; }
	    public virtual ResetPasswordCode ResetPasswordCode { get; set; }
	    public virtual ICollection<TempOrder> TempOrder { get; set; }
	    public virtual ICollection<UsedPromo> UsedPromo { get; set; }
	}
}
