// Server replacement of the app's API: the math sticker topics, the profile's settings (the Tet boards' sticker positions) and the Tet envelopes' stickers.
using System.IO;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace ApiServer
{
    public static partial class Routes
    {
        static void MapStickers(WebApplication app)
        {
            // The math sticker topics (ApiGetStickerTopicMath).
            app.MapPost("/api/getStickerTopicsMath", (HttpContext c) => Results.Json(new { data = ContentOf(c).StickerTopicsMath }));

            // A setting of the profile (TaskGetTet2024StickerPosition): resultCode "1" (text) and
            // the saved JSON as data; "0" when nothing is saved under the key.
            app.MapPost("/api/getUserSetting", (HttpContext c) =>
            {
                var p = SessionProfile(c);
                if (p == null) return Results.Json(new { resultCode = "0", message = "Your session has expired. Please log in again." });
                var json = StoreOf(c).Setting(p, H(c, "key"));
                if (json == null) return Results.Json(new { resultCode = "0", message = "Nothing saved." });
                return Results.Text("{\"resultCode\":\"1\",\"data\":" + json + "}", "application/json");
            });

            // Saves a setting of the profile (ApiUpdateUserSetting): the key in a header, the JSON as the body.
            app.MapPost("/api/updateUserSetting", async (HttpContext c) =>
            {
                var p = SessionProfile(c);
                if (p == null) return Message(0, "Your session has expired. Please log in again.");
                var json = await new StreamReader(c.Request.Body).ReadToEndAsync();
                try { System.Text.Json.JsonDocument.Parse(json).Dispose(); }
                catch (System.Text.Json.JsonException) { return Message(0, "The value is not JSON."); }
                StoreOf(c).SaveSetting(p, H(c, "key"), json);
                return Message(1, "Saved.");
            });

            // A sticker won from a Tet envelope (TaskSaveStickerTet2024).
            app.MapPost("/api/saveStickerEventTet2025", (HttpContext c) =>
            {
                var p = SessionProfile(c);
                if (p == null) return Message(0, "Your session has expired. Please log in again.");
                int id = Int(c, "stickerid");
                if (id < 0 || (id > 17 && id != 99)) return Message(0, "No such event sticker.");
                StoreOf(c).AddEventSticker(p, id);
                return Message(1, "Saved.");
            });
        }

        /// <summary>The request's profile when its session (token, or the device that made the account) may act for it.</summary>
        static Profile SessionProfile(HttpContext c) =>
            StoreOf(c).Authorize(Int(c, "userid"), H(c, "token"), H(c, "deviceid"))?.Profiles.FirstOrDefault(x => x.Id == Int(c, "profileid"));
    }
}
