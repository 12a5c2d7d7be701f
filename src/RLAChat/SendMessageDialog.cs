/*
 * Lets the user write a message for the users whose GUIDs, together with the token, secret and web
 * client, are handed to the constructor. The OK button is enabled only while the trimmed text is
 * non-empty. Pressing it sends the text to sendmessage.pl and closes the dialog with OK only once
 * a reply arrives. Both help paths open the same help topic.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Drawing;
using RLACommon;

namespace RLAChat
{
	public sealed partial class SendMessageDialog : System.Windows.Forms.Form
	{
		public SendMessageDialog(string senderName, Icon icon, List<string> guids, string token, string secret, RLAWebClient webClient)
		{
			InitializeComponent();
			this.Icon = icon;
			ASLang.Translate(this);

			fGuids = guids;
			fRlaWebCl = webClient;
			fToken = token;
			fSecret = secret;
			fSenderName = senderName;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
				this.components.Dispose();
			base.Dispose(disposing);
		}

		private void okButton_Click(object sender, EventArgs e)
		{
			// The trimmed text is sent, so surrounding spaces and line breaks never reach the
			// server.
			JsonSendMessageToUsersQuery q = new JsonSendMessageToUsersQuery(this.fGuids, this.fSenderName, this.editor.Text.Trim());

			string error = null;
			bool retry;
			JsonReply reply;
			// Retries only while the user chooses retry. If the user declines, the dialog stays
			// open with the text, so only a sent message closes it with OK.
			do
			{
				reply = this.fRlaWebCl.QueryServer<JsonReply>(this, q, SRV_SENDMESSAGE_FUNC, this.fToken, this.fSecret, null, true, ref error);
				retry = false;
				// A null reply counts as failure, and the error filled in by QueryServer is shown
				// in the retry prompt.
				if (reply == null)
					retry = ErrorDialog.ShowRetryMessage(ASLang.Translate("~The_message_could_not_be_sent_n_n_0_"), error);
			} while (retry);

			if (reply != null)
				this.DialogResult = System.Windows.Forms.DialogResult.OK;
		}

		private void message_TextChanged(object sender, EventArgs e)
		{
			// Text of only spaces, such as "   ", trims to length 0 and keeps OK disabled.
			this.okButton.Enabled = this.editor.Text.Trim().Length > 0;
		}

		private void SendMessageDialog_HelpButtonClicked(object sender, CancelEventArgs e)
		{
			// Cancelling stops the form from entering the question-mark help mode, so the help
			// opens directly instead.
			e.Cancel = true;
			ASHtmlHelp.OpenHelp(this, "message", true);
		}

		private void SendMessageDialog_HelpRequested(object sender, System.Windows.Forms.HelpEventArgs hlpevent)
		{
			ASHtmlHelp.OpenHelp(this, "message", true);
		}
		#region Private data

		private const string SRV_SENDMESSAGE_FUNC	= "sendmessage.pl";

		private List<string>	fGuids;
		private RLAWebClient	fRlaWebCl;
		private string			fSenderName;
		private string			fToken;
		private string			fSecret;

		#endregion
	}
}
