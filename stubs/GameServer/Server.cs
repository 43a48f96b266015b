// Stand-in for the game's server: not the real server, a small program of its own that answers the
// client's "<name>.php" posts on 127.0.0.1. Each answer is {"ok":true,...} with the fields that
// the client's handler of that call reads, made from the request and from the player's state,
// which it keeps in a JSON file; a request that names something the state lacks gets
// {"ok":false,"msg":...,"error_code":...}. Handlers are the methods marked [Php("name")] in the
// classes of this folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;

namespace GameServer {
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public class PhpAttribute : Attribute {
        public readonly string Name;
        public PhpAttribute(string name) { Name = name; }
    }

    /// <summary>A post: its name, its form fields, the server's state and the player who sent it.</summary>
    public class Request {
        public string Name;
        public Dictionary<string, string> Form;
        public JsonObject State;
        public JsonObject Player;
        /// <summary>The server's address as the client reached it (the folder of the posted .php).</summary>
        public string Root;

        public string this[string field] => Form.TryGetValue(field, out string v) ? v : null;
        public int Int(string field) => int.TryParse(this[field], out int v) ? v : 0;
    }

    /// <summary>A request that the state cannot serve: the client gets its message and code.</summary>
    public class Refusal : Exception {
        public readonly int Code;
        public Refusal(int code, string message) : base(message) { Code = code; }
    }

    public class Server {
        readonly HttpListener listener = new HttpListener();
        readonly string stateFile;
        readonly Dictionary<string, MethodInfo> handlers = new Dictionary<string, MethodInfo>();
        readonly object gate = new object();
        JsonObject state;

        public readonly int Port;

        /// <summary>The server's one clock, in Unix seconds: the wall clock, or the game time of a host that
        /// runs time at its own pace (the in-process start sets it). Read on the server's threads.</summary>
        public static Func<long> Clock = () => DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        public static long Now => Clock();
        public static DateTime UtcNow => DateTimeOffset.FromUnixTimeSeconds(Now).UtcDateTime;

        /// <summary>The server's time at its last answer or the host's quit, kept in the state (0: none yet).</summary>
        public long LastTime => (long?)state["clock"] ?? 0;

        /// <summary>The port of the socket listener, where one runs (0: none).</summary>
        public static int SocketPort;

        /// <summary>The folders of the game-data tables it serves: a "gds" folder beside the state file
        /// (where there is one) before the one beside the program.</summary>
        static string[] gdsDirs = { Path.Combine(AppContext.BaseDirectory, "gds") };

        /// <summary>The file of the table "name.json" in the first folder that has it; null where none has.</summary>
        public static string GdsFile(string name) =>
            gdsDirs.Select(d => Path.Combine(d, name + ".json")).FirstOrDefault(File.Exists);

        public Server(int port, string stateFile) {
            Port = port;
            this.stateFile = stateFile;
            foreach (MethodInfo m in typeof(Server).Assembly.GetTypes().SelectMany(t => t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)))
                foreach (PhpAttribute php in m.GetCustomAttributes<PhpAttribute>())
                    handlers[php.Name] = m;
            gdsDirs = new[] { Path.Combine(Path.GetDirectoryName(Path.GetFullPath(stateFile)), "gds"), Path.Combine(AppContext.BaseDirectory, "gds") };
            state = File.Exists(stateFile) ? JsonNode.Parse(File.ReadAllText(stateFile)).AsObject() : new JsonObject();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        }

        public void Start() {
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public void Stop() => listener.Close();

        /// <summary>An operator's change of the state while the server runs (between requests); kept in the file.</summary>
        public void Edit(Action<JsonObject> change) {
            lock (gate) {
                change(state);
                File.WriteAllText(stateFile, state.ToJsonString());
            }
        }

        void Serve() {
            while (listener.IsListening) {
                HttpListenerContext context;
                try { context = listener.GetContext(); } catch (Exception) { return; }
                // A plain page of the stand-in (Account.Pages) is text; every other path is a post answered in JSON.
                Account.Pages.TryGetValue(Path.GetFileName(context.Request.Url.AbsolutePath), out string page);
                byte[] body = Encoding.UTF8.GetBytes(page ?? Answer(context.Request).ToJsonString());
                // A server stopped while it answers (Stop) drops the answer.
                try {
                    context.Response.ContentType = page == null ? "application/json" : "text/plain; charset=utf-8";
                    context.Response.OutputStream.Write(body, 0, body.Length);
                    context.Response.Close();
                } catch (ObjectDisposedException) { return; } catch (HttpListenerException) { return; }
            }
        }

        JsonObject Answer(HttpListenerRequest http) {
            string name = Path.GetFileNameWithoutExtension(http.Url.AbsolutePath);
            var form = new Dictionary<string, string>();
            string text = new StreamReader(http.InputStream, Encoding.UTF8).ReadToEnd() + "&" + http.Url.Query.TrimStart('?');
            foreach (string pair in text.Split('&', StringSplitOptions.RemoveEmptyEntries)) {
                int eq = pair.IndexOf('=');
                string key = WebUtility.UrlDecode(eq < 0 ? pair : pair.Substring(0, eq));
                form[key] = eq < 0 ? string.Empty : WebUtility.UrlDecode(pair.Substring(eq + 1));
            }
            lock (gate) {
                try {
                    if (!handlers.TryGetValue(name, out MethodInfo handler))
                        throw new Refusal(404, "unknown request " + name);
                    var request = new Request { Name = name, Form = form, State = state, Player = Players.Find(state, form), Root = new Uri(http.Url, ".").ToString() };
                    JsonObject answer;
                    try {
                        answer = (JsonObject)handler.Invoke(null, new object[] { request });
                    } catch (TargetInvocationException e) when (e.InnerException is Refusal r) {
                        throw r;
                    }
                    answer["ok"] = true;
                    state["clock"] = Now;
                    File.WriteAllText(stateFile, state.ToJsonString());
                    return answer;
                } catch (Refusal r) {
                    return new JsonObject { ["ok"] = false, ["msg"] = r.Message, ["error_code"] = r.Code };
                }
            }
        }
    }
}
