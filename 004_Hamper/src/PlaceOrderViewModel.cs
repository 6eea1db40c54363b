/*
 * Extends the order model for checkout. It fills the order with the garment price list from
 * MetadataViewModel, tracks the pickup, drop-off and address choices, and computes fee, promo
 * discount, tax and total. getTotal adds getTax to SubtotalAfterDiscount, which is the subtotal
 * plus the delivery fee minus GetPromoDiscount, and each step is clamped at zero. In backend mode
 * the order's garments are MetadataViewModel's cached list, so counts edited here are also cleared
 * by that model's Reset.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Hamper.Core.Models;
using Hamper.Core.Lib;
using Hamper.Core.Comm;
using Hamper.Shared.ViewModels;
using JsonConverter;

namespace Hamper
{
	public class PlaceOrderViewModel: OrderViewModel
	{
		public Order orderFromTable { get; set; }



		public bool isPickUpSelected    { get; set; }
		public bool isDropOffSelected   { get; set; }
		public bool isAddressSelected   { get; set; }
		public bool IsPaymentSuccessfull { get; set; }


		/// <summary>
		/// Field initializers run before the base constructor, so this is set before any
		/// constructor body reads it.
		/// </summary>
		public CustomerViewModel customerViewModel = ServiceContainer.Resolve<CustomerViewModel>();
		bool hasFetched = false;

		/// <summary>
		/// Set only through setDeliveryFee; it starts at 0 and resetOrder does not clear it.
		/// </summary>
		private double fee;


		/// <summary>
		/// The base constructor has already run resetOrder, this class's override, which leaves the
		/// customer ID at 0, so it is set here.
		/// </summary>
		public PlaceOrderViewModel (Hamper.Shared.UIHelpers.ViewModelUIDelegate uiDelegate) 
			: base(uiDelegate)
		{
			order.customerID = customerViewModel.getCustomerID ();

			hasFetched = false;
		}


		public int getCustomerID ()
		{
			return order.customerID;
		}

		public int getOrderID ()
		{
			return order.orderID;
		}

		/// <summary>
		/// This overrides OrderViewModel.resetOrder, so the base constructor runs it too and the
		/// order starts with the price list. It sets customerID to 0 and clears the promo state by
		/// building a new Order.
		/// </summary>
		public override void resetOrder()
		{
			order = null;
			order = new Order (0);
			// Uses MetadataViewModel's list directly, not a copy.
			order.garmentInfo.garments = ServiceContainer.Resolve<MetadataViewModel> ().GetGarmentPrices ();
			order.garmentInfo.IsFetchingPrices = false;
			isPickUpSelected    = false;
			isDropOffSelected   = false;
		}

		public void setDeliveryFee (double f)
		{
			fee = f;
		}

		public double getDeliveryFee()
		{
			return fee;
		}

		public double getTotal ()
		{			
			// Example: a subtotal of 20, a fee of 5 and a 10% promo give a discount of 2.5,
			// SubtotalAfterDiscount 22.5, tax 1.85625 and a total of 24.35625.
			return Math.Max(SubtotalAfterDiscount () + getTax (), 0);
		}

		public double getTax() 
		{
			// Tax is 8.25% of the discounted subtotal, delivery fee included.
			return Math.Max(this.SubtotalAfterDiscount () * 0.0825, 0); //temporarily hard code tax rate
		}

		public double getPromoAmount()
		{
			// A negative promoID means no promo and gives 0. A percentage promo comes back as a
			// fraction, so 15 becomes 0.15, and a fixed promo comes back in dollars.
			if (order.promo.promoID >= 0) 
			{
				if (order.promo.is_percentage) 
				{
					return (order.promo.discount_amount / 100.0);
				} 
				else 
				{
					return order.promo.discount_amount;
				}
			} 
			else 
			{
				return 0;
			}
		}

		public double GetPromoDiscount()
		{
			double dollarReduction = 0.0;
			if (order.promo.is_percentage) 
			{
				// Percentage promos apply to the subtotal plus the delivery fee; a fixed promo is
				// taken as its dollar amount.
				dollarReduction = (getSubtotal() + getDeliveryFee()) * getPromoAmount();
			} 
			else 
			{
				dollarReduction = order.promo.discount_amount;
			}

			return Math.Max(dollarReduction, 0);
		}

		public double SubtotalAfterDiscount()
		{
			double thisSubtotal = 0.00;

			if (order.promo.is_percentage) {
				thisSubtotal = getSubtotal () + getDeliveryFee () - GetPromoDiscount();
			}
			else {
				thisSubtotal = getSubtotal () + getDeliveryFee () - GetPromoDiscount();
			}

			// Both branches compute the same value. A fixed discount larger than the order, such
			// as 30 off 25, gives 0 rather than a negative amount.
			return Math.Max(thisSubtotal, 0);
		}
        
		public bool isOrderEmpty ()
		{
            // Returns false for every order; isOrderGarmentEmpty is the method that checks counts.
            return false;
		}

		public bool isPaymentSetup()
		{
            return true;
		}

		/// <summary>
		/// Swaps in a fresh price list but keeps counts by matching garment id: if the order had id
		/// 3 with count 2, the new id 3 gets count 2. Garments missing from the new list are
		/// dropped, and new ones keep their fetched count. In backend mode the new list can be the
		/// same cached list the order already holds.
		/// </summary>
		public void repopulateGarmentList()
		{
			List<Garment> thisGarmentList = ServiceContainer.Resolve<MetadataViewModel> ().GetGarmentPrices ();

			if ((order.garmentInfo != null) && (order.garmentInfo.garments != null)) 
            {
                foreach (Garment garment in order.garmentInfo.garments)
                {
                    foreach (Garment newGarment in thisGarmentList) {
                        if (garment.id == newGarment.id)
                        {
                            newGarment.count = garment.count;
                            break;
                        }
                    }
                }
			}

			order.garmentInfo.garments = thisGarmentList;
		}

		/// <summary>
		/// Same as repopulateGarmentList but matches by name, so a garment keeps its count when
		/// only its id differs.
		/// </summary>
		public void repopulateGarmentListByName()
		{
			List<Garment> thisGarmentList = ServiceContainer.Resolve<MetadataViewModel> ().GetGarmentPrices ();

			if ((order.garmentInfo != null) && (order.garmentInfo.garments != null)) 
			{
				foreach (Garment garment in order.garmentInfo.garments)
				{
					foreach (Garment newGarment in thisGarmentList) {
						if (garment.name == newGarment.name)
						{
							newGarment.count = garment.count;
							break;
						}
					}
				}
			}

			order.garmentInfo.garments = thisGarmentList;
		}

		public void SetSpecialInstructions(string specialInstructions)
		{
			order.instructions = specialInstructions;
		}
	}
}
