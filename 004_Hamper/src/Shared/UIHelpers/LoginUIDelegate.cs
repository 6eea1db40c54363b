/*
 * Bundles four callbacks that a login flow can invoke, one per outcome: success, an error carrying
 * a message, an unverified customer, and a customer not found. All four are fixed at construction
 * and cannot be reassigned afterwards.
 */
using System;

namespace Hamper.Shared.UIHelpers
{
    public class LoginUIDelegate
    {
        public Action OnLoginSuccess { get; }
        public Action<String> OnLoginError { get; }
        public Action OnCustomerNotVerified { get; }
        public Action OnCustomerNotFound { get; }

        public LoginUIDelegate(Action OnLoginSuccess, Action<String> OnLoginError, Action OnCustomerNotVerified, Action OnCustomerNotFound)
        {
            this.OnLoginSuccess = OnLoginSuccess;
            this.OnLoginError = OnLoginError;
            this.OnCustomerNotVerified = OnCustomerNotVerified;
            this.OnCustomerNotFound = OnCustomerNotFound;
        }


    }
}
