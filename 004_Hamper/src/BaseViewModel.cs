/*
 * Keeps the platform UI delegate that derived view models call to show error and success dialogs;
 * the parameterless constructor leaves it null.
 */
using Hamper.Shared.UIHelpers;

namespace Hamper
{
    public class BaseViewModel
    {
        private ViewModelUIDelegate _uiDelegate;

        public BaseViewModel()
        {
        }

        public BaseViewModel(ViewModelUIDelegate uiDelegate)
        {
            _uiDelegate = uiDelegate;
        }

        public ViewModelUIDelegate uiDelegate
        {
            get
            {
                return _uiDelegate;
            }
        }
    }
}
