// Server replacement of the app's API: the entry point (Main, Build), the request log and the static files.
// The API is under /api/ (Routes*.cs), answered from content.json and the Store; wwwroot/ holds the images, audio and
// video the app downloads. The address comes with --urls (127.0.0.1 only).
using System;
using System.IO;
using System.Text;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http.Json;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.FileProviders;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace ApiServer
{
    public static class Server
    {
        public static void Main(string[] args) => Build(args).Run();

        /// <summary>The server, not started; tests start it on a free loopback port and reach its Store through App.Services.</summary>
        public static WebApplication Build(string[] args)
        {
            var builder = WebApplication.CreateBuilder(new WebApplicationOptions
            {
                Args = args,
                ContentRootPath = AppContext.BaseDirectory,
                WebRootPath = Path.Combine(AppContext.BaseDirectory, "wwwroot"),
            });
            builder.Logging.ClearProviders();
            // The app sends names and titles in headers as UTF-8.
            builder.WebHost.ConfigureKestrel(k => k.RequestHeaderEncodingSelector = _ => Encoding.UTF8);
            // Field names go out exactly as written: they are the names the app's models read.
            builder.Services.Configure<JsonOptions>(o => o.SerializerOptions.PropertyNamingPolicy = null);
            var content = Content.Load(Path.Combine(AppContext.BaseDirectory, "content.json"));
            builder.Services.AddSingleton(content);
            builder.Services.AddSingleton(new Store(content));
            var app = builder.Build();
            app.Use(async (context, next) =>
            {
                await next();
                Console.WriteLine("[server] " + context.Request.Method + " " + context.Request.Path + context.Request.QueryString + " -> " + context.Response.StatusCode);
            });
            app.UseStaticFiles(new StaticFileOptions { ServeUnknownFileTypes = true });
            Routes.Map(app);
            return app;
        }
    }
}
