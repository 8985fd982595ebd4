// Server replacement of the app's API: accounts (sign-up, logins, phone, user info), the child's profile and its scores.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace ApiServer
{
    public static partial class Routes
    {
        static readonly string[] deviceHeaders = { "deviceid", "modelName", "os", "deviceName", "deviceModel", "ramdevice", "screenSize", "openGL_ES_Versions", "osSystem" };

        static void MapAccount(WebApplication app)
        {
            // Sign-up of the device (APIRequest.ApiCreateNewUser): the device facts come as headers,
            // isNewVersionOver2024 in the form.
            app.MapPost("/api/createNewUser", async (HttpContext c) =>
            {
                string deviceId = H(c, "deviceid");
                if (string.IsNullOrEmpty(deviceId)) return Message(0, "The device id is missing.");
                var form = await Form(c);
                var device = deviceHeaders.ToDictionary(h => h, h => H(c, h));
                var u = StoreOf(c).SignUp(deviceId, H(c, "birthday"), Int(c, "level", 1), form?["isNewVersionOver2024"].ToString() == "true", device);
                return Results.Json(UserInfo(c, u, "Welcome!"));
            });

            // Logins (ApiLoginByUserNameAndPassword, ApiLoginByEmailAndPassword): a wrong name or
            // password gives resultCode 0 with the message and errorCode the app shows.
            app.MapPost("/api/login", (HttpContext c) => Login(c, H(c, "username"), false));
            app.MapPost("/api/loginByEmailPassword", (HttpContext c) => Login(c, H(c, "email"), true));

            // The phone of the account (ApiUpdateUserPhone). A refused number answers resultCode 0,
            // the reason, and phoneVip "1" when the number is another account's that has a package.
            app.MapPost("/api/updateUserPhone", (HttpContext c) =>
            {
                var store = StoreOf(c);
                var u = store.Authorize(Int(c, "userid"), H(c, "token"), null);
                if (u == null) return Results.Json(new { resultCode = 0, message = "Your session has expired. Please log in again.", phoneVip = "0" });
                var error = store.SetPhone(u, H(c, "phone"), H(c, "verified") == "1", out bool phoneVip);
                if (error != null) return Results.Json(new { resultCode = 0, message = error, phoneVip = phoneVip ? "1" : "0" });
                return Results.Json(UserInfo(c, u, "Your phone number is saved."));
            });

            // The active child's profile (APIRequest.ApiProfileUser): progress computed from the
            // scores stored by uppoint.
            app.MapPost("/api/profile/info", (HttpContext c) =>
            {
                var u = StoreOf(c).Authorize(Int(c, "userid"), H(c, "token"), H(c, "deviceid"));
                var p = u?.Profiles.FirstOrDefault(x => x.Id == Int(c, "profileid"));
                return p == null ? Message(0, "Your session has expired. Please log in again.") : Results.Json(ProfileInfo(c, u, p));
            });

            // A part's score (APIRequest.TaskUpPointWhenSkip): ids and point in headers, the steps'
            // results as the JSON body; a stickerid above 0 unlocks that sticker.
            app.MapPost("/api/uppoint", async (HttpContext c) =>
            {
                var store = StoreOf(c);
                var u = store.Authorize(Int(c, "userid"), H(c, "token"), H(c, "deviceid"));
                var p = u?.Profiles.FirstOrDefault(x => x.Id == Int(c, "profileid"));
                if (p == null) return Message(0, "Your session has expired. Please log in again.");
                if (ContentOf(c).FindPart(Int(c, "partid")).part == null) return NotFound("Part");
                if (!float.TryParse(H(c, "point"), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var point)) return Message(0, "The point is not a number.");
                var entry = Values(c);
                entry["body"] = await new StreamReader(c.Request.Body).ReadToEndAsync();
                store.Record("points", entry);
                store.AddPoint(p, Int(c, "partid"), Math.Clamp(point, 0, 100), Int(c, "stickerid"));
                return Message(1, "Saved.");
            });
        }

        static IResult Login(HttpContext c, string name, bool byEmail)
        {
            var u = StoreOf(c).Login(name, H(c, "password"), byEmail, out string error);
            if (u == null)
            {
                return error == "not_found"
                    ? Results.Json(new { resultCode = 0, errorCode = 1, message = byEmail ? "No account uses this email." : "No account has this user name." })
                    : Results.Json(new { resultCode = 0, errorCode = 2, message = "The password is not correct." });
            }
            return Results.Json(UserInfo(c, u, "Logged in."));
        }

        /// <summary>
        /// The account as the app reads it after a sign-up, login or phone update (ResponseMessage,
        /// ResponseLoginByUserNamePassword and UserInfo share one answer).
        /// </summary>
        static object UserInfo(HttpContext c, User u, string message)
        {
            object Paid(string product) => u.PaidAt.TryGetValue(product, out var at) ? new { product, lastTimeActivePackagePaid = at } : null;
            return new
            {
                resultCode = 1,
                message,
                isOfflineChannel = "",
                token = u.Tokens[0],
                errorCode = 0,
                info = new
                {
                    id = u.Id,
                    phone = u.Phone ?? "",
                    username = u.Username ?? "",
                    email = u.Email ?? "",
                    days_vip = u.DaysVip,
                    days_vip_math = u.DaysVipMath,
                    data = new { LORRORIX = Paid("LORRORIX"), BABIMATHS = Paid("BABIMATHS") },
                },
                users = u.Profiles.Select(p => new { id = p.Id, gender = p.Gender, name = p.Name, avatar = AvatarUrl }),
                access_token = new[] { new { token = u.Tokens[0] } },
            };
        }

        static object ProfileInfo(HttpContext c, User u, Profile p)
        {
            var content = ContentOf(c);
            var store = StoreOf(c);
            var points = store.Points(p);
            // One entry per level the child has scores in, keyed by the level's id ("24").
            Dictionary<string, object> Progress(IEnumerable<CourseLevel> levels) => levels
                .Where(l => l.Units.SelectMany(u => u.Lessons).SelectMany(s => s.Parts).Any(x => points.ContainsKey(x.Id)))
                .ToDictionary(l => l.Id.ToString(), l =>
                {
                    var lessons = l.Units.SelectMany(u => u.Lessons).ToList();
                    var finished = lessons.Where(s => store.LessonFinished(p, s)).ToList();
                    return (object)new
                    {
                        isFinishedLevel = store.LevelFinished(p, l),
                        lessonFinished = finished.Select(s => s.Id.ToString()),
                        lessonPoints = finished.ToDictionary(s => s.Id.ToString(), s => s.Parts.Average(x => points[x.Id])),
                        partPoints = lessons.SelectMany(s => s.Parts).Where(x => points.ContainsKey(x.Id)).ToDictionary(x => x.Id.ToString(), x => points[x.Id]),
                        totalWordLearned = finished.Sum(s => content.LessonWords.GetValueOrDefault(s.Id.ToString())),
                    };
                });
            return new
            {
                resultCode = 1,
                id = p.Id,
                name = p.Name,
                data = new { levelInfos = Progress(content.Levels), levelInfosMath = Progress(content.MathLevels), unlockedStickers = p.Stickers.ToList() },
                is_tutor = 0,
                level_tutor = "",
                gender_info = new { gender = p.Gender, flow = p.Flow },
                is_updated_gender = p.IsUpdatedGender,
                is_new_version_over2024 = p.NewVersionOver2024,
                is_flow_math_business = u.FlowMathBusiness,
                // No registration (order) is ever paid here.
                days_register_mhbl = 0,
                days_register_mhbl_math = 0,
                // Counted from 1 on the day level 1 was finished.
                days_complete_l1 = p.CompletedL1At == null ? 0 : (int)(DateTime.UtcNow - p.CompletedL1At.Value).TotalDays + 1,
                event_stickers_tet = new { dataEvent = p.Tet2024.ToList() },
                event_stickers_tet_2025 = new { dataEvent = p.Tet2025.ToList(), numberEventDay = p.EnvelopesPerDay, totalEventSticker = p.EnvelopesLeft },
            };
        }
    }
}
