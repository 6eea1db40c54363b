/*
 * Lists the states an order can be in, from INITIATED to CANCELLED.
 */
namespace Hamper.Core.Models
{
    public enum OrderStatus
    {
        INITIATED,
        DIRTY_AT_BOX,
        PICKED_UP,
        RECEIVED_AT_PLANT,
        CLEANING,
        OUT_FOR_DELIVERY,
        DROPPED,
        CLEAN_AT_BOX,
        CANCELLED
    }
}
