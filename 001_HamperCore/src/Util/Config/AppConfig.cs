/*
 * Holds process-wide static settings: a library version, the log file path, and the flags and
 * ports from which GetServerIP builds the server base URL. The public flags are mutable and are
 * read on every GetServerIP call, so changing them before a call changes the URL it returns.
 */
namespace Hamper.Core.Util.Config
{
    public class AppConfig
    {
        #region private fields
        private const string _lib_version = "0.0.7";
        public static bool USE_LOCAL_HAMPER_SERVER = true;
        public static bool USE_DEV_DATABASE = true;
        public static bool VERBOSE_DEBUG = true;
        /// <summary>
        /// Resolved once, when the class is initialized, against the working directory at that
        /// moment.
        /// </summary>
        private static string _LOG_PATH = 
            System.IO.Path.Combine(
                System.IO.Directory.GetCurrentDirectory()
            ,"log.txt");
        private static int RELEASE_HAMPER_PORT = 8082;
        private static int DEV_HAMPER_PORT = 8888;
        private static string RELEASE_HAMPER_SERVER_ADDR = "http://release-server.example";
        private static string LOCAL_SERVER_ADDR = "http://dev-server.example";
        #endregion

        #region public methods
        public static string lib_version
        {
            get
            {
                return _lib_version;
            }
        }

        public static string LOG_PATH
        {
            get
            {
                return _LOG_PATH;
            }
        }

        public static string GetServerIP()
        {
            // HAMPER_SERVER_URL, when set, names the server instead (e.g. the local stand-in).
            string server_url = System.Environment.GetEnvironmentVariable("HAMPER_SERVER_URL");
            // Trailing slashes are trimmed and exactly one is added, so a value ending in "//"
            // comes back ending in a single "/". An empty variable falls through to the flags
            // below.
            if (!string.IsNullOrEmpty(server_url)) return server_url.TrimEnd('/') + "/";
            string server_addr = "";
            // The local flag wins, and USE_DEV_DATABASE is read only when it is false. Both dev
            // paths use port 8888; only release with the release database uses 8082. Every result
            // ends in "/".
            if (USE_LOCAL_HAMPER_SERVER)
            {
                server_addr = LOCAL_SERVER_ADDR + ":" + DEV_HAMPER_PORT + "/";
            }
            else
            {
                server_addr = RELEASE_HAMPER_SERVER_ADDR;
                if (USE_DEV_DATABASE)
                {
                    server_addr = server_addr + ":" + DEV_HAMPER_PORT + "/";
                }
                else
                {
                    server_addr = server_addr + ":" + RELEASE_HAMPER_PORT + "/";
                }
            }

            return server_addr;
        }
        #endregion
    }
}
