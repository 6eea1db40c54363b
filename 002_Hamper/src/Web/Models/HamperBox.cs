/*
 * Describes a box by guid and address, with optional coordinates, and links it to the temporary
 * orders left in it.
 */
namespace Hamper.Web.Models {
	using System;
	using System.Collections.Generic;
	
	public class HamperBox {
	    public HamperBox() {
	        this.TempOrder = new HashSet<TempOrder>();
	    }
	
		public int boxID { get; set; }
		public string guid { get; set; }
		public string street_address { get; set; }
		public string zip_1 { get; set; }
		public string suite_1 { get; set; }
		public Nullable<decimal> lat { get; set; }
		/// <summary>
		/// The @ prefix escapes the keyword long so it can serve as the property name.
		/// </summary>
		public Nullable<decimal> @long { get; set; }
		public System.DateTime lastLogin { get; set; }
	
	    public virtual ICollection<TempOrder> TempOrder { get; set; }
	}
}
