/*
 * Carries one garment's id, name and price, with an optional sort index.
 */
namespace Hamper.Web.Models {
	using System;
	
	public class FetchGarmentPrices_Result {
		public int id { get; set; }
		public string name { get; set; }
		public double price { get; set; }
		public Nullable<int> sort_index { get; set; }
	}
}
