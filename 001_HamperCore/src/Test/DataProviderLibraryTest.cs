/*
 * Runs an end-to-end check of the DataProvider calls using one dummy customer and a set of dummy
 * orders kept in static fields. Run reads flag pairs, can first remove leftovers from an earlier
 * run, and then repeats RunAllTests loop_count times with a TearDown after each pass. In each
 * pass, SetUp resets the shared customer and order, and then a short-circuit chain of tests runs
 * in a fixed order. Many tests read or replace state left by earlier ones: addCustomer, addOrder1,
 * savedOrderID, date and hasOrderChanged. Results go only to the Logger; nothing is returned to
 * the caller of Run.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using HAMPER = Hamper.Core;
using Hamper.Core.Models;
using Hamper.Core.Util;
using Hamper.Core.Util.Config;
using Hamper.Core.Util.Exception;
using Hamper.Core.Comm;
using Hamper.Core.Lib;

namespace Hamper.Core.Test
{
	/// <summary>
	/// Every member is static, so the class holds a single shared test session, and the tests only
	/// work in the order RunAllTests calls them.
	/// </summary>
	public class DataProviderLibraryTest
	{
		/// <summary>
		/// ResetDummyCustomer copies these values onto the shared customer, and the login checks
		/// compare the backend's answers against them.
		/// </summary>
		private const string first_name = "DPLTest_first";
		private const string last_name = "DPLTest_last";
		private const string email = "DPLTest_email@mail.example";
		private const string phoneNum = "(098) 765 - 4321";
		private const string address_name_1 = "Pepsi";
		private const string street_address_1 = "1234 Katy St";
		private const string zip_1 = "78705";
		private const string suite_1 = "414";
		private const string address_name_2 = "Xerox";
		private const string street_address_2 = "5678 Sugarland St";
		private const string zip_2 = "77084";
		private const string suite_2 = "313";
		private const string password = "DPLTest_password";
		private const string address_name_3 = "McDonalds";
		private const string street_address_3 = "9873 Rando Avenue";
		private const string zip_3 = "77498";
		private const string suite_3 = "12345678";
		
		/// <summary>
		/// TestUpdateCustomer applies these values and then checks that a fresh login returns them.
		/// </summary>
		private const string first_name_changed = "DPLTest_first_changed";
		private const string last_name_changed = "DPLTest_last_changed";
		private const string email_changed = "DPLTest_email_changed@email.com";
		private const string phone_number_changed = "(123) 123 - 4567";
		private const string street_address_1_changed = "91011 Longview St";
		private const string zip_1_changed = "92129";
		private const string suite_1_changed = "";
	    public const string street_address_2_changed = "600 Gudalupe Street";
		public const string zip_2_changed = "12345";
        public const string suite_2_changed = "999";
		
		/// <summary>
		/// The dummy order uses boxId for both pickup and dropoff; TestUpdateOrder moves only the
		/// dropoff to boxId_changed.
		/// </summary>
		private const string boxId = "9afc4809-b7c1-9c9c-e189-b1cfead24f42";
		private const string boxId_changed = "97dg39k1-m4h9-0d1e-f134-b1cmpos24k09";
		
		/// <summary>
		/// Taken once when the class loads; SetUp pushes it forward to a whole second each time it
		/// runs, and ValidateDates compares against it to the second.
		/// </summary>
		private static DateTime date = DateTime.Now;
		/// <summary>
		/// Never rounded by SetUp; ValidateDates ignores its milliseconds when the updated dropoff
		/// date is checked.
		/// </summary>
		private static DateTime date_changed = DateTime.Now.AddDays(10).AddHours(5).AddSeconds(37);
		
		private const int rfID = 11;
		private const int rfID_changed = 22;
		
		private const OrderStatus status = OrderStatus.DROPPED;
		private const string instructions = "DPLTest_instructions";
		
		/// <summary>
		/// The checks compare returned codes with good_promo.ToLower(), so the backend is expected
		/// to return this mixed-case code in lower case.
		/// </summary>
		private const string good_promo = "tesTprOmo2";
        private const string good_promo_2 = "test";
		private const string good_percent_promo = "unlimited_promo";
		private const string invalid_promo = "invalidtestpromo";
		
		private const string confirmation = "payment_confirmation";
		
		/// <summary>
		/// When true, ValidateDummyOrder expects the values written by TestUpdateOrder; it is set
		/// only after that update saves, and it is cleared again in TearDown.
		/// </summary>
		public static bool hasOrderChanged = false;
		
		private static int addOrderId1;
		private static int addOrderId2;
		private static int addOrderId3;
		/// <summary>
		/// Order id saved by TestAddOrder; every TestApplyPromo round fetches this same order
		/// again.
		/// </summary>
		private static int savedOrderID;

		/// <summary>
		/// Shared customer; several tests swap in a new Customer, so only the fields the backend
		/// fills in, or the test sets, survive.
		/// </summary>
		private static Customer addCustomer = new Customer ();
		private static Order addOrder1 = new Order(0);

		/// <summary>
		/// Set by SetProperty from the "-l" and "-clean" flags.
		/// </summary>
		private static int loop_count = 1;
		private static bool should_clean = true;

		private static string time_format = DateTime.Now.ToString("hh:mm:ss.FFF");

	    public static void TestSendVerification()
		{
		}
		
		// -l loop count
		// -clean should clean
		public static void Run(string[] args)
		{
			Logger.Instance.Info("---- begin test -----", "DataProviderLibraryTest");

			// Arguments are read in pairs, e.g. {"-l","3","-clean","false"} gives three passes and
			// no first teardown; unknown flags are ignored, and an odd count makes args[i + 1] run
			// past the end and throw.
			for (int i = 0; i < args.Length; i+=2)
			{
				SetProperty (args [i], args [i + 1]);
			}

			// Removes any customer left with the dummy email, so that TestAddCustomer can create
			// it again.
			if (should_clean) {
				TearDown ();
			}
			int count = 1;
			// A loop_count of zero or less runs no passes.
			while(loop_count > 0)
			{
				bool passed = false;
				Stopwatch stopWatch = new Stopwatch ();
				// An exception in a pass is logged and ends only that pass; the elapsed time is
				// logged only when a pass finishes without one.
				try {
					stopWatch.Start ();
					passed = RunAllTests ();
					stopWatch.Stop ();
					Logger.Instance.Info (stopWatch.Elapsed.TotalSeconds + "", "DataProviderLibraryTest");
				} 
				catch (Exception e)
				{
					stopWatch.Stop();
					Logger.Instance.Error (e.Message + " ----------- " + e.StackTrace + "\n\n\n","DataProviderLibraryTest");
				}

				// Runs whether the pass passed, failed or threw, so each pass begins with no dummy
				// customer on the backend.
				TearDown ();
				loop_count--;
				count++;
			}
			Logger.Instance.Info("---- end of test ----", "DataProviderLibraryTest");
		}

		public static void SetProperty(string prop, string value)
		{
			// Convert.ToInt32 throws FormatException on text that is not a number;
			// Convert.ToBoolean accepts only "true" or "false" in any case.
			if (prop == "-l") {
				loop_count = Convert.ToInt32 (value);
			} 
			else if (prop == "-clean") {
				should_clean = Convert.ToBoolean (value);
			}
		}
		
		/// <summary>
		/// Each test logs its name first, and &amp;&amp; stops at the first false, so the last name
		/// logged points to the failing test.
		/// </summary>
		private static bool RunAllTests()
		{
			SetUp ();
			Stopwatch stopWatch = new Stopwatch();
			stopWatch.Start ();
			// The order matters: verification needs the customer just added as unverified, the
			// login check then expects it verified, the garment prices are attached to addOrder1
			// before TestAddOrder, and TestCancelOrder and TestValidateBoxLogin use the orders
			// that TestFetchOrders created. The promo rounds run in this sequence: 0 applies
			// good_promo, 1 tries an invalid code, 2 reapplies good_promo, 3 applies the
			// percentage promo, and 4 expects good_promo to be reported as already used.
			if ( TestAddCustomer()
				&& TestAttemptVerifyCustomer()
				&& TestValidateLogin()
				&& TestFetchZipCodes()
				&& TestFetchDeliveryServiceTimes()
				&& TestUpdateCustomer() //make sure the customer changes back to original state
				&& TestSendDebuggingInfo()
				&& TestFetchGarmentPrices()
				&& TestAddOrder()
				&& TestApplyPromo(0)
				&& TestFetchOrder()
				&& TestApplyPromo(1)
				&& TestApplyPromo(2)
				&& TestApplyPromo(3)
				&& TestApplyPromo(4)
				&& TestFetchOrders()
				&& TestUpdateOrder()
				&& TestCancelOrder()
				&& TestValidateBoxLogin()
				&& TestSendSupportMessage()
			){
				Logger.Instance.Info("passed","DataProviderLibraryTest");
				return true;
			}
			else{
				return false;
			}
		}
		
		/// <summary>
		/// Also called from TestUpdateCustomer, so date moves forward and addOrder1 is rebuilt in
		/// the middle of a pass.
		/// </summary>
		public static void SetUp()
		{
			ResetDummyCustomer();
			addOrder1 = GenerateDummyOrder ();
			// Example: 12:00:00.250 gets 750 ms added and becomes 12:00:01.000; once Millisecond
			// is 0, each later call adds a full second.
			date = date.AddMilliseconds(1000-date.Millisecond);
		}

		/// <summary>
		/// Only these fields are overwritten; customerID, verified and orderList keep whatever the
		/// current object holds.
		/// </summary>
		public static void ResetDummyCustomer()
		{
			addCustomer.first_name = first_name;
			addCustomer.last_name = last_name;
			addCustomer.email = email;
			addCustomer.phone_number = phoneNum;
			addCustomer.password = password;
			addCustomer.address_name_1 = address_name_1;
			addCustomer.street_address_1 = street_address_1;
			addCustomer.zip_1 = zip_1;
			addCustomer.suite_1 = suite_1;
			addCustomer.address_name_2 = address_name_2;
			addCustomer.street_address_2 = street_address_2;
			addCustomer.zip_2 = zip_2;
			addCustomer.suite_2 = suite_2;
			addCustomer.address_name_3 = address_name_3;
			addCustomer.street_address_3 = street_address_3;
			addCustomer.zip_3 = zip_3;
			addCustomer.suite_3 = suite_3;
		}
		
		/// <summary>
		/// orderID starts at 0, the same value TestFetchOrders sets again before each
		/// AddUpdateOrder that should create a separate order; garmentInfo is not set here.
		/// </summary>
		private static Order GenerateDummyOrder()
		{
			Order order = new Order (0);
			order.dropoff_boxID = boxId;
			order.pickup_boxID = boxId;
			order.dropoff_date = date;
			order.pickup_date = date;
			order.rfID = rfID;
			order.status = OrderStatus.DROPPED;
			order.instructions = instructions;
			order.didSkip = false;
			order.confirmation = confirmation;
			order.addressIndex = 1;
			
			return order;
		}
		
		/// <summary>
		/// Logs in with the original credentials and verifies with the known code if needed. It
		/// then removes every order the customer has, and finally the customer itself. Any
		/// exception is logged at Info level and swallowed, so a failed teardown never stops Run.
		/// </summary>
		public static void TearDown()
		{
			Logger.Instance.Info ("----- tearing down test -----", "DataProviderLibraryTest");

			try {
				// Earlier tests may leave changed or missing values, so the original email and
				// password are put back before logging in.
				addCustomer.email = email;
				addCustomer.password = password;

				ResponseCode res = DataProvider.ValidateLogin (ref addCustomer, null ,GenerateDummyDebuggingInfo());
				// ValidateLogin takes the customer by ref, so the password is assigned again on
				// the object that comes back before it is used to log in once more.
				addCustomer.password = password;

				if (res == ResponseCode.CUSTOMER_NOT_VERIFIED) {
					VerifyCustomer vc = new VerifyCustomer ();
					vc.email = addCustomer.email;
					// 111111 is the code that TestAttemptVerifyCustomer expects to succeed.
					vc.code = 111111;

					DataProvider.AttemptVerifyAddCustomer (ref vc, null);
					addCustomer.password = password;
					res = DataProvider.ValidateLogin (ref addCustomer, null,GenerateDummyDebuggingInfo());
				}

				if (res == ResponseCode.SUCCESS) {
					if (addCustomer.orderList != null)
						addCustomer.orderList.Clear ();
					if (DataProvider.FetchOrders (ref addCustomer, null) == ResponseCode.SUCCESS) {
						if (addCustomer.orderList != null) {
							for (int i = 0; i < addCustomer.orderList.Count; i++) {
								Order order = addCustomer.orderList [i];
								// RemoveOrder needs the promo's id, so each listed order is
								// fetched in full before it is removed.
								DataProvider.FetchOrder (ref order, null);
								DataProvider.RemoveOrder (order.orderID, order.promo.promoID, null);
							}
						}
					}
				}
				
				// Runs even when the login failed, using whatever customerID addCustomer holds at
				// that point.
				DataProvider.RemoveCustomer(addCustomer.customerID, null);
				hasOrderChanged = false;
			} catch (Exception e) {
				Logger.Instance.Info (e.Message + "\n" + e.StackTrace,"DataProviderLibraryTest");
			}
		}
		
		/// <summary>
		/// Builds a customer holding only its id and an order holding only an id from
		/// addCustomer.order, and expects ValidateBoxLogin to fill in both. The customer check
		/// skips the address names and the third address. hasOrderChanged is still true from
		/// TestUpdateOrder, so the order is checked against the updated values.
		/// </summary>
		public static bool TestValidateBoxLogin()
		{
			Logger.Instance.Info ("TestValidateBoxLogin","DataProviderLibraryTest");
			int saved_id = addCustomer.customerID;
			DataProvider.FetchOrders (ref addCustomer, null);
			int saved_order_id = addCustomer.order.orderID;
			addCustomer = new Customer () {
				customerID = saved_id
			};

			addOrder1 = new Order (saved_order_id);
			if(DataProvider.ValidateBoxLogin(ref addCustomer, ref addOrder1, null) != ResponseCode.SUCCESS){
				return false;
			}else if (addCustomer.first_name != first_name ||
			   addCustomer.last_name != last_name ||
			   addCustomer.email != email ||
			   addCustomer.phone_number != phoneNum ||
			   !addCustomer.verified ||
			   addCustomer.street_address_1 != street_address_1 ||
			   addCustomer.zip_1 != zip_1 ||
			   addCustomer.suite_1 != suite_1 ||
			   addCustomer.street_address_2 != street_address_2 ||
			   addCustomer.zip_2 != zip_2 ||
			   addCustomer.suite_2 != suite_2) {
				return false;
			}
			
			return ValidateDummyOrder(addOrder1, false);
		}
		
		/// <summary>
		/// Probes the phone_number setter with a malformed value; isValid stays true whether the
		/// setter throws HamperInvalidInputException, another exception or nothing.
		/// </summary>
		public static bool TestAddCustomer()
		{
			Logger.Instance.Info ("TestAddCustomer","DataProviderLibraryTest");
			bool isValid = true;

			try
			{
				addCustomer.phone_number = "whatever";
			}
			catch(HamperInvalidInputException)
			{
				isValid = true;
			} 
			catch(Exception)
			{
			}
			 
			
			if(!isValid) {
				return false;
			}
			
			// After AddCustomer, the object must match the constants and verified must be false,
			// because TestAttemptVerifyCustomer needs an unverified customer.
			ResponseCode ret = DataProvider.AddCustomer (ref addCustomer, null);
			
			if (ret != ResponseCode.SUCCESS) {
				return false;
			} else if (addCustomer.first_name != DataProviderLibraryTest.first_name ||
					   addCustomer.last_name != last_name ||
					   addCustomer.email != email ||
					   addCustomer.phone_number != phoneNum ||
					   addCustomer.verified ||
					   addCustomer.address_name_1 != address_name_1 ||
					   addCustomer.street_address_1 != street_address_1 ||
					   addCustomer.zip_1 != zip_1 ||
					   addCustomer.suite_1 != suite_1 ||
					   addCustomer.address_name_2 != address_name_2 ||
					   addCustomer.street_address_2 != street_address_2 ||
					   addCustomer.zip_2 != zip_2 ||
					   addCustomer.suite_2 != suite_2 ||
					   addCustomer.address_name_3 != address_name_3 ||
					   addCustomer.street_address_3 != street_address_3 ||
					   addCustomer.zip_3 != zip_3 ||
					   addCustomer.suite_3 != suite_3) {
				return false;
			}
			
			return true;
		}

		/// <summary>
		/// Saves the changed fields, then logs in with a fresh Customer under the new email and
		/// compares every field. The login result is not checked, so a failed login shows up as
		/// field mismatches.
		/// </summary>
		public static bool TestUpdateCustomer()
		{

			Logger.Instance.Info ("TestUpdateCustomer","DataProviderLibraryTest");

			addCustomer.first_name = first_name_changed;
			addCustomer.last_name = last_name_changed;
			addCustomer.email = email_changed;
			addCustomer.phone_number = phone_number_changed;
			addCustomer.street_address_1 = street_address_1_changed;
			addCustomer.zip_1 = zip_1_changed;
			// An empty suite must come back as an empty string, not null.
			addCustomer.suite_1 = "";
			addCustomer.street_address_2 = street_address_2_changed;
			addCustomer.suite_2 = suite_2_changed;
			addCustomer.zip_2 = zip_2_changed;

			ResponseCode ret = DataProvider.UpdateCustomer (ref addCustomer, null, false);
			
			if (ret != ResponseCode.SUCCESS) {
				return false;
			}
			
			addCustomer = new Customer ();
			addCustomer.email = email_changed;
			addCustomer.password = password;
			
			DataProvider.ValidateLogin(ref addCustomer, null, GenerateDummyDebuggingInfo());
				if (addCustomer.first_name != first_name_changed ||
				addCustomer.last_name != last_name_changed ||
				addCustomer.email != email_changed ||
				addCustomer.phone_number != phone_number_changed ||
				addCustomer.street_address_1 != street_address_1_changed ||
				addCustomer.zip_1 != zip_1_changed ||
				addCustomer.suite_1 != "" ||
				addCustomer.street_address_2 != street_address_2_changed ||
				addCustomer.zip_2 != zip_2_changed ||
				addCustomer.suite_2 != suite_2_changed) {
				return false;
			}else{
				// SetUp puts the original values onto the freshly logged-in object, which keeps
				// the backend id, and UpdateCustomer saves them, so later tests log in with the
				// original email; the result of that update is not checked.
				SetUp();	
				DataProvider.UpdateCustomer(ref addCustomer, null ,false);
				return true;
			}

		}
		
		/// <summary>
		/// Two wrong codes must each return INVALID_VALIDATION_CODE, and the correct code must
		/// still succeed after them, so two failed attempts must not block verification.
		/// </summary>
		public static bool TestAttemptVerifyCustomer()
		{
			Logger.Instance.Info ("TestAttemptVerifyCustomer","DataProviderLibraryTest");

			VerifyCustomer vc = new VerifyCustomer();
			vc.email = addCustomer.email;
			
			if (addCustomer.verified) {
				return false;
			}
			
			vc.code = 123456;
			
			for (int i = 0; i < 2; i++) {
				ResponseCode ret = DataProvider.AttemptVerifyAddCustomer(ref vc, null);
				
				if(ret != ResponseCode.INVALID_VALIDATION_CODE){
					return false;
				}
			}
			
			vc.code = 111111;	//set this back to correct code
			
			ResponseCode ret2 = DataProvider.AttemptVerifyAddCustomer(ref vc, null);
			
			if(ret2 != ResponseCode.SUCCESS){
				return false;
			}
			
			return true;
		}

		/// <summary>
		/// Expects exactly 25 garments and a first price other than -1. The fetched list is
		/// attached to addOrder1, where TestAddOrder sets the counts on indexes 0 to 2.
		/// </summary>
		public static bool TestFetchGarmentPrices()
		{
			Logger.Instance.Info ("TestFetchGarmentPrices","DataProviderLibraryTest");

			Metadata metadata = new Metadata ();

			ResponseCode ret = DataProvider.FetchGarmentPrices(ref metadata, null);
			
			if (ret != ResponseCode.SUCCESS) {
				return false;
			} else if (metadata.garmentInfo.garments.Count != 25) {

				return false;
			} else if (metadata.garmentInfo.garments [0].price == -1) {

				return false;
			}
			
			addOrder1.garmentInfo = metadata.garmentInfo;
			
			return true;
		}
		
		/// <summary>
		/// 25 garments are attached with counts on the first three, yet ValidateDummyOrder then
		/// expects the saved order to hold exactly 3 garments with counts 1, 2 and 3, and no promo
		/// (promoID -1).
		/// </summary>
		public static bool TestAddOrder()
		{
			Logger.Instance.Info ("TestAddOrder","DataProviderLibraryTest");
			addOrder1.customerID = addCustomer.customerID;
			addOrder1.pickup_date = date;
			addOrder1.dropoff_date = date;
			addOrder1.garmentInfo.garments [0].count = 1;
			addOrder1.garmentInfo.garments [1].count = 2;
			addOrder1.garmentInfo.garments [2].count = 3;
			addOrder1.addressIndex = 1;
			ResponseCode ret = DataProvider.AddUpdateOrder (ref addOrder1, null);
			
			bool valid = ret == ResponseCode.SUCCESS
						  && ValidateDummyOrder (addOrder1, false);
			// Saved even when the check failed; TestApplyPromo relies on this id.
			savedOrderID = addOrder1.orderID;
			return valid;
		}
		
		/// <summary>
		/// Runs after promo round 0 has saved good_promo, so the fetched order must carry promo 1
		/// and must not be marked as paid.
		/// </summary>
		public static bool TestFetchOrder()
		{
			Logger.Instance.Info ("TestFetchOrder","DataProviderLibraryTest");
			int fetchOrderId = addOrder1.orderID;
			
			addOrder1 = new Order (0);
			addOrder1.customerID = addCustomer.customerID;
			addOrder1.orderID = fetchOrderId;
			ResponseCode ret = DataProvider.FetchOrder (ref addOrder1, null);
			
			if (ret != ResponseCode.SUCCESS || addOrder1.hasPaid) {
				return false;
			}else	
				return ValidateDummyOrder (addOrder1, true);
		}

		/// <summary>
		/// Takes the second order in the list that TestFetchOrders fetched, cancels it, then
		/// fetches it again; the cancelled order must have no promo (promoID -1) and status
		/// CANCELLED. The result of that fetch is not checked.
		/// </summary>
		public static bool TestCancelOrder()
		{

			Logger.Instance.Info ("TestCancelOrder","DataProviderLibraryTest");

			addOrder1 = null;
			addOrder1 = addCustomer.orderList [1];
			
			if (DataProvider.CancelOrder (ref addOrder1, null) != ResponseCode.SUCCESS) {
				return false;
			} else {
				int returnedId = addOrder1.orderID;
				addOrder1 = new Order (0);
				addOrder1.customerID = addCustomer.customerID;
				addOrder1.orderID = returnedId;
				
				ResponseCode ret = DataProvider.FetchOrder (ref addOrder1, null);
				
				if (addOrder1.promo.promoID != -1) {
					return false;
				}else if (addOrder1.status != OrderStatus.CANCELLED) {
					return false;
				}else 
					return true;
			}	
		}

		/// <summary>
		/// Saves one order object three times, setting orderID to 0 before each later save so every
		/// save makes a new order. The second and third saves carry good_promo_2, and the third
		/// also has OUT_FOR_DELIVERY. With the order from TestAddOrder, the customer should have 4
		/// orders.
		/// </summary>
		public static bool TestFetchOrders()
		{
			Logger.Instance.Info ("TestFetchOrders","DataProviderLibraryTest");
			addOrder1 = GenerateDummyOrder ();
			addOrder1.customerID = addCustomer.customerID;
			DataProvider.AddUpdateOrder (ref addOrder1, null);
			int orderId1 = addOrder1.orderID;
			addOrder1.orderID = 0;
			addOrder1.promo.code = good_promo_2;
			DataProvider.AddUpdateOrder (ref addOrder1, null);
			int orderId2 = addOrder1.orderID;
			addOrder1.orderID = 0;
			addOrder1.status = OrderStatus.OUT_FOR_DELIVERY;
			DataProvider.AddUpdateOrder (ref addOrder1, null);
			int orderId3 = addOrder1.orderID;

			addCustomer.orderList = new List<Order>();
			Order o = null;
			ResponseCode ret = DataProvider.FetchOrders (ref addCustomer, null);
			
			if (ret != ResponseCode.SUCCESS) {
				return false;
			} else if (addCustomer.orderList.Count != 4) {

				return false;
			} else {
				
				int firstOrderId = addCustomer.orderList [0].orderID;
				int secondOrderId = addCustomer.orderList [1].orderID;
				int thirdOrderId = addCustomer.orderList [2].orderID;
				int fourthOrderId = addCustomer.orderList [3].orderID;
				OrderStatus orderStatus = addCustomer.orderList [3].status;
				
				// The six comparisons cover every pair of the 4 ids. Index 0 must be the
				// TestAddOrder order (1 + 2 + 3 = 6 garments, with a total compared exactly as a
				// double), and index 3 must be the last one saved, so the list is expected in
				// creation order.
				if (firstOrderId == secondOrderId
						|| firstOrderId == thirdOrderId
						|| firstOrderId == fourthOrderId
						|| secondOrderId == thirdOrderId
						|| secondOrderId == fourthOrderId
						|| thirdOrderId == fourthOrderId
						|| orderStatus != OrderStatus.OUT_FOR_DELIVERY 
						|| addCustomer.orderList [0].garmentCount != 6
					|| addCustomer.orderList [0].total != 2.106200){
					return false;
				}else 	
					return true;
			
			}
		}
		
		/// <summary>
		/// Updates the order at index 0, which carries the promo from round 0, and then checks it
		/// against the changed values.
		/// </summary>
		public static bool TestUpdateOrder()
		{

			Logger.Instance.Info ("TestUpdateOrder","DataProviderLibraryTest");

			Order order = addCustomer.orderList [0];
			DataProvider.FetchOrder (ref order, null);
			
			if (!ValidateDummyOrder (order, true)) {
				return false;
			}
			
			int orderId = order.orderID;
			order.rfID = rfID_changed;
			order.garmentInfo = new GarmentInfo (true);
			Metadata metadata = new Metadata ();
			DataProvider.FetchGarmentPrices (ref metadata, null);
			order.garmentInfo = metadata.garmentInfo;
			order.garmentInfo.IsFetchingPrices = false;
			// The counts go on garments 6, 9 and 19, and ValidateDummyOrder then reads them back
			// as positions 0, 1 and 2 with counts 4, 5 and 6, so only the garments with a count
			// are expected to come back, in index order.
			order.garmentInfo.garments [6].count = 4;
			order.garmentInfo.garments [9].count = 5;
			order.garmentInfo.garments [19].count = 6;
			order.dropoff_date = date_changed;
			order.dropoff_boxID = boxId_changed;
			order.hasPaid = true;
			order.didSkip = true;
			order.addressIndex = 3;
			order.status = OrderStatus.CLEAN_AT_BOX;
			order.promo.code = good_promo;
			
			if (DataProvider.AddUpdateOrder (ref order, null) != ResponseCode.SUCCESS) {
				return false;
			}
			
			// Set only after a successful save; from here on, ValidateDummyOrder and
			// TestValidateBoxLogin expect the updated values.
			hasOrderChanged = true;
			order = new Order (0);
			order.orderID = orderId;
			order.customerID = addCustomer.customerID;
			DataProvider.FetchOrder (ref order, null);
			
			if (!ValidateDummyOrder (order, true)) {
				return false;
			}
			
			return true;
		}

		/// <summary>
		/// Runs after verification, so verified must be true. lastLogin must exist and differ in
		/// ticks from createdOn, which shows that the login was recorded.
		/// </summary>
		public static bool TestValidateLogin()
		{
	
				Logger.Instance.Info ("TestValidateLogin","DataProviderLibraryTest");
				addCustomer = new Customer ();
				addCustomer.email = email;
				addCustomer.password = password;
				ResponseCode ret = DataProvider.ValidateLogin (ref addCustomer, null, GenerateDummyDebuggingInfo());
			
				if (ret != ResponseCode.SUCCESS) {
					
					return false;
				} else if (addCustomer.first_name != first_name ||
					   addCustomer.last_name != last_name ||
					   addCustomer.email != email ||
					   addCustomer.phone_number != phoneNum ||
					   !addCustomer.verified ||
					   addCustomer.address_name_1 != address_name_1 ||
					   addCustomer.street_address_1 != street_address_1 ||
					   addCustomer.zip_1 != zip_1 ||
					   addCustomer.suite_1 != suite_1 ||
					   addCustomer.address_name_2 != address_name_2 ||
					   addCustomer.street_address_2 != street_address_2 ||
					   addCustomer.zip_2 != zip_2 ||
					   addCustomer.suite_2 != suite_2 ||
					   addCustomer.address_name_3 != address_name_3 ||
					   addCustomer.street_address_3 != street_address_3 ||
					   addCustomer.zip_3 != zip_3 ||
					   addCustomer.suite_3 != suite_3) {
					
					return false;
				} else if (addCustomer.lastLogin == null
				           || addCustomer.createdOn.Ticks == addCustomer.lastLogin.Value.Ticks) {
					
					return false;
				}
			
				return true;
		}
		
		public static bool TestSendDebuggingInfo()
		{
			Logger.Instance.Info ("TestSendDebuggingInfo","DataProviderLibraryTest");
			HamperDebuggingInfo fakeInfo = GenerateDummyDebuggingInfo ();
			return DataProvider.SendDebuggingInfo (addCustomer.customerID, fakeInfo) == ResponseCode.SUCCESS;
		}

		/// <summary>
		/// Each round fetches the saved order again into a new dummy order, replaces its promo, and
		/// then checks the response code and the promo fields. After a successful check, rounds 0,
		/// 2 and 3 save the promo to the order, which affects both TestFetchOrder and the later
		/// rounds.
		/// </summary>
		public static bool TestApplyPromo(int round)
		{
			Logger.Instance.Info ("TestApplyPromo Round: " + round,"DataProviderLibraryTest");
			addOrder1 = GenerateDummyOrder ();
			addOrder1.customerID = addCustomer.customerID;
			addOrder1.orderID = savedOrderID;
			ResponseCode ret = DataProvider.FetchOrder (ref addOrder1, null);
			
			if (ret != ResponseCode.SUCCESS) {
				return false;
			}
			
			addOrder1.promo = new Promo ();
			if (round == 0 || round == 2 || round == 4) {
				addOrder1.promo.code = good_promo;
			} else if (round == 1) {
				addOrder1.promo.code = invalid_promo;
			} else if (round == 3) {
				addOrder1.promo.code = good_percent_promo;
			}
			
			ResponseCode ret2 = DataProvider.ApplyPromoCode (ref addOrder1, null);
			// A round outside 0 to 4 keeps UNKNOWN as the expected code, and its promo code is
			// whatever a new Promo holds.
			ResponseCode retCheckVal = ResponseCode.UNKNOWN;
			
			if (round == 0 || round == 3 || round == 2) {
				retCheckVal = ResponseCode.SUCCESS;
			} else if (round == 1) {
				retCheckVal = ResponseCode.INVALID_CODE;
			} else if (round == 4) {
				retCheckVal = ResponseCode.PROMO_PREVIOUSLY_USED;
			}
			
			if (ret2 != retCheckVal) {
				return false;
			}
			
			if (round == 0) {
				// Round 0 expects promo 1, a fixed discount of 20.0 that is not a percentage, and
				// an expiration that has not passed.
				if (addOrder1.promo.promoID != 1
				    || addOrder1.promo.code != good_promo.ToLower()
				    || addOrder1.promo.discount_amount != 20.0
				    || addOrder1.promo.expiration.CompareTo (DateTime.Now) < 0
				    || addOrder1.promo.is_percentage) {
					return false;
				}
				
				DataProvider.AddUpdateOrder (ref addOrder1, null);
			} else if (round == 1 || round == 4) {
				// A rejected code must leave both promoID and discount_amount at -1.
				if (addOrder1.promo.promoID != -1
				    || addOrder1.promo.discount_amount != -1) {
					return false;
				}
			} else if (round == 3) {
				if (addOrder1.promo.promoID != 3
				    || addOrder1.promo.code != good_percent_promo.ToLower()
				    || addOrder1.promo.discount_amount != 5.0
				    || !addOrder1.promo.is_percentage) {
					return false;
				}
				
				DataProvider.AddUpdateOrder (ref addOrder1, null);
			} else if (round == 2) {
				if (addOrder1.promo.promoID != 1
				    || addOrder1.promo.code != good_promo.ToLower()
				    || addOrder1.promo.discount_amount != 20.0
				    || addOrder1.promo.is_percentage) {
					return false;
				}
				
				DataProvider.AddUpdateOrder (ref addOrder1, null);
			}
			
			return true;
		}

		/// <summary>
		/// The exact count of 52 ties this test to the backend's current zip code list.
		/// </summary>
		public static bool TestFetchZipCodes()
		{
			Logger.Instance.Info ("TestFetchZipCodes","DataProviderLibraryTest");

			Metadata metadata = new Metadata ();
			
			ResponseCode ret = DataProvider.FetchZipCodes(ref metadata, null);
			
			if (ret != ResponseCode.SUCCESS) {
				return false;
			} else if (metadata.zipCodes.Count != 52) {
				
				return false;
			}
			
			return true;
		}

		/// <summary>
		/// The fee is compared exactly as a double, so any change to the backend's service hours or
		/// prices fails this test.
		/// </summary>
		public static bool TestFetchDeliveryServiceTimes()
		{
			Logger.Instance.Info ("TestFetchDeliveryServiceTimes","DataProviderLibraryTest");
			Metadata metadata = new Metadata();
			ResponseCode ret = DataProvider.FetchDeliveryServiceTimes(ref metadata, null );
			
			if (ret != ResponseCode.SUCCESS) {
				return false;
			} else if (metadata.deliveryServiceTimes == null
				   || metadata.deliveryServiceTimes.pickup_start_hour != 8
				   || metadata.deliveryServiceTimes.pickup_end_hour != 20
				   || metadata.deliveryServiceTimes.pickup_window_duration != 1 
				   || metadata.deliveryServiceTimes.delivery_fee != 4.99
					|| metadata.deliveryServiceTimes.minimum_delivery_price != 10) {
				return false;
			}
			
			return true;
		}
		
		public static bool TestSendSupportMessage()
		{

			Logger.Instance.Info ("TestSendSupportMessage","DataProviderLibraryTest");

			string message = "hi i love Hamper, you guys are the best!!";
			// The test customer's own id.
			ResponseCode ret = DataProvider.SendSupportMessage(addCustomer.customerID, message);
			
			return ret == ResponseCode.SUCCESS;
		}
		
		/// <summary>
		/// The base checks cover fields that TestUpdateOrder never changes, and they compare
		/// against the shared addCustomer and date. The branch on hasOrderChanged picks the
		/// original or the updated expectations. Promo fields are checked only in the original
		/// branch: promo 1 at 20.0 when didApplyPromo is set, and promoID -1 otherwise.
		/// </summary>
		public static bool ValidateDummyOrder(Order o, bool didApplyPromo)
		{
			bool baseCheck = o.orderID != 0
				&& o.customerID == addCustomer.customerID
				&& o.pickup_boxID == boxId 
				&& ValidateDates(o.pickup_date, date)
				&& o.instructions == instructions 
				&& o.garmentInfo != null 
				&& o.garmentInfo.garments.Count == 3
				&& o.confirmation == confirmation;
			
			if (!hasOrderChanged) {
				return baseCheck 
					&& o.status == OrderStatus.DROPPED
						&& o.dropoff_boxID == boxId
						&& ValidateDates(o.dropoff_date, date)
						&& o.rfID == rfID
						&& o.garmentInfo.garments [0].count == 1
						&& o.garmentInfo.garments [1].count == 2
						&& o.garmentInfo.garments [2].count == 3
						&& o.hasPaid == false
						&& !o.didSkip
						&& o.addressIndex == 1
						&& (didApplyPromo ? o.promo.promoID == 1
						    && o.promo.code == good_promo.ToLower()
						    && o.promo.discount_amount == 20.0 : o.promo.promoID == -1);
			}else{
				return baseCheck 
					&& o.status == OrderStatus.CLEAN_AT_BOX
						&& o.dropoff_boxID == boxId_changed
						&& ValidateDates(o.dropoff_date, date_changed)
						&& o.rfID == rfID_changed
						&& o.garmentInfo.garments [0].count == 4
						&& o.garmentInfo.garments [1].count == 5
						&& o.garmentInfo.garments [2].count == 6
						&& o.hasPaid == true
						&& o.didSkip == true
						&& o.addressIndex == 3;
			}
			
		}

		/// <summary>
		/// Fixed values for the test; only DPL_VERSION comes from the config.
		/// </summary>
		public static HamperDebuggingInfo GenerateDummyDebuggingInfo()
		{
			string os = "ios";
			string appVersion = "1.1";
			string systemVersion = "1.0.2";
			string advertisingIdentifier = "1201-5103981-35190835";
			//hardcoded values for the test
			return new HamperDebuggingInfo(){
			 	OS = os,
				APP_VERSION = appVersion,
				SYSTEM_VERSION = systemVersion,
				ADVERTISING_IDENTIFIER = advertisingIdentifier,
				DPL_VERSION = AppConfig.lib_version
			};
		}

		/// <summary>
		/// Equal down to the whole second, ignoring milliseconds: 10:15:30.001 and 10:15:30.999
		/// match, but 10:15:30.999 and 10:15:31.000 do not.
		/// </summary>
		public static bool ValidateDates(DateTime date1 , DateTime date2)
		{
			return date1.Date == date2.Date 
						&& date1.Hour == date2.Hour
						&& date1.Minute == date2.Minute 
						&& date1.Second == date2.Second;
		}
	}
}
