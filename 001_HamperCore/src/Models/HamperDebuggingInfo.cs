/*
 * Collects device and build strings for diagnostics. All five fields start as empty strings rather
 * than null. DPL_VERSION fills itself lazily from the library configuration.
 */
using System;


namespace Hamper.Core.Models
{
    public class HamperDebuggingInfo
    {
        private string _OS;
        private string _APP_VERSION;
        private string _SYSTEM_VERSION;
        private string _ADVERTISING_IDENTIFIER;
        private string _DPL_VERSION;

        public HamperDebuggingInfo(){
            _OS = "";
            _APP_VERSION = "";
            _SYSTEM_VERSION = "";
            _ADVERTISING_IDENTIFIER = "";
            _DPL_VERSION = "";
        }

        public string OS
        {
            get
            {
                return _OS;
            }
            set
            {
                _OS = value;
            }
        }

        public string APP_VERSION
        {
            get
            {
                return _APP_VERSION;
            }
            set
            {
                _APP_VERSION = value;
            }
        }
        

        public string SYSTEM_VERSION
        {
            get
            {
                return _SYSTEM_VERSION;
            }
            set
            {
                _SYSTEM_VERSION = value;
            }
        }

        public string ADVERTISING_IDENTIFIER
        {
            get
            {
                return _ADVERTISING_IDENTIFIER;
            }
            set
            {
                _ADVERTISING_IDENTIFIER = value;
            }
        }

        public string DPL_VERSION
        {
            get
            {
                // A null or empty value is replaced by Util.Config.AppConfig.lib_version and
                // cached. Setting the property to empty makes the next read fall back to the
                // configured value again.
                if (String.IsNullOrEmpty(_DPL_VERSION))
                {
                    _DPL_VERSION = Util.Config.AppConfig.lib_version;
                }

                return _DPL_VERSION;
            }
            set
            {
                _DPL_VERSION = value;
            }
        }


        /// <summary>
        /// Declared without override, so it hides object.ToString. Only calls made on a
        /// HamperDebuggingInfo-typed reference reach this method; calls through object,
        /// String.Format or string interpolation of the instance use the base version. OS is not
        /// part of the output.
        /// </summary>
        public string ToString()
        {
            return String.Format("app version: {0}, system version: {1}, advertising id: {2}, dpl version: {3}",
                APP_VERSION, SYSTEM_VERSION, ADVERTISING_IDENTIFIER, DPL_VERSION);
        }


    }
}
