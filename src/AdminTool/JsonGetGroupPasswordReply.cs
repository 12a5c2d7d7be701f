/*
 * Reply shape that carries a single Password string.
 */
using RLACommon;

namespace AdminTool
{
    public class JsonGetGroupPasswordReply : JsonReply
    {
        public string Password { get; set; }
    }
}
