/*
 * Records one garment line on an order: its name, an optional price and count, and a link to the
 * order.
 */
namespace Hamper.Web.Models {
	using System;
	
	public class GarmentInfo {
		public int orderID { get; set; }
		public string name { get; set; }
		public Nullable<double> price { get; set; }
		public Nullable<int> count { get; set; }
		public int p_id { get; set; }
		public int id { get; set; }
	
		public virtual Order Order { get; set; }
	}
}
