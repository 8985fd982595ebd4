// Server replacement of the app's API: the home screen's event theme (assetTheme) and the registration bundle it downloads ahead (getBundleMHBL).
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace ApiServer
{
    public static partial class Routes
    {
        static void MapHome(WebApplication app)
        {
            // The theme named in the "theme" header (ThemeController): its textures' addresses.
            app.MapPost("/api/assetTheme", (HttpContext c) =>
                ContentOf(c).Themes.TryGetValue(H(c, "theme"), out var theme) ? Results.Json(new { data = theme }) : NotFound("Theme"));

            // The registration screen's bundles (MHBLDownloadForce).
            app.MapPost("/api/getBundleMHBL", (HttpContext c) =>
                Results.Json(new { resultCode = 1, message = "", data = new { bundle = ContentOf(c).MhblBundles } }));
        }
    }
}
