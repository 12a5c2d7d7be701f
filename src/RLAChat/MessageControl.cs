using System;
using System.Windows.Forms;
using RLACommon;


namespace RLAChat
{
	public partial class MessageControl : UserControl
	{
		public event EventHandler CloseButtonClicked;

		/// <summary>
		/// Initializes a new instance of the <see cref="MessageControl"/> class.
		/// </summary>
		public MessageControl()
		{
			InitializeComponent();
			this.CloseButtonVisible = false;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="MessageControl"/> class.
		/// </summary>
		public MessageControl(string sender, string message)
		{
			InitializeComponent();

			// I18N
			ASLang.Translate(this);
			// The time stamp is when the control is created on the client, not when the server
			// received the message.
			this.senderLabel.Text = ASLang.Translate("~From") + " " + sender + ", " + DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToShortTimeString();
			this.messageBox.Text = message;

			// Event handlers
			this.closeButton.Click += new EventHandler(closeButton_Click);
		}

		/// <summary>
		/// Sets or gets the visibility of the close button.
		/// </summary>
		public bool CloseButtonVisible
		{
			get { return this.closeButton.Visible; }
			set { this.closeButton.Visible = value; }
		}

		/// <summary>
		/// Raises close button clicked event.
		/// </summary>
		/// <param name="sender">The event sender object</param>
		/// <param name="e">The event argument object</param>
		private void closeButton_Click(object sender, EventArgs e)
		{
			EventHandler eh = this.CloseButtonClicked;
			if (eh != null)
				eh(this, e);
		}

		private void messageBox_ContentsResized(object sender, ContentsResizedEventArgs e)
		{
			// fit contents
			this.messageBox.Height = e.NewRectangle.Height;
			this.Height = e.NewRectangle.Height + this.senderLabel.Height + 3 * 8;
			this.tableLayoutPanel1.Height = this.Height;
		}
	}
}
