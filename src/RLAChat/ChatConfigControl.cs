using System.Windows.Forms;
using RLACommon;

namespace RLAChat
{
	/// <summary>
	/// The chat options of the configuration dialog. The boxes show the stored settings;
	/// ApplySettings writes them back and saves them.
	/// </summary>
	public partial class ChatConfigControl : UserControl
	{
		/// <summary>
		/// The chat window whose conversations are moved between tabs and separate windows when
		/// that option changes; may be null.
		/// </summary>
		public ChatWindow MainChatWindow { get; set; }

		public ChatConfigControl()
		{
			InitializeComponent();
			ASLang.Translate(this);

			Globals.Settings.Load();
			soundOnChatMsgCheckBox.Checked = Globals.Settings.SoundOnChatMsg;
			soundOnConversationCheckBox.Checked = Globals.Settings.SoundOnConversation;
			bringToForegroundCheckBox.Checked = Globals.Settings.BringToForeground;
			windowedConversationsCheckBox.Checked = Globals.Settings.WindowedConversations;
		}

		public void ApplySettings()
		{
			bool wasWindowed = Globals.Settings.WindowedConversations;
			Globals.Settings.SoundOnChatMsg = soundOnChatMsgCheckBox.Checked;
			Globals.Settings.SoundOnConversation = soundOnConversationCheckBox.Checked;
			Globals.Settings.BringToForeground = bringToForegroundCheckBox.Checked;
			// The new value is set first: both switches read it.
			Globals.Settings.WindowedConversations = windowedConversationsCheckBox.Checked;

			if (MainChatWindow != null && wasWindowed != Globals.Settings.WindowedConversations)
			{
				if (Globals.Settings.WindowedConversations)
					MainChatWindow.SplitTabsIntoWindows();
				else
					MainChatWindow.TabifySplitWindows();
			}
			Globals.Settings.Save();
		}
	}
}
