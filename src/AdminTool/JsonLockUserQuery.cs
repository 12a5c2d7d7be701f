/*
 * Requests over a list of user names. Locking adds an integer LockTime and unlocking adds nothing;
 * both pass their action name and the list to JsonUserListQuery.
 */
using System.Collections.Generic;

namespace AdminTool
{
    public class JsonLockUserQuery : JsonUserListQuery
    {
        public int LockTime { get; private set; }

        public JsonLockUserQuery(List<string> users, int lockTime)
            : base("LockUser", users)
        {
            LockTime = lockTime;
        }
    }

    public class JsonUnlockUserQuery : JsonUserListQuery
    {
        public JsonUnlockUserQuery(List<string> users)
            : base("UnlockUser", users)
        {
        }
    }
}
