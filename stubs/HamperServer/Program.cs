// Stand-in for the backend server (not part of the project): the host. It serves the REST API
// that 002's DataProviderApi calls and the HPacket protocol that 001's DataProvider posts to "/",
// from an in-memory store seeded from seed.json. Start it with
//   dotnet run --project stubs/HamperServer -- --urls http://127.0.0.1:PORT
// and point the clients at it with HAMPER_SERVER_URL=http://127.0.0.1:PORT/.
using System;
using System.IO;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;

namespace HamperServer
{
    public static class ServerApp
    {
        /// <summary>Builds the server; the store is seeded from seed.json next to the assembly.</summary>
        public static WebApplication Build(string[] args)
        {
            var builder = WebApplication.CreateBuilder(new WebApplicationOptions { Args = args, ContentRootPath = AppContext.BaseDirectory });
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            var store = new Store(Path.Combine(AppContext.BaseDirectory, "seed.json"));
            builder.Services.AddSingleton(store);
            WebApplication app = builder.Build();

            // A body that is not the JSON a call expects is the client's error: 400 with the reason.
            app.Use(async (context, next) =>
            {
                try
                {
                    await next(context);
                }
                catch (Exception e) when (e is JsonException || e is FormatException || e is EndOfStreamException || e is OverflowException)
                {
                    context.Response.StatusCode = 400;
                    await context.Response.WriteAsync(JsonConvert.SerializeObject("Bad request: " + e.Message));
                }
            });
            RestApi.Map(app, store);
            HPacketApi.Map(app, store);
            return app;
        }
    }

    public class Program
    {
        public static void Main(string[] args)
        {
            WebApplication app = ServerApp.Build(args);
            app.Lifetime.ApplicationStarted.Register(() =>
                Console.WriteLine("Hamper server stand-in listening on " + string.Join(", ", app.Urls) + " (codes it mails are printed here)"));
            app.Run();
        }
    }
}
