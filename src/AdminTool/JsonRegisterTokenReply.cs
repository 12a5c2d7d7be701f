/*
 * Reply shape whose scalar fields describe a registered token and whose nested ServerFields holds
 * two lists of server strings, License and Chat.
 */
using System.Collections.Generic;
using RLACommon;

namespace AdminTool
{
    public class JsonRegisterTokenReply : JsonReply
    {
        public string ID { get; set; }
        public string Technology { get; set; }
        public bool IsHomeUse { get; set; }
        public int FeatureFlags { get; set; }
        public JsonRegisterTokenReply.ServerFields ServerList { get; set; }
        public int ExpirationTime { get; set; }

        public class ServerFields
        {
            public List<string> License { get; set; }
            public List<string> Chat { get; set; }
        }
    }
}
