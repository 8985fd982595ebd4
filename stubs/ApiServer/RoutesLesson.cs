// Server replacement of the app's API: the AI talk of the picture quiz (its tutor's script per scriptId from content.json).
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace ApiServer
{
    public static partial class Routes
    {
        /// <summary>Each talk thread: its script and the index of the tutor line it answered last.</summary>
        static readonly ConcurrentDictionary<string, (string script, int line)> talkThreads = new();

        static void MapLesson(WebApplication app)
        {
            // One message of the AI talk (ApiSollabexGenMessage; JSON message, scriptId, threadId): a
            // message without a thread opens one on the script's first line; each later message of the
            // thread gets the next line, isFinal on the last. The line is spoken: audioData is base64 MP3.
            string voice = Convert.ToBase64String(File.ReadAllBytes(Path.Combine(app.Environment.WebRootPath, "audio", "word.mp3")));
            app.MapPost("/api/ai-free-talk/script/gen-message", async (HttpContext c) =>
            {
                var body = await JsonSerializer.DeserializeAsync<JsonElement>(c.Request.Body);
                string Field(string name) => body.TryGetProperty(name, out var v) && v.ValueKind == JsonValueKind.String ? v.GetString() : null;
                string threadId = Field("threadId");
                if (string.IsNullOrEmpty(threadId) || !talkThreads.TryGetValue(threadId, out var thread))
                {
                    threadId = Guid.NewGuid().ToString("N");
                    thread = (Field("scriptId") ?? "", -1);
                }
                if (!ContentOf(c).AiScripts.TryGetValue(thread.script, out var lines))
                    return Results.Json(new { code = 404, message = "No script " + thread.script });
                int line = Math.Min(thread.line + 1, lines.Count - 1);
                talkThreads[threadId] = (thread.script, line);
                return Results.Json(new { code = 200, data = new { threadId, message = lines[line], audioData = voice, isFinal = line == lines.Count - 1 } });
            });
        }
    }
}
