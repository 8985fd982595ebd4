using System;
using System.Linq;
using Microsoft.AspNetCore.Builder;

namespace Program.Tests
{
    /// <summary>
    /// The server replacement, started in the test process on a free loopback port; API_HOST
    /// points the app's *.example hosts at it.
    /// </summary>
    public sealed class ServerFixture : IDisposable
    {
        public readonly WebApplication App;
        public readonly string Url;

        public ServerFixture()
        {
            App = ApiServer.Server.Build(new[] { "--urls", "http://127.0.0.1:0" });
            App.StartAsync().GetAwaiter().GetResult();
            Url = App.Urls.First();
            Environment.SetEnvironmentVariable("API_HOST", Url);
        }

        public void Dispose() => App.StopAsync().GetAwaiter().GetResult();
    }
}
