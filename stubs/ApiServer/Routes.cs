// Server replacement of the app's API: the routes under /api/ and the helpers they share (the app sends its values as headers of a POST).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace ApiServer
{
    public static partial class Routes
    {
        public static void Map(WebApplication app)
        {
            MapAccount(app);
            MapCatalog(app);
            MapTracking(app);
            MapHome(app);
            MapStickers(app);
            MapOrders(app);
            MapLesson(app);
            MapCategory(app);
            MapLiveClass(app);
        }

        static string H(HttpContext c, string name) => c.Request.Headers[name].ToString();

        static int Int(HttpContext c, string name, int fallback = -1) => int.TryParse(H(c, name), out var n) ? n : fallback;

        static async Task<IFormCollection> Form(HttpContext c) => c.Request.HasFormContentType ? await c.Request.ReadFormAsync() : null;

        static Content ContentOf(HttpContext c) => (Content)c.RequestServices.GetService(typeof(Content));
        static Store StoreOf(HttpContext c) => (Store)c.RequestServices.GetService(typeof(Store));

        /// <summary>The answer the app reads as a ResponseMessage: resultCode 1 on success, else the message it shows.</summary>
        static IResult Message(int resultCode, string message, int status = 200) =>
            Results.Json(new { resultCode, message }, statusCode: status);

        static IResult NotFound(string what) => Message(0, what + " not found", StatusCodes.Status404NotFound);

        static readonly HashSet<string> transportHeaders = new(StringComparer.OrdinalIgnoreCase)
        {
            "Host", "Accept", "Accept-Encoding", "Connection", "Content-Type", "Content-Length", "Expect", "User-Agent", "X-Unity-Version",
        };

        /// <summary>The values the app sent as headers (its own ones, not the transport's).</summary>
        static Dictionary<string, string> Values(HttpContext c) =>
            c.Request.Headers.Where(h => !transportHeaders.Contains(h.Key)).ToDictionary(h => h.Key, h => h.Value.ToString(), StringComparer.OrdinalIgnoreCase);
    }
}
