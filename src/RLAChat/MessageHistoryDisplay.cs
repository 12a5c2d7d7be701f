using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Windows.Forms;
using RLACommon;

namespace RLAChat
{
	public sealed partial class MessageHistoryDisplay : Form
	{
		#region Constructors

		public MessageHistoryDisplay()
		{
			InitializeComponent();
			ASLang.Translate(this);
		}

		#endregion

		#region Internal Interface

		public void AddMessage(string senderName, string richText)
		{
			// The formatted string is built but not used.
			string msg = String.Format(ASLang.Translate("~_From_0_n_1_n_n"), senderName, richText);
			MessageControl mControl = new MessageControl(senderName, richText);
			mControl.Margin = new Padding(0);
			mControl.BorderStyle = BorderStyle.None;
			mControl.CloseButtonClicked += new EventHandler(msgBox_CloseButtonClicked);
			// Add message.
			this.messagesPanel.Controls.Add(mControl);
			// Adjust width
			mControl.Width = this.messagesPanel.ClientSize.Width;

			// Scroll panel down to show new control
			NativeMethods.SendMessage(this.messagesPanel.Handle, Globals.WM_VSCROLL, (IntPtr)Globals.SB_BOTTOM, IntPtr.Zero);
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// Occurs when one of the messages panels close button is clicked.
		/// </summary>
		private void msgBox_CloseButtonClicked(object sender, EventArgs e)
		{
			// Remove MessageBox from panel
			this.messagesPanel.Controls.Remove((MessageControl)sender);
			((MessageControl)sender).Dispose();
		}

		#region Overrides

		/// <summary>
		/// Releases the unmanaged resources used by the <see cref="System.ComponentModel.Component"/> and optionally releases the managed resources.
		/// </summary>
		/// <param name="disposing"><para>
		/// <strong>true</strong>: release both managed and unmanaged resources.
		/// </para><para>
		/// <strong>false</strong>: release only unmanaged resources.
		/// </para></param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
				this.components.Dispose();
			base.Dispose(disposing);
		}
		#endregion

		/// <summary>
		/// Occurs before the form is shown.
		/// </summary>
		/// <param name="sender">The event sender object</param>
		/// <param name="e">The event argument object</param>
		private void MessageHistoryDisplay_Load(object sender, EventArgs e)
		{
		}

		void MessageHistoryDisplay_FormClosing(object sender, FormClosingEventArgs e)
		{
			// Closing the owner or shutting down Windows really closes the form. Only a user close
			// hides it, keeping the message history.
			if (e.CloseReason != CloseReason.UserClosing)
			{
				e.Cancel = false;
			}
			else
			{
				// Hide the window instead of closing it when the user closes it
				e.Cancel = true;
				this.Hide();
			}
		}

		/// <summary>
		/// Occurs when panel area changed.
		/// </summary>
		/// <param name="sender">The event sender object</param>
		/// <param name="e">The event argument object</param>
		private void messagesPanel_Resize(object sender, EventArgs e)
		{
			this.messagesPanel.SuspendLayout();
			foreach (Control c in messagesPanel.Controls)
				c.Width = messagesPanel.ClientSize.Width - 1;

			this.messagesPanel.ResumeLayout();
		}

		#endregion
	}
}
