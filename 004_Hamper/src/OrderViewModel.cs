/*
 * Holds one Order for the signed-in customer and provides totals, backend fetch and save, payment
 * marking and coupon application. It reads the customer from the CustomerViewModel resolved from
 * ServiceContainer, so that service must be registered before construction. resetOrder is virtual
 * and runs from the constructor, so a subclass override runs before the subclass's own constructor
 * body. Backend calls pass order by ref, which lets DataProvider update or replace it. Most of
 * them are skipped with a success result when AppConfig.USE_DATAPROVIDER_BACKEND is off.
 */
using System;
using Hamper.Core.Lib;
using Hamper.Core.Comm;
using Hamper.Shared.ViewModels;
using Hamper.Core.Models;
using Hamper.Shared.GlobalConfigs;
using Hamper.Shared.UIHelpers;

namespace Hamper
{
	public class OrderViewModel: BaseViewModel
    {
		//ICustomer objects are shared across all platforms -- refer to Shared Layer library
		public Order order;

		protected CustomerViewModel currentCustomerViewModel;

		//constructor
		public OrderViewModel(ViewModelUIDelegate uiDelegate)
            : base(uiDelegate)
		{
			// Must be resolved before resetOrder below, which reads the customer ID from it.
			currentCustomerViewModel = ServiceContainer.Resolve<CustomerViewModel>();
			resetOrder ();
		}

		public int getCustomerID ()
		{
			return order.customerID;
		}

		public int getOrderID ()
		{
			return order.orderID;
		}
			
		public virtual void resetOrder()
		{
			order = null;
			// Starts over with a new Order stamped with the current customer's ID, so earlier
			// garments, promo and dates are gone.
			order = new Order (0);
			order.customerID = currentCustomerViewModel.getCustomerID ();
		}

		public double getSubtotal ()
		{
            if (order == null)
            {
                return 0.00;
			}

			double thisSubtotal = 0.00;

            // Example: counts of 2 at 3.99 and 1 at 5.99 give 13.97; the fee and promo are not
            // applied here.
            foreach (Garment garment in order.garmentInfo.garments)
            {
                thisSubtotal += (garment.count * garment.price);
			}
			return thisSubtotal;
		}

		public DateTime getPickupDate()
		{
			return order.pickup_date;
		}

		public string getPickupLocation()
		{
			return order.pickup_boxID.ToString ();
		}

		public int getTotalGarmentCount()
		{
			int count = 0;
            foreach (Garment garment in order.garmentInfo.garments)
            {
                count += garment.count;
			}

			return count;
		}

		public bool isOrderGarmentEmpty()
		{
			// True when every garment count is zero, and also when the list is empty.
			return this.getTotalGarmentCount () == 0;
		}

		public ResponseCode FetchOrder()
		{
			//test mode, return true immediately
			if (AppConfig.USE_DATAPROVIDER_BACKEND) 
			{
                // An order ID of 0 is treated as not yet saved, so no request is made.
                if ((order == null) || (order.orderID == 0))
                {
                    return ResponseCode.ORDER_NOT_FOUND;
				}
                else
                {
                    // Takes the customer ID from the customer signed in now, not the one stored at
                    // reset.
                    order.customerID = currentCustomerViewModel.customer.customerID;
					return DataProvider.FetchOrder(ref order, null);
				}
			}
		
			return ResponseCode.SUCCESS;
		}

        public void AddOrderToDB()
		{
			order.customerID = currentCustomerViewModel.getCustomerID ();
			// The flag is raised before sending, whatever the outcome.
			currentCustomerViewModel.fetchOrdersFromSource = true;

			// No test-mode check is made here. Only SYS_DOWN and UNKNOWN show a dialog, and the
			// caller gets no result either way.
			ResponseCode response = DataProvider.AddUpdateOrder(ref order, null);
			if (response == ResponseCode.SYS_DOWN) 
			{
				this.uiDelegate.ShowErrorDialogAction("Error", "System is currently down");
			} 
			else if (response == ResponseCode.UNKNOWN) 
			{
				this.uiDelegate.ShowErrorDialogAction("Error", "Unknown error");
			}
		}

		public ResponseCode UpdateOrderAsPaid ()
		{
			// Set before the mode check, so the in-memory order is marked paid even in test mode
			// or when the update fails.
			order.hasPaid = true;

			//test mode, return true immediately
			if (AppConfig.USE_DATAPROVIDER_BACKEND) 
			{
				return DataProvider.AddUpdateOrder(ref order, null);
			}

			return ResponseCode.SUCCESS;
		}

		public bool ApplyCouponCode(string couponCode, bool isGettingDefaultPromo)
		{
			//test mode, return true immediately
			if (!AppConfig.USE_DATAPROVIDER_BACKEND) 
			{
				return true;
			}

			// A user-entered code must be non-empty, while the default-promo lookup needs none.
			if (!isGettingDefaultPromo && string.IsNullOrEmpty (couponCode)) 
			{
				this.uiDelegate.ShowErrorDialogAction("Coupon Code", "Plase enter a valid coupon code");
				return false;
			}

			// The user's code is written onto the existing promo; the default lookup instead sends
			// a blank new promo.
			if (!isGettingDefaultPromo) {
				order.promo.code = couponCode;
			} else {
				order.promo = new Core.Models.Promo ();	
			}

			ResponseCode response = DataProvider.ApplyPromoCode (ref order, null);

			// Dialogs appear only for user-entered codes, and a default-promo lookup fails
			// silently. Only SUCCESS returns true, and any other response returns false.
			if (response == ResponseCode.PROMO_PREVIOUSLY_USED && !isGettingDefaultPromo) 
			{
				
				this.uiDelegate.ShowErrorDialogAction("Coupon Code", "This coupon code has been previously used");
			} 
			else if (response == ResponseCode.EXPIRED_PROMO_CODE && !isGettingDefaultPromo) 
			{

				this.uiDelegate.ShowErrorDialogAction("Coupon Code", "This coupon code is expired");
			} 
			else if (response == ResponseCode.INVALID_CODE) 
			{
				if (!isGettingDefaultPromo) 
				{
					this.uiDelegate.ShowErrorDialogAction("Coupon Code", "Please enter a valid coupon code");
				}
			} 

            else if (response == ResponseCode.SUCCESS) 
            {
                if (!isGettingDefaultPromo)
                {
                    this.uiDelegate.ShowSuccessDialogAction();
                }
                return true;
            }

			return false;
		}
	}
}
