/*
 * Group requests that either attach a profile to a group by ProfileId or remove the group's
 * profile; both pass their action name and group to JsonGroupQuery.
 */
using RLACommon;

namespace AdminTool
{
    public class JsonSetGroupProfileQuery : JsonGroupQuery
    {
        public string ProfileId { get; set; }

        public JsonSetGroupProfileQuery(string group, string profileId) : base("SetGroupProfile", group)
        {
            ProfileId = profileId;
        }
    }

    public class JsonRemoveGroupProfileQuery : JsonGroupQuery
    {
        public JsonRemoveGroupProfileQuery(string group) : base("RemoveGroupProfile", group)
        {
        }
    }
}
