/*
 * Checks that DataProviderApi, reset and then given an empty string as its saved auth token, still
 * logs the seeded demo account in with a native login.
 */
using System.Threading.Tasks;
using Hamper.Client.Api;
using Hamper.Web.Models;
using Xunit;

namespace Hamper.Tests
{
    /// <summary>002's DataProviderApi against the server stand-in.</summary>
    [Collection("server")]
    public class ClientApiTests
    {
        [Fact]
        public async Task AnEmptySavedTokenStillLogsIn()
        {
            DataProviderApi.Reset();
            DataProviderApi.RestoreAuthToken("");
            Customer c = await DataProviderApi.Login(new Customer { email = "demo@mail.example", password = "demo1234" }, "native");
            Assert.Equal("Demo", c.first_name);
        }
    }
}
