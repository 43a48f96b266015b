// Stand-in for the game engine: WWW and WWWForm, real HTTP through System.Net.Http.
// The request runs in the background; a coroutine that yields the WWW waits until isDone.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine {
    public class WWW : CustomYieldInstruction, IDisposable {
        static readonly HttpClient client = new HttpClient();
        readonly CancellationTokenSource cancel = new CancellationTokenSource();
        volatile bool done;
        byte[] data = new byte[0];
        long received, length = -1;
        string err;
        readonly string url;
        AssetBundle bundle;
        Dictionary<string, string> headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public WWW(string url) : this(url, null, null) { }
        public WWW(string url, WWWForm form) : this(url, form.data, form.headers) { }
        // Post data (even empty) makes a POST, else a GET.
        WWW(string url, byte[] postData, Dictionary<string, string> headers) {
            this.url = url;
            Interlocked.Increment(ref pending);
            Task.Run(() => Fetch(url, postData, headers));
        }

        // Requests still running (EngineHost.PendingDownloads).
        internal static int pending;

        /// <summary>
        /// The version is ignored and nothing is cached: each call downloads again, while Unity
        /// keeps bundles in its cache by version.
        /// </summary>
        public static WWW LoadFromCacheOrDownload(string url, int version) => new WWW(url);

        public bool isDone => done;
        public override bool keepWaiting => !done;
        public float progress => done ? 1f : length > 0 ? (float)Interlocked.Read(ref received) / length : 0f;
        // null on success; the status line ("404 Not Found") on an HTTP error, else the failure's message.
        public string error => done ? err : null;
        public byte[] bytes => done ? data : new byte[0];
        public string text => TextAsset.Utf8(bytes);
        public Dictionary<string, string> responseHeaders => done ? headers : new Dictionary<string, string>();
        // The downloaded bytes as a bundle of placeholder assets; null until done or after an error.
        public AssetBundle assetBundle => !done || err != null ? null : bundle ??= new AssetBundle(Path.GetFileNameWithoutExtension(new Uri(url).AbsolutePath));

        public void Dispose() => cancel.Cancel();

        async Task Fetch(string address, byte[] post, Dictionary<string, string> sendHeaders) {
            try {
                var uri = new Uri(address);
                if (uri.IsFile) { data = await File.ReadAllBytesAsync(uri.LocalPath, cancel.Token); return; }
                using var req = new HttpRequestMessage(post != null ? HttpMethod.Post : HttpMethod.Get, uri);
                if (post != null) req.Content = new ByteArrayContent(post);
                if (sendHeaders != null)
                    foreach (var h in sendHeaders)
                        if (!req.Headers.TryAddWithoutValidation(h.Key, h.Value) && req.Content != null)
                            req.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                using var resp = await client.SendAsync(req, HttpCompletionOption.ResponseHeadersRead, cancel.Token);
                var got = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase) {
                    ["STATUS"] = "HTTP/" + resp.Version + " " + (int)resp.StatusCode + " " + resp.ReasonPhrase
                };
                foreach (var h in resp.Headers) got[h.Key] = string.Join(", ", h.Value);
                foreach (var h in resp.Content.Headers) got[h.Key] = string.Join(", ", h.Value);
                headers = got;
                length = resp.Content.Headers.ContentLength ?? -1;
                var buffer = new MemoryStream();
                using (var s = await resp.Content.ReadAsStreamAsync(cancel.Token)) {
                    var chunk = new byte[16384];
                    for (int n; (n = await s.ReadAsync(chunk, 0, chunk.Length, cancel.Token)) > 0;) {
                        buffer.Write(chunk, 0, n);
                        Interlocked.Add(ref received, n);
                    }
                }
                data = buffer.ToArray();
                if (!resp.IsSuccessStatusCode) err = (int)resp.StatusCode + " " + resp.ReasonPhrase;
            } catch (Exception e) {
                err = e is OperationCanceledException ? "aborted" : e.InnerException?.Message ?? e.Message;
            } finally {
                done = true;
                Interlocked.Decrement(ref pending);
            }
        }

        // Form encoding: '+' is a space, %XX a reserved character.
        public static string UnEscapeURL(string s) => WebUtility.UrlDecode(s);
    }

    // Fields are sent url-encoded.
    public class WWWForm {
        readonly List<string> fields = new List<string>();

        public void AddField(string fieldName, string value) => fields.Add(WebUtility.UrlEncode(fieldName) + "=" + WebUtility.UrlEncode(value ?? ""));
        public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString());

        public Dictionary<string, string> headers => new Dictionary<string, string> { ["Content-Type"] = "application/x-www-form-urlencoded" };
        public byte[] data => Encoding.UTF8.GetBytes(string.Join("&", fields));
    }
}
