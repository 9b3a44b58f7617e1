// Stand-in for the MiviLio server process: `dotnet MiviLio.Backend.dll --urls http://127.0.0.1:PORT`.
using System;
using System.Threading.Tasks;
using Microsoft.Extensions.Hosting;

namespace MiviLio.Backend
{
    public static class Program
    {
        public static async Task Main(string[] args)
        {
            var app = Server.Build(args);
            await app.StartAsync();
            Console.WriteLine("MiviLio backend listening on " + Server.SiteOf(app));
            await app.WaitForShutdownAsync();
        }
    }
}
