/*
 * Tells apart the two order lists: current orders and past orders.
 */
namespace Hamper.Droid.Enum
{
    public enum OrderListType
    {
        CURRENT_ORDERS,
        HISTORY_ORDERS
    }
}
