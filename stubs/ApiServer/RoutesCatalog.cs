// Server replacement of the app's API: the catalog (levels, units and lessons, parts, activities, exercises), words, the math report and the config.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace ApiServer
{
    public static partial class Routes
    {
        static void MapCatalog(WebApplication app)
        {
            // English levels (ApiGetListLevel): the first "levelcount" levels, in the order they
            // were published (the app sorts them by levelId). No level at all answers "{}".
            app.MapPost("/api/product", (HttpContext c) =>
            {
                var levels = ContentOf(c).Levels.Where(l => l.LevelId <= Int(c, "levelcount", 5)).ToList();
                return levels.Count == 0 ? Results.Json(new { }) : Results.Json(new { data = levels.Select(LevelInfo) });
            });

            // Math levels (ApiGetListLevel_MATH).
            app.MapPost("/api/mathProduct", (HttpContext c) =>
                Results.Json(new { data = ContentOf(c).MathLevels.Where(l => l.LevelId <= Int(c, "levelcount", 99)).Select(LevelInfo) }));

            // Units and lessons of a level (ApiGetListUnitAndLesson, ApiGetListUnitAndLesson_MATH).
            // Lessons are locked by the account's packages as the server knows them (the isvip
            // header is not trusted): English units listed in LIST_UNIT_UNLOCK_LV<n> are free;
            // Math gives LESSON_LIMIT_MATH_FREEUSER lessons of the first LEVEL_LIMIT_MATH_FREEUSER levels.
            app.MapPost("/api/level", (HttpContext c) => Units(c, false));
            app.MapPost("/api/getCourseMathInfo", (HttpContext c) => Units(c, true));

            // A lesson's parts (GetListPart, ApiGetListPart, ApiGetListPartNgam, the Math ones): one
            // route for both courses, as the app's two URLs are the same. A lesson not yet filled has no parts.
            app.MapPost("/api/lesson", (HttpContext c) =>
            {
                var content = ContentOf(c);
                var (level, unit, lesson) = content.FindLesson(Int(c, "id"));
                if (lesson == null) return NotFound("Lesson");
                return Results.Json(new
                {
                    info = new { lessonId = lesson.Id, lessonCode = lesson.LessonCode, courseType = content.IsMath(level) ? "math" : "english", name = lesson.Name, levelId = level.Id, unitId = unit.Id },
                    parts = lesson.Parts.Select(p => new { id = p.Id, partCode = p.PartCode, name = p.Name, numberActivity = p.Activities.Count }),
                });
            });

            // A part's activities (GetListGame: id header; TaskGetListGame and the background load: the id in the path).
            app.MapPost("/api/part", (HttpContext c) => PartDetail(c, Int(c, "id")));
            app.MapPost("/api/partDetail/{id:int}", (HttpContext c, int id) => PartDetail(c, id));

            // One exercise (ApiGetGameInfo): its data, with the video fields the app chooses from.
            app.MapPost("/api/exerciseinfo", (HttpContext c) =>
            {
                var a = ContentOf(c).FindActivity(Int(c, "exerciseid"));
                return a == null ? NotFound("Exercise") : Results.Json(new { data = a.JsonObj });
            });

            // What the speech service accepts for each word (ApiGetTuDongAm; "word" is a comma list).
            // A word not in the list is accepted as itself.
            app.MapPost("/api/wordsInfo", (HttpContext c) =>
            {
                var words = ContentOf(c).Words;
                var answer = new Dictionary<string, object>();
                foreach (var w in H(c, "word").Split(',').Select(x => x.Trim().ToLowerInvariant()).Where(x => x.Length > 0).Distinct())
                    answer[w] = words.TryGetValue(w, out var known) ? known : new { right = new[] { w }, approximate = new string[0] };
                return Results.Json(answer);
            });

            // The math lesson report (GetLessonReport, TaskGetMathReport): the missions, done or not by the stored scores.
            app.MapPost("/api/lessonReportMath", MathReport);
            app.MapPost("/api/mathReport", MathReport);

            // The app's settings (GetConfigBabilala) and the server's time.
            app.MapPost("/api/getConfig", (HttpContext c) => Results.Json(new
            {
                data = new
                {
                    configs = ContentOf(c).Config.Select(kv => new { key = kv.Key, value = kv.Value }),
                    current_time = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
                },
            }));
        }

        static object LevelInfo(CourseLevel l) => new { id = l.Id, levelId = l.LevelId, name = l.Name, description = l.Description, thumb = l.Thumb };

        static IResult Units(HttpContext c, bool math)
        {
            var content = ContentOf(c);
            var level = (math ? content.MathLevels : content.Levels).FirstOrDefault(l => l.Id == Int(c, "id"));
            if (level == null) return NotFound("Level");
            var user = StoreOf(c).FindUser(Int(c, "userid"));
            bool vip = user != null && (math ? user.DaysVipMath : user.DaysVip) > 0;
            var freeUnits = (content.Config.GetValueOrDefault("LIST_UNIT_UNLOCK_LV" + level.LevelId) ?? "").Split(',').Select(x => x.Trim()).ToList();
            int freeLessons = content.ConfigInt("LESSON_LIMIT_MATH_FREEUSER", 0), freeLevels = content.ConfigInt("LEVEL_LIMIT_MATH_FREEUSER", 0);
            int index = 0;
            return Results.Json(new
            {
                data = level.Units.Select((u, n) => new
                {
                    info = new { id = u.Id, levelId = level.Id, unitCode = u.UnitCode, name = u.Name, number = n + 1 },
                    lessons = u.Lessons.Select(s => new
                    {
                        id = s.Id,
                        lessonCode = s.LessonCode,
                        name = s.Name,
                        numberPart = s.Parts.Count,
                        isLock = !vip && (math ? level.LevelId > freeLevels || index++ >= freeLessons : !freeUnits.Contains((n + 1).ToString())),
                    }).ToList(),
                }).ToList(),
            });
        }

        static IResult PartDetail(HttpContext c, int id)
        {
            var content = ContentOf(c);
            var (level, _, part) = content.FindPart(id);
            if (part == null) return NotFound("Part");
            return Results.Json(new
            {
                part_id = part.Id,
                course_id = level.Id,
                games = part.Activities.Select(a => new { id = a.Id, gameCode = a.GameCode, name = a.Name, type = a.Type, scriptAi = a.ScriptAi, jsonObj = a.JsonObj, detail = a.Detail, description = a.Description }),
                data = new { isNeedUpdateLevelMathApi = false },
            });
        }

        static IResult MathReport(HttpContext c)
        {
            var content = ContentOf(c);
            var store = StoreOf(c);
            var (_, _, lesson) = content.FindLesson(Int(c, "lessonid"));
            if (lesson == null) return NotFound("Lesson");
            var profile = store.FindProfile(Int(c, "profileid"));
            var points = profile == null ? new Dictionary<int, float>() : store.Points(profile);
            int scored = lesson.Parts.Count(p => points.ContainsKey(p.Id));
            return Results.Json(new
            {
                isReview = profile != null && store.LessonFinished(profile, lesson),
                missions = content.MathMissions.Select(m =>
                {
                    int done = m.Type == "score" ? lesson.Parts.Count(p => points.TryGetValue(p.Id, out var v) && v >= 80) : scored;
                    bool isDone = lesson.Parts.Count > 0 && done == lesson.Parts.Count;
                    return new
                    {
                        idMission = m.IdMission, idMissionType = m.IdMissionType, text = m.Text, bounus = m.Bounus, type = m.Type, isDone, star = m.Star,
                        info = new
                        {
                            ResultMission = new { valueBefore = "0/" + lesson.Parts.Count, valueAfter = done + "/" + lesson.Parts.Count },
                            Star = new { valueBefore = "0", valueAfter = (isDone ? m.Star : 0).ToString() },
                        },
                        ItemReward = new { idMission = m.IdMission, idMissionType = m.IdMissionType, rewardValue = m.RewardValue, rewardType = m.RewardType },
                    };
                }),
            });
        }
    }
}
