/*
 * Reply shape that carries a single ProfileId string.
 */
using RLACommon;

namespace AdminTool
{
    public class JsonUploadProfileReply : JsonReply
    {
        public string ProfileId { get; set; }
    }
}
