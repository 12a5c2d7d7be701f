using System.Collections.Generic;

namespace AdminTool
{
    /// <summary>
    /// What the admin licence holds for the profile management: the uploaded profiles, the most
    /// profiles the licence allows and the groups that use them. ManageProfilesDialog locks on it
    /// while it swaps the profile list.
    /// </summary>
    public class ProductId
    {
        public List<JsonGetAllProfilesReply.Profile> Profiles { get; set; } = new List<JsonGetAllProfilesReply.Profile>();

        public int MaxNumberOfProfiles { get; set; }

        public GroupDictionary Groups { get; } = new GroupDictionary();
    }
}
