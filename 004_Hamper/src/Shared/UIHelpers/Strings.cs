/*
 * Holds a shared message telling the user the system is unavailable.
 */
namespace Hamper.Shared.UIHelpers
{
    public static class Strings
    {
        public const string SystemDown = "System is currently down";
    }
}
