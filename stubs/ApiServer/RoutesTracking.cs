// Server replacement of the app's API: tracking and logs, push reminders (schedule, cancel, token, read marks), the marketing texts and popups.
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace ApiServer
{
    public static partial class Routes
    {
        static void MapTracking(WebApplication app)
        {
            // Events and logs: each key the app sends is a header; all of them are kept.
            app.MapPost("/api/saveTracking", (HttpContext c) => Keep(c, "tracking"));
            app.MapPost("/api/saveLogReport", (HttpContext c) => Keep(c, "log"));
            app.MapPost("/api/saveNotifyScheduleTracking", (HttpContext c) => Keep(c, "notifyTracking"));

            // The push reminder series of a user (NotifyScheduleTask / NotifyCancelTask, "notifyname").
            app.MapPost("/api/saveNotifySchedule", (HttpContext c) => Schedule(c, true));
            app.MapPost("/api/deleteNotifySchedule", (HttpContext c) => Schedule(c, false));

            // The device's push token (ApiAddNotifyToken).
            app.MapPost("/api/user/addfirebasetoken", (HttpContext c) =>
            {
                if (StoreOf(c).FindUser(Int(c, "userid")) == null) return Message(0, "No such user.");
                if (string.IsNullOrEmpty(H(c, "firebasetoken"))) return Message(0, "The token is missing.");
                StoreOf(c).Record("pushToken", Values(c));
                return Message(1, "Token saved.");
            });

            // A push message opened (ApiMarkReadNotify): its id and the user in headers, the title in the form.
            app.MapPost("/api/notify/markRead", async (HttpContext c) =>
            {
                var entry = Values(c);
                entry["title"] = (await Form(c))?["title"].ToString() ?? "";
                StoreOf(c).Record("markRead", entry);
                return Message(1, "Marked as read.");
            });

            // The marketing reminder texts (TaskGetNotification).
            app.MapPost("/api/notifyMKT", (HttpContext c) => Results.Json(new { notifyListMKT = ContentOf(c).NotifyMKT }));

            // The marketing popups (TaskGetPopupMKT): the ones for accounts with a package or for those without.
            app.MapPost("/api/popupMKT", (HttpContext c) =>
            {
                var u = StoreOf(c).FindUser(Int(c, "userid"));
                bool vip = u != null && (u.DaysVip > 0 || u.DaysVipMath > 0);
                return Results.Json(new { data = ContentOf(c).Popups.Where(p => p.ForVip == vip).Select(p => new { id = p.Id, key = p.Key, title = p.Title, image = p.Image, sound = p.Sound, link = p.Link }) });
            });

            // The sticker topics (ApiGetStickerTopic), each with its stickers and unlock level.
            app.MapPost("/api/getStickerTopics", (HttpContext c) => Results.Json(new { data = ContentOf(c).StickerTopics }));
        }

        static IResult Keep(HttpContext c, string kind)
        {
            StoreOf(c).Record(kind, Values(c));
            return Message(1, "Saved.");
        }

        static IResult Schedule(HttpContext c, bool on)
        {
            var u = StoreOf(c).Authorize(Int(c, "userid"), H(c, "token"), null);
            if (u == null) return Message(0, "Your session has expired. Please log in again.");
            if (string.IsNullOrEmpty(H(c, "notifyname"))) return Message(0, "The reminder name is missing.");
            StoreOf(c).Schedule(u.Id, H(c, "notifyname"), on);
            return Message(1, on ? "Scheduled." : "Cancelled.");
        }
    }
}
