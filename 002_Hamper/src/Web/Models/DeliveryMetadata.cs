/*
 * Carries delivery settings for a region and area: tax, fee, optional opening hours and pickup
 * window, zip code and an optional minimum fee.
 */
namespace Hamper.Web.Models {
	public class DeliveryMetadata {
		public string RegionID { get; set; }
		public string AreaID { get; set; }

		public double Tax { get; set; }
		public decimal DeliveryFee { get; set; }

		public int? OpenTime { get; set; }
		public int? CloseTime { get; set; }
		public double? PickupWindow { get; set; }

		public int ZipCode { get; set; }
		public string Descr { get; set; }
		public double? MinimumDeliveryFee { get; set; }
	}
}
