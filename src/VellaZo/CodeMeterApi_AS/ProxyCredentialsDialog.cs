/*
 * Gives the host program two static settings for the proxy-credentials dialog, its texts and the
 * window that owns it, and defines the dialog itself: a fixed modal form with a user name box, a
 * masked password box and a remember box, whose answers are read through three properties after
 * ShowDialog returns. GatewayHttp builds a fresh dialog from proxyDialogTexts each time a proxy
 * asks for credentials, so text changes take effect at the next request.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace CodeMeterApi_AS
{
    public static partial class CodeMeterWrapper
    {
        /// <summary>
        /// Texts of the proxy-credentials dialog; the host program sets them in its language.
        /// </summary>
        public class ProxyDialogTexts
        {
            /// <summary>
            /// English defaults, used unless the host program replaces the object or overwrites its
            /// fields.
            /// </summary>
            public string DialogTitle = "Proxy credentials";
            public string Message = "Please enter your proxy credentials.";
            public string LabelUserName = "User name";
            public string LabelPassword = "Password";
            public string RememberCredentials = "Remember credentials";
            public string ButtonOK = "OK";
            public string ButtonCancel = "Cancel";
        }

        /// <summary>
        /// A null here makes the dialog constructor throw when it reads the texts.
        /// </summary>
        public static ProxyDialogTexts proxyDialogTexts = new ProxyDialogTexts();

        /// <summary>
        /// Owner of the proxy-credentials dialog.
        /// </summary>
        public static IWin32Window proxyDialogParentWindow;
    }

    /// <summary>
    /// Asks for the user name and password a proxy server requires.
    /// </summary>
    internal class ProxyCredentialsDialog : Form
    {
        private readonly TextBox userNameBox = new TextBox();
        private readonly TextBox passwordBox = new TextBox();
        private readonly CheckBox rememberBox = new CheckBox();

        public ProxyCredentialsDialog(CodeMeterWrapper.ProxyDialogTexts texts)
        {
            // Positions and sizes are fixed pixels laid out for the 344 by 175 client area set
            // below.
            Label message = new Label { Text = texts.Message, Location = new Point(12, 12), Size = new Size(320, 34) };
            Label userNameLabel = new Label { Text = texts.LabelUserName, Location = new Point(12, 52), Size = new Size(100, 20) };
            Label passwordLabel = new Label { Text = texts.LabelPassword, Location = new Point(12, 82), Size = new Size(100, 20) };
            userNameBox.SetBounds(118, 50, 214, 20);
            passwordBox.SetBounds(118, 80, 214, 20);
            passwordBox.UseSystemPasswordChar = true;
            rememberBox.Text = texts.RememberCredentials;
            rememberBox.SetBounds(118, 108, 214, 22);
            // A button with a DialogResult closes the modal dialog with that result when clicked,
            // so no click handlers are needed; GatewayHttp treats anything but OK as a refusal.
            Button okButton = new Button { Text = texts.ButtonOK, DialogResult = DialogResult.OK, Location = new Point(176, 140) };
            Button cancelButton = new Button { Text = texts.ButtonCancel, DialogResult = DialogResult.Cancel, Location = new Point(257, 140) };

            Text = texts.DialogTitle;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;
            MaximizeBox = false;
            ShowInTaskbar = false;
            ClientSize = new Size(344, 175);
            // Enter presses OK and Escape presses Cancel.
            AcceptButton = okButton;
            CancelButton = cancelButton;
            Controls.AddRange(new Control[] { message, userNameLabel, userNameBox, passwordLabel, passwordBox, rememberBox, okButton, cancelButton });
        }

        /// <summary>
        /// Read by GatewayHttp after ShowDialog and before the dialog is disposed; the text is
        /// taken as typed, an empty one included.
        /// </summary>
        public string UserName
        {
            get { return userNameBox.Text; }
        }

        public string Password
        {
            get { return passwordBox.Text; }
        }

        public bool Remember
        {
            get { return rememberBox.Checked; }
        }
    }
}
