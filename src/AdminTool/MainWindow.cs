/*
 * Runs the admin program's main window. It opens a session (token and secret) with the admin
 * script, logs an admin licence in through a login dialog, then shows the licence's groups and
 * users in two lists that two timers keep refreshing. Most jobs go through Query with the session
 * credentials; those that change groups or users reload GetAllUsers when they succeed, and fCheck
 * shows the error when they fail. fLicense serves as the login flag: fSetLocked enables the menus
 * from it and from the product codes of the last GetActiveUsers reply, and fLogout clears it
 * together with all loaded data.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using RLACommon;
using RLAChat;

[assembly: InternalsVisibleTo("AdminTool.Tests")]

namespace AdminTool
{
    /// <summary>
    /// The admin's main window: opens a session with the RLA server, logs the admin licence in and
    /// then shows the licence's groups and users and offers every admin job. Until a login
    /// succeeds the window stays locked.
    /// </summary>
    public class MainWindow : Form
    {
        public const string APP_TITLE = "License Manager";

        /// <summary>
        /// Base path of the server scripts and the admin script's name.
        /// </summary>
        internal const string BASE_URL_PATH = "/rla/";
        internal const string ADMIN_SCRIPT = "admin.pl";

        #region Fields

        /// <summary>
        /// Loaded in the constructor before any control is built, so a stored language is already
        /// set when the first translation runs.
        /// </summary>
        private readonly RegistrySettings fRegSettings = new RegistrySettings();
        private readonly RLAWebClient fWebCl;
        private readonly ChatWindow fChatWindow;
        private MessageHistoryDisplay fMessageDisplay;
        private readonly ProductId fProdId = new ProductId();
        /// <summary>
        /// MergeAllUsers and fLogout replace this list as a whole; MergeActiveUsers changes it in
        /// place.
        /// </summary>
        private UserList fUsers = new UserList();
        /// <summary>
        /// The product licences of the last successful GetActiveUsers reply. IsFeatureAvailable
        /// reads only this list, so every feature counts as missing until that reply has arrived.
        /// </summary>
        private List<JsonGetActiveUsersReply.ProductLicense> fProductLicenses = new List<JsonGetActiveUsersReply.ProductLicense>();
        /// <summary>
        /// The session credentials from StartSession. Both stay null until a session is opened;
        /// fLogin and fCreateAccount check for that before they send anything.
        /// </summary>
        private string fToken;
        private string fSecret;
        /// <summary>
        /// The reply of the successful login; null while the window is locked.
        /// </summary>
        private JsonRegisterTokenReply fLicense;
        /// <summary>
        /// Licence ID, password and hash the program was started with; they only prefill the
        /// login.
        /// </summary>
        private readonly string[] fLoginArgs;

        /// <summary>
        /// These timers poll GetAllUsers and GetActiveUsers once the admin is logged in. OnLoggedIn
        /// takes their intervals from the server's time values.
        /// </summary>
        private readonly Timer fAllUsersTimer = new Timer();
        private readonly Timer fActiveUsersTimer = new Timer();

        private MenuStrip fMenu;
        private ToolStripMenuItem fLoginItem, fCreateAccountItem, fAccountMenu, fGroupsMenu, fUsersMenu,
            fScheduleItem, fGroupProfileItem, fManageProfilesItem, fChatItem, fSendMessageItem;
        private GroupListView fGroupList;
        private ListView fUserList;
        private ToolStripStatusLabel fStatusLabel, fAdminStatusLabel, fLicensesLabel;

        #endregion

        #region Construction

        /// <summary>
        /// The order of steps matters. The language is set before the controls are built and
        /// translated, and the icon is set before the chat window receives it. The first server
        /// contact is deferred to fStart through BeginInvoke after Shown, so the window is on
        /// screen before the session opens and the login dialog appears.
        /// </summary>
        public MainWindow()
        {
            fRegSettings.Load();
            // A stored language sets both the interface texts and the help language.
            if (!string.IsNullOrEmpty(fRegSettings.Language))
                ASLang.TargetLanguage = ASHtmlHelp.HelpLanguage = fRegSettings.Language;

            fBuildControls();
            ASLang.Translate(this);
            Text = APP_TITLE;
            // The icon comes from the form's resources and is passed on to the chat window below.
            Icon = (Icon)new ComponentResourceManager(typeof(MainWindow)).GetObject("$this.Icon");

            fWebCl = new RLAWebClient(BASE_URL_PATH);

            // The admin's chat window gets no GUID of its own (null) and isAdmin true. It looks up
            // the names for incoming GUIDs in whatever fUsers holds at that moment.
            fChatWindow = new ChatWindow(this, Icon, fWebCl, null, fRegSettings.AdminName, true);
            fChatWindow.GetUsernameForGuid = guid => fUsers.FirstOrDefault(u => u.Guid == guid)?.Name;
            fChatWindow.MessageMonitor.AdminMessagesArrived += fAdminMessagesArrived;
            fChatWindow.MessageMonitor.AdminStatusChanged += fAdminStatusChanged;

            // A tick ignores the error because the refresh methods already write it into the
            // status label.
            fAllUsersTimer.Tick += (s, e) => RefreshAllUsers(out _);
            fActiveUsersTimer.Tick += (s, e) => RefreshActiveUsers(out _);
            Shown += (s, e) => BeginInvoke((MethodInvoker)fStart);
            // The window starts locked because fLicense is still null.
            fSetLocked();
        }

        /// <summary>
        /// Started with licence ID, password, hash and admin name: they prefill the login, which
        /// still goes to the server as any other.
        /// </summary>
        public MainWindow(string licenseId, string password, string hash, string adminName)
            : this()
        {
            // The three values only prefill the login dialog: index 0 is the licence ID, 1 the
            // password, and 2 the hash that is passed on to Login.
            fLoginArgs = new[] { licenseId, password, hash };
            // A given admin name is trimmed and replaces the chat sender and the settings value.
            // It is not saved here.
            if (!string.IsNullOrWhiteSpace(adminName))
                fChatWindow.SenderName = fRegSettings.AdminName = adminName.Trim();
        }

        private void fBuildControls()
        {
            Size = new Size(820, 560);
            StartPosition = FormStartPosition.CenterScreen;

            fMenu = new MenuStrip();
            var fileMenu = fAddMenu("~MenuFile");
            fLoginItem = fAddItem(fileMenu, "~MenuItemLogin", (s, e) => fLogin());
            fCreateAccountItem = fAddItem(fileMenu, "~CreateNewAccount", (s, e) => fCreateAccount());
            fileMenu.DropDownItems.Add(new ToolStripSeparator());
            fAddItem(fileMenu, "~PreferencesDialogTitle", (s, e) => fPreferences());
            fileMenu.DropDownItems.Add(new ToolStripSeparator());
            fAddItem(fileMenu, "~MenuItemExit", (s, e) => Close());

            fAccountMenu = fAddMenu("~MenuAccount");
            fAddItem(fAccountMenu, "~MenuItemChangeAdminName", (s, e) => fChangeAdminName());
            fAddItem(fAccountMenu, "~MenuItemChangeAdminPassword", (s, e) => fChangeAdminPassword());
            fAddItem(fAccountMenu, "~MenuItemDeleteAccount", (s, e) => fDeleteAccount());
            fAccountMenu.DropDownItems.Add(new ToolStripSeparator());
            fAddItem(fAccountMenu, "~TitleManageLicenses", (s, e) => fManageLicenses());

            fGroupsMenu = fAddMenu("~MenuGroups");
            fAddItem(fGroupsMenu, "~MenuItemNewGroup", (s, e) => fNewGroup());
            fAddItem(fGroupsMenu, "~MenuItemDeleteGroup", (s, e) => fDeleteGroup());
            fAddItem(fGroupsMenu, "~MenuItemGroupPassword", (s, e) => fGroupPassword());
            fAddItem(fGroupsMenu, "~ExpirationDate", (s, e) => fGroupExpiration());
            fAddItem(fGroupsMenu, "~LicenseQuotasDialogTitle", (s, e) => fLicenseQuotas());
            fScheduleItem = fAddItem(fGroupsMenu, "~AccessSchedule", (s, e) => fGroupSchedule());
            // The profile submenu gets a placeholder item so it shows an arrow and raises
            // DropDownOpening. fFillProfileMenu then rebuilds the items from the current profiles
            // each time the submenu opens.
            fGroupProfileItem = fAddItem(fGroupsMenu, "~GroupProfile", null);
            fGroupProfileItem.DropDownItems.Add(new ToolStripMenuItem());
            fGroupProfileItem.DropDownOpening += (s, e) => fFillProfileMenu();
            fGroupsMenu.DropDownItems.Add(new ToolStripSeparator());
            fManageProfilesItem = fAddItem(fGroupsMenu, "~ManageProfiles", (s, e) => fManageProfiles());

            fUsersMenu = fAddMenu("~Users");
            fAddItem(fUsersMenu, "~MenuItemLockUsers", (s, e) => fLockSelectedUsers(true));
            fAddItem(fUsersMenu, "~MenuItemUnlockUsers", (s, e) => fLockSelectedUsers(false));
            fUsersMenu.DropDownItems.Add(new ToolStripSeparator());
            fChatItem = fAddItem(fUsersMenu, "~MenuItemChat", (s, e) => OpenChatWithSelectedUser());
            fSendMessageItem = fAddItem(fUsersMenu, "~Send_Message", (s, e) => fSendMessage());

            var helpMenu = fAddMenu("~MenuItemHelp");
            fAddItem(helpMenu, "~MenuItemHelpContents", (s, e) => ASHtmlHelp.OpenHelp(this, "first-steps", true));
            // F1 anywhere in the main window opens the menu help topic.
            HelpRequested += (s, e) => ASHtmlHelp.OpenHelp(this, "menu", true);

            // The column indexes of the schedule (3) and the quota (6) are those GroupListView
            // draws as calendar icon and as marks.
            fGroupList = new GroupListView { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true, MultiSelect = false, HideSelection = false };
            foreach (string key in new[] { "~GroupName", "~Users", "~Online", "~AccessSchedule", "~ExpirationDate", "~GroupProfile", "~LicenseQuotasDialogTitle" })
                fGroupList.Columns.Add(key, 110);
            fGroupList.DoubleClick += (s, e) => fGroupPassword();

            fUserList = new ListView { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true, HideSelection = false };
            foreach (string key in new[] { "~Users", "~GroupName", "~Online", "~Locked" })
                fUserList.Columns.Add(key, 150);
            fUserList.DoubleClick += (s, e) => OpenChatWithSelectedUser();

            var split = new SplitContainer { Dock = DockStyle.Fill, Orientation = Orientation.Horizontal };
            split.Panel1.Controls.Add(fGroupList);
            split.Panel2.Controls.Add(fUserList);

            var status = new StatusStrip();
            // Spring lets the status text take the free width, which pushes the admin state and
            // the licence counts to the right.
            fStatusLabel = new ToolStripStatusLabel { Spring = true, TextAlign = ContentAlignment.MiddleLeft };
            fLicensesLabel = new ToolStripStatusLabel();
            fAdminStatusLabel = new ToolStripStatusLabel();
            status.Items.Add(fStatusLabel);
            status.Items.Add(fAdminStatusLabel);
            status.Items.Add(fLicensesLabel);

            // Docking lays out later-added controls first. The menu and the status strip therefore
            // claim the top and bottom edges, and the split container fills the rest.
            Controls.Add(split);
            Controls.Add(status);
            Controls.Add(fMenu);
            MainMenuStrip = fMenu;
        }

        private ToolStripMenuItem fAddMenu(string key)
        {
            var menu = new ToolStripMenuItem(key);
            fMenu.Items.Add(menu);
            return menu;
        }

        /// <summary>
        /// click may be null for an item that only holds a submenu.
        /// </summary>
        private static ToolStripMenuItem fAddItem(ToolStripMenuItem menu, string key, EventHandler click)
        {
            var item = new ToolStripMenuItem(key);
            if (click != null)
                item.Click += click;
            menu.DropDownItems.Add(item);
            return item;
        }

        /// <summary>
        /// Chat polling stops before the chat window is disposed. The notice window exists only
        /// after a first admin notice has arrived, hence the null check.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                fAllUsersTimer.Dispose();
                fActiveUsersTimer.Dispose();
                fChatWindow.StopMonitoring();
                fChatWindow.Dispose();
                fMessageDisplay?.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Session and login

        /// <summary>
        /// The admin counts as logged in exactly while a successful RegisterToken reply is kept.
        /// </summary>
        internal bool IsLoggedIn { get { return fLicense != null; } }
        internal GroupDictionary Groups { get { return fProdId.Groups; } }

        /// <summary>
        /// Runs once after the window is shown. If no session can be opened, the window stays
        /// locked with the error in the status bar, and File &gt; Login tries again because fToken
        /// is still null.
        /// </summary>
        private void fStart()
        {
            string error;
            if (!StartSession(out error))
            {
                fStatusLabel.Text = error;
                ErrorDialog.ShowWarning(ASLang.Translate("~RequestProcessingErrorOccurred_0_1"), null, error);
                return;
            }
            fLogin();
        }

        /// <summary>
        /// Gets the server lists and opens a session (token and secret).
        /// </summary>
        internal bool StartSession(out string error)
        {
            error = null;
            ServerResponse invalidResponse = null;
            // The server lists are fetched before the first query. A failure there leaves error as
            // UpdateServerLists set it.
            if (!fWebCl.UpdateServerLists(ref error, ref invalidResponse))
                return false;
            var reply = Query<JsonInitTokenReply>(new JsonAdminInitQuery(), out error);
            // A missing or non-zero reply leaves fToken unset, so the next login or account
            // creation opens a new session.
            if (reply == null || reply.Status != 0)
                return false;
            fToken = reply.Token;
            fSecret = reply.Secret;
            return true;
        }

        /// <summary>
        /// Registers the admin licence with the server. Only a successful reply unlocks the window.
        /// </summary>
        internal JsonRegisterTokenReply Login(string licenseId, string password, string hash, out string error)
        {
            var reply = Query<JsonRegisterTokenReply>(new JsonAdminRegisterTokenQuery(licenseId, password, hash), out error);
            // Any other reply leaves the window locked; the caller reports the failure.
            if (fSucceeded(reply))
                OnLoggedIn(reply);
            return reply;
        }

        private void fLogin()
        {
            // A session is opened first when fStart failed or never got one.
            if (fToken == null && !StartSession(out string sessionError))
            {
                ErrorDialog.ShowWarning(ASLang.Translate("~RequestProcessingErrorOccurred_0_1"), null, sessionError);
                return;
            }
            // The password field is masked. Without start arguments the ?. yields null and both
            // fields start empty.
            using (var dialog = new InputDialog(ASLang.Translate("~MenuItemLogin"), "~LicenseID", fLoginArgs?[0], "~Password", fLoginArgs?[1], true) { HelpKey = "first-login" })
            {
                if (dialog.ShowDialog(this) != DialogResult.OK)
                    return;
                string error;
                // fCheck shows the failure dialog, and the error also stays in the status bar
                // afterwards.
                if (!fCheck(Login(dialog.FirstValue, dialog.SecondValue, fLoginArgs?[2], out error), error))
                    fStatusLabel.Text = error;
            }
        }

        /// <summary>
        /// Asks the server to create an admin account from a licence ticket.
        /// </summary>
        internal JsonReply CreateAccount(string userName, string password, string ticket, out string error)
        {
            return Query<JsonReply>(new JsonCreateAccountQuery(userName, password, ticket), out error);
        }

        private void fCreateAccount()
        {
            if (fToken == null && !StartSession(out string sessionError))
            {
                ErrorDialog.ShowWarning(ASLang.Translate("~RequestProcessingErrorOccurred_0_1"), null, sessionError);
                return;
            }
            // ManageAccountDialog calls this to submit. A status 0 reply returns true; any other
            // outcome returns false with the error placed in dialog.Message. The server response
            // is handed over in both cases.
            Func<ManageAccountDialog, bool> action = dialog =>
            {
                string error;
                var reply = CreateAccount(dialog.UserName, dialog.Password, dialog.TicketNumber, out error);
                dialog.ServerResponse = reply?.ServerResponse;
                if (reply != null && reply.Status == 0)
                    return true;
                dialog.Message = error;
                return false;
            };
            using (var dialog = new ManageAccountDialog(action, ASLang.Translate("~CreateNewAccount"), ASLang.Translate("~CreateNewAccountInfo"), APP_TITLE))
            {
                // A new account logs in like any other.
                if (dialog.ShowDialog(this) == DialogResult.OK)
                    fLogin();
            }
        }

        /// <summary>
        /// What follows a successful RegisterToken reply: takes over the licence's servers, unlocks
        /// the window, loads groups, users and profiles, and starts polling.
        /// </summary>
        internal void OnLoggedIn(JsonRegisterTokenReply reply)
        {
            fLicense = reply;
            // Server lists from the reply replace the client's lists only when they are non-empty;
            // otherwise the lists from UpdateServerLists stay in use.
            if (reply.ServerList?.License != null && reply.ServerList.License.Count > 0)
                fWebCl.SetLicenseServers(reply.ServerList.License);
            if (reply.ServerList?.Chat != null && reply.ServerList.Chat.Count > 0)
                fWebCl.SetChatServers(reply.ServerList.Chat);
            Text = APP_TITLE + " - " + reply.ID;

            string error;
            // Active users are loaded first because that call fills fProductLicenses, which the
            // profile check below depends on. MergeAllUsers then keeps the online times this call
            // set.
            RefreshActiveUsers(out error);
            RefreshAllUsers(out error);
            if (IsFeatureAvailable(FeatureFlags.IsProfileManagementAvailable))
                RefreshProfiles(out error);

            var times = fWebCl.GetTimeValues();
            if (times != null)
            {
                // Each interval is raised to at least 1000 ms. Without time values the timers
                // never start, and the lists refresh only after jobs.
                fAllUsersTimer.Interval = Math.Max(1000, times.GetAllUsers);
                fActiveUsersTimer.Interval = Math.Max(1000, times.GetActiveUsers);
                fAllUsersTimer.Start();
                fActiveUsersTimer.Start();
            }
            // Chat polling starts only when a product in the licences just loaded provides chat.
            if (IsFeatureAvailable(FeatureFlags.IsChatAvailable))
                fChatWindow.StartMonitoring(fToken, fSecret);
            // This runs last so the menus reflect the product licences just loaded.
            fSetLocked();
        }

        /// <summary>
        /// Undoes OnLoggedIn. fToken and fSecret are kept, so a new login reuses the same session.
        /// </summary>
        private void fLogout()
        {
            fAllUsersTimer.Stop();
            fActiveUsersTimer.Stop();
            fChatWindow.StopMonitoring();
            // The admin's online state and its label are reset together.
            fChatWindow.MessageMonitor.AdminOnline = false;
            fAdminStatusLabel.Text = null;
            fAdminStatusLabel.Tag = null;
            fLicense = null;
            Groups.Clear();
            fUsers = new UserList();
            fProductLicenses.Clear();
            Text = APP_TITLE;
            fUpdateViews();
            fSetLocked();
        }

        /// <summary>
        /// Enables the jobs that the login state and the licence's product codes allow.
        /// </summary>
        private void fSetLocked()
        {
            bool loggedIn = IsLoggedIn;
            fLoginItem.Enabled = fCreateAccountItem.Enabled = !loggedIn;
            fAccountMenu.Enabled = fGroupsMenu.Enabled = fUsersMenu.Enabled = loggedIn;
            // Chat, profile and schedule jobs each need a login and also a product whose code
            // provides that feature.
            fChatItem.Enabled = fSendMessageItem.Enabled = loggedIn && IsFeatureAvailable(FeatureFlags.IsChatAvailable);
            fManageProfilesItem.Enabled = fGroupProfileItem.Enabled = loggedIn && IsFeatureAvailable(FeatureFlags.IsProfileManagementAvailable);
            fScheduleItem.Enabled = loggedIn && IsFeatureAvailable(FeatureFlags.IsSchedulingAvailable);
            if (!loggedIn)
                fStatusLabel.Text = ASLang.Translate("~NotLoggedIn");
        }

        /// <summary>
        /// A feature is there when one of the licence's products provides it.
        /// </summary>
        internal bool IsFeatureAvailable(Func<string, bool> featureOfProductCode)
        {
            // featureOfProductCode is a predicate on a product code, such as
            // FeatureFlags.IsChatAvailable. An empty licence list gives false for every feature.
            return fProductLicenses.Any(p => featureOfProductCode(p.ProductCode));
        }

        #endregion

        #region Server queries

        /// <summary>
        /// Sends an admin query with the session's token. On failure error holds the server's
        /// ErrorMessage or the transport's error.
        /// </summary>
        internal T Query<T>(object query, out string error, Form parent = null) where T : JsonReply
        {
            error = null;
            // parent defaults to the main window; SetGroupSchedule passes its own dialog instead.
            T reply = fWebCl.QueryServer<T>(parent ?? this, query, ADMIN_SCRIPT, fToken, fSecret, null, false, ref error);
            // A null reply without a transport error still gets a message, so callers never report
            // a missing reply with an empty error.
            if (reply == null && string.IsNullOrEmpty(error))
                error = ASLang.Translate("~The_license_server_has_sent_an_erroneous_reply_");
            return reply;
        }

        /// <summary>
        /// Status 0 means success; a null reply counts as failure.
        /// </summary>
        private static bool fSucceeded(JsonReply reply)
        {
            return reply != null && reply.Status == 0;
        }

        /// <summary>
        /// Shows the server's error of a failed job; true when the job succeeded.
        /// </summary>
        private bool fCheck(JsonReply reply, string error)
        {
            if (fSucceeded(reply))
                return true;
            // The status passed here is null when no reply came at all.
            ErrorDialog.ShowWarning(ASLang.Translate("~RequestProcessingErrorOccurred_0_1"), reply?.Status, error);
            return false;
        }

        internal bool RefreshAllUsers(out string error)
        {
            // On failure the lists keep their last data; only the status label changes.
            var reply = Query<JsonGetAllUsersReply>(new JsonGetAllUsersQuery(null), out error);
            if (!fSucceeded(reply))
            {
                fStatusLabel.Text = error;
                return false;
            }
            // Groups are rebuilt from the reply before the users are merged, so fUpdateViews
            // counts members against the current groups.
            Groups.Update(reply.Groups);
            MergeAllUsers(reply.Users);
            fUpdateViews();
            return true;
        }

        internal bool RefreshActiveUsers(out string error)
        {
            // This reply also brings the product licences with their free and total counts.
            var reply = Query<JsonGetActiveUsersReply>(new JsonGetActiveUsersQuery(null, true), out error);
            if (!fSucceeded(reply))
            {
                fStatusLabel.Text = error;
                return false;
            }
            // A missing list becomes empty, and fSetLocked below then disables every product
            // feature.
            fProductLicenses = reply.ProductLicenses ?? new List<JsonGetActiveUsersReply.ProductLicense>();
            MergeActiveUsers(reply.ActiveUsers);
            fUpdateViews();
            fSetLocked();
            return true;
        }

        internal bool RefreshProfiles(out string error)
        {
            var reply = Query<JsonGetAllProfilesReply>(new JsonAdminGetAllProfilesQuery(), out error);
            if (!fSucceeded(reply))
                return false;
            // The profiles and their limit are swapped under a lock on fProdId, the object that
            // ManageProfilesDialog also receives.
            lock (fProdId)
            {
                fProdId.Profiles = reply.Profiles ?? new List<JsonGetAllProfilesReply.Profile>();
                fProdId.MaxNumberOfProfiles = reply.Limit;
            }
            fUpdateViews();
            return true;
        }

        /// <summary>
        /// Takes over the users of GetAllUsers with their lock state; each keeps the online time
        /// the last GetActiveUsers gave it.
        /// </summary>
        internal void MergeAllUsers(List<JsonGetAllUsersReply.User> users)
        {
            // A new list is built, so users missing from the reply disappear.
            var merged = new UserList();
            foreach (var user in users ?? new List<JsonGetAllUsersReply.User>())
            {
                // The match uses the GUID and the group name (ignoring case), so an online time
                // carries over only to the entry of the same group.
                User known = fFindUser(user.GUID, user.Group);
                // A user without a known online time starts at -1 (offline). The lock time always
                // comes from this reply.
                merged.AddOrUpdateFrom(new User(user.Name, user.GUID, user.Group, known?.OnlineTime ?? -1, user.LockTime));
            }
            fUsers = merged;
        }

        /// <summary>
        /// Sets the online time of the active users; the others are offline (-1). Lock states stay.
        /// </summary>
        internal void MergeActiveUsers(List<JsonGetActiveUsersReply.User> activeUsers)
        {
            // Every user is set offline first, so a user who dropped out of the active list loses
            // the online time.
            foreach (User user in fUsers)
                user.OnlineTime = -1;
            foreach (var active in activeUsers ?? new List<JsonGetActiveUsersReply.User>())
            {
                User known = fFindUser(active.GUID, active.Group);
                // An active user not yet known goes to AddOrUpdateFrom with lock time -1; a known
                // user keeps the lock time GetAllUsers gave.
                fUsers.AddOrUpdateFrom(new User(active.Name, active.GUID, active.Group, active.OnlineTime, known?.LockTime ?? -1));
            }
        }

        private User fFindUser(string guid, string group)
        {
            return fUsers.FirstOrDefault(u => u.Guid == guid &&
                string.Equals(u.Group, group, StringComparison.InvariantCultureIgnoreCase));
        }

        #endregion

        #region Jobs

        internal JsonReply ChangeAdminName(string newAdminName, out string error)
        {
            var reply = Query<JsonReply>(new JsonChangeIdAdminNameQuery(newAdminName), out error);
            if (fSucceeded(reply))
            {
                // The name is stored and given to chat only after the server has accepted it.
                fRegSettings.AdminName = newAdminName;
                fRegSettings.Save();
                fChatWindow.SenderName = newAdminName;
            }
            return reply;
        }

        internal JsonReply ChangeAdminPassword(string newPassword, out string error)
        {
            return Query<JsonReply>(new JsonChangeIdPasswordQuery(newPassword), out error);
        }

        internal JsonReply DeleteAccount(out string error)
        {
            var reply = Query<JsonReply>(new JsonDeleteAdminAccountQuery(), out error);
            // After a successful deletion the window drops all licence data and locks.
            if (fSucceeded(reply))
                fLogout();
            return reply;
        }

        internal JsonReply AddGroup(string group, string password, out string error)
        {
            var reply = Query<JsonReply>(new JsonAddGroupQuery(group, password), out error);
            // Jobs that change groups reload GetAllUsers on success. A failure of that reload
            // shows only in the status bar and does not change the returned reply.
            if (fSucceeded(reply))
                RefreshAllUsers(out _);
            return reply;
        }

        internal JsonReply DeleteGroup(string group, out string error)
        {
            var reply = Query<JsonReply>(new JsonDeleteGroupQuery(group), out error);
            if (fSucceeded(reply))
                RefreshAllUsers(out _);
            return reply;
        }

        internal JsonGetGroupPasswordReply GetGroupPassword(string group, out string error)
        {
            return Query<JsonGetGroupPasswordReply>(new JsonGetGroupPasswordQuery(group), out error);
        }

        internal JsonReply ChangeGroupPassword(string group, string newPassword, out string error)
        {
            return Query<JsonReply>(new JsonChangeGroupPasswordQuery(group, newPassword), out error);
        }

        internal JsonGetGroupExpirationReply GetGroupExpiration(string group, out string error)
        {
            return Query<JsonGetGroupExpirationReply>(new JsonGetGroupExpirationQuery(group), out error);
        }

        internal JsonReply SetGroupExpiration(string group, uint expirationTime, bool start, out string error)
        {
            var reply = Query<JsonReply>(new JsonSetGroupExpirationQuery(group, expirationTime, start), out error);
            if (fSucceeded(reply))
                RefreshAllUsers(out _);
            return reply;
        }

        internal JsonGroupLicenseQuotasReply GetLicenseQuotas(string group, out string error)
        {
            return Query<JsonGroupLicenseQuotasReply>(new JsonGetLicenseQuotasQuery(group), out error);
        }

        /// <summary>
        /// Stores the quotas the dialog shows: the minimum, and the maximum unless "no maximum" is
        /// checked (-1).
        /// </summary>
        internal JsonReply SetLicenseQuotas(string group, LicenseQuotasDialog dialog, List<string> excludedProductCodes, out string error)
        {
            // Example: a maximum of 5 with "no maximum" checked is sent as -1.
            int max = dialog.NoMaxCheckBox.Checked ? -1 : (int)dialog.MaxUpDown.Value;
            var reply = Query<JsonReply>(new JsonSetLicenseQuotasQuery(group, (int)dialog.MinUpDown.Value, max, excludedProductCodes), out error);
            if (fSucceeded(reply))
                RefreshAllUsers(out _);
            return reply;
        }

        /// <summary>
        /// The quota dialog for a group: the range goes up to the largest licence count of the
        /// licence's products; a home use licence has a single quota.
        /// </summary>
        internal LicenseQuotasDialog CreateLicenseQuotasDialog(JsonGroupLicenseQuotasReply quotas)
        {
            // Example: products with totals 10 and 25 allow quotas up to 25. With no product
            // licences the maximum is 0.
            int maximum = fProductLicenses.Count > 0 ? fProductLicenses.Max(p => p.Total) : 0;
            // The comparison with true treats a missing login reply as not home use.
            return new LicenseQuotasDialog(quotas.Min, quotas.Max, maximum, 0, fLicense?.IsHomeUse == true);
        }

        /// <summary>
        /// GroupScheduleDialog's callback (runs on its worker): an empty schedule deletes the
        /// group's schedule; otherwise the server checks the time zone before it stores the
        /// schedule.
        /// </summary>
        internal (JsonReply reply, string error) SetGroupSchedule(Form dialog, string group, AccessSchedule schedule)
        {
            string error;
            JsonReply reply;
            if (schedule == null || !schedule.HasTimeSlots())
                return (Query<JsonReply>(new JsonDeleteGroupScheduleQuery(group), out error, dialog), error);
            // A rejected time zone returns that reply, so the schedule is never sent.
            reply = Query<JsonReply>(new JsonCheckTimeZoneQuery(schedule.TimeZone), out error, dialog);
            if (!fSucceeded(reply))
                return (reply, error);
            return (Query<JsonReply>(new JsonSetGroupScheduleQuery(group, schedule), out error, dialog), error);
        }

        /// <summary>
        /// Assigns a profile to the group, or removes the group's profile when profileId is null.
        /// </summary>
        internal JsonReply SetGroupProfile(string group, string profileId, out string error)
        {
            JsonReply reply = profileId == null
                ? Query<JsonReply>(new JsonRemoveGroupProfileQuery(group), out error)
                : Query<JsonReply>(new JsonSetGroupProfileQuery(group, profileId), out error);
            if (fSucceeded(reply))
                RefreshAllUsers(out _);
            return reply;
        }

        /// <summary>
        /// Locks (since now) or unlocks the users.
        /// </summary>
        internal JsonReply LockUsers(List<string> guids, bool lockUsers, out string error)
        {
            // The lock time is the current UTC time in Unix seconds, cast to int.
            object query = lockUsers
                ? (object)new JsonLockUserQuery(guids, (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds())
                : new JsonUnlockUserQuery(guids);
            var reply = Query<JsonReply>(query, out error);
            if (fSucceeded(reply))
                RefreshAllUsers(out _);
            return reply;
        }

        /// <summary>
        /// Takes over the preferences after ConfigDialog's OK: the language of the window and the
        /// admin's name in chat.
        /// </summary>
        internal void ApplySettings()
        {
            // Both windows are translated again so that a changed language takes effect.
            ASLang.Translate(this);
            ASLang.Translate(fChatWindow);
            fChatWindow.SenderName = fRegSettings.AdminName;
            fUpdateViews();
            fSetLocked();
        }

        #endregion

        #region Menu handlers

        internal string SelectedGroup
        {
            // The item's Name is the group key set in fUpdateViews, not the text shown in the
            // list.
            get { return fGroupList.SelectedItems.Count > 0 ? fGroupList.SelectedItems[0].Name : null; }
        }

        internal List<User> SelectedUsers
        {
            // fUpdateViews stores each row's User in its Tag.
            get { return fUserList.SelectedItems.Cast<ListViewItem>().Select(i => (User)i.Tag).ToList(); }
        }

        private void fChangeAdminName()
        {
            using (var dialog = new InputDialog(ASLang.Translate("~MenuItemChangeAdminName"), "~AdminName", fRegSettings.AdminName, null, null, false) { HelpKey = "change-admin-name" })
            {
                // An empty name (after trimming) is not sent.
                if (dialog.ShowDialog(this) == DialogResult.OK && dialog.FirstValue.Length > 0)
                    fCheck(ChangeAdminName(dialog.FirstValue, out string error), error);
            }
        }

        private void fChangeAdminPassword()
        {
            using (var dialog = new InputDialog(ASLang.Translate("~MenuItemChangeAdminPassword"), null, null, "~NewPassword", null, true) { HelpKey = "change-admin-password" })
            {
                // Only the second field is shown, so the new password comes from SecondValue. An
                // empty password is not sent.
                if (dialog.ShowDialog(this) == DialogResult.OK && dialog.SecondValue.Length > 0)
                    fCheck(ChangeAdminPassword(dialog.SecondValue, out string error), error);
            }
        }

        private void fDeleteAccount()
        {
            if (MessageBox.Show(this, ASLang.Translate("~ReallyDeleteAccount"), APP_TITLE, MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes)
                fCheck(DeleteAccount(out string error), error);
        }

        private void fNewGroup()
        {
            using (var dialog = new InputDialog(ASLang.Translate("~MenuItemNewGroup"), "~GroupName", null, "~Password", null, false) { HelpKey = "add-group" })
            {
                if (dialog.ShowDialog(this) == DialogResult.OK)
                    fCheck(AddGroup(dialog.FirstValue, dialog.SecondValue, out string error), error);
            }
        }

        private void fDeleteGroup()
        {
            string group = SelectedGroup;
            if (group != null && MessageBox.Show(this, ASLang.Translate("~ReallyDeleteGroup") + " " + group, APP_TITLE, MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes)
                fCheck(DeleteGroup(group, out string error), error);
        }

        /// <summary>
        /// Shows the group's password and stores it when it was changed.
        /// </summary>
        private void fGroupPassword()
        {
            string group = SelectedGroup;
            if (group == null)
                return;
            // The current password is fetched first; if that fails, the job ends before the dialog
            // opens.
            var current = GetGroupPassword(group, out string error);
            if (!fCheck(current, error))
                return;
            using (var dialog = new InputDialog(ASLang.Translate("~MenuItemGroupPassword"), "~GroupName", group, "~Password", current.Password, false) { HelpKey = "change-group-password" })
            {
                // The password is sent only when it differs from the one the server returned.
                if (dialog.ShowDialog(this) == DialogResult.OK && dialog.SecondValue != current.Password)
                    fCheck(ChangeGroupPassword(group, dialog.SecondValue, out error), error);
            }
        }

        private void fGroupExpiration()
        {
            string group = SelectedGroup;
            if (group == null)
                return;
            var current = GetGroupExpiration(group, out string error);
            if (!fCheck(current, error))
                return;
            using (var dialog = new ExpirationDialog(group, current.ExpirationTime, current.PeriodRunning) { HelpKey = "change-expire-date" })
            {
                if (dialog.ShowDialog(this) == DialogResult.OK)
                    fCheck(SetGroupExpiration(group, dialog.ExpirationTime, dialog.StartExpiration, out error), error);
            }
        }

        private void fLicenseQuotas()
        {
            string group = SelectedGroup;
            if (group == null)
                return;
            var quotas = GetLicenseQuotas(group, out string error);
            if (!fCheck(quotas, error))
                return;
            using (var dialog = CreateLicenseQuotasDialog(quotas))
            {
                if (dialog.ShowDialog(this) == DialogResult.OK)
                    fCheck(SetLicenseQuotas(group, dialog, quotas.ExcludedProductCodes, out error), error);
            }
        }

        private void fGroupSchedule()
        {
            string group = SelectedGroup;
            // A group that left Groups since the last refresh is skipped, because the dialog needs
            // the group's entry for the schedule.
            if (group == null || !Groups.ContainsKey(group))
                return;
            // SetGroupSchedule is handed to the dialog as its callback; the list reloads only
            // after OK.
            using (var dialog = new GroupScheduleDialog(group, Groups[group].TimeSlotInfo, SetGroupSchedule, Groups))
            {
                if (dialog.ShowDialog(this) == DialogResult.OK)
                    RefreshAllUsers(out _);
            }
        }

        private void fFillProfileMenu()
        {
            // The submenu is rebuilt on each opening, so the check marks follow the current
            // profiles and the group selected now.
            fGroupProfileItem.DropDownItems.Clear();
            string group = SelectedGroup;
            if (group == null || !Groups.ContainsKey(group))
                return;
            string current = Groups[group].Data.ProfileId;
            foreach (var profile in fProdId.Profiles)
            {
                string id = profile.ProfileId;
                var item = new ToolStripMenuItem(profile.Title) { Checked = id == current };
                // group and the loop's id are captured per item, so each click sets the profile
                // its item was built for.
                item.Click += (s, e) => fCheck(SetGroupProfile(group, id, out string error), error);
                fGroupProfileItem.DropDownItems.Add(item);
            }
            fGroupProfileItem.DropDownItems.Add(new ToolStripSeparator());
            // Removal is enabled only when the group has a profile.
            var remove = new ToolStripMenuItem(ASLang.Translate("~MenuItemRemoveProfile")) { Enabled = current != null };
            remove.Click += (s, e) => fCheck(SetGroupProfile(group, null, out string error), error);
            fGroupProfileItem.DropDownItems.Add(remove);
        }

        private void fManageProfiles()
        {
            using (var dialog = new ManageProfilesDialog(fProdId, fWebCl, ADMIN_SCRIPT, fToken, fSecret))
                dialog.ShowDialog(this);
            // The views refresh after the dialog closes, since the dialog works on the shared
            // fProdId profiles.
            fUpdateViews();
        }

        private void fManageLicenses()
        {
            using (var dialog = new ManageLicensesDialog(new RlaCmTicketAccess(fWebCl, ADMIN_SCRIPT, fToken, fSecret), fLicense?.ID))
                dialog.ShowDialog(this);
        }

        private void fLockSelectedUsers(bool lockUsers)
        {
            // Nothing is sent when no user is selected.
            var guids = SelectedUsers.Select(u => u.Guid).ToList();
            if (guids.Count > 0)
                fCheck(LockUsers(guids, lockUsers, out string error), error);
        }

        internal void OpenChatWithSelectedUser()
        {
            var users = SelectedUsers;
            // Chat opens only for exactly one selected user and only while the chat item is
            // enabled. This check also covers the double-click path, which bypasses the menu.
            if (users.Count == 1 && fChatItem.Enabled)
                fChatWindow.OpenChat(users[0].Guid, users[0].Name, fToken, fSecret, true, null);
        }

        private void fSendMessage()
        {
            var guids = SelectedUsers.Select(u => u.Guid).ToList();
            if (guids.Count == 0)
                return;
            // The message dialog gets the admin name, the session credentials and the web client,
            // and sends on its own.
            using (var dialog = new SendMessageDialog(fRegSettings.AdminName, Icon, guids, fToken, fSecret, fWebCl))
                dialog.ShowDialog(this);
        }

        private void fPreferences()
        {
            using (var dialog = new ConfigDialog(fRegSettings, fChatWindow))
            {
                // Changed settings are taken over only after OK.
                if (dialog.ShowDialog(this) == DialogResult.OK)
                    ApplySettings();
            }
        }

        private void fAdminMessagesArrived(object sender, MessagesArrivedEventArgs e)
        {
            // The notice window is created again if the admin closed (disposed) it.
            if (fMessageDisplay == null || fMessageDisplay.IsDisposed)
                fMessageDisplay = new MessageHistoryDisplay { Icon = Icon };
            foreach (TextMessage message in e.Messages)
                fMessageDisplay.AddMessage(message.SenderName, message.Text);
            fMessageDisplay.Show(this);
        }

        private void fAdminStatusChanged(object sender, AdminStatusEventArgs e)
        {
            // The key in the Tag lets ApplySettings translate the notice again.
            fAdminStatusLabel.Tag = e.IsOnline ? "~AdminOnline" : "~AdminOffline";
            ASLang.Translate(fAdminStatusLabel);
        }

        #endregion

        #region Views

        private void fUpdateViews()
        {
            // The selections are remembered by group name and user GUID, so they survive the full
            // rebuild of both lists.
            string selectedGroup = SelectedGroup;
            fGroupList.BeginUpdate();
            fGroupList.Items.Clear();
            foreach (var entry in Groups.OrderBy(g => g.Key, StringComparer.CurrentCultureIgnoreCase))
            {
                var group = entry.Value.Data;
                var members = fUsers.Where(u => string.Equals(u.Group, entry.Key, StringComparison.InvariantCultureIgnoreCase)).ToList();
                // The profile column shows the profile's title. It shows the ID when the profile
                // is not among the loaded ones, and nothing when the group has no profile.
                string profile = group.ProfileId == null ? "" : fProdId.Profiles.FirstOrDefault(p => p.ProfileId == group.ProfileId)?.Title ?? group.ProfileId;
                // The expiry shows as a UTC date; 0 means no expiry and leaves the cell blank.
                string expiration = group.ExpirationTime > 0 ? DateTimeOffset.FromUnixTimeSeconds(group.ExpirationTime).UtcDateTime.ToShortDateString() : "";
                // Example for the quota column: min 2 and max 5 give "++---", while a max of -1
                // (no maximum) gives just "++".
                var item = new ListViewItem(new[]
                {
                    entry.Key, members.Count.ToString(), members.Count(u => u.OnlineTime >= 0).ToString(),
                    entry.Value.HasTimeSlots() ? "X" : "", expiration, profile,
                    // A plus for each licence the group is sure of, a dash for each further one up to the maximum.
                    new string('+', group.MinLicenses) + new string('-', Math.Max(0, group.MaxLicenses - group.MinLicenses))
                }) { Name = entry.Key, Selected = entry.Key == selectedGroup };
                fGroupList.Items.Add(item);
            }
            fGroupList.EndUpdate();

            var selectedUsers = SelectedUsers.Select(u => u.Guid).ToList();
            fUserList.BeginUpdate();
            fUserList.Items.Clear();
            foreach (User user in fUsers)
            {
                // The online time is in seconds and shows as hours:minutes; for example 3725 s
                // gives 1:02. A negative value means offline and leaves the cell blank.
                string online = user.OnlineTime >= 0 ? string.Format("{0}:{1:00}", user.OnlineTime / 3600, user.OnlineTime / 60 % 60) : "";
                // A lock time above 0 marks the user as locked.
                fUserList.Items.Add(new ListViewItem(new[] { user.Name, user.Group, online, user.LockTime > 0 ? ASLang.Translate("~Locked") : "" })
                    { Tag = user, Selected = selectedUsers.Contains(user.Guid) });
            }
            fUserList.EndUpdate();

            // Example: a product with 3 free of 10 shows as "Name: 3/10". Entries are separated by
            // two spaces.
            fLicensesLabel.Text = string.Join("  ", fProductLicenses.Select(p => string.Format("{0}: {1}/{2}", p.ProductName, p.Free, p.Total)));
            // When logged in, the status bar shows the licence ID, replacing any earlier error
            // text.
            if (IsLoggedIn)
                fStatusLabel.Text = fLicense.ID;
        }

        #endregion
    }
}
