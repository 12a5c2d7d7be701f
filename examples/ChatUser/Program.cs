using System;
using System.Net;
using System.Windows.Forms;
using RLAChat;
using RLACommon;

namespace ChatUser
{
	/// <summary>
	/// The caller's part of the user side of the chat (isAdmin false): a user's program that gets
	/// the server list, starts polling, opens the chat with the admin and shows the admin's notices
	/// and online state. The session is the stand-in's seeded chat session of Ben Becker
	/// (stubs/RlaServer/data.json).
	/// </summary>
	static class Program
	{
		const string USER_GUID = "11111111-aaaa-4000-8000-000000000001";
		const string USER_NAME = "Ben Becker";
		const string TOKEN = "user-token-ben";
		const string SECRET = "user-secret-ben";

		[STAThread]
		static void Main()
		{
			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);
			ServicePointManager.Expect100Continue = false;

			var webClient = new RLAWebClient("/rla/");
			string error = null;
			ServerResponse invalidResponse = null;
			if (!webClient.UpdateServerLists(ref error, ref invalidResponse))
			{
				MessageBox.Show(error, "ChatUser");
				return;
			}

			// The user's program window owns the chat window; closing it ends the program.
			var mainWindow = new Form { Text = "ChatUser - " + USER_NAME, Width = 300, Height = 120 };
			ChatWindow chatWindow = null;
			mainWindow.Shown += delegate
			{
				chatWindow = new ChatWindow(mainWindow, mainWindow.Icon, webClient, USER_GUID, USER_NAME, false);
				// The admin's notices go into the notice history, his online state into the chat window's title.
				var notices = new MessageHistoryDisplay { Icon = mainWindow.Icon };
				string title = chatWindow.Text;
				chatWindow.MessageMonitor.AdminMessagesArrived += (s, e) =>
				{
					foreach (TextMessage message in e.Messages)
						notices.AddMessage(message.SenderName, message.Text);
					notices.Show(mainWindow);
				};
				chatWindow.MessageMonitor.AdminStatusChanged += (s, e) =>
					chatWindow.Text = title + " - " + ASLang.Translate("~ChatTitleAdmin") + ": " + ASLang.Translate(e.IsOnline ? "~Online" : "~Offline");
				chatWindow.StartMonitoring(TOKEN, SECRET);
				chatWindow.OpenChat(null, null, TOKEN, SECRET, true, null);
			};
			mainWindow.FormClosed += delegate
			{
				chatWindow.StopMonitoring();
				chatWindow.Dispose();
			};
			Application.Run(mainWindow);
		}
	}
}
