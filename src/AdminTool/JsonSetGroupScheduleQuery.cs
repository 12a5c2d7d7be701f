/*
 * Group requests that set a group's AccessSchedule or delete it; both pass their action name and
 * group to JsonGroupQuery, and only the set request carries a schedule.
 */
namespace AdminTool
{
    public class JsonSetGroupScheduleQuery : JsonGroupQuery
    {
        public AccessSchedule Schedule { get; set; }

        public JsonSetGroupScheduleQuery(string group, AccessSchedule schedule) : base("SetGroupSchedule", group)
        {
            Schedule = schedule;
        }
    }

    public class JsonDeleteGroupScheduleQuery : JsonGroupQuery
    {
        public JsonDeleteGroupScheduleQuery(string group) : base("DeleteGroupSchedule", group)
        {
        }
    }
}
