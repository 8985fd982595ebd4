// Server replacement of the app's API: the home screen's event theme (assetTheme).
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
        }
    }
}
