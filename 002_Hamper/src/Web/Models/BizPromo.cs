/*
 * Links a domain name to an optional promo, since promoID may be null.
 */
namespace Hamper.Web.Models {
	using System;
	
	public class BizPromo {
		public int bizPromoID { get; set; }
		public string domain { get; set; }
		public Nullable<int> promoID { get; set; }
	
		public virtual Promo Promo { get; set; }
	}
}
