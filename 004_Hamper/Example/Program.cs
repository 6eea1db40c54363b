// The caller's part for 004's older view models, over 001's DataProvider (the HPacket protocol):
// registers CustomerViewModel and MetadataViewModel, then signs up, verifies, logs in, edits the
// profile, places an order with a promo and lists the pickup and drop-off slots, printing each
// result. Needs HAMPER_SERVER_URL (e.g. the server stand-in, stubs/HamperServer).
using System;
using System.Globalization;
using System.Linq;
using Hamper;
using Hamper.Core.Models;
using Hamper.Shared.UIHelpers;
using Hamper.Shared.ViewModels;

// The program stops here with exit code 2, before anything is registered or sent, so a missing
// server address fails at once rather than at the first request.
if (string.IsNullOrEmpty (Environment.GetEnvironmentVariable ("HAMPER_SERVER_URL"))) {
	Console.Error.WriteLine ("Set HAMPER_SERVER_URL to the server to use, e.g. http://127.0.0.1:5080/");
	return 2;
}
// The phone's locale: the slot labels are written for US English ("8 AM - 9 AM").
CultureInfo.CurrentCulture = CultureInfo.GetCultureInfo ("en-US");

// The screens' callbacks; the view models report their errors and successes through them.
var ui = new ViewModelUIDelegate {
	ShowErrorDialogAction = (title, message) => Console.WriteLine ($"    (error dialog) {title}: {message}"),
	ShowErrorDialogActionCreateAccount = (title, message) => Console.WriteLine ($"    (error dialog) {title}: {message}"),
	ShowSuccessDialogAction = () => Console.WriteLine ("    (ShowSuccessDialogAction)"),
	OnSuccessLoginAction = () => Console.WriteLine ("    (OnSuccessLoginAction)"),
	OnCustomerNotfoundAction = () => Console.WriteLine ("    (OnCustomerNotfoundAction)"),
};
ServiceContainer.Register (() => new CustomerViewModel (ui));
ServiceContainer.Register (() => new MetadataViewModel ());
// This one CustomerViewModel is reused for login, verification, profile edits and the order list,
// so its customer field carries each step's result into the next.
var account = ServiceContainer.Resolve<CustomerViewModel> ();

// A fresh e-mail each run, so the example can be run again against the same server.
string email = $"example{DateTime.UtcNow:yyyyMMddHHmmssfff}@mail.example", password = "example-pw";

Console.WriteLine ($"Create account {email}:");
var signUp = new CreateAccountViewModel (ui);
signUp.HomeAddress ("1 Main St", "77003", "");
// The address is given first through HomeAddress, so AddCustomerToDB is called with it already set
// on the view model.
bool added = signUp.AddCustomerToDB ("Ann", "Lee", "(713) 555-0101", email, password, false);
Console.WriteLine ($"  added: {added}, customerID {signUp.customer.customerID}, verified {signUp.customer.verified}");

Console.WriteLine ("Log in before verifying:");
// Interpolation runs left to right, so verifyCustomer is read only after ValidateLogin has run.
Console.WriteLine ($"  logged in: {account.ValidateLogin (email, password)} (awaiting the code mailed to {account.verifyCustomer.email})");

// The stand-in gives new customers the development database's code and prints it on its console.
const int code = 111111;
Console.WriteLine ($"Verify with code {code} (then log in):");
// VerifyCustomerCode also gets the e-mail and password, and account.customer is read only after it
// returns, so the next line shows the logged-in customer.
bool verified = account.VerifyCustomerCode (code, email, password);
Customer c = account.customer;
Console.WriteLine ($"  logged in: {verified}, customerID {c.customerID}, {account.getCustomerName ()}, {c.phone_number}, verified {c.verified}, {account.GetPrettyAddress1 ()} {c.zip_1}");

Console.WriteLine ("Change the name to Anna Leigh (phone left empty, so unchanged):");
Console.WriteLine ($"  updated: {account.UpdateCustomer ("Anna", "Leigh", "")}");
Console.WriteLine ("Change the home address to 22 Elm St, suite 4B, 77005:");
Console.WriteLine ($"  updated: {account.UpdateCustomerAddress ("22 Elm St", "77005", "4B", 1)}");
// The customer is read again after the two updates, so the line below prints the stored values
// rather than the ones just passed in.
account.StayLoginValidateLogin (email, password);
c = account.customer;
Console.WriteLine ($"  the server now holds: {account.getCustomerName ()}, {c.phone_number}, {c.street_address_1} / {c.suite_1} / {c.zip_1}");

Console.WriteLine ("Build an order: 2 Shirt, 1 Tie:");
var placeOrder = new PlaceOrderViewModel (ui);
Console.WriteLine ($"  price list: {placeOrder.order.garmentInfo.garments.Count} garments");
// First throws InvalidOperationException if the price list has no garment named "Shirt" (or "Tie"
// on the next line).
placeOrder.order.garmentInfo.garments.First (g => g.name == "Shirt").count = 2;
placeOrder.order.garmentInfo.garments.First (g => g.name == "Tie").count = 1;
placeOrder.SetSpecialInstructions ("Hang the shirts");
// Below the minimum order price, the delivery fee applies.
DeliveryServiceTime times = ServiceContainer.Resolve<MetadataViewModel> ().GetDeliveryServiceTimes ();
// With a subtotal of 20.00 and a minimum of 25.00, the fee is times.delivery_fee; at 25.00 or more
// it is 0.
placeOrder.setDeliveryFee (placeOrder.getSubtotal () < times.minimum_delivery_price ? times.delivery_fee : 0);
// The fee is set on the view model and copied into the order separately, so both hold the same
// value when Print and AddOrderToDB run.
placeOrder.order.deliveryFee = placeOrder.getDeliveryFee ();
Print ();

Console.WriteLine ($"Pickup and drop-off slots ({times.pickup_start_hour}:00 to {times.pickup_end_hour}:00, {times.pickup_window_duration} h windows):");
var picker = new DateTimePickerViewModel (ui);
picker.SetPickUpDateTime ();
Console.WriteLine ($"  pickup dates: {string.Join (", ", picker.GetPickUpDates ())}");
// Indexing [0] throws if no pickup dates come back; the times listed are for the selection made by
// the call above.
Console.WriteLine ($"  pickup times on {picker.GetPickUpDates () [0]}: {string.Join (", ", picker.GetPickUpTimes ().Select (t => t.Trim ()))}");
picker.SetPickUpDateTime (picker.GetPickUpDates () [0], 0);
// The drop-off lists are built only after a pickup is chosen, so this call must follow
// SetPickUpDateTime with a date and time index.
picker.SetDsiplayDropOffDateTime ();
Console.WriteLine ($"  drop-off dates: {string.Join (", ", picker.GetDropOffDates ())}");
Console.WriteLine ($"  drop-off times: {string.Join (", ", picker.GetDropOffTimes ().Select (t => t.Trim ()))}");
// Index 9 picks the tenth drop-off time, so at least ten times must be listed for that date.
picker.SetDropOffDateTime (picker.GetDropOffDates () [0], 9);
// The chosen dates live on the picker and must be copied into the order before it is saved.
placeOrder.order.pickup_date = picker.PickUpDate;
placeOrder.order.dropoff_date = picker.DropOffDate;
Console.WriteLine ($"  chosen: pickup {picker.PickUpDate:ddd MMM d h tt}, drop-off {picker.DropOffDate:ddd MMM d h tt}");

Console.WriteLine ("Apply promo code UNLIMITED_PROMO:");
Console.WriteLine ($"  applied: {placeOrder.ApplyCouponCode ("UNLIMITED_PROMO", false)}");
Print ();

Console.WriteLine ("Save the order, then fetch it:");
// AddOrderToDB must run before getOrderID and FetchOrder, which read the order it saved.
placeOrder.AddOrderToDB ();
Console.WriteLine ($"  saved as orderID {placeOrder.getOrderID ()}");
Console.WriteLine ($"  fetched: {placeOrder.FetchOrder ()}");
Order o = placeOrder.order;
Console.WriteLine ($"  orderID {o.orderID}, customerID {o.customerID}, status {o.status}, \"{o.instructions}\", pickup {o.pickup_date:ddd MMM d h tt}, drop-off {o.dropoff_date:ddd MMM d h tt}");
Console.WriteLine ($"  {o.garmentCount} garments: " + string.Join (", ", o.garmentInfo.garments.Select (g => $"{g.count} {g.name} @ {g.price:F2}")) + $"; the server's total {o.total:F4}");
Print ();
Console.WriteLine ($"  current orders: {account.GetCurrentOrders ().Count}; can cancel (until 2 h before pickup): {account.CanCancelOrder (o)}");
return 0;

// Print is a local function that captures placeOrder, so it may be called only after placeOrder
// has been assigned.
void Print ()
{
	// A promoID below 0 is how Print tells that no promo is applied.
	Promo promo = placeOrder.order.promo;
	// With discount_amount 10 and is_percentage true, the promo part reads "CODE (10 %) -"
	// followed by GetPromoDiscount to two decimals.
	Console.WriteLine ($"  subtotal {placeOrder.getSubtotal ():F2}, fee {placeOrder.getDeliveryFee ():F2}, promo "
		+ (promo.promoID < 0 ? "none" : $"{promo.code} ({promo.discount_amount}{(promo.is_percentage ? " %" : " $")}) -{placeOrder.GetPromoDiscount ():F2}")
		+ $", tax {placeOrder.getTax ():F2}, total {placeOrder.getTotal ():F2}");
}
