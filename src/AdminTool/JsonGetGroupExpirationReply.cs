/*
 * Reply shape with a group's integer expiration time and running period.
 */
using RLACommon;

namespace AdminTool
{
    public class JsonGetGroupExpirationReply : JsonReply
    {
        public int ExpirationTime { get; set; }
        public int PeriodRunning { get; set; }
    }
}
