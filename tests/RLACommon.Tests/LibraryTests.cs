/*
 * Unit tests for RLACommon helpers: encryption against fixed hex, reply formatting, product-code
 * feature flags, translation, plain and gzip profile files, list view sorting, an error counter,
 * and the upload size check against a local test HTTP server. A test that changes static or
 * process state, such as ASLang.TargetLanguage or XDG_CONFIG_HOME, puts it back in finally, and
 * file tests use fresh temporary folders. UiHelper closes message boxes from a timer so that code
 * which shows them runs unattended.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using RLACommon;
using Xunit;

namespace RLACommon.Tests
{
    public class EncryptorTests
    {
        /// <summary>
        /// Encryption gives the same upper-case hex for a given key, null included. Decryption is
        /// fed the lower-case form, so it must accept either case.
        /// </summary>
        [Theory]
        [InlineData("{\"Status\":0}", null, "6A006030341202FB33180339")]
        [InlineData("{\"Status\":0}", "s3cr3t", "0CAA42565230201555B2215F")]
        public void EncryptsLikeTheServerAndDecryptsBack(string text, string key, string hex)
        {
            Assert.Equal(hex, Encryptor.EncryptText(text, key));
            Assert.Equal(text, Encryptor.DecryptText(hex.ToLowerInvariant(), key));
        }

        /// <summary>
        /// "ABC" has odd length and cannot split into byte pairs, and "ZZ" is not hex; both give
        /// null rather than an exception.
        /// </summary>
        [Theory]
        [InlineData("ABC")]
        [InlineData("ZZ")]
        public void DecryptRejectsOddLengthAndNonHex(string text)
        {
            Assert.Null(Encryptor.DecryptText(text, "s3cr3t"));
        }
    }

    public class JsonReplyTests
    {
        /// <summary>
        /// A pipe becomes a space when pipeToSpace holds and a line break otherwise. The third
        /// row's stamp has an x among its digits and passes through untouched.
        /// </summary>
        [Theory]
        [InlineData("a|b", true, "a b")]
        [InlineData("a|b", false, "a\nb")]
        [InlineData("at #DateTimeUTC:17000000x0#", true, "at #DateTimeUTC:17000000x0#")]
        public void FormatMessageReplacesPipes(string message, bool pipeToSpace, string expected)
        {
            // Expected texts use \n, which is turned into the platform's line break.
            Assert.Equal(expected.Replace("\n", Environment.NewLine), JsonReply.FormatMessage(message, pipeToSpace));
        }

        [Fact]
        public void FormatMessageShowsTheUtcStampAsLocalTime()
        {
            // Built with the current time zone and culture using the "f" pattern, so the
            // expectation fits the machine running the test.
            string local = DateTimeOffset.FromUnixTimeSeconds(1700000000).LocalDateTime.ToString("f");
            Assert.Equal("since " + local + " .", JsonReply.FormatMessage("since #DateTimeUTC:1700000000# .", true));
        }
    }

    /// <summary>
    /// With 01, every feature but home use is on. 02 adds home use, 03 takes chat away, 05 takes
    /// profiles away, and 16 leaves home use alone. Non-digits, or a code too short to hold the
    /// flags, give all false.
    /// </summary>
    public class FeatureFlagsTests
    {
        // The flags follow the sixth character and are stored plus one.
        [Theory]
        [InlineData("ABCDEF01", false, true, true, true)]
        [InlineData("ABCDEF02", true, true, true, true)]
        [InlineData("ABCDEF03", false, false, true, true)]
        [InlineData("ABCDEF05", false, true, false, true)]
        [InlineData("ABCDEF16", true, false, false, false)]
        [InlineData("ABCDEFxx", false, false, false, false)]
        [InlineData("ABC", false, false, false, false)]
        public void DecodesProductCode(string code, bool homeUse, bool chat, bool profiles, bool schedules)
        {
            Assert.Equal(homeUse, FeatureFlags.IsHomeUse(code));
            Assert.Equal(chat, FeatureFlags.IsChatAvailable(code));
            Assert.Equal(profiles, FeatureFlags.IsProfileManagementAvailable(code));
            Assert.Equal(schedules, FeatureFlags.IsSchedulingAvailable(code));
        }
    }

    public class ASLangTests
    {
        /// <summary>
        /// German has an entry, and for IT the row expects "Cancel". An unknown key comes back
        /// unchanged, tilde included, and a template keeps its placeholders and line breaks.
        /// </summary>
        [Theory]
        [InlineData("DE", "~ButtonCancel", "Abbrechen")]
        [InlineData("IT", "~ButtonCancel", "Cancel")]
        [InlineData("DE", "~NoSuchKey", "~NoSuchKey")]
        [InlineData("DE", "~_From_0_n_1_n_n", "Von {0}:\n{1}\n\n")]
        public void TranslatesFromTheEmbeddedLangDb(string language, string key, string expected)
        {
            Assert.Equal(expected.Replace("\n", Environment.NewLine), WithLanguage(language, () => ASLang.Translate(key)));
        }

        [Theory]
        [InlineData("~File_attachment_0_1_2", 3)]
        public void FormatTemplatesShowTheirValuesInEveryLanguage(string key, int count)
        {
            // Each language must have the template and show exactly the first count placeholders;
            // with count 3, <A>, <B> and <C> must all appear.
            foreach (var language in new[] { "ENUS", "DE", "ES", "FR" })
            {
                string text = WithLanguage(language, () => string.Format(ASLang.Translate(key), "<A>", "<B>", "<C>"));
                // A leading tilde means the key came back untranslated.
                Assert.False(text.StartsWith("~"), language + " " + key);
                for (int i = 0; i < 3; i++)
                    Assert.Equal(i < count, text.Contains("<" + (char)('A' + i) + ">"));
            }
        }

        [Fact]
        public void TranslatesTildeWordsInsideAText()
        {
            // With the second argument true, only the tilde word inside the text is translated.
            Assert.Equal("Profile (Montag)", WithLanguage("DE", () => ASLang.Translate("Profile (~Monday)", true)));
        }

        /// <summary>
        /// TargetLanguage is static and shared by every test, so it is swapped only for the call
        /// and restored in finally, even when the call throws.
        /// </summary>
        internal static string WithLanguage(string language, Func<string> action)
        {
            string old = ASLang.TargetLanguage;
            ASLang.TargetLanguage = language;
            try { return action(); }
            finally { ASLang.TargetLanguage = old; }
        }
    }

    /// <summary>
    /// xUnit builds one instance per test, so each test gets its own folder, which Dispose removes
    /// with its content.
    /// </summary>
    public class ProfileHelperTests : IDisposable
    {
        private const string Profile = "<?xml version=\"1.0\"?><evvivan-profile><section type=\"properties\" title=\"{0}\" /></evvivan-profile>";
        private readonly string fDir = Path.Combine(Path.GetTempPath(), "rlacommon-profiles-" + Guid.NewGuid().ToString("N"));

        public ProfileHelperTests()
        {
            Directory.CreateDirectory(fDir);
        }

        public void Dispose()
        {
            Directory.Delete(fDir, true);
        }

        private string Write(string name, string content, bool gzip)
        {
            string path = Path.Combine(fDir, name);
            // With gzip the bytes go through a GZipStream, whose disposal writes out the
            // compressed data. Without gzip, stream and file are the same object.
            using (Stream file = File.Create(path))
            using (Stream stream = gzip ? new GZipStream(file, CompressionMode.Compress) : file)
            {
                var bytes = Encoding.UTF8.GetBytes(content);
                stream.Write(bytes, 0, bytes.Length);
            }
            return path;
        }

        /// <summary>
        /// The title is read even when the root element is not evvivan-profile; that only clears
        /// isValid. A blank title reads as null while the file stays valid.
        /// </summary>
        [Theory]
        [InlineData(Profile, false, "Lab A", true)]
        [InlineData(Profile, true, "Lab A", true)]
        [InlineData("<other><section type=\"properties\" title=\"{0}\" /></other>", false, "Lab A", false)]
        [InlineData(Profile, false, " ", true)]
        public void ReadsTitleOfPlainAndGzipProfiles(string template, bool gzip, string title, bool valid)
        {
            string path = Write("p.fscpf", string.Format(template, title), gzip);
            string read = ProfileHelper.VerifyValidityAndReadProfileTitle(path, out bool isValid, out bool isCompressed);
            Assert.Equal(string.IsNullOrWhiteSpace(title) ? null : title, read);
            Assert.Equal(valid, isValid);
            Assert.Equal(gzip, isCompressed);
        }

        [Fact]
        public void CompressProfileGzipsPlainFilesOnly()
        {
            string plain = Write("plain.fscpf", string.Format(Profile, "T"), false);
            // A plain file yields a new path holding a gzip copy; an already compressed path comes
            // back as it is.
            string compressed = ProfileHelper.CompressProfile(plain);
            Assert.NotEqual(plain, compressed);
            Assert.Equal("T", ProfileHelper.VerifyValidityAndReadProfileTitle(compressed, out _, out bool isCompressed));
            Assert.True(isCompressed);
            Assert.Equal(compressed, ProfileHelper.CompressProfile(compressed));
            // SHA-1 gives 20 bytes, which are 40 hex characters.
            Assert.Equal(40, ProfileHelper.CalculateSHA1FileHash(compressed).Length);
            File.Delete(compressed);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void SetProfileForFluidSIMWritesTheFileIntoTheSettings(bool existingGzip)
        {
            // Mono takes the application data folder from XDG_CONFIG_HOME.
            string oldConfig = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", fDir);
            try
            {
                string settings = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "FluidSIM", "ProfileSettings.xml");
                // Confirms that the redirect took effect before anything is written.
                Assert.StartsWith(fDir, settings);
                Directory.CreateDirectory(Path.GetDirectoryName(settings));
                // When the settings file already exists gzip-compressed, the rewritten one must
                // stay compressed, so it is read back through a GZipStream below.
                if (existingGzip)
                    Write(Path.Combine("FluidSIM", "ProfileSettings.xml"), "<evvivan-profile><section type=\"properties\" file=\"old\" /></evvivan-profile>", true);

                ProfileHelper.SetProfileForFluidSIM(@"C:\profiles\new.fscpf");

                Stream stream = File.OpenRead(settings);
                if (existingGzip)
                    stream = new GZipStream(stream, CompressionMode.Decompress);
                var doc = new System.Xml.XmlDocument();
                using (stream)
                    doc.Load(stream);
                // The new path lands in the file attribute of the properties section, replacing
                // "old" in the gzip row.
                Assert.Equal(@"C:\profiles\new.fscpf", doc.SelectSingleNode("//evvivan-profile/section[@type='properties']/@file").Value);
            }
            finally
            {
                Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", oldConfig);
            }
        }
    }

    public class ListViewItemComparerTests
    {
        /// <summary>
        /// Column 1 is the second subitem. Numeric order puts 10 after 9, and text order puts it
        /// before; descending flips the sign. 1.5 sorts after the unparsable x, and a column
        /// outside the item, 5 or -1, compares equal.
        /// </summary>
        [Theory]
        [InlineData(1, true, true, "10", "9", 1)]
        [InlineData(1, false, true, "10", "9", -1)]
        [InlineData(1, true, false, "10", "9", -1)]
        [InlineData(1, true, true, "1.5", "x", 1)]
        [InlineData(5, true, true, "1", "2", 0)]
        [InlineData(-1, true, true, "1", "2", 0)]
        public void ComparesTheChosenColumn(int column, bool numeric, bool ascending, string x, string y, int sign)
        {
            var comparer = new ListViewItemComparer { Column = column, Numeric = numeric, Ascending = ascending };
            var itemX = new ListViewItem(new[] { "a", x });
            var itemY = new ListViewItem(new[] { "a", y });
            Assert.Equal(sign, Math.Sign(comparer.Compare(itemX, itemY)));
        }
    }

    public class ErrorCounterTests
    {
        [Fact]
        public void RaisesOnTheMaximumAndStartsAgain()
        {
            // Limit 3: the third increment raises the event and sets the count back to 0, so
            // increments four and five leave 2.
            var counter = new ErrorCounter(3, null);
            int raised = 0;
            counter.MaxErrorsReached += (s, e) => raised++;

            for (int i = 0; i < 5; i++)
                counter.Increment();
            Assert.Equal(1, raised);
            Assert.Equal(2u, counter.ErrorCount);

            // A paused counter ignores increments, and Reset starts again from 0.
            counter.Paused = true;
            counter.Increment();
            Assert.Equal(2u, counter.ErrorCount);

            counter.Paused = false;
            counter.Reset();
            counter.Increment();
            Assert.Equal(1u, counter.ErrorCount);
        }
    }

    /// <summary>
    /// Shares the TestHttpServer passed to the constructor with the other classes of the "server"
    /// collection, whose tests xUnit does not run in parallel.
    /// </summary>
    [Collection("server")]
    public class FileUploaderTests
    {
        private readonly TestHttpServer fServer;

        public FileUploaderTests(TestHttpServer server)
        {
            fServer = server;
        }

        [Theory]
        [InlineData(100, null)]
        [InlineData(101, "The file is too large. The maximum file size is 100 bytes.")]
        public void RefusesFilesAboveTheServersMaximum(int size, string message)
        {
            // The server list points the client at the test server itself.
            fServer.Routes["/rla/getservers.pl"] = r => (200, TestHttpServer.ServerList("\"" + TestHttpServer.Url + "\"", ""));
            string path = Path.Combine(Path.GetTempPath(), "rlacommon-upload.bin");
            // The file holds size zero bytes, either at the 100-byte limit the message names or
            // one byte above it.
            File.WriteAllBytes(path, new byte[size]);
            using (var client = new RLAWebClient("/rla/"))
            using (var form = new Form())
            {
                string error = null;
                ServerResponse response = null;
                Assert.True(client.UpdateServerLists(ref error, ref response));
                var uploader = FileUploader.Create(client, "tok", "sec", "admin.pl", form);

                var shown = new List<string>();
                // The check reports a refusal in a modal message box, which the helper closes and
                // records.
                var (fileName, fileSize) = UiHelper.CloseMessageBoxes(shown, () => uploader.CheckFileAndGetFileInfo(path));

                // An accepted file gives its name without the folder, plus its size. A refused one
                // gives null and -1 after exactly one message box.
                Assert.Equal(message == null ? "rlacommon-upload.bin" : null, fileName);
                Assert.Equal(message == null ? size : -1, fileSize);
                Assert.Equal(message == null ? 0 : 1, shown.Count);
                if (message != null)
                    Assert.Contains(message, shown[0]);
            }
            File.Delete(path);
        }
    }

    /// <summary>
    /// The timer ticks only while a message loop runs, which a modal message box provides, and it
    /// picks out boxes by their form's type name.
    /// </summary>
    internal static class UiHelper
    {
        /// <summary>
        /// Runs action while a timer closes each message box that opens, recording the texts
        /// (caption and message) it found on it.
        /// </summary>
        public static T CloseMessageBoxes<T>(List<string> shown, Func<T> action)
        {
            using (var timer = new Timer { Interval = 200 })
            {
                timer.Tick += (s, e) =>
                {
                    foreach (Form form in Application.OpenForms)
                    {
                        if (form.GetType().Name != "MessageBoxForm")
                            continue;
                        // The caption comes first, then every private string field of the form,
                        // each after a pipe.
                        var text = new StringBuilder(form.Text);
                        foreach (var field in form.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic))
                            if (field.FieldType == typeof(string))
                                text.Append('|').Append(field.GetValue(form));
                        shown.Add(text.ToString());
                        form.Close();
                        // Closing changes Application.OpenForms, so the loop stops after one box;
                        // any further box is closed on a later tick.
                        return;
                    }
                };
                timer.Start();
                return action();
            }
        }
    }
}
