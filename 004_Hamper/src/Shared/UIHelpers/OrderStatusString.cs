/*
 * Maps each order status to the label shown in the interface, using a switch over the enum with
 * one fixed string per handled value.
 */
using Hamper.Core.Models;

namespace Hamper.Shared.UIHelpers
{
    public static class OrderStatusString
    {
        public static string FromStatus(OrderStatus status)
        {
            switch (status)
            {
                case OrderStatus.DROPPED:
                    return "Dropped";
                case OrderStatus.CANCELLED:
                    return "Cancelled";
                case OrderStatus.CLEANING:
                    return "Cleaning";
                case OrderStatus.INITIATED:
                    return "Initiated";
                case OrderStatus.OUT_FOR_DELIVERY:
                    return "Out For Delivery";
                case OrderStatus.PICKED_UP:
                    return "Picked Up";
                case OrderStatus.RECEIVED_AT_PLANT:
                    return "Received At Plant";
                // The two box statuses, shown as dirty or cleaned at the box.
                case OrderStatus.DIRTY_AT_BOX:
                    return "Dirty At Box";
                case OrderStatus.CLEAN_AT_BOX:
                    return "Cleaned At Box";
                // Any value without a case, such as a status with no label yet or an integer cast
                // to the enum, yields an empty label rather than throwing, so callers can display
                // the result directly.
                default:
                    return "";
            }
        }
    }
}
