using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Hamper.Core.Comm;
using Hamper.Core.Comm.Packet;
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
        private readonly ServerFixture server;

        public ServerHPacketTests(ServerFixture server)
        {
            this.server = server;
        }

        [Fact]
        public void DriverRunLogsPassedForEachLoop()
        {
            var log = new StringWriter();
            var listener = new TextWriterTraceListener(log);
            Trace.Listeners.Add(listener);
            try
            {
                DataProviderLibraryTest.Run(new[] { "-l", "2", "-clean", "true" });
                listener.Flush();
            }
            finally
            {
                Trace.Listeners.Remove(listener);
            }
            string[] lines = log.ToString().Split('\n');
            Assert.Equal(2, lines.Count(l => l.TrimEnd().EndsWith("[INFO] DataProviderLibraryTest, passed")));
        }

        // The rules the run rests on.

        [Fact]
        public async Task ReplyEchoesWhatItDoesNotReplace()
        {
            var request = new HPacket(Command.FetchZipCodes, supportMessage: "keep me", metadata: new Metadata { zipCodes = new List<string> { "x" } });
            HttpResponseMessage response = await new HttpClient().PostAsync(server.Url, new ByteArrayContent(request.Serialize()));
            var reply = new HPacket();
            reply.Deserialize(await response.Content.ReadAsByteArrayAsync());
            Assert.Equal((ResponseCode.SUCCESS, Command.FetchZipCodes, "keep me"), (reply.response, reply.command, reply.supportMessage));
            Assert.Equal(52, reply.metadata.zipCodes.Count);
            Assert.Contains("77003", reply.metadata.zipCodes);
        }

        [Fact]
        public void UnknownEmailIsNotFoundAndTheCustomerComesBack()
        {
            var c = new Customer { email = "nobody@mail.example", password = "x" };
            Assert.Equal(ResponseCode.CUSTOMER_NOT_FOUND, DataProvider.ValidateLogin(ref c, null));
            Assert.Equal("nobody@mail.example", c.email);
        }
    }
}
