/*
 * Reply shape that lists active users and per-product license counts as two lists of nested User
 * and ProductLicense records.
 */
using System.Collections.Generic;
using RLACommon;

namespace AdminTool
{
    public class JsonGetActiveUsersReply : JsonReply
    {
        public class User
        {
            public string Name { get; set; }
            public string GUID { get; set; }
            public string Group { get; set; }
            public int OnlineTime { get; set; }

            /// <summary>
            /// OnlineTime starts at -1, so a User whose value is never filled in keeps -1 rather
            /// than the default 0.
            /// </summary>
            public User()
            {
                OnlineTime = -1;
            }
        }

        public class ProductLicense
        {
            public string ProductCode { get; set; }
            public string ProductName { get; set; }
            public string LicenseType { get; set; }
            public int Total { get; set; }
            public int Free { get; set; }
        }

        public List<User> ActiveUsers { get; set; }
        public List<ProductLicense> ProductLicenses { get; set; }
    }
}
