// Stand-in for the MiviLio server's host: builds the web app over the seed data; tests start it in-process.
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace MiviLio.Backend
{
    public static class Server
    {
        /// <summary>Folder of this assembly, where seed.json lies.</summary>
        public static string Folder => Path.GetDirectoryName(typeof(Server).Assembly.Location);

        /// <summary>The app with its store from seedPath (default: seed.json beside the assembly); args as for any ASP.NET Core app (--urls).</summary>
        public static WebApplication Build(string[] args, string seedPath = null)
        {
            var builder = WebApplication.CreateBuilder(new WebApplicationOptions { Args = args, ContentRootPath = Folder });
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            builder.WebHost.ConfigureKestrel(options => options.Limits.MaxRequestBodySize = null);
            var store = Store.Load(seedPath ?? Path.Combine(Folder, "seed.json"));
            builder.Services.AddSingleton(store);
            var app = builder.Build();
            // No kept-alive connections: an idle one that the client's pool closes later throws inside
            // the app's process, and the app shows every first-chance exception as an alert.
            app.Use((context, next) => { context.Response.Headers.Connection = "close"; return next(); });
            Endpoints.Map(app, store);
            return app;
        }

        /// <summary>Starts on 127.0.0.1 (port 0: a free one); site is the root, e.g. "http://127.0.0.1:41234/".</summary>
        public static async Task<(WebApplication app, string site)> StartAsync(int port = 0, string seedPath = null)
        {
            var app = Build(new[] { "--urls", $"http://127.0.0.1:{port}" }, seedPath);
            await app.StartAsync();
            return (app, SiteOf(app));
        }

        /// <summary>The started app's root address; also tells the store.</summary>
        public static string SiteOf(WebApplication app)
        {
            var address = app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First();
            var site = address.TrimEnd('/') + "/";
            StoreOf(app).Site = site;
            return site;
        }

        /// <summary>The in-memory data of a built app (sessions, guestbook, files, activities, change dates).</summary>
        public static Store StoreOf(WebApplication app) => app.Services.GetRequiredService<Store>();
    }
}
