// Stand-in for UnityEngine.Networking (UnityWebRequest and its handlers), WWWForm and the legacy WWW:
// real HTTP through one shared HttpClient on a background task, completed on the frame thread.
// The setting API_HOST sends every request for a host ending in ".example" to that address.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using UnityStub;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress, Success, ConnectionError, ProtocolError, DataProcessingError }

        static readonly HttpClient client = new HttpClient(new SocketsHttpHandler
        {
            AllowAutoRedirect = true,
            MaxAutomaticRedirections = 32,
            UseCookies = false,
            UseProxy = false,
            AutomaticDecompression = DecompressionMethods.All,
            RequestHeaderEncodingSelector = (_, _) => Encoding.UTF8,
        })
        { Timeout = Timeout.InfiniteTimeSpan };

        readonly Dictionary<string, string> requestHeaders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        Dictionary<string, string> responseHeaders;
        UnityWebRequestAsyncOperation op;
        CancellationTokenSource cts;
        bool disposed;
        volatile bool aborted;
        string target;
        long received, expected = -1;

        public string url { get; set; }
        public string method { get; set; } = "GET";
        /// <summary>Seconds; 0 means no timeout.</summary>
        public int timeout { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public UploadHandler uploadHandler { get; set; }
        /// <summary>
        /// The certificate handler is only stored and disposed. Requests never call its
        /// ValidateCertificate and rely on the HttpClient's default certificate checks, whereas
        /// Unity asks the handler to accept each HTTPS server certificate.
        /// </summary>
        public CertificateHandler certificateHandler { get; set; }
        public bool disposeDownloadHandlerOnDispose { get; set; } = true;
        public bool disposeUploadHandlerOnDispose { get; set; } = true;
        public bool disposeCertificateHandlerOnDispose { get; set; } = true;
        public bool isDone { get; private set; }
        public Result result { get; private set; } = Result.InProgress;
        public string error { get; private set; }
        public long responseCode { get; private set; }
        public bool isNetworkError => result == Result.ConnectionError || result == Result.DataProcessingError;
        public bool isHttpError => result == Result.ProtocolError;
        public bool isModifiable => op == null;
        public ulong downloadedBytes => (ulong)Math.Max(0, Interlocked.Read(ref received));
        /// <summary>
        /// Stays 0 until the request is done, then jumps to the whole body length, while Unity
        /// counts bytes as they go out.
        /// </summary>
        public ulong uploadedBytes => isDone ? (ulong)(uploadHandler?.data?.Length ?? 0) : 0;
        public float downloadProgress
        {
            get
            {
                if (isDone) return 1f;
                if (op == null) return 0f;
                long total = Interlocked.Read(ref expected);
                return total > 0 ? Math.Min(1f, (float)Interlocked.Read(ref received) / total) : 0f;
            }
        }
        /// <summary>
        /// Jumps from 0 to 1 once response headers arrive, because expected moves from -1 to 0 or
        /// more then, or once the request is done. Unity reports fractional upload progress.
        /// </summary>
        public float uploadProgress => isDone || Interlocked.Read(ref expected) >= 0 ? 1f : 0f;

        public UnityWebRequest() { }
        public UnityWebRequest(string url) { this.url = url; }
        public UnityWebRequest(Uri uri) : this(uri.AbsoluteUri) { }
        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }
        public UnityWebRequest(Uri uri, string method) : this(uri.AbsoluteUri, method) { }
        public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler)
        {
            this.url = url; this.method = method; this.downloadHandler = downloadHandler; this.uploadHandler = uploadHandler;
        }
        public UnityWebRequest(Uri uri, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler)
            : this(uri.AbsoluteUri, method, downloadHandler, uploadHandler) { }

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, "GET", new DownloadHandlerBuffer(), null);
        public static UnityWebRequest Get(Uri uri) => Get(uri.AbsoluteUri);
        public static UnityWebRequest Delete(string uri) => new UnityWebRequest(uri, "DELETE");
        public static UnityWebRequest Head(string uri) => new UnityWebRequest(uri, "HEAD");
        public static UnityWebRequest Put(string uri, byte[] bodyData) =>
            new UnityWebRequest(uri, "PUT", new DownloadHandlerBuffer(), new UploadHandlerRaw(bodyData));
        public static UnityWebRequest Put(string uri, string bodyData) => Put(uri, Encoding.UTF8.GetBytes(bodyData ?? ""));

        /// <summary>A POST of the form's fields, urlencoded or multipart as the form says.</summary>
        public static UnityWebRequest Post(string uri, WWWForm formData)
        {
            formData ??= new WWWForm();
            var up = new UploadHandlerRaw(formData.data);
            formData.headers.TryGetValue("Content-Type", out var type);
            up.contentType = type;
            return new UnityWebRequest(uri, "POST", new DownloadHandlerBuffer(), up);
        }

        /// <summary>A POST of the string escaped as form data (application/x-www-form-urlencoded), as Unity does.</summary>
        public static UnityWebRequest Post(string uri, string postData)
        {
            var up = new UploadHandlerRaw(string.IsNullOrEmpty(postData) ? new byte[0] : Encoding.UTF8.GetBytes(EscapeURL(postData)))
            { contentType = "application/x-www-form-urlencoded" };
            return new UnityWebRequest(uri, "POST", new DownloadHandlerBuffer(), up);
        }

        public static string EscapeURL(string s) => EscapeURL(s, Encoding.UTF8);
        public static string EscapeURL(string s, Encoding e) => s == null ? null : HttpUtility.UrlEncode(s, e);
        public static string UnEscapeURL(string s) => UnEscapeURL(s, Encoding.UTF8);
        public static string UnEscapeURL(string s, Encoding e) => s == null ? null : HttpUtility.UrlDecode(s, e);

        public void SetRequestHeader(string name, string value)
        {
            if (string.IsNullOrEmpty(name)) throw new ArgumentException("Cannot set a Request Header with a null or empty name");
            if (value == null) throw new ArgumentException("Cannot set a Request header with a null");
            if (value.IndexOfAny(new[] { '\r', '\n', '\0' }) >= 0) throw new ArgumentException("Cannot set Request Header " + name + " - value contains illegal characters");
            if (op != null) throw new InvalidOperationException("UnityWebRequest has already been sent and its request headers cannot be altered");
            requestHeaders[name] = value;
        }
        public string GetRequestHeader(string name) => requestHeaders.TryGetValue(name, out var v) ? v : null;
        public string GetResponseHeader(string name) => responseHeaders != null && responseHeaders.TryGetValue(name, out var v) ? v : null;
        public Dictionary<string, string> GetResponseHeaders() => responseHeaders == null ? null : new Dictionary<string, string>(responseHeaders, StringComparer.OrdinalIgnoreCase);

        class Outcome
        {
            public string target, error;
            public long code;
            public string reason;
            public Dictionary<string, string> headers;
            public byte[] body;
            public string handlerError;
        }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (disposed) throw new ObjectDisposedException(nameof(UnityWebRequest));
            if (op != null) throw new InvalidOperationException("UnityWebRequest has already been sent; cannot begin sending the request again");
            op = new UnityWebRequestAsyncOperation { webRequest = this };
            cts = new CancellationTokenSource();
            downloadHandler?.Attach(url);

            var o = new Outcome();
            Uri target = Resolve(url, out string fail);
            o.target = this.target = target?.ToString() ?? url;
            o.error = fail;
            var headers = requestHeaders.ToList();
            byte[] body = uploadHandler == null ? null : uploadHandler.data ?? new byte[0];
            string contentType = uploadHandler == null ? null : uploadHandler.contentType ?? "application/octet-stream";
            var handler = downloadHandler;
            string verb = string.IsNullOrEmpty(method) ? "GET" : method.ToUpperInvariant();
            int seconds = timeout;
            double t0 = Time.realtimeSinceStartupAsDouble;
            var token = cts.Token;
            Task.Run(async () =>
            {
                if (o.error == null)
                {
                    if (target.IsFile) await ReadFile(target, o);
                    else
                    {
                        var http = Http(target, verb, headers, body, contentType, o, token);
                        var wall = Stopwatch.StartNew();
                        while (seconds > 0 && !http.IsCompleted)
                        {
                            await Task.WhenAny(http, Task.Delay(20));
                            // The timeout works differently from Unity, which aborts after timeout
                            // seconds. Here it cancels only after realtimeSinceStartup has
                            // advanced by seconds and the wall clock has also run seconds / 4 + 2,
                            // checked every 20 ms. With timeout 4, the game clock must reach 4 s
                            // and the wall clock 4 / 4.0 + 2 = 3 s. With timeout 40, the wall
                            // clock needs 12 s.
                            if (!http.IsCompleted && Time.realtimeSinceStartupAsDouble - t0 >= seconds && wall.Elapsed.TotalSeconds >= seconds / 4.0 + 2)
                            {
                                cts.Cancel();
                                break;
                            }
                        }
                        await http;
                        if (token.IsCancellationRequested && o.error == null) { o.error = "Request timeout"; o.code = 0; o.body = null; }
                    }
                }
                if (aborted) return;
                if (o.error == null)
                    try { handler?.Receive(o.body, o.code < 400); }
                    catch (Exception e) { o.handlerError = e.Message; }
                Player.Post(() => Finish(o));
            });
            return op;
        }

        /// <summary>Where the request goes: hosts ending in ".example" go to API_HOST; only loopback
        /// and API_HOST's own host are contacted (the sandbox has no other network).</summary>
        static Uri Resolve(string url, out string fail)
        {
            fail = null;
            if (string.IsNullOrEmpty(url) || !Uri.TryCreate(url, UriKind.Absolute, out var u) && !Uri.TryCreate("http://" + url, UriKind.Absolute, out u))
            {
                fail = "Malformed URL";
                return null;
            }
            if (u.IsFile) return u;
            if (u.Scheme != "http" && u.Scheme != "https") { fail = "Unsupported Protocol"; return u; }
            var apiHost = Environment.GetEnvironmentVariable("API_HOST");
            Uri api = null;
            if (!string.IsNullOrEmpty(apiHost)) Uri.TryCreate(apiHost, UriKind.Absolute, out api);
            if (api != null && u.Host.EndsWith(".example", StringComparison.OrdinalIgnoreCase))
                u = new Uri(api.GetLeftPart(UriPartial.Authority) + u.PathAndQuery);
            bool reachable = u.IsLoopback || (api != null && string.Equals(u.Host, api.Host, StringComparison.OrdinalIgnoreCase));
            if (!reachable) fail = "Cannot resolve destination host";
            return u;
        }

        static async Task ReadFile(Uri target, Outcome o)
        {
            try
            {
                o.body = await File.ReadAllBytesAsync(target.LocalPath);
                o.code = 200;
                o.reason = "OK";
            }
            catch (Exception) { o.error = "Cannot connect to destination host"; }
        }

        async Task Http(Uri target, string verb, List<KeyValuePair<string, string>> headers, byte[] body, string contentType, Outcome o, CancellationToken token)
        {
            try
            {
                using var req = new HttpRequestMessage(new HttpMethod(verb), target);
                var contentHeaders = headers.Where(h => h.Key.StartsWith("Content-", StringComparison.OrdinalIgnoreCase)).ToList();
                if (body != null || contentHeaders.Count > 0)
                {
                    req.Content = new ByteArrayContent(body ?? new byte[0]);
                    if (!contentHeaders.Any(h => h.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase)) && contentType != null)
                        req.Content.Headers.TryAddWithoutValidation("Content-Type", contentType);
                    foreach (var h in contentHeaders)
                    {
                        if (h.Key.Equals("Content-Length", StringComparison.OrdinalIgnoreCase)) continue;
                        req.Content.Headers.Remove(h.Key);
                        req.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                    }
                }
                foreach (var h in headers.Except(contentHeaders)) req.Headers.TryAddWithoutValidation(h.Key, h.Value);
                if (!req.Headers.Contains("User-Agent")) req.Headers.TryAddWithoutValidation("User-Agent", "UnityPlayer/" + Application.unityVersion + " (UnityWebRequest/1.0)");
                req.Headers.TryAddWithoutValidation("X-Unity-Version", Application.unityVersion);

                using var resp = await client.SendAsync(req, HttpCompletionOption.ResponseHeadersRead, token);
                o.code = (long)resp.StatusCode;
                o.reason = string.IsNullOrEmpty(resp.ReasonPhrase) ? Regex.Replace(resp.StatusCode.ToString(), "(?<=[a-z])(?=[A-Z])", " ") : resp.ReasonPhrase;
                o.headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                foreach (var h in resp.Headers.Concat(resp.Content.Headers)) o.headers[h.Key] = string.Join(", ", h.Value);
                Interlocked.Exchange(ref expected, resp.Content.Headers.ContentLength ?? 0);
                using var stream = await resp.Content.ReadAsStreamAsync(token);
                var ms = new MemoryStream();
                var buffer = new byte[81920];
                int n;
                while ((n = await stream.ReadAsync(buffer, 0, buffer.Length, token)) > 0)
                {
                    ms.Write(buffer, 0, n);
                    Interlocked.Add(ref received, n);
                }
                o.body = ms.ToArray();
            }
            catch (OperationCanceledException) when (token.IsCancellationRequested) { }
            catch (HttpRequestException e)
            {
                o.code = 0;
                o.error = e.HttpRequestError switch
                {
                    HttpRequestError.NameResolutionError => "Cannot resolve destination host",
                    HttpRequestError.ConnectionError => "Cannot connect to destination host",
                    HttpRequestError.SecureConnectionError => "Unable to complete SSL connection",
                    HttpRequestError.ResponseEnded => "Received no data in response",
                    _ => "Unknown Error",
                };
            }
            catch (Exception) { o.code = 0; o.error = "Unknown Error"; }
        }

        void Finish(Outcome o)
        {
            if (isDone) return;
            responseCode = o.code;
            responseHeaders = o.headers;
            string handlerError = null;
            if (o.error != null) { result = Result.ConnectionError; error = o.error; }
            else if (o.code >= 400) { result = Result.ProtocolError; error = "HTTP/1.1 " + o.code + " " + o.reason; }
            else
            {
                handlerError = o.handlerError;
                if (handlerError == null && downloadHandler != null)
                {
                    try { handlerError = downloadHandler.Complete(); }
                    catch (Exception e) { handlerError = e.Message; }
                }
                if (handlerError != null) { result = Result.DataProcessingError; error = "Data Processing Error, see Download Handler error"; }
                else result = Result.Success;
            }
            if (o.error == null && o.body != null) Interlocked.Exchange(ref received, o.body.Length);
            downloadHandler?.Done(handlerError);
            isDone = true;
            string outcome = o.error ?? o.code + " (" + (o.body?.Length ?? 0) + " bytes)" + (handlerError != null ? ", " + handlerError : "");
            // Each finished request is logged through Debug.Log here, and aborts are logged too;
            // Unity logs nothing for a completed request.
            Debug.Log("[http] " + (method ?? "GET").ToUpperInvariant() + " " + o.target + " -> " + outcome);
            op.FinishOperation();
        }

        public void Abort()
        {
            if (op == null || isDone) return;
            aborted = true;
            cts.Cancel();
            result = Result.ConnectionError;
            error = "Request aborted";
            downloadHandler?.Aborted();
            downloadHandler?.Done(null);
            isDone = true;
            Debug.Log("[http] " + (method ?? "GET").ToUpperInvariant() + " " + target + " -> Request aborted");
            op.FinishOperation();
        }

        public void Dispose()
        {
            if (disposed) return;
            disposed = true;
            Abort();
            if (disposeDownloadHandlerOnDispose) downloadHandler?.Dispose();
            if (disposeUploadHandlerOnDispose) uploadHandler?.Dispose();
            if (disposeCertificateHandlerOnDispose) certificateHandler?.Dispose();
        }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }
        public override float progress => isDone ? 1f : webRequest?.downloadProgress ?? 0f;
    }

    public class UploadHandler : IDisposable
    {
        internal byte[] payload;
        internal UploadHandler() { }
        public byte[] data => payload;
        /// <summary>The Content-Type sent (application/octet-stream when unset).</summary>
        public string contentType { get; set; }
        /// <summary>
        /// Fixed at 0 here, even after the body is sent, while Unity reports how much of the upload
        /// has gone out.
        /// </summary>
        public float progress => 0f;
        public void Dispose() { }
    }

    public sealed class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data) { payload = data; }
    }

    public class DownloadHandler : IDisposable
    {
        internal byte[] body;
        internal string sourceUrl;
        bool done;
        string err;

        protected DownloadHandler() { }
        public byte[] data => GetData();
        public string text => GetText();
        public bool isDone => done;
        public string error => err;
        protected virtual byte[] GetData() => body;
        protected virtual string GetText() { var d = GetData(); return d == null ? "" : Encoding.UTF8.GetString(d); }

        internal void Attach(string url) => sourceUrl = url;
        /// <summary>Off the frame thread: the whole body, and whether the response was a success.</summary>
        internal virtual void Receive(byte[] data, bool success) => body = data;
        /// <summary>On the frame thread after a success: builds the content; an error text if it cannot.</summary>
        internal virtual string Complete() => null;
        internal virtual void Aborted() { }
        internal void Done(string error) { done = true; err = error; }
        internal string AssetName()
        {
            if (sourceUrl == null) return "";
            string path = Uri.TryCreate(sourceUrl, UriKind.Absolute, out var u) ? u.AbsolutePath : sourceUrl;
            return Path.GetFileNameWithoutExtension(Uri.UnescapeDataString(path));
        }

        internal static T Checked<T>(UnityWebRequest www) where T : DownloadHandler
        {
            if (www == null) throw new ArgumentNullException(nameof(www));
            return www.downloadHandler as T ?? throw new InvalidOperationException("The UnityWebRequest's downloadHandler is not a " + typeof(T).Name);
        }

        public virtual void Dispose() { }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler
    {
        public DownloadHandlerBuffer() { }
        public static string GetContent(UnityWebRequest www) => Checked<DownloadHandlerBuffer>(www).text;
    }

    /// <summary>Writes the response body to a file; data and text are not kept.</summary>
    public sealed class DownloadHandlerFile : DownloadHandler
    {
        readonly string path;
        readonly bool append;
        string writeError;
        public bool removeFileOnAbort { get; set; }
        public DownloadHandlerFile(string path) : this(path, false) { }
        public DownloadHandlerFile(string path, bool append) { this.path = path; this.append = append; }
        protected override byte[] GetData() => null;
        protected override string GetText() => null;
        internal override void Receive(byte[] data, bool success)
        {
            try
            {
                var dir = Path.GetDirectoryName(Path.GetFullPath(path));
                if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
                using var f = new FileStream(path, append ? FileMode.Append : FileMode.Create, FileAccess.Write);
                if (data != null) f.Write(data, 0, data.Length);
            }
            catch (Exception e) { writeError = e.Message; }
        }
        internal override string Complete() => writeError;
        internal override void Aborted()
        {
            if (removeFileOnAbort && File.Exists(path)) try { File.Delete(path); } catch (IOException) { }
        }
    }

    public sealed class DownloadHandlerTexture : DownloadHandler
    {
        readonly bool readable;
        Texture2D tex;
        public DownloadHandlerTexture() : this(true) { }
        public DownloadHandlerTexture(bool readable) { this.readable = readable; }
        public Texture2D texture => tex;
        internal override string Complete()
        {
            var t = new Texture2D(2, 2) { name = AssetName() };
            if (!t.LoadImage(body ?? new byte[0], !readable)) return "Failed to decode image";
            tex = t;
            return null;
        }
        public static Texture2D GetContent(UnityWebRequest www) => Checked<DownloadHandlerTexture>(www).texture;
    }

    public sealed class DownloadHandlerAudioClip : DownloadHandler
    {
        readonly AudioType type;
        float[] samples;
        int channels, rate;
        AudioClip clip;
        /// <summary>
        /// streamAudio and compressed are stored but never read, so the whole clip is always
        /// decoded into samples; Unity uses them to stream the clip or keep its data compressed.
        /// </summary>
        public bool streamAudio { get; set; }
        public bool compressed { get; set; }
        public DownloadHandlerAudioClip(string url, AudioType audioType) { type = audioType; sourceUrl = url; }
        public DownloadHandlerAudioClip(Uri uri, AudioType audioType) : this(uri.AbsoluteUri, audioType) { }
        public AudioClip audioClip => clip;
        internal override void Receive(byte[] data, bool success)
        {
            base.Receive(data, success);
            if (success && AudioDecoder.TryDecode(data, type, out var s, out int c, out int r)) { samples = s; channels = c; rate = r; }
        }
        internal override string Complete()
        {
            if (samples == null) return "Failed to decode audio clip";
            clip = AudioDecoder.ToClip(samples, channels, rate, AssetName());
            samples = null;
            return null;
        }
        public static AudioClip GetContent(UnityWebRequest www) => Checked<DownloadHandlerAudioClip>(www).audioClip;
    }

    public class CertificateHandler : IDisposable
    {
        protected CertificateHandler() { }
        protected virtual bool ValidateCertificate(byte[] certificateData) => false;
        public void Dispose() { }
    }

    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri) => GetTexture(uri, false);
        public static UnityWebRequest GetTexture(string uri, bool nonReadable) => new UnityWebRequest(uri, "GET", new DownloadHandlerTexture(!nonReadable), null);
        public static UnityWebRequest GetTexture(Uri uri) => GetTexture(uri.AbsoluteUri, false);
        public static UnityWebRequest GetTexture(Uri uri, bool nonReadable) => GetTexture(uri.AbsoluteUri, nonReadable);
    }

    public static class UnityWebRequestMultimedia
    {
        public static UnityWebRequest GetAudioClip(string uri, AudioType audioType) => new UnityWebRequest(uri, "GET", new DownloadHandlerAudioClip(uri, audioType), null);
        public static UnityWebRequest GetAudioClip(Uri uri, AudioType audioType) => GetAudioClip(uri.AbsoluteUri, audioType);
    }
}

namespace UnityEngine
{
    using UnityEngine.Networking;

    /// <summary>Form fields for a POST: urlencoded, or multipart/form-data once binary data is added.</summary>
    public class WWWForm
    {
        readonly List<(string name, byte[] value, string fileName, string mimeType)> fields = new List<(string, byte[], string, string)>();
        bool multipart;
        readonly string boundary;

        public WWWForm()
        {
            var rnd = new System.Random();
            const string chars = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz";
            boundary = new string(Enumerable.Range(0, 40).Select(_ => chars[rnd.Next(chars.Length)]).ToArray());
        }

        public void AddField(string fieldName, string value) => AddField(fieldName, value, Encoding.UTF8);
        public void AddField(string fieldName, string value, Encoding e) => fields.Add((fieldName, e.GetBytes(value ?? ""), null, null));
        public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString(System.Globalization.CultureInfo.InvariantCulture));
        public void AddBinaryData(string fieldName, byte[] contents) => AddBinaryData(fieldName, contents, null, null);
        public void AddBinaryData(string fieldName, byte[] contents, string fileName) => AddBinaryData(fieldName, contents, fileName, null);
        public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType)
        {
            multipart = true;
            fields.Add((fieldName, contents ?? new byte[0], fileName ?? fieldName + ".dat", mimeType ?? "application/octet-stream"));
        }

        public Dictionary<string, string> headers => new Dictionary<string, string>
        {
            ["Content-Type"] = multipart ? "multipart/form-data; boundary=" + boundary : "application/x-www-form-urlencoded",
        };

        public byte[] data
        {
            get
            {
                var ms = new MemoryStream();
                void Put(string s) { var b = Encoding.UTF8.GetBytes(s); ms.Write(b, 0, b.Length); }
                if (!multipart)
                {
                    for (int i = 0; i < fields.Count; i++)
                    {
                        if (i > 0) Put("&");
                        var n = HttpUtility.UrlEncodeToBytes(Encoding.UTF8.GetBytes(fields[i].name));
                        var v = HttpUtility.UrlEncodeToBytes(fields[i].value);
                        ms.Write(n, 0, n.Length); Put("="); ms.Write(v, 0, v.Length);
                    }
                    return ms.ToArray();
                }
                foreach (var f in fields)
                {
                    Put("--" + boundary + "\r\n");
                    if (f.fileName == null)
                        Put("Content-Type: text/plain; charset=\"utf-8\"\r\nContent-disposition: form-data; name=\"" + f.name + "\"\r\n\r\n");
                    else
                        Put("Content-Type: " + f.mimeType + "\r\nContent-disposition: form-data; name=\"" + f.name + "\"; filename=\"" + f.fileName + "\"\r\n\r\n");
                    ms.Write(f.value, 0, f.value.Length);
                    Put("\r\n");
                }
                Put("--" + boundary + "--\r\n");
                return ms.ToArray();
            }
        }
    }

    /// <summary>The legacy web client: started at construction; `yield return www` waits until done.</summary>
    public class WWW : CustomYieldInstruction, IDisposable
    {
        readonly UnityWebRequest request;
        AudioClip clip;

        public WWW(string url) : this(url, (byte[])null, null) { }
        public WWW(string url, WWWForm form)
        {
            request = UnityWebRequest.Post(url, form);
            request.SendWebRequest();
        }
        public WWW(string url, byte[] postData) : this(url, postData, null) { }
        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            var up = postData == null ? null : new UploadHandlerRaw(postData) { contentType = "application/x-www-form-urlencoded" };
            request = new UnityWebRequest(url, postData == null ? "GET" : "POST", new DownloadHandlerBuffer(), up);
            if (headers != null) foreach (var h in headers) request.SetRequestHeader(h.Key, h.Value);
            request.SendWebRequest();
        }

        public override bool keepWaiting => !request.isDone;
        public string url => request.url;
        public bool isDone => request.isDone;
        public float progress => request.downloadProgress;
        public float uploadProgress => request.uploadProgress;
        public int bytesDownloaded => (int)request.downloadedBytes;
        /// <summary>Null on success; "404 Not Found" style for HTTP errors.</summary>
        public string error
        {
            get
            {
                if (!request.isDone || request.result == UnityWebRequest.Result.Success) return null;
                var e = request.error;
                return request.result == UnityWebRequest.Result.ProtocolError && e.StartsWith("HTTP/1.1 ") ? e.Substring(9) : e;
            }
        }
        public string text => request.isDone ? request.downloadHandler.text : "";
        public byte[] bytes => request.isDone ? request.downloadHandler.data ?? new byte[0] : new byte[0];
        public Dictionary<string, string> responseHeaders => request.GetResponseHeaders() ?? new Dictionary<string, string>();

        /// <summary>A new texture of the image downloaded (8x8 when the bytes are not an image).</summary>
        public Texture2D texture => MakeTexture(true);
        public Texture2D textureNonReadable => MakeTexture(false);
        Texture2D MakeTexture(bool readable)
        {
            var t = new Texture2D(2, 2);
            if (!t.LoadImage(bytes, !readable)) t.Reinitialize(8, 8);
            return t;
        }
        public void LoadImageIntoTexture(Texture2D tex) { if (!tex.LoadImage(bytes)) tex.Reinitialize(8, 8); }

        public AudioClip GetAudioClip() => GetAudioClip(true, false, AudioType.UNKNOWN);
        public AudioClip GetAudioClip(bool threeD) => GetAudioClip(threeD, false, AudioType.UNKNOWN);
        public AudioClip GetAudioClip(bool threeD, bool stream) => GetAudioClip(threeD, stream, AudioType.UNKNOWN);
        public AudioClip GetAudioClip(bool threeD, bool stream, AudioType audioType)
        {
            if (clip != null) return clip;
            string path = Uri.TryCreate(url, UriKind.Absolute, out var u) ? u.AbsolutePath : url ?? "";
            if (audioType == AudioType.UNKNOWN)
                audioType = Path.GetExtension(path).ToLowerInvariant() switch
                {
                    ".wav" => AudioType.WAV, ".mp3" => AudioType.MPEG, ".ogg" => AudioType.OGGVORBIS, ".aif" => AudioType.AIFF, ".aiff" => AudioType.AIFF,
                    _ => AudioType.UNKNOWN,
                };
            return clip = AudioDecoder.Decode(bytes, audioType, Path.GetFileNameWithoutExtension(path));
        }

        public void Dispose() => request.Dispose();
    }
}
