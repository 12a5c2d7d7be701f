/*
 * Drives the profile jobs of ManageProfilesDialog, opened from the logged-in main window, and
 * checks their effect on the server's private _profiles list. Each test instance creates its own
 * temporary folder and writes a settings file there that names a profiles subfolder. It then
 * points XDG_CONFIG_HOME at that folder so local profiles are found in it, and Dispose undoes
 * both. Uploads, deletions and downloads go through the base class's Steps, which answers each
 * modal form that a button handler opens in turn.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Windows.Forms;
using RLACommon;
using Xunit;

namespace AdminTool.Tests
{
    /// <summary>
    /// The profile jobs of ManageProfilesDialog, opened from the main window, against the stand-in.
    /// </summary>
    public class ProfilesTests : ProfilesAndTicketsSession
    {
        /// <summary>
        /// The GUID in "N" form makes the folder unique to each instance, so runs never share
        /// profile files.
        /// </summary>
        private readonly string fDir = Path.Combine(Path.GetTempPath(), "admintool-profiles-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Read before the constructor overrides the variable, so Dispose can put the old value
        /// back.
        /// </summary>
        private readonly string fConfigHome = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");

        public ProfilesTests()
        {
            // ProfileHelper finds the user profiles in the folder that the simulation program's
            // TemplateSettings.xml in ApplicationData names (XDG_CONFIG_HOME under Mono).
            Directory.CreateDirectory(Path.Combine(fDir, "FluidSIM"));
            // This is the folder that the settings file names. WriteProfile puts the local
            // profiles here.
            Directory.CreateDirectory(Path.Combine(fDir, "profiles"));
            // The absolute profiles path is inserted into the user-directory element's path
            // attribute.
            File.WriteAllText(Path.Combine(fDir, "FluidSIM", "TemplateSettings.xml"),
                "<evvivan-options><section type=\"option-values\"><option ident=\"Profiles\"><root><user-directory path=\""
                + Path.Combine(fDir, "profiles") + "\" /></root></option></section></evvivan-options>");
            // Set only after both files exist, so the lookup never sees a half-built folder.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", fDir);
        }

        /// <summary>
        /// The variable is restored before the folder is deleted, and the session is disposed last.
        /// </summary>
        public override void Dispose()
        {
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", fConfigHome);
            Directory.Delete(fDir, true);
            base.Dispose();
        }

        /// <summary>
        /// Opens the dialog through the window's private fManageProfiles handler.
        /// </summary>
        private void ManageProfiles(Action<ManageProfilesDialog> act)
        {
            WithDialog(() => Call(Window, "fManageProfiles"), act);
        }

        /// <summary>
        /// Keeps the display order, so the assertions also check the sorting.
        /// </summary>
        private static string[] Titles(ManageProfilesDialog dialog)
        {
            return List(dialog, "listViewProfiles").Items.Cast<ListViewItem>().Select(i => i.Text).ToArray();
        }

        /// <summary>
        /// Finds the server's profile by its Title field through reflection. It returns null when
        /// there is none and throws if two profiles share the title.
        /// </summary>
        private object ServerProfile(string title)
        {
            return ((IEnumerable)ServerState("_profiles")).Cast<object>().SingleOrDefault(p => (string)Field(p, "Title") == title);
        }

        /// <summary>
        /// A plain (uncompressed) profile in the user profile folder.
        /// </summary>
        private void WriteProfile(string fileName, string title)
        {
            // The title goes into the XML attribute unescaped, so titles passed here must not
            // contain quotes or ampersands.
            File.WriteAllText(Path.Combine(fDir, "profiles", fileName),
                "<evvivan-profile creator=\"Simulation\"><section type=\"properties\" title=\"" + title + "\" /></evvivan-profile>");
        }

        /// <summary>
        /// Uploads through the selection dialog, picking the user profile with this title.
        /// </summary>
        private void Upload(ManageProfilesDialog dialog, string title, params Func<Form, bool>[] moreSteps)
        {
            // Declines any form that is not the selection dialog, which leaves Steps waiting for
            // the next tick.
            Func<Form, bool> choose = form =>
            {
                if (!(form is ProfileSelectionDialog))
                    return false;
                Select(List(form, "listViewProfiles"), title);
                Click(form, "okButton_Click");
                return true;
            };
            // The choice step always comes first. Later steps answer forms that follow it, such as
            // the replace question.
            Steps(() => Click(dialog, "buttonUploadProfile_Click"), new[] { choose }.Concat(moreSteps).ToArray());
        }

        [Fact]
        public void ProfilesAreListedAndRefreshed()
        {
            ManageProfiles(dialog =>
            {
                // Two profiles are seeded. Deleting profile-2 by a direct query bypasses the
                // dialog, so the list only shrinks after Refresh.
                Assert.Equal(new[] { "Beginner", "Exam" }, Titles(dialog));
                string error;
                AssertOk(Window.Query<JsonReply>(new JsonAdminDeleteProfileQuery("profile-2"), out error), error);
                Click(dialog, "buttonRefresh_Click");
                Assert.Equal(new[] { "Beginner" }, Titles(dialog));
            });
            // After the refresh, the window's product data also holds just the one remaining
            // profile.
            Assert.Single(((ProductId)Field(Window, "fProdId")).Profiles);
        }

        [Fact]
        public void UploadSendsTheChosenProfileCompressedWithTheHashOfTheSentBytes()
        {
            // The file is written uncompressed, so the gzip header checked below shows the upload
            // compressed it.
            WriteProfile("lathe.fscpf", "Lathe course");
            ManageProfiles(dialog =>
            {
                Upload(dialog, "Lathe course");
                Assert.Contains("Lathe course", Titles(dialog));
            });
            var stored = ServerProfile("Lathe course");
            Assert.Equal("lathe.fscpf", Field(stored, "FileName"));
            var bytes = (byte[])Field(stored, "Bytes");
            // 0x1f 0x8b are the two gzip magic bytes.
            Assert.Equal(new byte[] { 0x1f, 0x8b }, bytes.Take(2));
            // The expected hash is the lowercase hex SHA-1 of the stored, compressed bytes, not of
            // the file on disk.
            using (var sha1 = SHA1.Create())
                Assert.Equal(BitConverter.ToString(sha1.ComputeHash(bytes)).Replace("-", "").ToLowerInvariant(), Field(stored, "FileHash"));
        }

        /// <summary>
        /// With "Yes" the known title keeps its id profile-2 but takes the new file name. With "No"
        /// the old file stays. The server holds two profiles either way.
        /// </summary>
        [Theory]
        [InlineData("Yes", "exam-2.fscpf")]
        [InlineData("No", "exam.fscpf")]
        public void UploadOfAKnownTitleReplacesThatProfileOnlyAfterConfirmation(string answer, string examFile)
        {
            WriteProfile("exam-2.fscpf", "Exam");
            ManageProfiles(dialog => Upload(dialog, "Exam", Press(answer)));
            var exam = ServerProfile("Exam");
            Assert.Equal("profile-2", Field(exam, "ProfileId"));
            Assert.Equal(examFile, Field(exam, "FileName"));
            Assert.Equal(2, ((IList)ServerState("_profiles")).Count);
        }

        [Theory]
        [InlineData("Beginner", "Yes", false)] // Workshop uses it: the warning comes first
        [InlineData("Beginner", "No", true)]
        [InlineData("Exam", null, false)]      // no group uses it: no warning
        public void DeletingAProfileThatGroupsUseAsksFirst(string title, string answer, bool kept)
        {
            ManageProfiles(dialog =>
            {
                Select(List(dialog, "listViewProfiles"), title);
                // With no answer, Steps gets no steps and asserts that none were taken, so the
                // deletion must run without any prompt.
                Steps(() => Click(dialog, "buttonDeleteProfile_Click"), answer == null ? new Func<Form, bool>[0] : new[] { Press(answer) });
                Assert.Equal(kept, Titles(dialog).Contains(title));
            });
            Assert.Equal(kept, ServerProfile(title) != null);
        }

        [Fact]
        public void DownloadSavesTheProfileToTheChosenFile()
        {
            // The target lies inside the test folder, so Dispose removes it.
            string target = Path.Combine(fDir, "saved.fscpf");
            ManageProfiles(dialog =>
            {
                Select(List(dialog, "listViewProfiles"), "Exam");
                Steps(() => Click(dialog, "buttonDownloadProfile_Click"), SaveAs(target));
            });
            bool valid, compressed;
            // Reading the saved file back must give the title and report it as valid and
            // compressed.
            Assert.Equal("Exam", ProfileHelper.VerifyValidityAndReadProfileTitle(target, out valid, out compressed));
            Assert.True(valid && compressed);
        }

        [Fact]
        public void ProfilesSortByTheClickedColumnAndUploadTimesByTime()
        {
            // Beginner uploaded 1 Jan 2024, Exam 1 Oct 2023: as date texts the order would differ.
            foreach (var (title, time) in new[] { ("Beginner", 1704067200), ("Exam", 1696118400) })
                ServerProfile(title).GetType().GetField("UploadTimeUTC").SetValue(ServerProfile(title), time);
            // After Refresh, the default order puts the earlier upload, Exam, first. Clicking
            // column 2 reverses that. Clicking column 1 gives Beginner, Exam, and a second click
            // on the same column reverses it.
            ManageProfiles(dialog =>
            {
                Click(dialog, "buttonRefresh_Click");
                Assert.Equal(new[] { "Exam", "Beginner" }, Titles(dialog));
                Call(dialog, "listViewProfiles_ColumnClick", null, new ColumnClickEventArgs(2));
                Assert.Equal(new[] { "Beginner", "Exam" }, Titles(dialog));
                Call(dialog, "listViewProfiles_ColumnClick", null, new ColumnClickEventArgs(1));
                Assert.Equal(new[] { "Beginner", "Exam" }, Titles(dialog));
                Call(dialog, "listViewProfiles_ColumnClick", null, new ColumnClickEventArgs(1));
                Assert.Equal(new[] { "Exam", "Beginner" }, Titles(dialog));
            });
        }

        [Theory]
        [InlineData("profile-1", "profile-9", "profile-9")] // groups of the replaced profile take the new one
        [InlineData(null, "profile-9", "profile-1")]        // a profile that replaced none changes no group
        public void GroupsPickUpAReplacedProfile(string oldId, string newId, string workshopProfile)
        {
            // Workshop is seeded with profile-1 and Class-A with no profile. A null old id matches
            // no group.
            Window.Groups.ReplaceProfile(oldId, newId);
            Assert.Equal(workshopProfile, Window.Groups["Workshop"].Data.ProfileId);
            Assert.Null(Window.Groups["Class-A"].Data.ProfileId);
        }
    }
}
