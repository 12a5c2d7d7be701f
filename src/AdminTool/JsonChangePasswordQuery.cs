/*
 * Requests that carry a password are built on JsonChangePasswordQuery, which passes its action
 * name to JsonAdminActionQuery and stores the password and an optional group. Each public subclass
 * fixes the action and which arguments it forwards: changing the admin password passes no group,
 * while changing a group password and creating a new group pass both. JsonDeleteGroupQuery instead
 * derives from JsonGroupQuery and carries only the group name.
 */
using RLACommon;
using Newtonsoft.Json;

namespace AdminTool
{
    public class JsonChangePasswordQuery : JsonAdminActionQuery
    {
        public string NewPassword { get; private set; }
        /// <summary>
        /// Newtonsoft leaves Group out of the serialized JSON when it is null, so the admin
        /// password request, which passes null, is written without a Group property.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string Group { get; private set; }

        protected JsonChangePasswordQuery(string action, string newPassword, string group)
            : base(action)
        {
            NewPassword = newPassword;
            Group = group;
        }
    }

    public class JsonChangeIdPasswordQuery : JsonChangePasswordQuery
    {
        public JsonChangeIdPasswordQuery(string password)
            : base("ChangeAdminPassword", password, null)
        {
        }
    }

    public class JsonChangeGroupPasswordQuery : JsonChangePasswordQuery
    {
        public JsonChangeGroupPasswordQuery(string group, string newPassword)
            : base("ChangeGroupPassword", newPassword, group)
        {
        }
    }

    public class JsonAddGroupQuery : JsonChangePasswordQuery
    {
        public JsonAddGroupQuery(string group, string password)
            : base("NewGroup", password, group)
        {
        }
    }

    public class JsonDeleteGroupQuery : JsonGroupQuery
    {
        public JsonDeleteGroupQuery(string group)
            : base("DeleteGroup", group)
        {
        }
    }
}
