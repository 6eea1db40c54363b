using Hamper.CoreV2.Enum;

namespace Hamper.Shared.GlobalConfigs
{
    public static class AppConfig
    {
        public static string AppVersion = "";
        public static string SystemVersion = "";
        
        /// <summary>
        /// Order amounts below the minimum are subject to the delivery fee in the same currency
        /// units.
        /// </summary>
        public static double MINIMUM_DELIVERY_PRICE = 10;
        public static double DELIVERY_FEE = 5.99;

        public static bool USE_DATAPROVIDER_BACKEND = true;
        /// <summary>
        /// Chooses which backend the data provider talks to; only HAMPER_X_RELEASE counts as the release
        /// server.
        /// </summary>
        public static Enums.DataProviderServer dataProviderServer = Enums.DataProviderServer.HAMPER_X_RELEASE;
        public static bool IsOnReleaseServer()
        {
            return dataProviderServer == Enums.DataProviderServer.HAMPER_X_RELEASE;
        }

    }
}
