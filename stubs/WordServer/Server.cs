// Stands in for the project's servers (word server, voice server, speech-rating service): an HTTP listener on 127.0.0.1 that answers by the last part of the path.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Threading;

namespace WordServer
{
    public partial class Server : IDisposable
    {
        private static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        private readonly Lexicon lexicon;
        private readonly Dictionary<int, UserState> users = new Dictionary<int, UserState>();
        private readonly object stateLock = new object();
        private HttpListener listener;
        private Thread loop;

        // The clock the server dates records by; tests may set it to play other days.
        public Func<DateTime> Now { get; set; } = () => DateTime.Now;

        public int Port { get; private set; }

        public Server(string lexiconPath, string usersPath)
        {
            lexicon = new Lexicon(lexiconPath);
            foreach (string line in File.ReadAllLines(usersPath, Encoding.UTF8)) {
                if (line.Trim() == string.Empty || line.StartsWith("#")) {
                    continue;
                }
                string[] f = line.Split('\t');
                UserState u = new UserState {
                    Id = int.Parse(f[0].Trim()),
                    UserName = f[1].Trim(),
                    RealName = f[2].Trim(),
                    NickName = f[3].Trim(),
                    School = f[4].Trim(),
                    PasswordMd5 = f[5].Trim().ToLowerInvariant()
                };
                users[u.Id] = u;
            }
            nextMemId = 1;
            foreach (int memId in lexicon.MemUsed.Keys) {
                nextMemId = Math.Max(nextMemId, memId + 1);
            }
        }

        public void Start(int port)
        {
            Port = port;
            listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            loop = new Thread(Listen) { IsBackground = true, Name = "WordServer" };
            loop.Start();
        }

        public void Stop()
        {
            if (listener == null) {
                return;
            }
            HttpListener l = listener;
            listener = null;
            l.Stop();
            l.Close();
            loop.Join(2000);
        }

        public void Dispose()
        {
            Stop();
        }

        private void Listen()
        {
            HttpListener l = listener;
            while (l != null && l.IsListening) {
                HttpListenerContext ctx;
                try {
                    ctx = l.GetContext();
                }
                catch (Exception) {
                    return;
                }
                try {
                    Handle(ctx);
                }
                catch (Exception ex) {
                    Console.Error.WriteLine("WordServer: " + ex.Message);
                    try {
                        Reply(ctx, 500, "text/plain", Encoding.UTF8.GetBytes(ex.Message));
                    }
                    catch (Exception) {
                    }
                }
            }
        }

        private void Handle(HttpListenerContext ctx)
        {
            string path = ctx.Request.Url.AbsolutePath;
            int mp3 = path.IndexOf("mp3/", StringComparison.Ordinal);
            if (mp3 >= 0 && path.EndsWith(".mp3", StringComparison.Ordinal)) {
                byte[] audio = VoiceFile(path.Substring(mp3 + 4));
                if (audio == null) {
                    Reply(ctx, 404, "text/plain", Encoding.UTF8.GetBytes("not found"));
                }
                else {
                    Reply(ctx, 200, "audio/mpeg", audio);
                }
                return;
            }

            string body;
            using (StreamReader reader = new StreamReader(ctx.Request.InputStream, Encoding.UTF8)) {
                body = reader.ReadToEnd();
            }
            if (path.Contains("wordscore.php")) {
                ReplyJson(ctx, Score(ParseForm(body)));
                return;
            }

            string page = path.Substring(path.LastIndexOf('/') + 1);
            if (page != "userstudy.php" && page != "userstatistic.php" && page != "data.php" && page != "wordmem.php") {
                Reply(ctx, 404, "text/plain", Encoding.UTF8.GetBytes("not found"));
                return;
            }
            Dictionary<string, string> req = ParseJson(body);
            object answer;
            lock (stateLock) {
                UserState user = req == null ? null : Authenticate(req);
                if (user == null) {
                    answer = Error(1);
                }
                else {
                    user.LoginDays.Add(Now().Date);
                    string act = Field(req, "act");
                    switch (page) {
                        case "userstudy.php":
                            answer = act == "load" ? LoadRecords(user, req) : act == "save" ? SaveRecord(user, req) : act == "end" ? EndBook(user, req) : null;
                            break;
                        case "userstatistic.php":
                            answer = act == "save" ? SaveDay(user, req) : act == "save_total" ? SaveTotal(user) : null;
                            break;
                        case "data.php":
                            answer = act == "get" ? GetData(user) : null;
                            break;
                        default:
                            answer = act == "post" ? PostMem(user, req) : act == "add" ? AddMem(req) : null;
                            break;
                    }
                    if (answer == null) {
                        answer = Error(1);
                    }
                }
            }
            ReplyJson(ctx, answer);
        }

        private UserState Authenticate(Dictionary<string, string> req)
        {
            int id;
            UserState user;
            if (!int.TryParse(Field(req, "id"), out id) || !users.TryGetValue(id, out user)) {
                return null;
            }
            return Field(req, "pwd").ToLowerInvariant() == user.PasswordMd5 ? user : null;
        }

        private static Dictionary<string, object> Error(int error)
        {
            return new Dictionary<string, object> { { "error", error } };
        }

        private static string Field(Dictionary<string, string> req, string key)
        {
            string v;
            return req.TryGetValue(key, out v) && v != null ? v : string.Empty;
        }

        private static int IntField(Dictionary<string, string> req, string key)
        {
            int v;
            int.TryParse(Field(req, key), out v);
            return v;
        }

        // The request body: a JSON object whose values are strings (numbers are taken as their text).
        private static Dictionary<string, string> ParseJson(string body)
        {
            try {
                Dictionary<string, string> req = new Dictionary<string, string>();
                using (JsonDocument doc = JsonDocument.Parse(body)) {
                    if (doc.RootElement.ValueKind != JsonValueKind.Object) {
                        return null;
                    }
                    foreach (JsonProperty p in doc.RootElement.EnumerateObject()) {
                        req[p.Name] = p.Value.ValueKind == JsonValueKind.String ? p.Value.GetString() : p.Value.GetRawText();
                    }
                }
                return req;
            }
            catch (JsonException) {
                return null;
            }
        }

        // An application/x-www-form-urlencoded body.
        private static Dictionary<string, string> ParseForm(string body)
        {
            Dictionary<string, string> form = new Dictionary<string, string>();
            foreach (string pair in body.Split('&')) {
                if (pair == string.Empty) {
                    continue;
                }
                int eq = pair.IndexOf('=');
                string key = eq < 0 ? pair : pair.Substring(0, eq);
                string value = eq < 0 ? string.Empty : pair.Substring(eq + 1);
                form[Unescape(key)] = Unescape(value);
            }
            return form;
        }

        // Undoes URL escaping as WWW.EscapeURL and form encoding do it ('+' for a space).
        private static string Unescape(string s)
        {
            return Uri.UnescapeDataString(s.Replace('+', ' '));
        }

        private static void ReplyJson(HttpListenerContext ctx, object answer)
        {
            Reply(ctx, 200, "application/json; charset=utf-8", JsonSerializer.SerializeToUtf8Bytes(answer, JsonOptions));
        }

        private static void Reply(HttpListenerContext ctx, int status, string type, byte[] data)
        {
            ctx.Response.StatusCode = status;
            ctx.Response.ContentType = type;
            ctx.Response.ContentLength64 = data.Length;
            ctx.Response.OutputStream.Write(data, 0, data.Length);
            ctx.Response.Close();
        }
    }
}
