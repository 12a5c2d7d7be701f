/*
 * Requests aimed at one group: JsonGroupQuery passes each subclass's fixed action name to
 * JsonAdminActionQuery and stores the group name. Each subclass adds only the fields its action
 * needs. Setting the expiration adds a time and a start flag, and fetching active users adds an
 * admin-online flag. The expiration, password and all-users fetches add nothing.
 */
namespace AdminTool
{
    public class JsonGroupQuery : JsonAdminActionQuery
    {
        public string Group { get; private set; }

        /// <summary>
        /// Protected, so only subclasses that supply a fixed action name can create it.
        /// </summary>
        protected JsonGroupQuery(string action, string group)
            : base(action)
        {
            Group = group;
        }
    }


    public class JsonSetGroupExpirationQuery : JsonGroupQuery
    {
        public uint ExpirationTime { get; set; }
        public bool StartExpiration { get; set; }

        public JsonSetGroupExpirationQuery(string group, uint expirationTime, bool start)
            : base("SetGroupExpiration", group)
        {
            ExpirationTime = expirationTime;
            StartExpiration = start;
        }
    }

    public class JsonGetGroupExpirationQuery : JsonGroupQuery
    {
        public JsonGetGroupExpirationQuery(string group)
            : base("GetGroupExpiration", group)
        {
        }
    }

    public class JsonGetGroupPasswordQuery : JsonGroupQuery
    {
        public JsonGetGroupPasswordQuery(string group)
            : base("GetGroupPassword", group)
        {
        }
    }

    public class JsonGetActiveUsersQuery : JsonGroupQuery
    {
        public int AdminOnline { get; private set; }
        public JsonGetActiveUsersQuery(string group, bool adminOnline)
            : base("GetActiveUsers", group)
        {
            // Stored as an integer, 1 for true and 0 for false, rather than as a bool.
            AdminOnline = adminOnline ? 1 : 0;
        }
    }

    public class JsonGetAllUsersQuery : JsonGroupQuery
    {
        public JsonGetAllUsersQuery(string group) : base("GetAllUsers", group)
        {
        }
    }
}
