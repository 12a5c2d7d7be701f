/*
 * Checks that a help key opens its page through the help viewer. A stub xchm placed first on PATH
 * writes its arguments to a file. The test expects "-c", the key's page number and a .chm in the
 * temp folder, and that .chm must name the page. PATH, MONO_HELP_VIEWER and
 * ASHtmlHelp.HelpLanguage are restored in finally.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using RLACommon;
using Xunit;

namespace RLACommon.Tests
{
    public class HelpTests
    {
        [Theory]
        [InlineData("ENUS", "create-account", 3)]
        [InlineData("FR", "create-account", 3)]
        public void HelpKeyOpensItsPageThroughTheViewer(string lang, string key, int id)
        {
            // tools/chm-viewer is MONO_HELP_VIEWER, as in the README; an xchm first in PATH records its call.
            string root = AppDomain.CurrentDomain.BaseDirectory;
            // Walks up from the output folder to the one holding tools/chm-viewer.
            while (!File.Exists(Path.Combine(root, "tools", "chm-viewer")))
                root = Path.GetDirectoryName(root);
            string dir = Path.Combine(Path.GetTempPath(), "helptest-" + Guid.NewGuid().ToString("N"));
            string record = Path.Combine(dir, "args");
            Directory.CreateDirectory(dir);
            // Writes a .tmp file and then renames it, so the wait below never reads half-written
            // arguments.
            File.WriteAllText(Path.Combine(dir, "xchm"), "#!/bin/sh\necho \"$@\" > " + record + ".tmp && mv " + record + ".tmp " + record + "\n");
            Process.Start("chmod", "+x " + Path.Combine(dir, "xchm")).WaitForExit();
            string oldPath = Environment.GetEnvironmentVariable("PATH");
            string oldViewer = Environment.GetEnvironmentVariable("MONO_HELP_VIEWER");
            // Uses the Unix separator, so the stub comes before any other xchm.
            Environment.SetEnvironmentVariable("PATH", dir + ":" + oldPath);
            Environment.SetEnvironmentVariable("MONO_HELP_VIEWER", Path.Combine(root, "tools", "chm-viewer"));
            ASHtmlHelp.HelpLanguage = lang;
            try
            {
                Assert.True(ASHtmlHelp.OpenHelp(null, key, true));
                // Waits up to 100 times 100 ms, which is ten seconds.
                for (int i = 0; i < 100 && !File.Exists(record); i++)
                    Thread.Sleep(100);
                string chm = Path.Combine(Path.GetTempPath(), "LicenseManager" + lang + ".chm");
                Assert.Equal("-c " + id + " " + chm, File.ReadAllText(record).Trim());
                // Latin-1 maps each byte to one char, so the binary file can be searched as text.
                Assert.Contains("/fs_" + id + ".htm", File.ReadAllText(chm, Encoding.GetEncoding("iso-8859-1")));
            }
            finally
            {
                ASHtmlHelp.HelpLanguage = null;
                Environment.SetEnvironmentVariable("PATH", oldPath);
                Environment.SetEnvironmentVariable("MONO_HELP_VIEWER", oldViewer);
                Directory.Delete(dir, true);
            }
        }
    }
}
