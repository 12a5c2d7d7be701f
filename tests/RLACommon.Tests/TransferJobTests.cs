/*
 * Runs FileUploader and FileDownloader the way the programs use them, each with a parent form and
 * against the shared TestHttpServer. The constructor points getservers.pl at a list holding one
 * license server, and each transfer runs inside RunWithDeadline so that a dialog left open cannot
 * stall the run. The route handlers capture what the server received, and the tests check that
 * after the transfer returns.
 */
using System;
using System.IO;
using System.Text;
using System.Windows.Forms;
using RLACommon;
using Xunit;

namespace RLACommon.Tests
{
    /// <summary>
    /// Upload and download as the programs run them: a modal ProgressDialog over the parent form
    /// that the transfer closes with OK.
    /// </summary>
    [Collection("server")]
    public class TransferJobTests
    {
        /// <summary>
        /// Used to encrypt the replies; the client is given the same value through the uploader or
        /// downloader.
        /// </summary>
        private const string Secret = "sec";
        private readonly TestHttpServer fServer;

        public TransferJobTests(TestHttpServer server)
        {
            fServer = server;
            // Overwrites any getservers.pl route that earlier tests of the shared server left
            // behind.
            fServer.Routes["/rla/getservers.pl"] = r => (200, TestHttpServer.ServerList("\"" + TestHttpServer.Url + "\"", ""));
        }

        /// <summary>
        /// Timer here is the Windows Forms timer, which ticks on this thread's message loop, the
        /// same loop the modal ProgressDialog runs while job blocks. That is how it can close the
        /// dialog.
        /// </summary>
        private static bool RunWithDeadline(Func<bool> job)
        {
            // Closes a dialog that is still open after 20 s, so a broken transfer fails instead
            // of blocking the run.
            using (var timer = new Timer { Interval = 20000 })
            {
                timer.Tick += (s, e) =>
                {
                    // Closes only the first ProgressDialog it finds and then stops.
                    foreach (Form form in Application.OpenForms)
                        if (form is ProgressDialog)
                        {
                            form.Close();
                            return;
                        }
                };
                timer.Start();
                // The timer is disposed as soon as job returns, so a transfer that ends in time is
                // never interrupted.
                return job();
            }
        }

        /// <summary>
        /// Unlike the client in RLAWebClientTests, this one keeps its default retry delay.
        /// </summary>
        private static RLAWebClient CreateClient()
        {
            var client = new RLAWebClient("/rla/");
            string error = null;
            ServerResponse response = null;
            Assert.True(client.UpdateServerLists(ref error, ref response), error);
            return client;
        }

        [Fact]
        public void UploadSendsTheFileAndClosesTheDialog()
        {
            string body = null;
            fServer.Routes["/rla/admin.pl"] = r =>
            {
                // Reads the whole raw request, multipart framing included, on the server thread
                // before replying.
                using (var reader = new StreamReader(r.InputStream, Encoding.UTF8))
                    body = reader.ReadToEnd();
                return (200, Encryptor.EncryptText("{\"Status\":0}", Secret));
            };
            string path = Path.Combine(Path.GetTempPath(), "rlacommon-upload.txt");
            File.WriteAllText(path, "profile data");
            using (var client = CreateClient())
            using (var form = new Form())
            {
                var uploader = FileUploader.Create(client, "tok", Secret, "admin.pl", form);
                Assert.True(RunWithDeadline(() => uploader.UploadFile(new { Action = "UploadProfile" }, false, path)));
            }
            Assert.Contains("profile data", body);
            // The token travels as a form field of the multipart body, not only in the URL.
            Assert.Contains("name=\"token\"", body);
            File.Delete(path);
        }

        [Fact]
        public void DownloadSavesTheFileAndClosesTheDialog()
        {
            // 5000 'x' characters encode to 5000 UTF-8 bytes, the file length checked below.
            fServer.Routes["/rla/getfile.pl"] = r => (200, new string('x', 5000));
            string path = Path.Combine(Path.GetTempPath(), "rlacommon-download.bin");
            using (var client = CreateClient())
            using (var form = new Form())
            {
                var downloader = FileDownloader.Create(client, "tok", Secret, "getfile.pl", form);
                Assert.True(RunWithDeadline(() => downloader.DownloadFile(new { Action = "GetFile" }, false, path)));
            }
            Assert.Equal(5000, new FileInfo(path).Length);
            File.Delete(path);
        }
    }
}
