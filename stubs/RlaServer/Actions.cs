// Stand-in for the suite's RLA licence and chat servers: the admin actions and chat events.
// It refuses every licence decision (RegisterToken, account creation with a ticket, AddTicket,
// CheckAndUpdateRlaLicense); no data, argument or setting makes one succeed.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace RlaServer
{
    public partial class StandInServer
    {
        private const int MaxFileSize = 10 * 1024 * 1024;
        /// <summary>The admin counts as online this long after their last poll.</summary>
        private static readonly TimeSpan OnlineWindow = TimeSpan.FromSeconds(30);

        private AdminAccount _admin;
        private List<Group> _groups;
        private List<User> _users;
        private List<JObject> _products;
        private List<Profile> _profiles;
        private List<JObject> _tickets;
        private readonly Dictionary<string, Session> _sessions = new Dictionary<string, Session>();
        private readonly List<JObject> _adminQueue = new List<JObject>();
        private readonly Dictionary<string, List<JObject>> _userQueues = new Dictionary<string, List<JObject>>();
        private DateTime _adminLastPoll = DateTime.MinValue;

        private static JObject Ok()
        {
            return new JObject { ["Status"] = 0 };
        }

        private static JObject Fail(string message)
        {
            return new JObject { ["Status"] = 1, ["ErrorMessage"] = message };
        }

        private static JObject Refused(string what)
        {
            // Status 2 keeps a licence refusal apart from an ordinary failure, which Fail reports
            // as Status 1. Only the leading phrase of the message varies, so nothing in the query
            // can change this outcome.
            return new JObject { ["Status"] = 2, ["ErrorMessage"] = what + " is a licence decision, which this stand-in server always refuses." };
        }

        private string NewId(string prefix)
        {
            return prefix + Guid.NewGuid().ToString("N").Substring(0, 12);
        }

        private static int UnixNow()
        {
            return (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        }

        #region admin script

        private JObject AdminAction(string action, JObject q, Session session, byte[] file, out byte[] download)
        {
            download = null;
            switch (action)
            {
                case "Init":
                    var created = new Session { Token = Guid.NewGuid().ToString("N"), Secret = Guid.NewGuid().ToString("N") };
                    _sessions[created.Token] = created;
                    var init = Ok();
                    init["Token"] = created.Token;
                    init["Secret"] = created.Secret;
                    return init;
                case "RegisterToken":
                    return Refused("Registering a licence");
                case "AddTicket":
                    return Refused("Adding a ticket");
                case "CheckAndUpdateRlaLicense":
                    return Refused("Updating the licence");
            }
            if (action == null)
                return Fail("Unknown action.");
            // This check runs before the session and admin checks, so a caller with no session, or
            // one calling after DeleteAccount, still gets the refusal. It catches any action whose
            // name contains "Account" except DeleteAccount, and any query that carries a Ticket or
            // TicketNumber field. For example, a RemoveTicket query that also holds a Ticket field
            // is refused here and never reaches the CmTicket lookup below.
            if ((action.Contains("Account") && action != "DeleteAccount") || q["Ticket"] != null || q["TicketNumber"] != null)
                return Refused("Creating an account with a ticket");
            if (session == null || session.GUID != null)
                return Fail("Unknown session. Please log in again.");
            if (_admin == null)
                return Fail("The admin account does not exist.");

            string groupName = (string)q["Group"];
            Group group = _groups.FirstOrDefault(g => g.Name == groupName);
            JObject reply = Ok();
            switch (action)
            {
                case "ChangeAdminName":
                    _admin.Name = (string)q["NewAdminName"];
                    return reply;
                case "ChangeAdminPassword":
                    _admin.Password = (string)q["NewPassword"];
                    return reply;
                case "DeleteAccount":
                    _admin = null;
                    _groups.Clear();
                    _users.Clear();
                    _profiles.Clear();
                    _tickets.Clear();
                    _products.Clear();
                    return reply;
                case "NewGroup":
                    if (string.IsNullOrWhiteSpace(groupName))
                        return Fail("A group needs a name.");
                    if (group != null)
                        return Fail("The group " + groupName + " exists already.");
                    _groups.Add(new Group { Name = groupName, Password = (string)q["NewPassword"], MaxLicenses = -1 });
                    return reply;
                case "GetAllUsers":
                    if (groupName != null && group == null)
                        return Fail("Unknown group " + groupName + ".");
                    reply["Groups"] = new JArray(_groups.Where(g => group == null || g == group).Select(g => new JObject
                    {
                        ["Name"] = g.Name, ["ExpirationTime"] = g.ExpirationTime, ["PeriodRunning"] = g.PeriodRunning,
                        ["MinLicenses"] = g.MinLicenses, ["MaxLicenses"] = g.MaxLicenses,
                        ["ExcludedProductCodes"] = new JArray(g.ExcludedProductCodes), ["ProfileId"] = g.ProfileId,
                        ["Schedule"] = g.Schedule
                    }));
                    reply["Users"] = new JArray(_users.Where(u => group == null || u.Group == group.Name).Select(u => new JObject
                    {
                        ["Name"] = u.Name, ["GUID"] = u.GUID, ["Group"] = u.Group, ["LockTime"] = u.LockTime
                    }));
                    return reply;
                case "GetActiveUsers":
                    if (groupName != null && group == null)
                        return Fail("Unknown group " + groupName + ".");
                    _adminLastPoll = (int?)q["AdminOnline"] == 0 ? DateTime.MinValue : DateTime.UtcNow;
                    reply["ActiveUsers"] = new JArray(_users.Where(u => IsOnline(u) && (group == null || u.Group == group.Name)).Select(u => new JObject
                    {
                        ["Name"] = u.Name, ["GUID"] = u.GUID, ["Group"] = u.Group,
                        ["OnlineTime"] = (int)(DateTime.UtcNow - u.OnlineSince).TotalSeconds
                    }));
                    // The product licences go back exactly as they were seeded from data.json.
                    // DeleteAccount empties them and no other action here changes them, so no
                    // action moves these counts.
                    reply["ProductLicenses"] = new JArray(_products);
                    return reply;
                case "LockUser":
                case "UnlockUser":
                    var guids = q["Users"] as JArray ?? new JArray();
                    var users = guids.Select(g => _users.FirstOrDefault(u => u.GUID == (string)g)).ToList();
                    if (users.Count == 0 || users.Contains(null))
                        return Fail("Unknown user.");
                    foreach (var user in users)
                        user.LockTime = action == "LockUser" ? (int)q["LockTime"] : 0;
                    return reply;
                case "CheckTimeZone":
                    try
                    {
                        TimeZoneInfo.FindSystemTimeZoneById((string)q["TimeZone"]);
                        return reply;
                    }
                    catch (Exception)
                    {
                        return Fail("Unknown time zone " + (string)q["TimeZone"] + ".");
                    }
                case "GetAllProfiles":
                    reply["Profiles"] = new JArray(_profiles.Select(p => new JObject
                    {
                        ["ProfileId"] = p.ProfileId, ["Title"] = p.Title, ["FileName"] = p.FileName,
                        ["FileHash"] = p.FileHash, ["UploadTimeUTC"] = p.UploadTimeUTC, ["Information"] = p.Information
                    }));
                    reply["Limit"] = _admin.ProfileLimit;
                    return reply;
                case "UploadProfile":
                    return UploadProfile(q, file);
                case "DeleteProfile":
                case "DownloadProfile":
                    var profile = _profiles.FirstOrDefault(p => p.ProfileId == (string)q["ProfileId"]);
                    if (profile == null)
                        return Fail("Unknown profile.");
                    if (action == "DownloadProfile")
                    {
                        download = profile.Bytes;
                        return reply;
                    }
                    _profiles.Remove(profile);
                    foreach (var g in _groups.Where(g => g.ProfileId == profile.ProfileId))
                        g.ProfileId = null;
                    return reply;
                case "IdentifyTickets":
                case "RemoveTicket":
                    if (!string.IsNullOrEmpty((string)q["License"]) && (string)q["License"] != _admin.ID)
                        return Fail("Unknown licence " + (string)q["License"] + ".");
                    if (action == "IdentifyTickets")
                    {
                        // The ticket list can only shrink, through RemoveTicket of a ticket marked
                        // Removeable or through DeleteAccount. Nothing adds to it, because
                        // AddTicket is refused.
                        reply["Tickets"] = new JArray(_tickets);
                        return reply;
                    }
                    var ticket = _tickets.FirstOrDefault(t => (string)t["CmTicket"] == (string)q["CmTicket"]);
                    if (ticket == null)
                        return Fail("Unknown ticket " + (string)q["CmTicket"] + ".");
                    if (!(bool)ticket["Removeable"])
                        return Fail("The ticket " + (string)q["CmTicket"] + " cannot be removed.");
                    _tickets.Remove(ticket);
                    return reply;
            }

            // The remaining actions work on an existing group.
            if (group == null)
                return Fail(action + ": unknown group " + groupName + ".");
            switch (action)
            {
                case "DeleteGroup":
                    _groups.Remove(group);
                    _users.RemoveAll(u => u.Group == group.Name);
                    return reply;
                case "GetGroupPassword":
                    reply["Password"] = group.Password;
                    return reply;
                case "ChangeGroupPassword":
                    group.Password = (string)q["NewPassword"];
                    return reply;
                case "GetGroupExpiration":
                    reply["ExpirationTime"] = group.ExpirationTime;
                    reply["PeriodRunning"] = group.PeriodRunning;
                    return reply;
                case "SetGroupExpiration":
                    group.ExpirationTime = (int)(long)q["ExpirationTime"];
                    group.PeriodRunning = (bool)q["StartExpiration"] ? 1 : 0;
                    return reply;
                case "GetLicenseQuotas":
                    reply["Min"] = group.MinLicenses;
                    reply["Max"] = group.MaxLicenses;
                    reply["ExcludedProductCodes"] = new JArray(group.ExcludedProductCodes);
                    return reply;
                case "SetLicenseQuotas":
                    group.MinLicenses = (int)q["Min"];
                    group.MaxLicenses = (int)q["Max"];
                    group.ExcludedProductCodes = (q["ExcludedProductCodes"] as JArray)?.Select(c => (string)c).ToList() ?? new List<string>();
                    return reply;
                case "SetGroupSchedule":
                    group.Schedule = q["Schedule"];
                    return reply;
                case "DeleteGroupSchedule":
                    group.Schedule = null;
                    return reply;
                case "SetGroupProfile":
                    if (!_profiles.Any(p => p.ProfileId == (string)q["ProfileId"]))
                        return Fail("Unknown profile.");
                    group.ProfileId = (string)q["ProfileId"];
                    return reply;
                case "RemoveGroupProfile":
                    group.ProfileId = null;
                    return reply;
            }
            return Fail("Unknown action " + action + ".");
        }

        private JObject UploadProfile(JObject q, byte[] file)
        {
            if (file == null)
                return Fail("The profile file is missing.");
            string id = (string)q["ProfileId"];
            var profile = string.IsNullOrEmpty(id) ? null : _profiles.FirstOrDefault(p => p.ProfileId == id);
            if (!string.IsNullOrEmpty(id) && profile == null)
                return Fail("Unknown profile.");
            if (profile == null)
            {
                if (_profiles.Count >= _admin.ProfileLimit)
                    return Fail("No more than " + _admin.ProfileLimit + " profiles are allowed.");
                profile = new Profile { ProfileId = NewId("profile-") };
                _profiles.Add(profile);
            }
            profile.Title = (string)q["ProfileTitle"];
            profile.FileName = (string)q["ProfileFileName"];
            profile.FileHash = (string)q["ProfileFileHash"];
            profile.UploadTimeUTC = UnixNow();
            profile.Bytes = file;
            File.WriteAllBytes(Path.Combine(_filesDir, profile.ProfileId + ".fscpf"), file);
            var reply = Ok();
            reply["ProfileId"] = profile.ProfileId;
            return reply;
        }

        private bool IsOnline(User user)
        {
            return user.Online || DateTime.UtcNow - user.LastSeen < OnlineWindow;
        }

        #endregion

        #region chat scripts

        private JObject ChatEvent(string script, string action, JObject q, Session session, byte[] file, string baseUrl)
        {
            if (session == null)
                return Fail("Unknown session. Please log in again.");
            if (_admin == null)
                return Fail("The admin account does not exist.");
            User sender = session.GUID == null ? null : _users.FirstOrDefault(u => u.GUID == session.GUID);
            if (session.GUID != null && sender == null)
                return Fail("Unknown user.");

            if (script == "getmessage.pl" && action == "GetMessages")
            {
                List<JObject> queue;
                if (sender == null)
                {
                    _adminLastPoll = DateTime.UtcNow;
                    queue = _adminQueue;
                }
                else
                {
                    if (!IsOnline(sender))
                        sender.OnlineSince = DateTime.UtcNow;
                    sender.LastSeen = DateTime.UtcNow;
                    queue = UserQueue(sender.GUID);
                }
                var messages = Ok();
                messages["AdminOnline"] = DateTime.UtcNow - _adminLastPoll < OnlineWindow ? 1 : 0;
                messages["Messages"] = new JArray(queue);
                queue.Clear();
                return messages;
            }
            if (script != "sendmessage.pl" || (action != "SendChatMessage" && action != "SendMessageToUsers"))
                return Fail("Unknown event " + action + ".");

            string text = (string)q["Message"];
            JArray attachments = null;
            if (action == "SendChatMessage" && (file != null || q["FileAttachment"] != null))
            {
                if (file == null)
                    return Fail("The file is missing.");
                if (file.Length > MaxFileSize)
                    return Fail("The file is too large.");
                string fileId = NewId("file-");
                File.WriteAllBytes(Path.Combine(_filesDir, fileId), file);
                string name = (string)q["FileAttachment"] ?? "file";
                attachments = new JArray(new JObject { ["ID"] = fileId, ["Server"] = baseUrl, ["Name"] = name, ["Size"] = file.Length });
                if (string.IsNullOrEmpty(text))
                    text = name;
            }

            if (sender != null)
            {
                // A user writes to the admin; notices go only from the admin to users.
                if (action != "SendChatMessage")
                    return Fail("Only the admin sends notices.");
                _adminQueue.Add(Message(sender.GUID, sender.Name, null, text, attachments));
                return Ok();
            }

            var targets = q["Users"] is JArray list ? list.Select(g => (string)g).ToList() : null;
            if (targets == null && action == "SendMessageToUsers")
                targets = _users.Select(u => u.GUID).ToList();
            if (targets == null || targets.Count == 0)
                return Fail("No recipient.");
            if (targets.Any(g => !_users.Any(u => u.GUID == g)))
                return Fail("Unknown user.");
            string senderName = (string)q["SenderName"] ?? _admin.Name;
            foreach (var guid in targets)
            {
                UserQueue(guid).Add(action == "SendMessageToUsers"
                    ? Message(null, senderName, text, null, null)
                    : Message(null, senderName, null, text, attachments));
            }
            return Ok();
        }

        private List<JObject> UserQueue(string guid)
        {
            List<JObject> queue;
            if (!_userQueues.TryGetValue(guid, out queue))
                _userQueues[guid] = queue = new List<JObject>();
            return queue;
        }

        private static JObject Message(string sender, string senderName, string messageBox, string chatMessage, JArray attachments)
        {
            return new JObject
            {
                ["Sender"] = sender, ["SenderName"] = senderName, ["MessageBox"] = messageBox,
                ["ChatMessage"] = chatMessage, ["FileAttachments"] = attachments
            };
        }

        #endregion
    }
}
