/*
 * Records that a customer applied a promo to an order, with an optional use count.
 */
namespace Hamper.Web.Models {
	using System;
	
	public class UsedPromo {
		public int promoID { get; set; }
		public int customerID { get; set; }
		public int orderID { get; set; }
		public Nullable<int> uses { get; set; }
	
		public virtual Customer Customer { get; set; }
		public virtual Order Order { get; set; }
		public virtual Promo Promo { get; set; }
	}
}
