/*
 * Keeps one user's credentials in the Xamarin.Auth account store under a fixed service id.
 * StoreUser saves an account named by the email whose property maps the email to the password, so
 * GetStoreUser(email) returns that password; the other methods test for and delete the stored
 * account.
 */
using System;
using Xamarin.Auth;
using System.Linq;

namespace Hamper.Droid
{
    public static class KeyStore
    {
        private const string AccountServiceId = "com.garlevan.Hamper";

        public static void StoreUser(string email, string password)
        {

            // Null or blank input saves nothing and raises no error.
            if (!string.IsNullOrWhiteSpace(email) && !string.IsNullOrWhiteSpace(password))
            {
                
                Account account = new Account
                {
                    Username = email
                };
                account.Properties.Add(email, password);

                AccountStore.Create().Save(account, AccountServiceId);
            }

        }

        public static string GetStoreUser(string key)
        {
            // Only the first account for the service is read; none gives null.
            var account = AccountStore.Create().FindAccountsForService(AccountServiceId).FirstOrDefault();

            if (account == null)
                return null;

            try
            {
                return account.Properties[key];
            }
            catch (System.Collections.Generic.KeyNotFoundException)
            {
                return null;
            }
        }

        public static bool StoreUserExist() {
            if (AccountStore.Create().FindAccountsForService(AccountServiceId).Count() > 0)
                return true;

            return false;
        }

        public static void RemoveStoreUser()
        {
            if (!StoreUserExist()) return;

            var account = AccountStore.Create().FindAccountsForService(AccountServiceId).FirstOrDefault();
         
            if (account != null)
                AccountStore.Create().Delete(account, AccountServiceId);
        }
    }
}
