/*
 * Holds two global on/off switches that other code reads to enable optional features.
 */
using System;

namespace Hamper.Shared.GlobalConfigs
{
    public static class FeatureFlags
    {
        public static Boolean USE_FACEBOOK_LOGIN = true;
        public static Boolean USE_T_MESSAGES_NOTIFICATION_DIALOGS = true;
    }
}
