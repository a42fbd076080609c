// Stands in for the DRARAVAN document server: sign-in, sessions, and the attachments of cases with their revisions.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using Microsoft.Office.Core;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace DraravanServer
{
    public class Server : IDisposable
    {
        readonly string folder;
        readonly HttpListener listener = new HttpListener();
        readonly object gate = new object();
        readonly Dictionary<string, string> sessions = new Dictionary<string, string>(); // JSESSIONID -> username
        readonly Dictionary<string, string> tuids = new Dictionary<string, string>();    // signed-in TUID -> username
        readonly Dictionary<string, string> codes = new Dictionary<string, string>();    // username -> pending one-time code
        readonly Random random = new Random();

        public Server(string dataFolder, int port)
        {
            folder = Path.GetFullPath(dataFolder);
            Url = "http://127.0.0.1:" + port + "/";
            listener.Prefixes.Add(Url);
        }

        public string Url { get; }

        public void Start()
        {
            listener.Start();
            new Thread(() =>
            {
                while (true)
                {
                    HttpListenerContext c;
                    try { c = listener.GetContext(); } catch { return; }
                    new Thread(() => Serve(c)) { IsBackground = true }.Start();
                }
            }) { IsBackground = true }.Start();
        }

        public void Dispose() => listener.Close();

        class Fail : Exception
        {
            public readonly int Status;
            public readonly string Id;
            public Fail(int status, string id, string message) : base(message) { Status = status; Id = id; }
        }

        void Serve(HttpListenerContext c)
        {
            var req = c.Request;
            var res = c.Response;
            try
            {
                var p = req.Url.AbsolutePath.Trim('/').Split('/');
                JToken data;
                if (p[0] == "login") data = Login(req, res);
                else if (p[0] == "logout")
                {
                    lock (gate) sessions.Remove(Cookie(req, "JSESSIONID") ?? "");
                    data = new JObject();
                }
                else if (p.Length == 3 && p[0] == "info" && p[2] == "authorize") data = Authorize(req, res);
                else if (p.Length > 2 && (p[0] == "command" || p[0] == "content")) data = Command(p, req, res);
                else throw new Fail(404, "ERR.01404", "No such service: " + req.Url.AbsolutePath);
                if (data != null) Json(res, 200, true, data);
            }
            catch (Exception e)
            {
                var f = e as Fail;
                try { Json(res, f?.Status ?? 400, false, Error(f?.Id ?? "ERR.01000", e.Message)); } catch { }
            }
            finally { try { res.Close(); } catch { } }
        }

        JToken Login(HttpListenerRequest req, HttpListenerResponse res)
        {
            var body = JObject.Parse(new StreamReader(req.InputStream, Encoding.UTF8).ReadToEnd());
            string user = (string)body["username"], password = (string)body["password"], otp = (string)body["otpToken"];
            string tuid = Cookie(req, "DRARAVAN-TUID"), known;
            if ((bool?)body["waitForTUID"] == true)
            {
                // Waits for info/m.sys/authorize to sign this TUID in.
                for (var end = DateTime.UtcNow.AddSeconds(90); tuid != null && DateTime.UtcNow < end; Thread.Sleep(500))
                    lock (gate)
                        if (tuids.TryGetValue(tuid, out known)) return SignIn(res, known, tuid);
                throw new Fail(401, "ERR.01003", "The sign-in in the browser did not complete");
            }
            var u = User(Load(), user);
            if (password != null)
            {
                if (u == null || (string)u["password"] != password) throw new Fail(401, "ERR.01002", "Wrong username or password");
                if ((bool?)u["otp"] != true) return SignIn(res, user, Guid.NewGuid().ToString());
                string code, email = (string)u["email"] ?? "";
                lock (gate) codes[user] = code = random.Next(1000000).ToString("D6");
                Console.WriteLine("One-time code for " + user + ": " + code);
                int at = email.IndexOf('@');
                throw new Fail(401, "2FA_REQUIRED", "Code sent<br/><b>to " + (at > 0 ? email[0] + "***" + email.Substring(at) : email) + "</b>");
            }
            if (otp != null)
            {
                lock (gate)
                {
                    if (!codes.TryGetValue(user ?? "", out var code) || code != otp) throw new Fail(401, "ERR.01002", "Wrong one-time code");
                    codes.Remove(user);
                }
                return SignIn(res, user, Guid.NewGuid().ToString());
            }
            lock (gate)
                if (tuid != null && tuids.TryGetValue(tuid, out known) && (string.IsNullOrEmpty(user) || user == known))
                    return SignIn(res, known, tuid);
            throw new Fail(401, "ERR.01003", "Not signed in");
        }

        JToken SignIn(HttpListenerResponse res, string user, string tuid)
        {
            var session = Guid.NewGuid().ToString("N");
            lock (gate)
            {
                sessions[session] = user;
                tuids[tuid] = user;
            }
            res.AppendHeader("Set-Cookie", "JSESSIONID=" + session + "; Path=/");
            res.AppendHeader("Set-Cookie", "DRARAVAN-TUID=" + tuid + "; Path=/");
            return Who(user);
        }

        JToken Authorize(HttpListenerRequest req, HttpListenerResponse res)
        {
            var tuid = req.QueryString["newTUID"];
            if (string.IsNullOrEmpty(tuid)) throw new Fail(400, "ERR.01006", "newTUID is missing");
            var db = Load();
            var user = (string)db["webUser"];
            lock (gate) tuids[tuid] = user;
            Send(res, 200, "text/html; charset=utf-8", "<html><body><p>Signed in to DRARAVAN as " + WebUtility.HtmlEncode(Name(db, user))
                + ". You can close this window and return to Office.</p></body></html>");
            return null;
        }

        JToken Command(string[] p, HttpListenerRequest req, HttpListenerResponse res)
        {
            string user, id = p.Length > 3 ? p[3] : "";
            lock (gate)
            {
                if (!sessions.TryGetValue(Cookie(req, "JSESSIONID") ?? "", out user)) throw new Fail(401, "ERR.01001", "Not signed in or the session has ended");
                var db = Load();
                switch (p[2])
                {
                    case "currentUser":
                        return Who(user);
                    case "getAttachments":
                        if (!db["cases"].Any(c => (string)c["id"] == id)) throw new Fail(400, "ERR.01006", "No case " + id);
                        return new JArray(db["attachments"].Where(a => (string)a["caseId"] == id && (bool?)a["removed"] != true).Select(a =>
                            new JObject { ["id"] = (string)a["id"], ["name"] = a["name"], ["purpose"] = a["purpose"], ["rev"] = (string)Current(a)["rev"] }));
                    case "isModified":
                        var cur = Current(Attachment(db, id));
                        int.TryParse(p.Length > 4 ? p[4] : "", out var rev);
                        return rev < (int)cur["rev"] ? new JObject { ["modified"] = Name(db, (string)cur["user"]) } : new JObject();
                    case "upload":
                        return Upload(db, Attachment(db, id), user, req);
                    case "download":
                        Download(db, Attachment(db, id), res);
                        return null;
                }
            }
            throw new Fail(404, "ERR.01404", "No such service: " + req.Url.AbsolutePath);
        }

        JToken Upload(JObject db, JToken att, string user, HttpListenerRequest req)
        {
            var content = new StreamContent(req.InputStream);
            content.Headers.ContentType = MediaTypeHeaderValue.Parse(req.ContentType);
            string rev = null;
            byte[] file = null;
            foreach (var part in content.ReadAsMultipartAsync().Result.Contents)
            {
                var name = part.Headers.ContentDisposition?.Name?.Trim('"');
                if (name == "rev") rev = part.ReadAsStringAsync().Result;
                if (name == "file") file = part.ReadAsByteArrayAsync().Result;
            }
            var cur = Current(att);
            if (rev != (string)cur["rev"])
                throw new Fail(400, "ERR.01005", "Revision " + rev + " is not the current one: a newer revision (" + cur["rev"] + ") exists");
            if (file == null) throw new Fail(400, "ERR.01006", "No file was sent");
            int next = (int)cur["rev"] + 1;
            var fileName = att["id"] + "_" + next + Path.GetExtension((string)att["name"]);
            Directory.CreateDirectory(Path.Combine(folder, "files"));
            File.WriteAllBytes(Path.Combine(folder, "files", fileName), file);
            ((JArray)att["revisions"]).Add(new JObject
            {
                ["rev"] = next, ["file"] = fileName, ["user"] = user,
                ["time"] = DateTime.UtcNow.ToString("yyyy-MM-dd'T'HH:mm:ss.fff'Z'", CultureInfo.InvariantCulture)
            });
            File.WriteAllText(Path.Combine(folder, "db.json"), db.ToString());
            return new JObject { ["rev"] = next.ToString() };
        }

        void Download(JObject db, JToken att, HttpListenerResponse res)
        {
            var cur = Current(att);
            string id = (string)att["id"], caseId = (string)att["caseId"];
            var time = DateTime.Parse((string)cur["time"], CultureInfo.InvariantCulture,
                DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal).ToLocalTime();
            var values = new Dictionary<string, string>
            {
                ["draravanUrl"] = Url,
                ["draravanUpdateUrl"] = "command/m.sys/upload/" + id,
                ["draravanIsModifiedUrl"] = "command/m.sys/isModified/" + id + "/",
                ["draravanAttRev"] = (string)cur["rev"],
                ["draravanAttPurpose"] = (string)att["purpose"],
                ["draravanAttId"] = id,
                ["draravanAttName"] = (string)att["name"],
                ["draravanDocId"] = caseId,
                ["draravanDocName"] = (string)db["cases"].FirstOrDefault(c => (string)c["id"] == caseId)?["name"],
                ["draravanDocUrl"] = Url + "#document/" + caseId,
                ["draravanAttModifiedDate"] = time.ToString("dd.MM.yyyy", CultureInfo.InvariantCulture),
                ["draravanAttModifiedTime"] = time.ToString("HH:mm", CultureInfo.InvariantCulture),
            };
            var temp = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + Path.GetExtension((string)att["name"]));
            File.Copy(Path.Combine(folder, "files", (string)cur["file"]), temp);
            try
            {
                var props = DocumentProperties.Read(temp);
                foreach (var v in values)
                {
                    var prop = props.Cast<DocumentProperty>().FirstOrDefault(x => x.Name == v.Key);
                    if (prop != null) prop.Value = v.Value;
                    else props.Add(v.Key, false, MsoDocProperties.msoPropertyTypeString, v.Value);
                }
                props.Write(temp);
                Send(res, 200, "application/octet-stream", File.ReadAllBytes(temp));
            }
            finally { File.Delete(temp); }
        }

        JObject Load()
        {
            lock (gate)
                using (var reader = new JsonTextReader(File.OpenText(Path.Combine(folder, "db.json"))) { DateParseHandling = DateParseHandling.None })
                    return JObject.Load(reader);
        }

        static JToken User(JObject db, string user) => db["users"].FirstOrDefault(u => (string)u["username"] == user);

        static string Name(JObject db, string user) => (string)User(db, user)?["name"] ?? user;

        JToken Who(string user) => new JObject { ["name"] = Name(Load(), user), ["username"] = user };

        static JToken Attachment(JObject db, string id) =>
            db["attachments"].FirstOrDefault(a => (string)a["id"] == id && (bool?)a["removed"] != true)
            ?? throw new Fail(400, "ERR.01004", "The attachment " + id + " no longer exists");

        static JToken Current(JToken att) => att["revisions"].Last;

        static string Cookie(HttpListenerRequest req, string name) => req.Cookies[name]?.Value;

        static JToken Error(string id, string message) => new JObject
        {
            ["errorId"] = id, ["message"] = message,
            ["time"] = DateTime.UtcNow.ToString("yyyy-MM-dd'T'HH:mm:ss.fff'Z'", CultureInfo.InvariantCulture)
        };

        static void Json(HttpListenerResponse res, int status, bool success, JToken data) =>
            Send(res, status, "application/json; charset=utf-8", new JObject { ["success"] = success, ["data"] = data }.ToString(Formatting.None));

        static void Send(HttpListenerResponse res, int status, string type, object body)
        {
            var bytes = body as byte[] ?? Encoding.UTF8.GetBytes((string)body);
            res.StatusCode = status;
            res.ContentType = type;
            res.ContentLength64 = bytes.Length;
            res.OutputStream.Write(bytes, 0, bytes.Length);
        }
    }
}
