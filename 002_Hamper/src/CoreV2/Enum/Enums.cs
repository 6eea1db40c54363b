/*
 * Groups shared enumerations: order statuses and a list of data provider servers.
 */
using System;

namespace Hamper.CoreV2.Enum
{
    public class Enums
    {
        /// <summary>
        /// Each status has an explicit number, so reordering members does not change a stored
        /// value.
        /// </summary>
        public enum OrderStatus
        {
            INITIATED = 0,
            DIRTY_AT_BOX = 1,
            PICKED_UP = 2,
            RECEIVED_AT_PLANT = 3,
            CLEANING = 4,
            OUT_FOR_DELIVERY = 5,
            DROPPED = 6,
            CLEAN_AT_BOX = 7,
            CANCELLED = 8
        };

        public enum DataProviderServer
        {
            LOCALHOST,
            HAMPER_X_DEV,
            HAMPER_X_RELEASE
        };
    }
}
