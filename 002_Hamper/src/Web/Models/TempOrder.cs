/*
 * Records a drop at a box: optional customer and drop date, contact name and phone, bag, guid,
 * suite and the box, which is required.
 */
namespace Hamper.Web.Models {
	using System;
	
	public class TempOrder {
		public int orderID { get; set; }
	    public Nullable<System.DateTime> dropDate { get; set; }
	    public Nullable<int> customerID { get; set; }
	    public string phone_number { get; set; }
	    public string bagID { get; set; }
	    public string first_name { get; set; }
	    public string last_name { get; set; }
	    public string guid { get; set; }
	    public string suite { get; set; }
	    public int boxID { get; set; }
	
		public virtual Customer Customer { get; set; }
	    public virtual HamperBox HamperBox { get; set; }
	}
}
