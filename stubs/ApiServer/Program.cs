// Server replacement for the app's servers: serves the static files (images, audio) that the app
// downloads from wwwroot/, on the address given with --urls (127.0.0.1 only).
using System;
using System.IO;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.FileProviders;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace ApiServer
{
    public static class Server
    {
        public static void Main(string[] args) => Build(args).Run();

        /// <summary>The server, not started; tests start it on a free loopback port.</summary>
        public static WebApplication Build(string[] args)
        {
            var builder = WebApplication.CreateBuilder(new WebApplicationOptions
            {
                Args = args,
                ContentRootPath = AppContext.BaseDirectory,
                WebRootPath = Path.Combine(AppContext.BaseDirectory, "wwwroot"),
            });
            builder.Logging.ClearProviders();
            var app = builder.Build();
            app.Use(async (context, next) =>
            {
                await next();
                Console.WriteLine("[server] " + context.Request.Method + " " + context.Request.Path + context.Request.QueryString + " -> " + context.Response.StatusCode);
            });
            app.UseStaticFiles(new StaticFileOptions { ServeUnknownFileTypes = true });
            return app;
        }
    }
}
