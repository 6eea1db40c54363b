/*
 * Creates and owns the V2 view models for one UI delegate and one Branch instance, and hands
 * shared instances to the models that depend on them. Construction order matters: the metadata
 * model must exist before the date-time, schedule and order models, and the customer and branch
 * models before the schedule model. Reset signs the same customer model out and rebuilds every
 * other model around it. Code that kept references to the old models keeps stale objects.
 */
using Hamper;
using Hamper.Shared.UIHelpers;
using Hamper.Shared.ViewModelsV2;
using BranchXamarinSDK;

namespace Hamper.Shared.Controller
{
	public class ViewModelController
	{
		//this object is platform specific....
		public ViewModelUIDelegate _uiDelegate { get; }

		//this object is platform specific....
		private Branch branchInstance { get; }

		//customer's view model instance
		public CustomerViewModelV2 customerViewModel { get; private set; }

		public OrderViewModelV2 orderViewModel { get; private set; }

		public ScheduleOrderViewModel scheduleOrderViewModel { get; private set; }

		public MetadataViewModelV2 metadataViewModel { get; private set; }

		public DateTimeViewModelV2 dateTimeViewModel { get; private set; }

		public PaymentViewModel paymentViewModel { get; private set; }

		public BranchViewModel branchViewModel { get; private set; }

		//ctor
		public ViewModelController(ViewModelUIDelegate uiDelegate, ref Branch branchInstance)
		{
			_uiDelegate = uiDelegate;
			this.branchInstance = branchInstance;
            
			customerViewModel = new CustomerViewModelV2 (uiDelegate);
			branchViewModel = new BranchViewModel (ref branchInstance);
			metadataViewModel = new MetadataViewModelV2 (_uiDelegate);
			dateTimeViewModel = new DateTimeViewModelV2 (_uiDelegate, metadataViewModel);

			scheduleOrderViewModel = new ScheduleOrderViewModel (_uiDelegate, customerViewModel, branchViewModel, metadataViewModel);
			orderViewModel = new OrderViewModelV2 (_uiDelegate, customerViewModel, metadataViewModel);

			paymentViewModel = new PaymentViewModel (_uiDelegate);

		}

		public void Reset()
		{
			// A property cannot be passed by ref, so the stored Branch is copied to a local first.
			Branch localRef = branchInstance;

			//regenerate fresh view models
			customerViewModel.SignOut();
			branchViewModel = new BranchViewModel (ref localRef);
			metadataViewModel = new MetadataViewModelV2 (_uiDelegate);
			dateTimeViewModel = new DateTimeViewModelV2 (_uiDelegate, metadataViewModel);
			// The order and schedule models get the signed-out customer model and the new metadata
			// model.
			orderViewModel = new OrderViewModelV2 (_uiDelegate, customerViewModel, metadataViewModel);

			scheduleOrderViewModel = new ScheduleOrderViewModel (_uiDelegate, customerViewModel, branchViewModel, metadataViewModel);

			paymentViewModel = new PaymentViewModel (_uiDelegate);
		}
	}
}
