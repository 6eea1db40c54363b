/*
 * Holds the error title and message shown when a login fails on bad credentials.
 */
namespace Hamper.Shared.UIHelpers
{
    public static class LoginStrings
    {
        public const string LoginErrorTitle = "Login Error";

        public const string InvalidEmailPassword = "Invalid email or password. Please try again";
    }
}
