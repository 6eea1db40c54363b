/*
 * An OrderViewModel built with a null UI delegate that also keeps its own reference to the
 * resolved CustomerViewModel.
 */
using Hamper.Core.Models;
using Hamper.Core.Lib;
using Hamper.Core.Comm;
using Hamper.Shared.ViewModels;

namespace Hamper
{
	public class ReceiptViewModel: OrderViewModel
	{
		public CustomerViewModel customerViewModel = ServiceContainer.Resolve<CustomerViewModel>();

		//constructor
		public ReceiptViewModel()
            : base(null)
		{

		}
	}
}
