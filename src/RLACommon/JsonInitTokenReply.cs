/*
 * Reply shape that adds a secret and a token string to the common status fields of JsonReply.
 */
namespace RLACommon
{
    public class JsonInitTokenReply : JsonReply
    {
        public string Secret { get; set; }
        public string Token { get; set; }
    }
}
