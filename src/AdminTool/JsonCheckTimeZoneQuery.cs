/*
 * Request with the action name "CheckTimeZone"; the constructor stores the given time zone id in
 * TimeZone.
 */
using RLACommon;

namespace AdminTool
{
    public class JsonCheckTimeZoneQuery : JsonAdminActionQuery
    {
        public string TimeZone { get; set; }

        public JsonCheckTimeZoneQuery(string windowsTimeZoneId)
            : base("CheckTimeZone")
        {
            this.TimeZone = windowsTimeZoneId;
        }
    }
}
