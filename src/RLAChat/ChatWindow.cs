/*
 * Hosts the chat conversations: each conversation is a ChatControl kept in a tab page's Tag, keyed
 * by the target GUID or "admin", and can also be shown in its own SplitChatWindow, which
 * fChatWindows tracks. Incoming messages from MessageMonitor are routed to the matching tab, which
 * is opened on demand, and then sounds and window flashing follow the user settings. The polling
 * interval switches between the active and inactive values from RLAWebClient as windows are shown,
 * hidden or closed. A shared zoom level drives every tab's text boxes and is saved to settings,
 * and file attachments become numbered links that download behind a modal progress dialog.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Media;
using System.Windows.Forms;
using System.Net;
using RLACommon;
using System.IO;

namespace RLAChat
{
	public sealed partial class ChatWindow : Form
	{
		/// <summary>
		/// Optional lookup from a GUID to a display name; when it is null, the callers below skip
		/// it and keep whatever name they already have.
		/// </summary>
		public delegate string GetUsernameForGuid_Type(string guid);
		public GetUsernameForGuid_Type GetUsernameForGuid;

		#region Properties and internal classes

		public MessageMonitor MessageMonitor { get { return fMsgMonitor; } }

		/// <summary>
		/// The setter copies the new name into every open ChatControl, so conversations that are
		/// already open pick up a rename too.
		/// </summary>
		public string SenderName
		{
			get { return fSenderName; }
			set
			{
				fSenderName = value;
				foreach (TabPage page in tabControl.TabPages)
				{
					ChatControl chatControl = (ChatControl)page.Tag;
					chatControl.SenderName = value;
				}
			}
		}

		#region ZoomLevel

		/// <summary>
		/// The zoom factor is DEFAULT_ZOOM_FACTOR + TEXT_ZOOM_STEP * level, so level -4 gives 0.8,
		/// level 0 gives 1.4 and level 12 gives 3.2.
		/// </summary>
		private const float TEXT_ZOOM_STEP = 0.15f;
		private const int MIN_ZOOM_LEVEL = -4;
		private const int MAX_ZOOM_LEVEL = 12;
		private const float DEFAULT_ZOOM_FACTOR = 1.4f;

		public int ZoomLevel
		{
			get
			{
				return fZoomLevel;
			}
			// Every change is written to the settings and saved at once, so the level survives a
			// restart.
			private set
			{
				fZoomLevel = value;
				Globals.Settings.TextZoomLevel = value;
				Globals.Settings.Save();
			}
		}
		public int MaxZoomLevel { get { return MAX_ZOOM_LEVEL; } }
		public int MinZoomLevel { get { return MIN_ZOOM_LEVEL; } }
		private int fZoomLevel;

		#endregion

		#endregion

		#region Fields

		readonly IWin32Window fOwner;
		readonly RLAWebClient fWebCl;
		readonly MessageMonitor fMsgMonitor;
		readonly SoundPlayer fSoundNewChatMsg = new SoundPlayer(Properties.Resources.new_chat_message);
		readonly SoundPlayer fSoundNewChatConv = new SoundPlayer(Properties.Resources.new_chat_conversation);
		readonly string fSenderGuid;
		string fSenderName;
		readonly bool fIsAdmin;

		/// <summary>
		/// Links are numbered in order across all conversations; the next number is taken from the
		/// last entry.
		/// </summary>
		List<AttachmentLink> fAttachments = new List<AttachmentLink>();
		/// <summary>
		/// Maps each conversation to its separate window; a conversation without an entry is shown
		/// only in its tab.
		/// </summary>
		Dictionary<ChatControl, SplitChatWindow> fChatWindows = new Dictionary<ChatControl, SplitChatWindow>();

		#endregion

		#region Constructor

		public ChatWindow(IWin32Window owner, Icon icon, RLAWebClient rlaWebCl,
				string senderGuid, string senderName, bool isAdmin)
		{
			InitializeComponent();
			ASLang.Translate(this);

			// Settings must be loaded before the zoom level and the other options are read below.
			Globals.Settings.Load();

			fOwner = owner;
			fWebCl = rlaWebCl;
			fSenderGuid = senderGuid;
			// Assigning the property rather than the field also walks the tab pages, which are
			// still empty at this point.
			SenderName = senderName;
			fIsAdmin = isAdmin;
			Icon = icon;

			// Clamps a stored level to the allowed range, for example a saved 20 becomes 12 and a
			// saved -9 becomes -4.
			if (Globals.Settings.TextZoomLevel > MAX_ZOOM_LEVEL)
				fZoomLevel = MAX_ZOOM_LEVEL;
			else if (Globals.Settings.TextZoomLevel < MIN_ZOOM_LEVEL)
				fZoomLevel = MIN_ZOOM_LEVEL;
			else
				fZoomLevel = Globals.Settings.TextZoomLevel;
			fUpdateZoomLevel();
			fUpdateZoomMenuItems();

			fMsgMonitor = new MessageMonitor(rlaWebCl, this);
			fMsgMonitor.ChatMessagesArrived += fMsgMonitor_ChatMessagesArrived;

			// Reading Handle creates the native window now, even though the form has not been
			// shown yet.
			IntPtr h = Handle;
		}

		#endregion

		#region Behaviours

		/// <summary>
		/// Starts polling with the inactive interval; OpenChat and fEnsureVisible switch it to the
		/// active one later.
		/// </summary>
		public void StartMonitoring(string token, string secret)
		{
			RLAWebClient.TimeValues times = fWebCl.GetTimeValues();
			fMsgMonitor.Initialize(token, secret, times.InactiveChat);
			fMsgMonitor.Start();
		}

		public void StopMonitoring()
		{
			fMsgMonitor.StopMonitoring();
		}

		public void OpenChat(string targetGuid, string targetName,
			string token, string secret,
			bool showWindow, string fileToUpload)
		{
			// A null target GUID is stored under the key "admin", and
			// fMsgMonitor_ChatMessagesArrived looks tabs up with the same rule.
			string mapKey = targetGuid ?? "admin";

			// When a tab already exists, the method only selects it, shows it as requested and
			// uploads the file, then returns without creating anything.
			if (tabControl.TabPages.ContainsKey(mapKey))
			{
				tabControl.SelectTab(tabControl.TabPages[mapKey]);
				ChatControl chatControl = (ChatControl)tabControl.SelectedTab.Tag;
				if (showWindow)
				{
					if (Globals.Settings.WindowedConversations)
					{
						if (!fChatWindows.ContainsKey(chatControl))
							fCreateSplitChatWindow(tabControl.SelectedTab.Text, chatControl);
						fChatWindows[chatControl].EnsureVisible();
					}
					else
						fEnsureVisible();
				}
				if (!string.IsNullOrEmpty(fileToUpload))
				{
					chatControl.UploadFile(fileToUpload);
				}

				return;
			}

			// Name fallback order: the given name, then the GUID lookup, then a translated
			// "unknown user" text, which is only used for admins.
			if (string.IsNullOrEmpty(targetName) && GetUsernameForGuid != null)
				targetName = GetUsernameForGuid(targetGuid);
			if (string.IsNullOrEmpty(targetName) && fIsAdmin)
				targetName = ASLang.Translate("~_Unknown_user_");

			// Opening a conversation re-initializes the monitor with the active interval and sets
			// that interval explicitly before starting it.
			RLAWebClient.TimeValues times = fWebCl.GetTimeValues();
			fMsgMonitor.Initialize(token, secret, times.ActiveChat);
			fMsgMonitor.ChangeInterval(times.ActiveChat);
			fMsgMonitor.Start();

			string tabText;
			// Non-admin users see a fixed admin title on the tab, while admins see the target's
			// name.
			if (!fIsAdmin)
				tabText = ASLang.Translate("~ChatTitleAdmin");
			else
				tabText = targetName;

			tabControl.TabPages.Add(mapKey, tabText);
			TabPage newTabPage = tabControl.TabPages[mapKey];
			newTabPage.UseVisualStyleBackColor = true;
			// Sets both margin and padding of the page to zero so the chat control fills the whole
			// tab.
			Padding margin = newTabPage.Margin;
			margin.All = 0;
			newTabPage.Margin = margin;
			newTabPage.Padding = margin;

			ChatControl newChatControl = new ChatControl(fWebCl, this, targetGuid, targetName,
					fSenderGuid, SenderName, fIsAdmin);
			newChatControl.Token = token;
			newChatControl.Secret = secret;
			newChatControl.Dock = DockStyle.Fill;
			// Ctrl-zoom gestures in either text box go through ZoomIn or ZoomOut, so all tabs and
			// the menus stay in sync.
			newChatControl.chatOutput.ZoomInEvent += chat_ZoomInEvent;
			newChatControl.chatOutput.ZoomOutEvent += chat_ZoomOutEvent;
			newChatControl.chatEditor.ZoomInEvent += chat_ZoomInEvent;
			newChatControl.chatEditor.ZoomOutEvent += chat_ZoomOutEvent;
			fUpdateZoomLevel(newChatControl);
			newTabPage.Controls.Add(newChatControl);
			newTabPage.Tag = newChatControl;

			tabControl.SelectTab(newTabPage);

			// In windowed mode, every new conversation gets its own window right away, whether or
			// not it is shown.
			if (Globals.Settings.WindowedConversations)
				fCreateSplitChatWindow(tabControl.SelectedTab.Text, newChatControl);

			if (showWindow)
			{
				if (Globals.Settings.WindowedConversations)
					fChatWindows[newChatControl].EnsureVisible();
				else
					fEnsureVisible();
			}
			if (!string.IsNullOrEmpty(fileToUpload))
				((ChatControl)tabControl.SelectedTab.Tag).UploadFile(fileToUpload);
		}

		/// <summary>
		/// Closes every split window and puts each chat control back into its tab page if the
		/// window had taken it out.
		/// </summary>
		public void TabifySplitWindows()
		{
			// Taken before the loop, because the loop empties fChatWindows; the tab window is
			// shown only if split windows existed.
			bool splitWinVisible = fChatWindows.Count > 0;
			foreach (TabPage page in tabControl.TabPages)
			{
				ChatControl chatControl = (ChatControl)page.Tag;
				SplitChatWindow splitWin;
				if (fChatWindows.TryGetValue(chatControl, out splitWin))
				{
					splitWin.Close();
					// Mono ignores Close() while a modal dialog (Preferences) runs; Dispose removes the window there too.
					splitWin.Dispose();
					fChatWindows.Remove(chatControl);
				}
				if (!page.Contains(chatControl))
					page.Controls.Add(chatControl);
			}
			if (splitWinVisible)
				fEnsureVisible();
		}

		/// <summary>
		/// Creates windows only while this form is visible, so calling it on a hidden form just
		/// keeps it hidden with no new windows.
		/// </summary>
		public void SplitTabsIntoWindows()
		{
			foreach (TabPage page in tabControl.TabPages)
			{
				ChatControl chatControl = (ChatControl)page.Tag;
				if (!fChatWindows.ContainsKey(chatControl))
				{
					if (Visible)
						fCreateSplitChatWindow(page.Text, chatControl).EnsureVisible();
				}
			}
			Hide();
		}

		#region Text zoom

		/// <summary>
		/// Returns true when the maximum is reached; a call at the limit changes nothing and
		/// returns true.
		/// </summary>
		public bool ZoomIn()
		{
			if (ZoomLevel >= MAX_ZOOM_LEVEL)
				return true;

			ZoomLevel += 1;
			fUpdateZoomLevel();

			bool limitReached = ZoomLevel >= MAX_ZOOM_LEVEL;
			fUpdateZoomMenuItems();
			// Split windows have their own zoom menus, so they are refreshed together with this
			// form's menu.
			foreach (SplitChatWindow splitWin in fChatWindows.Values)
				splitWin.UpdateZoomMenuItems();

			return limitReached;
		}

		public bool ZoomOut()
		{
			if (ZoomLevel <= MIN_ZOOM_LEVEL)
				return true;

			ZoomLevel -= 1;
			fUpdateZoomLevel();

			bool limitReached = ZoomLevel <= MIN_ZOOM_LEVEL;
			fUpdateZoomMenuItems();
			foreach (SplitChatWindow splitWin in fChatWindows.Values)
				splitWin.UpdateZoomMenuItems();

			return limitReached;
		}

		/// <summary>
		/// Level 0 yields the default factor of 1.4, and the level is saved like any other zoom
		/// step.
		/// </summary>
		public void ZoomDefault()
		{
			ZoomLevel = 0;
			fUpdateZoomLevel();

			fUpdateZoomMenuItems();
			foreach (SplitChatWindow splitWin in fChatWindows.Values)
				splitWin.UpdateZoomMenuItems();
		}

		#endregion

		#region Dispose

		/// <summary>
		/// Also disposes a download client that is still set and every split window, along with the
		/// monitor and sound players.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (fMsgMonitor != null) fMsgMonitor.Dispose();

				if (fSoundNewChatMsg != null) fSoundNewChatMsg.Dispose();
				if (fSoundNewChatConv != null) fSoundNewChatConv.Dispose();

				if (fDownloadWebCl != null) fDownloadWebCl.Dispose();

				if (components != null) components.Dispose();

				foreach (var chatWin in fChatWindows.Values)
					if (chatWin != null) chatWin.Dispose();
			}
			base.Dispose(disposing);
		}

		#endregion

		#region Help

		internal static void OpenHelp(Control control)
		{
			ASHtmlHelp.OpenHelp(control, "chat", true);
		}

		#endregion

		#endregion

		#region File download

		internal class AttachmentLink
		{
			public FileAttachment File { get; set; }
			public string Link { get; set; }
			public uint LinkNumber { get; set; }
		}

		/// <summary>
		/// Only links that were registered by fMsgMonitor_ChatMessagesArrived resolve; unknown link
		/// text is ignored.
		/// </summary>
		internal void DownloadFileAttachment(string linkText)
		{
			AttachmentLink attLink = fAttachments.Find(i => i.Link == linkText);
			if (attLink == null) return;
			FileAttachment att = attLink.File;

			// Trailing slashes are trimmed from the server so that exactly one separator comes
			// before getfile.pl.
			Uri url = new Uri(att.Server.TrimEnd('/') + "/getfile.pl?fileid=" +
				att.ID + "&filename=\"" + att.Name + "\"");

			// Ask where to save the file
			string saveFileName = null;
			using (var sfd = new SaveFileDialog())
			{
				sfd.AddExtension = false;
				sfd.FileName = att.Name;
				if (sfd.ShowDialog(this) == DialogResult.OK)
					saveFileName = sfd.FileName;
			}
			// Cancelling the save dialog ends the method before any download starts.
			if (saveFileName == null) return;

			// Start download
			bool success = fDownloadFile(url, saveFileName);
			if (success)
			{
				// Remember the last location
				string error = null;
				RegistryIO.Write("HKEY_CURRENT_USER\\" + Globals.RLA_CHAT_REGKEY,
					"FileDownload", "", ref error);
				RegistryIO.Write("HKEY_CURRENT_USER\\" + Globals.RLA_CHAT_REGKEY,
					"FileDownload", saveFileName, ref error);
			}
			else
			{
				// Download not complete --> remove incomplete file
				try { File.Delete(saveFileName); }
				catch { }
			}
		}

		#endregion

		#region private methods

		#region Text zoom

		/// <summary>
		/// Output and editor always get the same factor, computed from the shared level.
		/// </summary>
		void fUpdateZoomLevel(ChatControl chatControl)
		{
			chatControl.chatOutput.ZoomFactor = chatControl.chatEditor.ZoomFactor =
				DEFAULT_ZOOM_FACTOR + TEXT_ZOOM_STEP * ZoomLevel;
		}

		void fUpdateZoomLevel()
		{
			foreach (TabPage page in tabControl.TabPages)
				fUpdateZoomLevel((ChatControl)page.Tag);
		}

		void fUpdateZoomMenuItems()
		{
			// The buttons are disabled at the limits, so the menus cannot step past the range.
			zoomInMenuItem.Enabled = ZoomLevel < MAX_ZOOM_LEVEL;
			zoomOutMenuItem.Enabled = ZoomLevel > MIN_ZOOM_LEVEL;
		}

		#endregion

		void fSetSplitChatWindowTargetName(SplitChatWindow w, string targetName)
		{
			// Shows the target name followed by this form's title in parentheses.
			w.Text = $"{targetName} ({Text})";
		}

		private SplitChatWindow fCreateSplitChatWindow(string targetName, ChatControl chatControl)
		{
			var chatWin = new SplitChatWindow(this, chatControl);
			fChatWindows.Add(chatControl, chatWin);
			fSetSplitChatWindowTargetName(chatWin, targetName);
			chatWin.Icon = Icon;
			// When the window closes, its entry is dropped and the poll interval goes back to the
			// inactive value if no window is left or windowed mode is on.
			chatWin.FormClosed += delegate
			{
				fChatWindows.Remove(chatControl);
				if (fChatWindows.Count == 0 || Globals.Settings.WindowedConversations)
					fChangeMsgMonitorInterval(false);
			};

			return chatWin;
		}

		void fEnsureVisible()
		{
			// Does nothing when there are no tabs or when conversations are shown as separate
			// windows.
			if (tabControl.TabCount == 0 || Globals.Settings.WindowedConversations) return;

			if (!Visible)
			{
				if (fOwner != null)
					Show(fOwner);
				else
					Show();
			}
			if (WindowState == FormWindowState.Minimized)
				WindowState = FormWindowState.Normal;

			BringToFront();
			NativeMethods.SetForegroundWindow(Handle);

			// Showing the tab window counts as an active chat, so polling switches to the faster
			// interval.
			fChangeMsgMonitorInterval(true);
		}

		WebClient fDownloadWebCl;
		DateTime fDownloadStartTime;
		DateTime fDownloadLastUpdateTime;
		bool fDownloadFile(Uri uri, string filePath)
		{
			WebClient webCl;
			// Kept in a field so Dispose and the event handlers can reach the client while the
			// download is running.
			fDownloadWebCl = webCl = new WebClient();
			using (webCl)
			{
				fDownloadWebCl.DownloadProgressChanged += (webCl_DownloadProgressChanged);
				fDownloadWebCl.DownloadFileCompleted += (fDownloadWebCl_DownloadFileCompleted);

				string fileName = Path.GetFileName(filePath);
				using (var dlg = new ProgressDialog(Icon, 0, 1000, fileName))
				{
					dlg.Text = ASLang.Translate("~TitleProgressDownloadingFile");
					dlg.Tag = fileName;

					// The download starts only once the dialog has loaded, passing the dialog as
					// user state; closing the dialog cancels the download.
					dlg.Load += delegate
					{
						fDownloadWebCl.DownloadFileAsync(uri, filePath, dlg);
					};
					dlg.FormClosing += delegate
					{
						fDownloadWebCl.CancelAsync();
					};

					fDownloadStartTime = DateTime.UtcNow;
					// Blocks until the dialog closes; only the completion handler sets OK, so any
					// other close counts as failure.
					dlg.ShowDialog(this);

					fDownloadWebCl = null;

					return dlg.DialogResult == DialogResult.OK;
				}
			}
		}

		void fChangeMsgMonitorInterval(bool activeChat)
		{
			// The interval is set once per open tab, so with no tabs it stays unchanged.
			foreach (TabPage page in tabControl.TabPages)
			{
				RLAWebClient.TimeValues times = fWebCl.GetTimeValues();
				int newInterval = activeChat ? times.ActiveChat : times.InactiveChat;
				fMsgMonitor.ChangeInterval(newInterval);
			}
		}

		#region File download methods

		void fDownloadWebCl_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
		{
			var dlg = (ProgressDialog)e.UserState;
			// Ignores the result if the dialog is already gone or was closed by the user, which
			// has already set its DialogResult.
			if (dlg.IsDisposed || dlg.DialogResult != System.Windows.Forms.DialogResult.None)
				return;

			// The event can arrive on another thread, so DialogResult is set on the dialog's own
			// thread.
			dlg.Invoke(new MethodInvoker(() =>
			{
				if (e.Cancelled || e.Error != null)
					dlg.DialogResult = DialogResult.Cancel;
				else
					dlg.DialogResult = DialogResult.OK;
			}));
		}

		void webCl_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
		{
			var dlg = (ProgressDialog)e.UserState;
			if (dlg.IsDisposed) return;

			// Calculate download rate
			DateTime now = DateTime.UtcNow;
			TimeSpan timeElapsed = now - fDownloadStartTime;
			double bytesPerSecond = 0;
			// The rate stays 0 during the first second so that early samples do not show huge
			// rates.
			if (timeElapsed.TotalSeconds > 1)
				bytesPerSecond = e.BytesReceived / timeElapsed.TotalSeconds;

			// The text refreshes at most once a second; for example 3,000,000 bytes after 2 s is
			// 1,500,000 B/s, which is above 1 MB and shows as "1.4 MB/s".
			if ((now - fDownloadLastUpdateTime).TotalSeconds > 1)
			{
				string fileName = (string)dlg.Tag;
				if (bytesPerSecond < 1024) // 1 kB
					dlg.Message = string.Format("{0}: {1:0} B/s", fileName, bytesPerSecond);
				else if (bytesPerSecond < 1 << 20) // 1 MB
					dlg.Message = string.Format("{0}: {1:0} KB/s", fileName, bytesPerSecond / 1024);
				else
					dlg.Message = string.Format("{0}: {1:0.0} MB/s", fileName, bytesPerSecond / 1024 / 1024);
				fDownloadLastUpdateTime = now;
			}

			// Servers that send no length give no total, so the bar is left as it is; otherwise
			// 512 of 2048 bytes is 25 %, which maps to 250 on the 0–1000 scale.
			if (e.TotalBytesToReceive > 0)
			{
				double downloadPercentage = e.BytesReceived / (double)e.TotalBytesToReceive * 100;
				int val = (int)(downloadPercentage * 10);
				dlg.ProgressValue = val > 1000 ? 1000 : val;

				dlg.Invoke(new MethodInvoker(() =>
				{
					string text = string.Format(ASLang.Translate("~Downloading_file_0_0_"),
						downloadPercentage.ToString("F0"));
					if (text != dlg.Text) dlg.Text = text;
				}));
			}
		}

		#endregion

		#endregion

		#region Events

		private void fMsgMonitor_ChatMessagesArrived(object sender, MessagesArrivedEventArgs e)
		{
			var splitWinsToFlash = new List<SplitChatWindow>();
			bool flashTaskbarBtn = false;
			// Each message is routed to the tab whose target GUID matches its sender, and that tab
			// becomes the selected one.
			foreach (TextMessage msg in e.Messages)
			{
				ChatControl chatControl = null;
				TabPage tabPage = null;
				foreach (TabPage page in tabControl.TabPages)
				{
					chatControl = (ChatControl)page.Tag;
					if (chatControl.TargetGuid == msg.SenderGuid)
					{
						tabPage = page;
						tabControl.SelectTab(page);
						break;
					}
				}
				if (GetUsernameForGuid != null && string.IsNullOrEmpty(msg.SenderName))
					msg.SenderName = GetUsernameForGuid(msg.SenderGuid);
				// An unknown sender opens a new hidden conversation, which also counts as a new
				// conversation for the sound and flashing below.
				if (tabPage == null)
				{
					OpenChat(msg.SenderGuid, msg.SenderName,
						msg.Token, msg.Secret,
						false, null);
					tabPage = tabControl.TabPages[msg.SenderGuid ?? "admin"];
					chatControl = (ChatControl)tabPage.Tag;
					flashTaskbarBtn = true;
				}

				// A different non-empty sender name renames the conversation; the status line is
				// added only when an old name existed.
				if (!string.IsNullOrEmpty(msg.SenderName) && msg.SenderName != chatControl.TargetName)
				{
					if (!string.IsNullOrEmpty(chatControl.TargetName))
					{
						string statusMsg = ASLang.Translate("~0_has_changed_his_her_name_to_1_");
						chatControl.AppendStatusMessage(string.Format(statusMsg,
							chatControl.TargetName, msg.SenderName));
					}
					chatControl.TargetName = msg.SenderName;
					if (fIsAdmin)
					{
						tabPage.Text = msg.SenderName;
						SplitChatWindow splitWin;
						if (fChatWindows.TryGetValue(chatControl, out splitWin))
							fSetSplitChatWindowTargetName(splitWin, msg.SenderName);
					}
				}

				chatControl.AppendMessage(msg.Text, true);
				if (msg.FileAttachments != null && msg.FileAttachments.Count > 0)
				{
					foreach (FileAttachment att in msg.FileAttachments)
					{
						// The next link number continues after the last stored one, so the first
						// attachment becomes "file:#1".
						uint lastNumber = 0;
						if (fAttachments.Count > 0)
							lastNumber = fAttachments[fAttachments.Count - 1].LinkNumber;
						var attLink = new AttachmentLink
						{
							File = att,
							LinkNumber = lastNumber + 1
						};
						attLink.Link = string.Format("file:#{0}", attLink.LinkNumber);
						fAttachments.Add(attLink);
						chatControl.AppendFileAttachment(attLink);
					}
				}

				// In windowed mode, each affected conversation is collected for flashing, and a
				// window is created if it has none.
				if (Globals.Settings.WindowedConversations)
				{
					SplitChatWindow splitWin;
					if (fChatWindows.TryGetValue(chatControl, out splitWin))
						splitWinsToFlash.Add(splitWin);
					else
					{
						splitWinsToFlash.Add(fCreateSplitChatWindow(tabPage.Text, chatControl));
						flashTaskbarBtn = true;
					}
				}
			}

			SoundPlayer sndPlayer = null;
			// The conversation sound is used only for new conversations with that option on; in
			// every other case the message sound plays if it is enabled.
			if (flashTaskbarBtn && Globals.Settings.SoundOnConversation)
				sndPlayer = fSoundNewChatConv;
			else if (Globals.Settings.SoundOnChatMsg)
				sndPlayer = fSoundNewChatMsg;
			if (sndPlayer != null)
			{
				try
				{
					// Mono without a sound device never ends a play; stopping the last one first
					// keeps that to one play per sound.
					sndPlayer.Stop();
					sndPlayer.Play();
				}
				catch (Exception ex)
				{
					// Timeouts, missing sound files and invalid operations are ignored silently;
					// any other error is logged and thrown again.
					if (!(ex is System.ServiceProcess.TimeoutException ||
						ex is FileNotFoundException ||
						ex is InvalidOperationException))
					{
						Log.WriteLine("Unknown exception while trying to play sound: {0}", ex);
						throw;
					}
				}
			}

			if (Globals.Settings.BringToForeground)
			{
				if (Globals.Settings.WindowedConversations)
				{
					foreach (var splitWin in splitWinsToFlash)
					{
						splitWin.EnsureVisible();
						NativeMethods.FlashWindow(splitWin.Handle, true);
					}
				}
				else
				{
					fEnsureVisible();
					NativeMethods.FlashWindow(Handle, true);
				}
			}
		}

		private void ChatWindow_FormClosing(object sender, FormClosingEventArgs e)
		{
			// Only a user close is turned into hiding; closes for other reasons, such as shutdown,
			// go through.
			if (e.CloseReason != CloseReason.UserClosing)
			{
				e.Cancel = false;
			}
			else
			{
				// Hiding the tab window drops polling to the inactive interval unless split
				// windows remain open.
				if (fChatWindows.Count == 0)
					fChangeMsgMonitorInterval(false);
				e.Cancel = true;
				Hide();
			}
		}

		private void tabControl_Selected(object sender, TabControlEventArgs e)
		{
			// Focuses the editor of the newly selected tab so the user can type straight away.
			if (tabControl.TabPages.Count == 0 || e.Action != TabControlAction.Selected)
				return;

			((ChatControl)e.TabPage.Tag).chatEditor.Select();
		}

		private void chat_ZoomInEvent(object sender, EventArgs e)
		{
			ZoomIn();
		}

		private void chat_ZoomOutEvent(object sender, EventArgs e)
		{
			ZoomOut();
		}

		private void contentsToolStripMenuItem_Click(object sender, EventArgs e)
		{
			OpenHelp(this);
		}

		#region Edit menu

		private void cutToolStripMenuItem_Click(object sender, EventArgs e)
		{
			((ChatControl)tabControl.SelectedTab.Tag).Cut();
		}

		private void copyToolStripMenuItem_Click(object sender, EventArgs e)
		{
			((ChatControl)tabControl.SelectedTab.Tag).Copy();
		}

		private void pasteToolStripMenuItem_Click(object sender, EventArgs e)
		{
			((ChatControl)tabControl.SelectedTab.Tag).Paste();
		}

		private void selectAllToolStripMenuItem_Click(object sender, EventArgs e)
		{
			((ChatControl)tabControl.SelectedTab.Tag).SelectAll();
		}

		#endregion

		#region View menu

		private void menuItemTextZoomInToolStripMenuItem_Click(object sender, EventArgs e)
		{
			ZoomIn();
		}

		private void menuItemTextZoomOutToolStripMenuItem_Click(object sender, EventArgs e)
		{
			ZoomOut();
		}

		private void menuItemTextDefaultZoomToolStripMenuItem_Click(object sender, EventArgs e)
		{
			ZoomDefault();
		}

		#endregion

		#endregion

		/// <summary>
		/// Cut needs a selection in the editor; copy works from either box; paste is enabled only
		/// when the clipboard holds text.
		/// </summary>
		private void editToolStripMenuItem_DropDownOpening(object sender, EventArgs e)
		{
			var chatControl = (ChatControl)tabControl.SelectedTab.Tag;
			ChatRichTextBox chatOutput = chatControl.chatOutput;
			ChatRichTextBox chatEdit = chatControl.chatEditor;
			cutMenuItem.Enabled = chatEdit.SelectionLength > 0;
			copyMenuItem.Enabled = chatOutput.SelectionLength > 0 || chatEdit.SelectionLength > 0;
			pasteMenuItem.Enabled = Clipboard.GetDataObject()?.GetDataPresent(DataFormats.Text) == true;
		}
	}
}
