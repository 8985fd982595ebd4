// Server replacement of the app's API: the catalog and settings read from content.json (levels, units, lessons, parts, activities, config, texts, seeded accounts).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace ApiServer
{
    public class Content
    {
        public List<CourseLevel> Levels { get; set; } = new();
        public List<CourseLevel> MathLevels { get; set; } = new();
        public List<MissionTemplate> MathMissions { get; set; } = new();
        public Dictionary<string, JsonElement> Words { get; set; } = new();
        /// <summary>The AI talk's tutor lines by script id (the activities' scriptAi).</summary>
        public Dictionary<string, List<string>> AiScripts { get; set; } = new();
        /// <summary>getConfig's keys and values, in file order.</summary>
        public Dictionary<string, string> Config { get; set; } = new();
        public JsonElement NotifyMKT { get; set; }
        public List<Popup> Popups { get; set; } = new();
        /// <summary>The sticker topics as the app reads them (id, name, icons, levelUnlock, stickers).</summary>
        public JsonElement StickerTopics { get; set; }
        public List<Account> Accounts { get; set; } = new();
        /// <summary>The event themes by name (assetTheme): the addresses of their textures.</summary>
        public Dictionary<string, JsonElement> Themes { get; set; } = new();
        /// <summary>The registration screen's bundles (getBundleMHBL): name, address by platform, version.</summary>
        public JsonElement MhblBundles { get; set; }
        /// <summary>Words each lesson teaches, by lesson id (the profile's totalWordLearned).</summary>
        public Dictionary<string, int> LessonWords { get; set; } = new();
        /// <summary>The math sticker topics, in the form of StickerTopics.</summary>
        public JsonElement StickerTopicsMath { get; set; }
        /// <summary>The Tet 2025 envelopes a new profile has to open, and those given each day.</summary>
        public TetEventContent TetEvent { get; set; } = new();
        /// <summary>The category rows (videos, stories, topics) with their items, and the category games.</summary>
        public List<CategoryRow> Categories { get; set; } = new();
        public List<CategoryEntry> CategoryGames { get; set; } = new();
        /// <summary>The live classes (RoutesLiveClass.cs); a class's part sits in the level it names.</summary>
        public List<LiveClass> LiveClasses { get; set; } = new();

        public static Content Load(string path)
        {
            var options = new JsonSerializerOptions { PropertyNameCaseInsensitive = true, ReadCommentHandling = JsonCommentHandling.Skip };
            return JsonSerializer.Deserialize<Content>(File.ReadAllText(path), options);
        }

        public IEnumerable<CourseLevel> AllLevels => Levels.Concat(MathLevels);
        public bool IsMath(CourseLevel level) => MathLevels.Contains(level);

        public CourseLevel FindLevel(int id) => AllLevels.FirstOrDefault(l => l.Id == id);

        public (CourseLevel level, Unit unit, Lesson lesson) FindLesson(int id) =>
            (from l in AllLevels from u in l.Units from s in u.Lessons where s.Id == id select (l, u, s)).FirstOrDefault();

        public (CourseLevel level, Lesson lesson, Part part) FindPart(int id) =>
            (from l in AllLevels from u in l.Units from s in u.Lessons from p in s.Parts where p.Id == id select (l, s, p))
            .Concat(from c in LiveClasses where c.Part?.Id == id select (FindLevel(c.LevelId), (Lesson)null, c.Part)).FirstOrDefault();

        public Activity FindActivity(int id) =>
            (from l in AllLevels from u in l.Units from s in u.Lessons from p in s.Parts from a in p.Activities where a.Id == id select a).FirstOrDefault()
            ?? Categories.SelectMany(r => r.Items).Concat(CategoryGames).Where(e => e.Id == id).Select(e => new Activity { Id = e.Id, Name = e.Name, JsonObj = e.JsonObj }).FirstOrDefault();

        public int ConfigInt(string key, int fallback) => Config.TryGetValue(key, out var v) && int.TryParse(v, out var n) ? n : fallback;
    }

    public class CourseLevel
    {
        public int Id { get; set; }
        /// <summary>The level's number (1, 2...); Id is its id on the server (24, 31...).</summary>
        public int LevelId { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string Thumb { get; set; }
        public List<Unit> Units { get; set; } = new();
    }

    public class Unit
    {
        public int Id { get; set; }
        public string UnitCode { get; set; }
        public string Name { get; set; }
        public List<Lesson> Lessons { get; set; } = new();
    }

    public class Lesson
    {
        public int Id { get; set; }
        public string LessonCode { get; set; }
        public string Name { get; set; }
        public List<Part> Parts { get; set; } = new();
    }

    public class Part
    {
        public int Id { get; set; }
        public string PartCode { get; set; }
        public string Name { get; set; }
        public List<Activity> Activities { get; set; } = new();
    }

    /// <summary>One activity (a step of a part); jsonObj is its exercise data as the app reads it.</summary>
    public class Activity
    {
        public int Id { get; set; }
        public string GameCode { get; set; }
        public string Name { get; set; }
        public string Type { get; set; }
        public string ScriptAi { get; set; }
        public string Detail { get; set; }
        public string Description { get; set; }
        public JsonElement JsonObj { get; set; }
    }

    public class MissionTemplate
    {
        public int IdMission { get; set; }
        public int IdMissionType { get; set; }
        /// <summary>"complete": every part has a score; "score": every part scored 80 or more.</summary>
        public string Type { get; set; }
        public string Text { get; set; }
        public string Bounus { get; set; }
        public int Star { get; set; }
        public int RewardType { get; set; }
        public int RewardValue { get; set; }
    }

    public class Popup
    {
        public int Id { get; set; }
        public string Title { get; set; }
        public string Image { get; set; }
        public string Link { get; set; }
        /// <summary>The place it fills in the app (e.g. "BannerFooter"), and its sound.</summary>
        public string Key { get; set; }
        public string Sound { get; set; }
        /// <summary>Shown to accounts with a package (true) or without one (false).</summary>
        public bool ForVip { get; set; }
    }

    /// <summary>An account that exists before the server starts (made on the website), with its children.</summary>
    public class Account
    {
        public string Username { get; set; }
        public string Email { get; set; }
        public string Password { get; set; }
        public string Phone { get; set; }
        /// <summary>Whether the account is in the free Math flow (is_flow_math_business).</summary>
        public bool FlowMathBusiness { get; set; }
        public List<Child> Children { get; set; } = new();
    }

    public class Child
    {
        public string Name { get; set; }
        public int Gender { get; set; }
        public string Birthday { get; set; }
        /// <summary>The child's Tet 2024 stickers (that event is over).</summary>
        public List<int> Tet2024 { get; set; } = new();
    }

    public class TetEventContent
    {
        public int TotalEventSticker { get; set; }
        public int NumberEventDay { get; set; }
    }
}
