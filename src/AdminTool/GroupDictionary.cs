using System;
using System.Collections.Generic;

namespace AdminTool
{
    /// <summary>
    /// One group of the admin licence as GetAllUsers sends it.
    /// </summary>
    public class GroupInfo
    {
        public JsonGetAllUsersReply.Group Data { get; private set; }

        public GroupInfo(JsonGetAllUsersReply.Group data)
        {
            Data = data;
        }

        /// <summary>
        /// The group's access schedule; the server sends it as Schedule.
        /// </summary>
        public AccessSchedule TimeSlotInfo
        {
            get { return Data.Schedule; }
        }

        public bool HasTimeSlots()
        {
            return TimeSlotInfo != null && TimeSlotInfo.HasTimeSlots();
        }
    }

    /// <summary>
    /// The groups of the admin licence by name.
    /// </summary>
    public class GroupDictionary : Dictionary<string, GroupInfo>
    {
        /// <summary>
        /// Takes over the groups of a GetAllUsers reply: groups the reply no longer holds are
        /// dropped, the others replaced or added.
        /// </summary>
        public void Update(List<JsonGetAllUsersReply.Group> groups)
        {
            Clear();
            if (groups == null)
                return;
            foreach (var group in groups)
            {
                if (group != null && group.Name != null)
                    this[group.Name] = new GroupInfo(group);
            }
        }

        /// <summary>
        /// Groups that use the profile oldProfileId use newProfileId instead. Nothing is replaced
        /// when no old profile is given.
        /// </summary>
        public void ReplaceProfile(string oldProfileId, string newProfileId)
        {
            if (string.IsNullOrEmpty(oldProfileId))
                return;
            foreach (GroupInfo group in Values)
            {
                if (string.Equals(group.Data.ProfileId, oldProfileId, StringComparison.Ordinal))
                    group.Data.ProfileId = newProfileId;
            }
        }

        public int GetNumberOfGroupsThatUseProfile(string profileId)
        {
            int count = 0;
            if (string.IsNullOrEmpty(profileId))
                return count;
            foreach (GroupInfo group in Values)
            {
                if (string.Equals(group.Data.ProfileId, profileId, StringComparison.Ordinal))
                    count++;
            }
            return count;
        }
    }
}
