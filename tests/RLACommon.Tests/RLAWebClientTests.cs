/*
 * Exercises RLAWebClient against a TestHttpServer: an HttpListener on a background thread that
 * hands each request to the Routes handler for its absolute path, answers 404 for any other path
 * and records every path in Hits. xUnit builds one server for the "server" collection, and tests
 * in one collection do not run in parallel, so each test sets the routes it needs before it
 * starts. Every client first loads its server list from getservers.pl. It then sends encrypted
 * queries, uploads or downloads, and the tests check the replies, retries, failover, cancellation
 * and error texts, using the hit counts where needed.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using Newtonsoft.Json.Linq;
using RLACommon;
using Xunit;

namespace RLACommon.Tests
{
    /// <summary>
    /// Small HTTP server on 127.0.0.1:18791 (the CentralServerList of App.config) that answers
    /// by path; every request is recorded.
    /// </summary>
    public sealed class TestHttpServer : IDisposable
    {
        /// <summary>
        /// Used both as the listener prefix and as the server entries in the JSON lists; a suffix
        /// such as "/down" makes a second server whose requests arrive under "/down/rla/...".
        /// </summary>
        public const string Url = "http://127.0.0.1:18791";
        private readonly HttpListener fListener = new HttpListener();
        /// <summary>
        /// Keyed by absolute path; each handler returns the status and the plain-text body. A
        /// concurrent dictionary because tests write routes while the serving thread reads them.
        /// </summary>
        public readonly ConcurrentDictionary<string, Func<HttpListenerRequest, (int status, string body)>> Routes =
            new ConcurrentDictionary<string, Func<HttpListenerRequest, (int status, string body)>>();
        /// <summary>
        /// Filled before the route is looked up, so requests answered with 404 are counted too.
        /// </summary>
        public readonly ConcurrentQueue<string> Hits = new ConcurrentQueue<string>();

        public TestHttpServer()
        {
            // HttpListener only accepts prefixes that end in "/".
            fListener.Prefixes.Add(Url + "/");
            fListener.Start();
            // A background thread does not keep the test process alive after the run.
            new Thread(Serve) { IsBackground = true }.Start();
        }

        private void Serve()
        {
            while (fListener.IsListening)
            {
                HttpListenerContext ctx;
                // GetContext blocks until a request arrives; once Dispose closes the listener it
                // throws, and the loop ends here.
                try { ctx = fListener.GetContext(); } catch { return; }
                Hits.Enqueue(ctx.Request.Url.AbsolutePath);
                var (status, body) = Routes.TryGetValue(ctx.Request.Url.AbsolutePath, out var route) ? route(ctx.Request) : (404, "not found");
                // A handler that returns a null body sends an empty one.
                var bytes = Encoding.UTF8.GetBytes(body ?? "");
                ctx.Response.StatusCode = status;
                ctx.Response.ContentType = "text/plain";
                try
                {
                    ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    ctx.Response.Close();
                }
                catch (IOException)
                {
                    // A client that cancels a transfer drops the connection.
                }
            }
        }

        /// <summary>
        /// License and chat are pasted verbatim inside JSON arrays, so callers pass already quoted,
        /// comma-separated URLs: "\"A\",\"B\"" yields two license servers and "" yields an empty
        /// list. The timer values and the default MaxFileSize of 100 are the ones the tests later
        /// read back from the client.
        /// </summary>
        public static string ServerList(string license, string chat, int maxFileSize = 100) =>
            "{\"Status\":0,\"ServerList\":{\"License\":[" + license + "],\"Chat\":[" + chat + "]}," +
            "\"Timers\":{\"InactiveChat\":10000,\"TimeOut\":300000,\"ActiveChat\":2000,\"Update\":10000,\"GetActiveUsers\":10000,\"GetAllUsers\":120000}," +
            "\"Upload\":{\"MaxFileSize\":" + maxFileSize + "}}";

        public void Dispose()
        {
            // Ends the Serve loop through the exception from GetContext.
            fListener.Close();
        }
    }

    /// <summary>
    /// Gives every class marked [Collection("server")] the same TestHttpServer, so the listener
    /// port is bound only once.
    /// </summary>
    [CollectionDefinition("server")]
    public class ServerCollection : ICollectionFixture<TestHttpServer> { }

    [Collection("server")]
    public class RLAWebClientTests
    {
        /// <summary>
        /// Shared by the client calls and the route handlers, which decrypt the query and encrypt
        /// the reply with it.
        /// </summary>
        private const string Secret = "s3cr3t";
        private readonly TestHttpServer fServer;

        public RLAWebClientTests(TestHttpServer server)
        {
            fServer = server;
            // The expected error texts in ErrorTexts are the English ones.
            ASLang.TargetLanguage = "ENUS";
            // Empties Hits so that CountHits sees only the requests of the current test.
            while (fServer.Hits.TryDequeue(out _)) { }
        }

        /// <summary>
        /// The client's path "/rla/" is appended to every server URL, so a server given as Url +
        /// "/down" is asked at "/down/rla/admin.pl". UpdateServerLists must succeed; its error text
        /// becomes the assertion message.
        /// </summary>
        private RLAWebClient CreateClient(string license, string chat = "")
        {
            fServer.Routes["/rla/getservers.pl"] = r => (200, TestHttpServer.ServerList(license, chat));
            // A delay of 0 keeps the retries in the failover tests from waiting.
            var client = new RLAWebClient("/rla/") { RetryDelayInMilliseconds = 0 };
            string error = null;
            ServerResponse response = null;
            Assert.True(client.UpdateServerLists(ref error, ref response), error);
            return client;
        }

        [Fact]
        public void QueryGoesEncryptedToTheServerFromTheListAndItsReplyIsDecrypted()
        {
            string seenToken = null, seenQuery = null;
            // Captures the token and the decrypted JSON query, then replies with an encrypted
            // reply whose ErrorMessage holds "all|fine".
            fServer.Routes["/rla/admin.pl"] = r =>
            {
                seenToken = r.QueryString["token"];
                seenQuery = Encryptor.DecryptText(r.QueryString["json"], Secret);
                return (200, Encryptor.EncryptText("{\"Status\":0,\"ErrorMessage\":\"all|fine\"}", Secret));
            };
            using (var client = CreateClient("\"" + TestHttpServer.Url + "\""))
            {
                string error = null;
                // The anonymous object is sent as JSON, as seenQuery shows, and the reply is
                // decrypted with the same secret.
                var reply = client.QueryServer<JsonReply>(null, new { Action = "GetAllUsers" }, "admin.pl", "tok", Secret, null, false, ref error);

                Assert.Equal(0, reply.Status);
                // The '|' of the server's ErrorMessage arrives as a space in the error text.
                Assert.Equal("all fine", error);
                Assert.Equal("tok", seenToken);
                Assert.Equal("{\"Action\":\"GetAllUsers\"}", seenQuery);
                // Both values come from the server list that CreateClient loaded: MaxFileSize 100
                // and ActiveChat 2000.
                Assert.Equal(100, client.GetMaxUploadSize());
                Assert.Equal(2000, client.GetTimeValues().ActiveChat);
            }
        }

        [Fact]
        public void FailingServerIsRetriedThenTheNextOneAnswersAndBecomesPrimary()
        {
            // The first listed server always answers 500, the second one answers normally.
            fServer.Routes["/down/rla/admin.pl"] = r => (500, "down");
            fServer.Routes["/rla/admin.pl"] = r => (200, Encryptor.EncryptText("{\"Status\":0}", Secret));
            using (var client = CreateClient("\"" + TestHttpServer.Url + "/down\",\"" + TestHttpServer.Url + "\""))
            {
                string error = null;
                Assert.NotNull(client.QueryServer<JsonReply>(null, new { Action = "x" }, "admin.pl", "tok", Secret, null, false, ref error));
                // Three hits on the failing server mean it is asked three times before the client
                // moves on to the next one.
                Assert.Equal(3, CountHits("/down/rla/admin.pl"));

                // The answering server is asked first from now on.
                Assert.NotNull(client.QueryServer<JsonReply>(null, new { Action = "x" }, "admin.pl", "tok", Secret, null, false, ref error));
                Assert.Equal(3, CountHits("/down/rla/admin.pl"));
            }
        }

        [Fact]
        public void FailingUploadIsRetriedThenTheNextServerAnswers()
        {
            fServer.Routes["/down/rla/admin.pl"] = r => (500, "down");
            fServer.Routes["/rla/admin.pl"] = r => (200, Encryptor.EncryptText("{\"Status\":0}", Secret));
            string path = Path.Combine(Path.GetTempPath(), "rlacommon-upload-retry.txt");
            File.WriteAllText(path, "profile data");
            using (var client = CreateClient("\"" + TestHttpServer.Url + "/down\",\"" + TestHttpServer.Url + "\""))
            {
                string error = null;
                // Passing a file path turns the query into an upload; the same three attempts on
                // the failing server apply.
                Assert.NotNull(client.QueryServer<JsonReply>(null, new { Action = "x" }, "admin.pl", "tok", Secret, path, false, ref error));
                Assert.Equal(3, CountHits("/down/rla/admin.pl"));
            }
            File.Delete(path);
        }

        [Fact]
        public void CancelledUploadCompletesOnceAsCancelled()
        {
            fServer.Routes["/rla/admin.pl"] = r => (200, Encryptor.EncryptText("{\"Status\":0}", Secret));
            string path = Path.Combine(Path.GetTempPath(), "rlacommon-upload-cancel.bin");
            // A file of 1,000,000 bytes is large enough for progress events to fire before the
            // transfer ends.
            File.WriteAllBytes(path, new byte[1000000]);
            using (var client = CreateClient("\"" + TestHttpServer.Url + "\""))
            {
                var cancelled = new List<bool>();
                // The first progress event cancels the upload.
                client.FileUploadProgressChanged += (s, e) => client.CancelUpload();
                client.FileUploadCompleted += (s, e) => cancelled.Add(e.Cancelled);
                string error = null;
                Assert.Null(client.QueryServer<JsonReply>(null, new { Action = "x" }, "admin.pl", "tok", Secret, path, false, ref error));
                // A list instead of a flag, so a second completion event would make the assertion
                // fail.
                Assert.Equal(new[] { true }, cancelled);
            }
            File.Delete(path);
        }

        [Theory]
        [InlineData("none", "No license servers are available.")]
        [InlineData("chat", "There are no chat servers available.")]
        [InlineData("json", "The license server has sent an erroneous reply.")]
        [InlineData("http", "(500)")]
        public void ErrorTexts(string fault, string expected)
        {
            // "http" gets a status of 500; every other fault gets a 200 whose decrypted body is
            // not JSON.
            fServer.Routes["/rla/admin.pl"] = r => fault == "http" ? (500, "error")
                : (200, Encryptor.EncryptText("no json", Secret));
            // For "none" the client never loads a server list, so it has no license servers.
            // "chat" passes true for the chat flag while CreateClient's chat list is empty.
            var client = fault == "none" ? new RLAWebClient("/rla/") : CreateClient("\"" + TestHttpServer.Url + "\"");
            using (client)
            {
                string error = null;
                var reply = client.QueryServer<JsonReply>(null, new { Action = "x" }, "admin.pl", "tok", Secret, null, fault == "chat", ref error);
                Assert.Null(reply);
                // Contains rather than Equal because the HTTP failure text only has to include the
                // status code.
                Assert.Contains(expected, error);
            }
        }

        [Fact]
        public void DownloadFileSavesTheRawBody()
        {
            // Echoes the decrypted query after a plain prefix, so the file shows the body saved
            // exactly as sent: "file body {\"File\":7}".
            fServer.Routes["/rla/getfile.pl"] = r => (200, "file body " + Encryptor.DecryptText(r.QueryString["json"], Secret));
            string path = Path.Combine(Path.GetTempPath(), "rlacommon-download.txt");
            using (var client = CreateClient("\"" + TestHttpServer.Url + "\""))
            {
                string error = null;
                Assert.True(client.DownloadFile(new { File = 7 }, "getfile.pl", "tok", Secret, false, path, ref error), error);
                Assert.Equal("file body {\"File\":7}", File.ReadAllText(path));
            }
            File.Delete(path);
        }

        [Fact]
        public void CancelledDownloadIsNotRetried()
        {
            // A 4,000,000-character body, so progress events fire well before the download ends.
            fServer.Routes["/rla/getfile.pl"] = r => (200, new string('x', 4000000));
            string path = Path.Combine(Path.GetTempPath(), "rlacommon-cancelled.txt");
            using (var client = CreateClient("\"" + TestHttpServer.Url + "\""))
            {
                client.FileDownloadProgressChanged += (s, e) => client.CancelDownload();
                string error = null;
                client.DownloadFile(new { File = 7 }, "getfile.pl", "tok", Secret, false, path, ref error);
                // A single request shows that a cancelled download is not retried like a failed
                // one.
                Assert.Equal(1, CountHits("/rla/getfile.pl"));
                Assert.False(File.Exists(path));
            }
        }

        /// <summary>
        /// Enumerating a ConcurrentQueue walks a snapshot, so requests still arriving cannot break
        /// the loop.
        /// </summary>
        private int CountHits(string path)
        {
            int count = 0;
            foreach (var hit in fServer.Hits)
                if (hit == path)
                    count++;
            return count;
        }
    }
}
