/*
 * Holds the title and message shown when a pickup or dropoff date has not been chosen.
 */
namespace Hamper.Shared.UIHelpers
{
    public static class AddressSelectedStrings
    {
        public const string PickupDate = "Pickup Date";
        public const string DropoffDate = "Dropoff Date";

        public const string SelectDate = "Please select a date";
    }
}
