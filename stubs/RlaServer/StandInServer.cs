// Stand-in for the suite's RLA licence and chat servers (the admin script admin.pl, the chat
// scripts getmessage.pl, sendmessage.pl, getfile.pl, and getservers.pl), listening on 127.0.0.1
// only. It is also a licence server in name only: it refuses every licence decision
// (RegisterToken, account creation with a ticket, AddTicket, CheckAndUpdateRlaLicense).
// Everything else it does for real on in-memory state seeded from data.json; received files are
// kept in the folder it is given. This file: HTTP transport, seed data and Main.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RLACommon;

namespace RlaServer
{
    public partial class StandInServer : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly object _lock = new object();
        private readonly string _url;
        private readonly string _filesDir;
        private Thread _thread;

        /// <summary>Where requests are logged; null logs nothing.</summary>
        public TextWriter Log { get; set; }

        /// <summary>The server's own URL, e.g. "http://127.0.0.1:8790".</summary>
        public string Url { get { return _url; } }

        public StandInServer(int port, string dataFile, string filesDir)
        {
            _url = "http://127.0.0.1:" + port;
            _filesDir = filesDir;
            Directory.CreateDirectory(filesDir);
            Load(dataFile);
            _listener.Prefixes.Add(_url + "/");
        }

        public void Start()
        {
            _listener.Start();
            _thread = new Thread(Loop) { IsBackground = true, Name = "RlaServer" };
            _thread.Start();
        }

        public void Dispose()
        {
            try
            {
                _listener.Stop();
                _listener.Close();
            }
            catch (ObjectDisposedException)
            {
            }
        }

        private void Loop()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = _listener.GetContext();
                }
                catch (Exception)
                {
                    return; // stopped
                }
                ThreadPool.QueueUserWorkItem(_ => Handle(context));
            }
        }

        private void Handle(HttpListenerContext context)
        {
            try
            {
                var request = context.Request;
                string path = request.Url.AbsolutePath;
                string script = path.Substring(path.LastIndexOf('/') + 1);
                string basePath = path.Substring(0, path.Length - script.Length);
                var fields = new Dictionary<string, string>();
                foreach (string key in request.QueryString.AllKeys)
                {
                    if (key != null)
                        fields[key] = request.QueryString[key];
                }
                byte[] file = null;
                if (request.HttpMethod == "POST")
                    file = ReadMultipart(request, fields);

                switch (script)
                {
                    case "getservers.pl":
                        Log?.WriteLine("{0} {1}", request.HttpMethod, path);
                        WriteBody(context, 200, Encoding.UTF8.GetBytes(ServerList().ToString(Formatting.None)), "application/json");
                        break;
                    case "getfile.pl":
                        Log?.WriteLine("{0} {1} fileid={2}", request.HttpMethod, path, Field(fields, "fileid"));
                        SendStoredFile(context, Field(fields, "fileid"));
                        break;
                    case "admin.pl":
                    case "getmessage.pl":
                    case "sendmessage.pl":
                        Query(context, script, basePath, fields, file);
                        break;
                    default:
                        WriteBody(context, 404, Encoding.UTF8.GetBytes("not found"), "text/plain");
                        break;
                }
            }
            catch (Exception ex)
            {
                Log?.WriteLine(ex);
                try
                {
                    context.Response.StatusCode = 500;
                }
                catch (Exception)
                {
                }
            }
            finally
            {
                try
                {
                    context.Response.Close();
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// An encrypted query: token in the clear, json as Encryptor hex with the session's secret
        /// (empty secret without a token). The reply is the hex of the JSON reply, nothing else.
        /// </summary>
        private void Query(HttpListenerContext context, string script, string basePath,
                           Dictionary<string, string> fields, byte[] file)
        {
            string token = Field(fields, "token");
            Session session = null;
            string secret = "";
            lock (_lock)
            {
                if (!string.IsNullOrEmpty(token) && _sessions.TryGetValue(token, out session))
                    secret = session.Secret;
            }

            JObject query = null;
            try
            {
                string plain = Encryptor.DecryptText(Field(fields, "json"), secret);
                if (plain != null)
                    query = JObject.Parse(plain);
            }
            catch (JsonException)
            {
            }

            string action = query == null ? null : (string)(query["Action"] ?? query["Event"]);
            Log?.WriteLine("{0} {1} {2} token={3}{4}", context.Request.HttpMethod, context.Request.Url.AbsolutePath,
                           action, token, file != null ? " file=" + file.Length + " bytes" : "");

            JObject reply;
            byte[] download = null;
            if (query == null)
                reply = Fail("The request could not be read.");
            else if (!string.IsNullOrEmpty(token) && session == null)
                reply = Fail("Unknown session. Please log in again.");
            else
            {
                lock (_lock)
                {
                    try
                    {
                        if (script == "admin.pl")
                            reply = AdminAction(action, query, session, file, out download);
                        else
                            reply = ChatEvent(script, action, query, session, file, _url + basePath);
                    }
                    catch (Exception ex) when (ex is InvalidCastException || ex is ArgumentException || ex is OverflowException || ex is NullReferenceException)
                    {
                        reply = Fail("The request could not be handled: " + ex.Message);
                    }
                }
            }

            if (action == "DownloadProfile")
            {
                if (download != null)
                    WriteBody(context, 200, download, "application/octet-stream");
                else
                    WriteBody(context, 404, Encoding.UTF8.GetBytes((string)reply["ErrorMessage"] ?? "not found"), "text/plain");
                return;
            }
            string hex = Encryptor.EncryptText(reply.ToString(Formatting.None), secret);
            WriteBody(context, 200, Encoding.ASCII.GetBytes(hex), "text/plain");
        }

        private void SendStoredFile(HttpListenerContext context, string fileId)
        {
            string path = fileId != null && Regex.IsMatch(fileId, "^[A-Za-z0-9_-]+$") ? Path.Combine(_filesDir, fileId) : null;
            if (path == null || !File.Exists(path))
                WriteBody(context, 404, Encoding.UTF8.GetBytes("unknown file"), "text/plain");
            else
                WriteBody(context, 200, File.ReadAllBytes(path), "application/octet-stream");
        }

        /// <summary>
        /// This server names itself as the only licence server and the only chat server. It sends
        /// fixed timer values, and the upload limit it sends is the same MaxFileSize that ChatEvent
        /// enforces on attachments.
        /// </summary>
        private JObject ServerList()
        {
            var own = new JArray(_url);
            return new JObject
            {
                ["Status"] = 0,
                ["ServerList"] = new JObject { ["License"] = own, ["Chat"] = new JArray(_url) },
                ["Timers"] = new JObject
                {
                    ["InactiveChat"] = 10000, ["ActiveChat"] = 2000, ["TimeOut"] = 300000,
                    ["Update"] = 10000, ["GetActiveUsers"] = 10000, ["GetAllUsers"] = 120000
                },
                ["Upload"] = new JObject { ["MaxFileSize"] = MaxFileSize }
            };
        }

        private static void WriteBody(HttpListenerContext context, int status, byte[] body, string contentType)
        {
            context.Response.StatusCode = status;
            context.Response.ContentType = contentType;
            context.Response.ContentLength64 = body.Length;
            context.Response.OutputStream.Write(body, 0, body.Length);
        }

        private static string Field(Dictionary<string, string> fields, string name)
        {
            string value;
            return fields.TryGetValue(name, out value) ? value : null;
        }

        /// <summary>
        /// Reads a multipart/form-data body: text parts go into fields, the "file" part is returned.
        /// </summary>
        private static byte[] ReadMultipart(HttpListenerRequest request, Dictionary<string, string> fields)
        {
            byte[] body;
            using (var memory = new MemoryStream())
            {
                request.InputStream.CopyTo(memory);
                body = memory.ToArray();
            }
            var match = Regex.Match(request.ContentType ?? "", "boundary=\"?([^\";]+)");
            if (!match.Success)
                return null;
            byte[] delimiter = Encoding.ASCII.GetBytes("--" + match.Groups[1].Value);
            byte[] headerEnd = Encoding.ASCII.GetBytes("\r\n\r\n");
            byte[] file = null;
            int pos = IndexOf(body, delimiter, 0);
            while (pos >= 0)
            {
                int start = pos + delimiter.Length;
                if (start + 1 < body.Length && body[start] == '-' && body[start + 1] == '-')
                    break;
                start += 2;
                int headersEnd = IndexOf(body, headerEnd, start);
                if (headersEnd < 0)
                    break;
                int dataStart = headersEnd + headerEnd.Length;
                int next = IndexOf(body, delimiter, dataStart);
                if (next < 0)
                    break;
                string headers = Encoding.UTF8.GetString(body, start, headersEnd - start);
                string name = Regex.Match(headers, ";\\s*name=\"([^\"]*)\"").Groups[1].Value;
                var data = new byte[Math.Max(0, next - 2 - dataStart)];
                Array.Copy(body, dataStart, data, 0, data.Length);
                if (name == "file")
                    file = data;
                else
                    fields[name] = Encoding.UTF8.GetString(data);
                pos = next;
            }
            return file;
        }

        private static int IndexOf(byte[] data, byte[] pattern, int start)
        {
            for (int i = start; i <= data.Length - pattern.Length; i++)
            {
                int j = 0;
                while (j < pattern.Length && data[i + j] == pattern[j])
                    j++;
                if (j == pattern.Length)
                    return i;
            }
            return -1;
        }

        #region seed data

        private class SeedData
        {
            public AdminAccount Admin;
            public List<Group> Groups;
            public List<User> Users;
            public List<JObject> ProductLicenses;
            public List<Profile> Profiles;
            public List<JObject> Tickets;
            public List<Session> ChatSessions;
        }

        private class AdminAccount
        {
            public string ID, Password, Name, Technology;
            public bool IsHomeUse;
            public int ExpirationTime;
            public List<string> ProductCodes;
            public int ProfileLimit;
        }

        private class Group
        {
            public string Name, Password;
            public int ExpirationTime, PeriodRunning, MinLicenses, MaxLicenses;
            public List<string> ExcludedProductCodes = new List<string>();
            public string ProfileId;
            public JToken Schedule;
        }

        private class User
        {
            public string GUID, Name, Group;
            public int LockTime;
            public bool Online;
            public DateTime OnlineSince, LastSeen;
        }

        private class Profile
        {
            public string ProfileId, Title, FileName, FileHash, Information, Xml;
            public int UploadTimeUTC;
            public byte[] Bytes;
        }

        /// <summary>A session: GUID null for the admin (Init), a user's GUID for a user's chat session.</summary>
        private class Session
        {
            public string GUID, Token, Secret;
        }

        private void Load(string dataFile)
        {
            var seed = JsonConvert.DeserializeObject<SeedData>(File.ReadAllText(dataFile));
            _admin = seed.Admin;
            _groups = seed.Groups ?? new List<Group>();
            _users = seed.Users ?? new List<User>();
            _products = seed.ProductLicenses ?? new List<JObject>();
            _profiles = seed.Profiles ?? new List<Profile>();
            _tickets = seed.Tickets ?? new List<JObject>();
            // Each seeded user's online time is counted from server start. A user seeded with
            // Online true passes IsOnline, and so appears in GetActiveUsers, whether or not that
            // user ever polls.
            foreach (var user in _users)
                user.OnlineSince = DateTime.UtcNow;
            foreach (var profile in _profiles)
            {
                // A profile file is gzip'd XML (see RLACommon/ProfileHelper.cs).
                using (var memory = new MemoryStream())
                {
                    using (var gzip = new GZipStream(memory, CompressionMode.Compress, true))
                    {
                        // A seeded profile has no file of its own; its bytes are the gzip of its
                        // Xml text, or of an empty text when Xml is missing. Its FileHash, when
                        // not seeded, is the lowercase hex SHA-1 of that same uncompressed text.
                        byte[] xml = Encoding.UTF8.GetBytes(profile.Xml ?? "");
                        gzip.Write(xml, 0, xml.Length);
                    }
                    profile.Bytes = memory.ToArray();
                }
                if (profile.FileHash == null)
                    profile.FileHash = Sha1(Encoding.UTF8.GetBytes(profile.Xml ?? ""));
            }
            foreach (var session in seed.ChatSessions ?? new List<Session>())
                _sessions[session.Token] = session;
        }

        private static string Sha1(byte[] data)
        {
            using (var sha1 = System.Security.Cryptography.SHA1.Create())
                return BitConverter.ToString(sha1.ComputeHash(data)).Replace("-", "").ToLowerInvariant();
        }

        #endregion

        public static void Main(string[] args)
        {
            if (args.Length < 1 || !int.TryParse(args[0], out int port))
            {
                Console.Error.WriteLine("usage: RlaServer.exe <port> [dataFile] [filesDir]");
                Environment.Exit(2);
                return;
            }
            string dataFile = args.Length > 1 ? args[1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data.json");
            // When no data file is given and none sits beside the executable, the path is taken
            // relative to the working directory. That works only when the server is started from
            // the folder that holds stubs.
            if (args.Length < 2 && !File.Exists(dataFile))
                dataFile = Path.Combine("stubs", "RlaServer", "data.json");
            string filesDir = args.Length > 2 ? args[2] : Path.Combine(Path.GetTempPath(), "RlaServer-files-" + port);
            var server = new StandInServer(port, dataFile, filesDir) { Log = Console.Out };
            server.Start();
            Console.WriteLine("RLA server stand-in listening on {0}/ (data {1}, files {2})", server.Url, dataFile, filesDir);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
