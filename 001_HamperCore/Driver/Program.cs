using System;
using System.Diagnostics;
using Hamper.Core.Test;

namespace Hamper.Core.Driver
{
    /// <summary>
    /// Runs the protocol driver, DataProviderLibraryTest, with the command line (-l N, -clean
    /// true|false) against the server HAMPER_SERVER_URL names. Its log goes to log.txt in the
    /// working directory and to the console; each loop that passes logs "passed".
    /// </summary>
    public class Program
    {
        public static int Main(string[] args)
        {
            if (String.IsNullOrEmpty(Environment.GetEnvironmentVariable("HAMPER_SERVER_URL")))
            {
                Console.Error.WriteLine("Set HAMPER_SERVER_URL to the server to test, e.g. http://127.0.0.1:5080/");
                return 2;
            }

            // The Logger writes through Trace without flushing; flush every line and echo it here.
            Trace.AutoFlush = true;
            Trace.Listeners.Add(new ConsoleTraceListener());
            DataProviderLibraryTest.Run(args);
            Trace.Flush();
            return 0;
        }
    }
}
