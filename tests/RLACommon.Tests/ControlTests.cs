/*
 * Checks two RLACommon controls. ChatRichTextBox raises zoom events for Ctrl+Plus and Ctrl+Minus
 * without zooming itself. ActivityIndicator, shown modally, runs its work and shows a details
 * button once the work leaves a server response.
 */
using System;
using System.Reflection;
using System.Windows.Forms;
using RLACommon;
using Xunit;

namespace RLACommon.Tests
{
    public class ControlTests
    {
        /// <summary>
        /// Plain plus, without Control, raises neither event.
        /// </summary>
        [Theory]
        [InlineData(Keys.Control | Keys.Oemplus, 1, 0)]
        [InlineData(Keys.Control | Keys.OemMinus, 0, 1)]
        [InlineData(Keys.Oemplus, 0, 0)]
        public void ChatBoxHandsZoomKeysToTheWindow(Keys keys, int zoomIn, int zoomOut)
        {
            using (var box = new ChatRichTextBox())
            {
                int ins = 0, outs = 0;
                box.ZoomInEvent += (s, e) => ins++;
                box.ZoomOutEvent += (s, e) => outs++;
                var msg = new Message();
                // ProcessCmdKey is protected, so it is called by reflection with an empty Message.
                typeof(ChatRichTextBox).GetMethod("ProcessCmdKey", BindingFlags.Instance | BindingFlags.NonPublic)
                    .Invoke(box, new object[] { msg, keys });
                Assert.Equal((zoomIn, zoomOut), (ins, outs));
                // The zoom factor stays at 1, compared in whole percent.
                Assert.Equal(100f, box.ZoomFactor * 100f, 0);
            }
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
                // Ticks only while ShowDialog pumps messages, so after success it never runs. On
                // failure it reads the button's visibility and closes the dialog, which ShowDialog
                // reports as Cancel.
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
    }
}
