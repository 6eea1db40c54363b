/*
 * Holds UI callbacks that view models invoke to show dialogs and spinners, react to login,
 * customer or order results, and sign out. The UI assigns whichever properties it handles after
 * construction, and each property only reads and writes its backing field. Nothing here invokes
 * the callbacks or checks them for null, so that is left to the code calling them.
 */
using System;

namespace Hamper.Shared.UIHelpers
{
    public class ViewModelUIDelegate
    {
        private Action<string, string> _ShowErrorDialogAction;
        /// <summary>
        /// The action is handed a string callback, so whatever displays this dialog can pass a
        /// string back to the code that asked for it.
        /// </summary>
        private Action<Action<string>> _ShowVerificationDialogAction;
        /// <summary>
        /// This is kept apart from ShowErrorDialogAction, so account creation can send its errors
        /// to a different handler than other screens.
        /// </summary>
        private Action<string, string> _ShowErrorDialogActionCreateAccount;
        private Action _OnSuccessLoginAction;
        private Action _ShowSuccessDialogAction;
        private Action _OnShowFacebookLogin;
        private Action _OnCustomerNotfoundAction;
        private Action _OnSuccessGetCustomerDetails;
        private Action _OnSuccessGetOrderDetails;
        private Action _OnUnauthorizedSignOut;
        private Action<string, int> _OnShowSpinner;
        private Action _OnDismissSpinner;

        public Action OnShowFacebookLogin
        {
            get { return _OnShowFacebookLogin; }
            set { _OnShowFacebookLogin = value; }
        }

        public Action OnSuccessLoginAction
        {
            get { return _OnSuccessLoginAction;  }
            set { _OnSuccessLoginAction = value;  }
        }

        public Action OnCustomerNotfoundAction
        {
            get { return _OnCustomerNotfoundAction; }
            set { _OnCustomerNotfoundAction = value; }
        }

        public Action<string, string> ShowErrorDialogAction
        {
            get { return _ShowErrorDialogAction; }
            set { _ShowErrorDialogAction = value; }
        }

        public Action<string, string> ShowErrorDialogActionCreateAccount
        {
            get { return _ShowErrorDialogActionCreateAccount; }
            set { _ShowErrorDialogActionCreateAccount = value; }
        }

        public Action ShowSuccessDialogAction
        {
            get { return _ShowSuccessDialogAction; }
            set { _ShowSuccessDialogAction = value; }
        }

        public Action OnSuccessGetCustomerDetails
        {
            get { return _OnSuccessGetCustomerDetails; }
            set { _OnSuccessGetCustomerDetails = value; }
        }

        public Action OnSuccessGetOrderDetails
        {
            get { return _OnSuccessGetOrderDetails; }
            set { _OnSuccessGetOrderDetails = value; }
        }

        public Action OnUnauthorizedSignOut
        {
            get { return _OnUnauthorizedSignOut; }
            set { _OnUnauthorizedSignOut = value; }
        }


        public Action<string, int> OnShowSpinner
        {
            get { return _OnShowSpinner; }
            set { _OnShowSpinner = value; }
        }
        public Action OnDismissSpinner
        {
            get { return _OnDismissSpinner; }
            set { _OnDismissSpinner = value; }
        }

        /// <summary>
        /// Leaves every callback null; a view model's callers must assign the ones it will invoke
        /// before running it.
        /// </summary>
        public ViewModelUIDelegate()
        {

        }
    }
}
