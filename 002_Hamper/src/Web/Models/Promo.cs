/*
 * Describes a promo code with a discount, an expiration, an optional use count and percent flag,
 * and links to business domains and uses.
 */
namespace Hamper.Web.Models {
	using System;
	using System.Collections.Generic;
	
	public class Promo {
		/// <summary>
		/// Both collections start empty, so a new promo can take links at once.
		/// </summary>
		public Promo() {
	        this.BizPromo = new HashSet<BizPromo>();
	        this.UsedPromo = new HashSet<UsedPromo>();
	    }

		public int promoID { get; set; }
		public string code { get; set; }
		public double discount_amount { get; set; }
		public System.DateTime expiration { get; set; }
		public Nullable<int> uses { get; set; }
		public Nullable<bool> is_percentage { get; set; }
		public bool is_public { get; set; }
	
	    public virtual ICollection<BizPromo> BizPromo { get; set; }
	    public virtual ICollection<UsedPromo> UsedPromo { get; set; }
	}
}
