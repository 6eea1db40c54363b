using System;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Hamper.Client.Api;
using Hamper.Client.Exception;
using Hamper.Web.Models;
using HamperServer;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace Hamper.Tests
{
    /// <summary>
    /// The server stand-in, started in-process on a free loopback port; HAMPER_SERVER_URL points
    /// both clients at it. The clients keep static state (DataProviderApi's client and token), so
    /// every test that uses it is in this one collection and they run one at a time.
    /// </summary>
    public sealed class ServerFixture : IDisposable
    {
        public readonly WebApplication App;
        public readonly Store Store;
        private int count;

        public ServerFixture()
        {
            App = ServerApp.Build(new[] { "--urls", "http://127.0.0.1:0" });
            // A reply over a network takes time. In-process one can be there before the client
            // awaits it, and the app's callbacks would then run inside the call that asked.
            App.Use(async (context, next) => { await Task.Delay(5); await next(context); });
            App.StartAsync().GetAwaiter().GetResult();
            Store = App.Services.GetRequiredService<Store>();
            Environment.SetEnvironmentVariable("HAMPER_SERVER_URL", App.Urls.Single() + "/");
            DataProviderApi.Configure();
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("HAMPER_SERVER_URL", null);
            App.StopAsync().GetAwaiter().GetResult();
        }

        /// <summary>Signs in afresh, as the app does after a sign-out.</summary>
        public Task<Customer> SignIn(string email, string password, string loginType = "native")
        {
            DataProviderApi.Reset();
            return DataProviderApi.Login(new Customer { email = email, password = password }, loginType);
        }

        /// <summary>The code the server mailed (a person reads it on the server's console).</summary>
        public int MailedCode(int customerID, string kind)
        {
            lock (Store.Gate)
            {
                return Store.Codes.Single(m => m.customerID == customerID && m.kind == kind).code;
            }
        }

        /// <summary>A new customer (password "pw-" + e-mail), signed up, verified with the mailed code and signed in.</summary>
        public async Task<Customer> NewCustomer()
        {
            string email = "customer" + ++count + "@mail.example";
            await DataProviderApi.SignUp(new Customer { first_name = "Ann", last_name = "Lee", email = email, password = "pw-" + email, phone_number = "7135550101", zip_1 = "77003", street_address_1 = "1 Main St" });
            Customer c = await SignIn(email, "pw-" + email);
            await DataProviderApi.ConfirmResetPasswordCode(new ResetPasswordCode { customerID = c.customerID, code = MailedCode(c.customerID, "verify") });
            return await SignIn(email, "pw-" + email);
        }

        /// <summary>A new customer (Ann Lee, home 1 Main St, 77003), with what <paramref name="before"/> saves, signed in on a new phone.</summary>
        internal async Task<(Customer, Phone)> SignedIn(Func<Customer, Task> before = null)
        {
            Customer c = await NewCustomer();
            if (before != null) await before(c);
            var phone = new Phone();
            phone.LogIn(c.email, "pw-" + c.email);
            return (c, phone);
        }

        /// <summary>Runs <paramref name="act"/> with the server out of reach, as with no network.</summary>
        public static void Offline(Action act)
        {
            string url = Environment.GetEnvironmentVariable("HAMPER_SERVER_URL");
            Environment.SetEnvironmentVariable("HAMPER_SERVER_URL", "http://127.0.0.1:1/");
            DataProviderApi.Configure();
            try
            {
                act();
            }
            finally
            {
                Environment.SetEnvironmentVariable("HAMPER_SERVER_URL", url);
                DataProviderApi.Configure();
            }
        }

        /// <summary>The status and shown text of a call the server refuses.</summary>
        public static async Task<(HttpStatusCode status, string text)> Refused(Func<Task> call)
        {
            HamperWebException e = await Assert.ThrowsAsync<HamperWebException>(call);
            return (e.HttpResponse.StatusCode, (await e.HttpResponse.Content.ReadAsStringAsync()).Replace("\"", ""));
        }
    }

    [CollectionDefinition("server")]
    public class ServerCollection : ICollectionFixture<ServerFixture>
    {
    }
}
