/*
 * Summarizes an order's totals and status: quantity, subtotal, discount with a percent flag,
 * delivery fee, tax, total and status text; every field except orderID and the two dates may be
 * null.
 */
namespace Hamper.Web.Models {
	using System;
	
	public class OrderInfo {
		public int orderID { get; set; }
		/// <summary>
		/// qty is a byte, so it holds only 0 to 255.
		/// </summary>
		public Nullable<byte> qty { get; set; }
		public Nullable<decimal> subTotal { get; set; }
		public Nullable<bool> isPercent { get; set; }
		public Nullable<decimal> totalDiscount { get; set; }
		public Nullable<decimal> deliveryFee { get; set; }
		public Nullable<double> tax { get; set; }
		public Nullable<decimal> total { get; set; }
		public Nullable<int> statusID { get; set; }
		public string status_str { get; set; }
		public System.DateTime pickup_date { get; set; }
		public System.DateTime dropoff_date { get; set; }
	}
}
