/*
 * Reply shape with lists of groups and users. Each Group record holds that group's expiration,
 * license quota, profile and schedule settings, and each User record holds its group and lock
 * time.
 */
using System.Collections.Generic;
using RLACommon;

namespace AdminTool
{
    public class JsonGetAllUsersReply : JsonReply
    {
        public class User
        {
            public string Name { get; set; }
            public string GUID { get; set; }
            public string Group { get; set; }
            public int LockTime { get; set; }

            /// <summary>
            /// LockTime starts at -1, so a User whose value is never filled in keeps -1 rather than
            /// the default 0.
            /// </summary>
            public User()
            {
                LockTime = -1;
            }
        }

        public class Group
        {
            public string Name { get; set; }
            public int ExpirationTime { get; set; }
            public int PeriodRunning { get; set; }
            public int MinLicenses { get; set; }
            public int MaxLicenses { get; set; }
            public List<string> ExcludedProductCodes { get; set; }
            public string ProfileId { get; set; }
            public AccessSchedule Schedule { get; set; }
        }

        public List<Group> Groups;
        public List<User> Users;
    }
}
