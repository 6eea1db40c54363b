/*
 * Holds one order: customer, drop-off and pick-up boxes and dates, status, payment and delivery
 * flags, and its garment lines and optional used promo.
 */
namespace Hamper.Web.Models {
	using System;
	using System.Collections.Generic;
	
	public class Order {
		/// <summary>
		/// GarmentInfo starts as an empty set, so lines can be added without a null check.
		/// </summary>
		public Order() {
	        this.GarmentInfo = new HashSet<GarmentInfo>();
	    }
		
		public int orderID { get; set; }
		public int customerID { get; set; }
		public string dropoff_boxID { get; set; }
		public string pickup_boxID { get; set; }
		public System.DateTime dropoff_date { get; set; }
		public System.DateTime pickup_date { get; set; }
		public int rfID { get; set; }
		public int statusID { get; set; }
		public string instructions { get; set; }
		public bool hasPaid { get; set; }
		public bool isDelivery { get; set; }
		public bool deliverToHomeAddress { get; set; }
		public bool didSkip { get; set; }
		public string confirmation { get; set; }
		/// <summary>
		/// addressIndex and deliveryFee may be null; boxes are referenced here by string IDs, while
		/// HamperBox has an int boxID.
		/// </summary>
		public Nullable<int> addressIndex { get; set; }
		public Nullable<decimal> deliveryFee { get; set; }
		public bool hasWashNFold { get; set; }
		public string paymentMethod { get; set; }
		public decimal branchCredit { get; set; }
	
		public virtual Customer Customer { get; set; }
	    public virtual ICollection<GarmentInfo> GarmentInfo { get; set; }
	    public virtual UsedPromo UsedPromo { get; set; }
	}
}
