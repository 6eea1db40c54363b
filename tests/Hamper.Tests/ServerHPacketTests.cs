/*
 * Runs the library's test driver and a login lookup against the shared test server. The first test
 * captures everything written to Trace and checks it line by line. Both tests sit in the "server"
 * collection, so they run one at a time with the other tests that share the client's static state.
 */
using System.Diagnostics;
using System.IO;
using System.Linq;
using Hamper.Core.Comm;
using Hamper.Core.Lib;
using Hamper.Core.Models;
using Hamper.Core.Test;
using Xunit;

namespace Hamper.Tests
{
    /// <summary>001's HPacket protocol against the server stand-in.</summary>
    [Collection("server")]
    public class ServerHPacketTests
    {
        [Fact]
        public void DriverRunLogsPassedForEachLoop()
        {
            var log = new StringWriter();
            // Trace output goes to every registered listener, so adding one makes the driver's log
            // readable as a string.
            var listener = new TextWriterTraceListener(log);
            Trace.Listeners.Add(listener);
            try
            {
                DataProviderLibraryTest.Run(new[] { "-l", "2", "-clean", "true" });
                listener.Flush();
            }
            finally
            {
                // Removed in finally so that later tests in the process do not keep writing into
                // this writer.
                Trace.Listeners.Remove(listener);
            }
            string[] lines = log.ToString().Split('\n');
            // Split on '\n' leaves any '\r' at the end of a line, and TrimEnd drops it before the
            // suffix check; the expected 2 matches the "2" passed after "-l".
            Assert.Equal(2, lines.Count(l => l.TrimEnd().EndsWith("[INFO] DataProviderLibraryTest, passed")));
            Assert.DoesNotContain("\"password\"", log.ToString());
        }

        [Fact]
        public void UnknownEmailIsNotFoundAndTheCustomerComesBack()
        {
            var c = new Customer { email = "nobody@mail.example", password = "x" };
            // The customer goes by ref, and after a not-found answer it must still hold the e-mail
            // it was given.
            Assert.Equal(ResponseCode.CUSTOMER_NOT_FOUND, DataProvider.ValidateLogin(ref c, null));
            Assert.Equal("nobody@mail.example", c.email);
        }
    }
}
