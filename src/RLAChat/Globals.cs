/*
 * Holds shared Win32 scroll constants, the chat registry key path and one settings instance.
 */
namespace RLAChat
{
	static class Globals
	{
		public const int	WM_VSCROLL = 0x0115,
							SB_BOTTOM = 7;

		public const string RLA_CHAT_REGKEY = "Software\\Zallevia Didactic\\RLA6\\Chat";

		public static RegistrySettings Settings = new RegistrySettings();
	}
}
