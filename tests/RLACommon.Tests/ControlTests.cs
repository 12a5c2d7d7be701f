using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using RLACommon;
using Xunit;

namespace RLACommon.Tests
{
    public class ControlTests
    {
        [Theory]
        [InlineData(Keys.Control | Keys.Oemplus, 1, 0)]
        [InlineData(Keys.Control | Keys.Add, 1, 0)]
        [InlineData(Keys.Control | Keys.OemMinus, 0, 1)]
        [InlineData(Keys.Control | Keys.Subtract, 0, 1)]
        [InlineData(Keys.Oemplus, 0, 0)]
        public void ChatBoxHandsZoomKeysToTheWindow(Keys keys, int zoomIn, int zoomOut)
        {
            using (var box = new ChatRichTextBox())
            {
                int ins = 0, outs = 0;
                box.ZoomInEvent += (s, e) => ins++;
                box.ZoomOutEvent += (s, e) => outs++;
                var msg = new Message();
                typeof(ChatRichTextBox).GetMethod("ProcessCmdKey", BindingFlags.Instance | BindingFlags.NonPublic)
                    .Invoke(box, new object[] { msg, keys });
                Assert.Equal((zoomIn, zoomOut), (ins, outs));
                Assert.Equal(100f, box.ZoomFactor * 100f, 0);
            }
        }

        [Fact]
        public void PastePlainTextInsertsClipboardText()
        {
            using (var box = new ChatRichTextBox())
            {
                Clipboard.Clear();
                box.PastePlainText();
                Assert.Equal("", box.Text);

                Clipboard.SetText("hello");
                box.PastePlainText();
                Assert.Equal("hello", box.Text);
            }
        }

        [Theory]
        [InlineData("Status {0}: {1}", new object[] { 3, "busy" }, "Status 3: busy")]
        [InlineData("Braces {kept}", new object[0], "Braces {kept}")]
        public void ErrorDialogFormatsTheMessageUnderTheWindowTitle(string format, object[] args, string expected)
        {
            ErrorDialog.WindowTitle = "Admin Tool";
            var shown = new List<string>();
            bool retry = UiHelper.CloseMessageBoxes(shown, () => ErrorDialog.ShowRetryMessage(format, args));
            UiHelper.CloseMessageBoxes(shown, () => { ErrorDialog.ShowWarning(format, args); return 0; });

            Assert.False(retry);
            Assert.Equal(2, shown.Count);
            Assert.All(shown, text => Assert.StartsWith("Admin Tool|", text));
            Assert.All(shown, text => Assert.Contains(expected, text));
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void ActivityIndicatorRunsTheWorkAndOffersDetailsOnFailure(bool succeed)
        {
            var indicator = new ActivityIndicator("Working", dialog =>
            {
                if (succeed)
                    dialog.Invoke((MethodInvoker)(() => dialog.DialogResult = DialogResult.OK));
                else
                    dialog.ServerResponse = new ServerResponse("text/html", "<html>proxy</html>");
            });
            bool detailsShown = false;
            using (indicator)
            using (var timer = new Timer { Interval = 1500 })
            {
                timer.Tick += (s, e) =>
                {
                    detailsShown = indicator.Controls.Find("buttonShowDetails", true)[0].Visible;
                    indicator.Close();
                };
                timer.Start();
                Assert.Equal(succeed ? DialogResult.OK : DialogResult.Cancel, indicator.ShowDialog());
            }
            Assert.Equal(!succeed, detailsShown);
        }

        [Fact]
        public void TraceListenerWritesLogLinesAndLogSavesNextToIt()
        {
            string logFile = Path.Combine(Path.GetTempPath(), "rlacommon-test-" + Guid.NewGuid().ToString("N") + ".log");
            var listener = new RLATraceListener(logFile);
            Trace.Listeners.Add(listener);
            string saved;
            try
            {
                Log.WriteLine("query {0}", 42);
                saved = Log.SaveToFile("raw reply");
            }
            finally
            {
                Trace.Listeners.Remove(listener);
                listener.Dispose();
            }
            Assert.Contains("log: query 42", File.ReadAllText(logFile));
            Assert.Equal(Path.ChangeExtension(logFile, null) + "_1.data", saved);
            Assert.Equal("raw reply", File.ReadAllText(saved));
            File.Delete(logFile);
            File.Delete(saved);
        }
    }
}
