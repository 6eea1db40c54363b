/*
 * Checks how the V2 view models react to answers the regular test server never sends. Each test
 * points the client at a throwaway ASP.NET Core app that gives every request the same status and
 * body. Answering saves HAMPER_SERVER_URL, swaps in that app's address, calls
 * DataProviderApi.Configure, runs the calls, and restores both in finally. The tests then check
 * which callbacks fired and how many requests arrived.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using BranchXamarinSDK;
using Hamper.Client.Api;
using Hamper.Shared.UIHelpers;
using Hamper.Shared.ViewModelsV2;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;
using Xunit;

namespace Hamper.Tests
{
    /// <summary>
    /// What the V2 view models do with answers the server stand-in never gives: a sign-in refused
    /// even with a new token, a server error, delivery metadata without a pick-up window.
    /// </summary>
    [Collection("server")]
    public class ViewModelV2RulesTests
    {
        readonly ServerFixture server;
        readonly ViewModelUIDelegate ui = new ViewModelUIDelegate();

        public ViewModelV2RulesTests(ServerFixture server)
        {
            this.server = server;
        }

        /// <summary>
        /// Runs <paramref name="calls"/> with the client pointed at a server that answers every request
        /// with <paramref name="status"/> and <paramref name="body"/>, then points it back at the stand-in.
        /// Returns how many requests it answered.
        /// </summary>
        internal static async Task<int> Answering(HttpStatusCode status, string body, Func<Task> calls)
        {
            int requests = 0;
            // Port 0 lets the system pick a free port; app.Urls.Single() then gives the bound
            // address.
            WebApplicationBuilder builder = WebApplication.CreateBuilder(new[] { "--urls", "http://127.0.0.1:0" });
            // Warning level keeps the per-request information logs out of the test output.
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            WebApplication app = builder.Build();
            // Terminal handler: every path and method gets the same status and body, and each
            // request adds one to the count returned at the end.
            app.Run(context => { requests++; context.Response.StatusCode = (int)status; return context.Response.WriteAsync(body); });
            await app.StartAsync();
            string standIn = Environment.GetEnvironmentVariable("HAMPER_SERVER_URL");
            Environment.SetEnvironmentVariable("HAMPER_SERVER_URL", app.Urls.Single() + "/");
            // Configure runs after the variable changes so the client picks up the new address, as
            // it does again in finally.
            DataProviderApi.Configure();
            try
            {
                await calls();
            }
            finally
            {
                Environment.SetEnvironmentVariable("HAMPER_SERVER_URL", standIn);
                DataProviderApi.Configure();
                await app.StopAsync();
            }
            return requests;
        }

        [Fact]
        public async Task LoginRefusedAgainWithANewTokenShowsTheErrorInsteadOfRetrying()
        {
            var customer = new CustomerViewModelV2(ui);
            customer.setCustomerEmail("ann@mail.example");
            customer.setPassword("pw-ann");
            var shown = new TaskCompletionSource<string>();
            int requests = await Answering(HttpStatusCode.Unauthorized, "\"Authorization has been denied for this request.\"", () =>
            {
                // All four callbacks complete the same source, and TrySetResult keeps the first
                // answer without throwing on a later one.
                customer.NativeLogin(new LoginUIDelegate(() => shown.TrySetResult("home"), e => shown.TrySetResult(e), () => shown.TrySetResult("not verified"), () => shown.TrySetResult("not found")));
                return shown.Task.WaitAsync(TimeSpan.FromSeconds(10));
            });
            // Two requests mean the first refusal led to exactly one retry. The error shown is the
            // body without its JSON quotes.
            Assert.Equal(("Authorization has been denied for this request.", 2), (await shown.Task, requests));
        }

        [Fact]
        public async Task PasswordResetAndOrderCallsAnsweredWithAServerErrorReportTheGenericError()
        {
            await server.NewCustomer();
            var metadata = new MetadataViewModelV2(ui);
            var loaded = new TaskCompletionSource<bool>();
            // Metadata is loaded from the regular server before the switch, so only the four calls
            // below meet the 500 answers.
            metadata.GetHomeDeliveryMetadata("77003", () => loaded.SetResult(true), null);
            await loaded.Task;
            var customer = new CustomerViewModelV2(ui);
            Branch branch = Branch.GetInstance();
            var order = new ScheduleOrderViewModel(ui, customer, new BranchViewModel(ref branch), metadata);

            var reported = new List<string>();
            await Answering(HttpStatusCode.InternalServerError, "", async () =>
            {
                await customer.RequestResetPassword("ann@mail.example", () => reported.Add("sent"), reported.Add);
                await customer.ConfirmResetPasswordCode("123456", () => reported.Add("confirmed"), reported.Add);
                await customer.ResetPasswordCode("new-password", "new-password", () => reported.Add("reset"), reported.Add);
                await order.ScheduleNewOrder(() => reported.Add("placed"), reported.Add);
            });
            // Each of the four calls must report the same generic text, and no success callback
            // may run.
            Assert.Equal(Enumerable.Repeat("Oops, something went wrong", 4), reported);
        }

        [Fact]
        public async Task SlotsWithoutAPickUpWindowStepByTheHalfHourDefault()
        {
            var metadata = new MetadataViewModelV2(ui);
            var loaded = new TaskCompletionSource<bool>();
            // The body has no pick-up window field, only open 800 and close 1800.
            await Answering(HttpStatusCode.OK, "{\"Tax\":0.0825,\"DeliveryFee\":5.99,\"OpenTime\":800,\"CloseTime\":1800}", () =>
            {
                metadata.GetHomeDeliveryMetadata("77003", () => loaded.SetResult(true), null);
                return loaded.Task;
            });

            var times = new DateTimeViewModelV2(ui, metadata);
            // Run on the thread pool with a five-second limit, so a call that never returns fails
            // the test instead of hanging it.
            await Task.Run(() => times.GetDateTime(true)).WaitAsync(TimeSpan.FromSeconds(5));
            // Range(16, 19) halved gives 8.0, 8.5 and so on up to 17.0: nineteen half-hour slots
            // from 8:00 to 17:00.
            Assert.Equal(Enumerable.Range(16, 19).Select(h => h / 2.0), times.nextDayTimes.Select(h => h.time.TimeOfDay.TotalHours));
        }
    }
}
