/*
 * Reply shape that holds a list of nested Profile records together with an integer Limit; each
 * profile pairs file details with an integer upload time.
 */
using System.Collections.Generic;
using RLACommon;

namespace AdminTool
{
    public class JsonGetAllProfilesReply : JsonReply
    {
        public class Profile
        {
            public string ProfileId { get; set; }
            public string Title { get; set; }
            public string FileName { get; set; }
            public string FileHash { get; set; }
            public int UploadTimeUTC { get; set; }
            public string Information { get; set; }
        }

        public List<Profile> Profiles { get; set; }
        public int Limit { get; set; }
    }
}
