/*
 * Holds the title and messages for account verification outcomes. These cover a wrong code, a
 * wrong code that ends the flow and returns to login, an expired code, an unknown customer and a
 * locked account.
 */
namespace Hamper.Shared.UIHelpers
{
    public static class VerificationStrings
    {
        public const string AccountVerificationTitle = "Account Verification";

        public const string InvalidCode = "Invalid verification code. Please try again";

        public const string InvalidCodeDismissView = "Invalid verification code. Taking you back to login";

        public const string ExpiredCode = "Code Expired. Please try again";

        public const string CustomerNotFound = "Customer not found";

        public const string AccountLocked = "This account has been temporarily locked due to too many login attempts. Please try again later";
    }
}
