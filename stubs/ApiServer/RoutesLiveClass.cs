// Server replacement of the app's API: the live classes (liveClass/*): a class's detail from content.json with its current
// second, the reactions (flowers) and the games' scores the children send, and each game's ranking.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace ApiServer
{
    /// <summary>A live class: its video (main and backup), its part (the games), each game's seconds and the offer's second.</summary>
    public class LiveClass
    {
        public int Id { get; set; }
        public string Name { get; set; }
        /// <summary>The level its part belongs to.</summary>
        public int LevelId { get; set; }
        /// <summary>The video's length in seconds: a class started longer ago plays as a replay from the start.</summary>
        public int Duration { get; set; }
        public string ImagePath { get; set; }
        public string VideoPath { get; set; }
        public string VideoPath2 { get; set; }
        public int IsCommercial { get; set; }
        public int StartTimeCommercial { get; set; }
        public List<LiveClassGame> Games { get; set; } = new();
        public Part Part { get; set; }
    }

    public class LiveClassGame
    {
        public int AppearanceTime { get; set; }
        public int RankingTime { get; set; }
    }

    public static partial class Routes
    {
        /// <summary>When each class started: at the first request for its detail, unless a test set it.</summary>
        static readonly ConcurrentDictionary<int, DateTime> liveClassStarts = new();
        /// <summary>Each class's reactions: the names of the children who sent them, with their profile, in order.</summary>
        static readonly ConcurrentDictionary<int, List<(int profile, string name)>> reactions = new();
        /// <summary>Each class's scores by game, then by profile: the latest score and seconds.</summary>
        static readonly ConcurrentDictionary<(int liveClass, string game), ConcurrentDictionary<int, (int score, int time)>> liveScores = new();

        /// <summary>Sets when a class started (a test's way to join at a chosen second).</summary>
        public static void SetLiveClassStart(int id, DateTime startUtc) => liveClassStarts[id] = startUtc;

        static void MapLiveClass(WebApplication app)
        {
            app.MapPost("/api/liveClass/detail", (HttpContext c) =>
            {
                var lc = ContentOf(c).LiveClasses.FirstOrDefault(x => x.Id == Int(c, "id"));
                if (lc == null) return NotFound("Live class");
                int second = (int)(DateTime.UtcNow - liveClassStarts.GetOrAdd(lc.Id, _ => DateTime.UtcNow)).TotalSeconds;
                bool replay = second >= lc.Duration;
                return Results.Json(new
                {
                    data = new
                    {
                        info = new
                        {
                            name = lc.Name, idPart = lc.Part?.Id ?? 0, videoPath = lc.VideoPath, videoPath2 = lc.VideoPath2, imagePath = lc.ImagePath,
                            playingTime = (replay ? 0 : second).ToString(), isReplay = replay ? 1 : 0, numReact = Reactions(lc.Id).Count,
                            isCommercial = lc.IsCommercial, startTimeCommercial = lc.StartTimeCommercial,
                        },
                        games = lc.Games.Select(g => new { appearanceTime = g.AppearanceTime, rankingTime = g.RankingTime }),
                    },
                });
            });

            app.MapPost("/api/liveClass/pushReact", (HttpContext c) =>
            {
                var profile = StoreOf(c).FindProfile(Int(c, "profileid"));
                if (profile == null) return NotFound("Profile");
                var list = Reactions(Int(c, "id"));
                lock (list) list.Add((profile.Id, profile.Name));
                return Message(1, "OK");
            });

            // The reactions after the count the app has seen ("number"): the new count, and the names of
            // the other children who reacted since.
            app.MapPost("/api/liveClass/reactInfo", (HttpContext c) =>
            {
                var list = Reactions(Int(c, "id"));
                int from = Math.Max(0, Int(c, "number", 0)), me = Int(c, "profileid");
                lock (list)
                {
                    var names = list.Skip(from).Where(r => r.profile != me).Select(r => r.name).ToList();
                    return Results.Json(new { data = new { number = list.Count, list = names } });
                }
            });

            app.MapPost("/api/liveClass/upPoint", (HttpContext c) =>
            {
                var profile = StoreOf(c).FindProfile(Int(c, "profileid"));
                if (profile == null) return NotFound("Profile");
                if (!int.TryParse(H(c, "score"), out int score)) return Message(0, "No score");
                liveScores.GetOrAdd((Int(c, "id"), H(c, "gameid")), _ => new())[profile.Id] = (score, Int(c, "time", 0));
                return Message(1, "OK");
            });

            // The top three of a game: the best score first, the quicker first on a tie.
            app.MapPost("/api/liveClass/gameRanking", (HttpContext c) =>
            {
                var store = StoreOf(c);
                var scores = liveScores.GetOrAdd((Int(c, "id"), H(c, "gameid")), _ => new());
                var top = scores.OrderByDescending(s => s.Value.score).ThenBy(s => s.Value.time).Take(3)
                    .Select(s => new { name = store.FindProfile(s.Key)?.Name ?? "", image = AvatarUrl, score = s.Value.score });
                return Results.Json(new { data = top });
            });
        }

        static List<(int profile, string name)> Reactions(int liveClass) => reactions.GetOrAdd(liveClass, _ => new());

        /// <summary>Every child's avatar (a static image).</summary>
        const string AvatarUrl = "https://static.learnapp.example/images/avatar.png";
    }
}
