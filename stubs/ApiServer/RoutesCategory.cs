// Server replacement of the app's API: the category screens (the rows of videos, stories and topics, a row's full list, the category games) from content.json.
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace ApiServer
{
    /// <summary>A category row: its kind (1 video, 2 story, 3 topics) and its items.</summary>
    public class CategoryRow
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public int Type { get; set; }
        public List<CategoryEntry> Items { get; set; } = new();
    }

    /// <summary>A category item or game: its tile (thumb, learned status, gift cover) and its exercise data (what exerciseinfo answers).</summary>
    public class CategoryEntry
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Thumb { get; set; }
        public int Duration { get; set; }
        public int Status { get; set; }
        public bool IsGift { get; set; }
        public int PlatformId { get; set; }
        public JsonElement JsonObj { get; set; }
    }

    public static partial class Routes
    {
        /// <summary>How many items of a row the category list shows; the row's full list has them all.</summary>
        const int CategoryRowLength = 3;

        static object Tile(CategoryEntry e) => new { id = e.Id, name = e.Name, thumb = e.Thumb, duration = e.Duration, status = e.Status, is_gift = e.IsGift, platform_id = e.PlatformId };

        static void MapCategory(WebApplication app)
        {
            // The category rows (category/list), each with its first items.
            app.MapPost("/api/category/list", (HttpContext c) => Results.Json(new
            {
                data = ContentOf(c).Categories.Select(r => new { id = r.Id, name = r.Name, type = r.Type, items = r.Items.Take(CategoryRowLength).Select(Tile) }),
            }));

            // A row's full list (category/detail?categoryid=N).
            app.MapPost("/api/category/detail", (HttpContext c) =>
            {
                var row = ContentOf(c).Categories.FirstOrDefault(r => r.Id.ToString() == c.Request.Query["categoryid"].ToString());
                return row == null ? NotFound("Category") : Results.Json(new { data = row.Items.Select(Tile) });
            });

            // The category games (category/unit/detail).
            app.MapPost("/api/category/unit/detail", (HttpContext c) => Results.Json(new { data = ContentOf(c).CategoryGames.Select(Tile) }));
        }
    }
}
