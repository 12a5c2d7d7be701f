using Microsoft.Win32;
using RLACommon;

namespace RLAChat
{
	/// <summary>
	/// Manage the registry settings for the chat client.
	/// </summary>
	internal sealed class RegistrySettings : RegistrySettingsBase
	{
		/// <summary>
		/// Whether to play a sound upon chat message.
		/// </summary>
		public bool SoundOnChatMsg
		{
			// The defaults set in the constructor apply until the base class loads stored values.
			get;
			set;
		}

		/// <summary>
		/// Whether to play a sound upon conversation message.
		/// </summary>
		public bool SoundOnConversation
		{
			get;
			set;
		}

		/// <summary>
		/// Whether the app should come to foreground when receiving a message.
		/// </summary>
		public bool BringToForeground
		{
			get;
			set;
		}

		/// <summary>
		/// Whether direct conversations are open in new windows.
		/// </summary>
		public bool WindowedConversations
		{
			get;
			set;
		}

		/// <summary>
		/// Zoom level for the message text.
		/// </summary>
		public int TextZoomLevel
		{
			get;
			set;
		}

		public RegistrySettings() : base(@"HKEY_CURRENT_USER\" + Globals.RLA_CHAT_REGKEY)
		{
			this.SoundOnChatMsg = true;
			this.SoundOnConversation = true;
			this.BringToForeground = true;
			this.WindowedConversations = false;
			// Zero means no stored zoom adjustment.
			this.TextZoomLevel = 0;
		}
	}
}
