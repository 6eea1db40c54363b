/*
 * Writes timestamped, level-tagged lines through System.Diagnostics.Trace into the file at
 * AppConfig.LOG_PATH. The static Instance is built when the class initializes; its private
 * constructor prints the path and adds a TextWriterTraceListener, so any other Trace output in the
 * process reaches the same file.
 */
using System;

using Hamper.Core.Util.Config;

using System.Diagnostics;

namespace Hamper.Core.Util
{
    public class Logger
    {
        public static Logger Instance = new Logger();

        private Logger()
        {
            Console.WriteLine("logging to " + AppConfig.LOG_PATH);

            Trace.Listeners.Add(new TextWriterTraceListener(AppConfig.LOG_PATH));
        }

        public void Error(string message, string module)
        {
            WriteEntry(message, "ERROR", module);
        }

        public void Error(System.Exception ex, string module)
        {
            // Only the exception's Message is logged, without its type or stack trace.
            WriteEntry(ex.Message, "ERROR", module);
        }

        public void Warning(string message, string module)
        {
            WriteEntry(message, "WARNING", module);
        }

        public void Info(string message, string module)
        {
            WriteEntry(message, "INFO", module);
        }

        private void WriteEntry(string message, string type, string module)
        {
            // Produces lines shaped like "<timestamp> [WARNING] module, message", with local time
            // to the second.
            Trace.WriteLine(string.Format("{0} [{1}] {2}, {3}", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), type, module, message));
        }
    }
}
