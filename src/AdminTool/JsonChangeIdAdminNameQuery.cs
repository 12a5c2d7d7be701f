/*
 * Request with the action name "ChangeAdminName" that carries the new admin name, which the
 * constructor stores in NewAdminName.
 */
using RLACommon;

namespace AdminTool
{
    public class JsonChangeIdAdminNameQuery : JsonAdminActionQuery
    {
        public string NewAdminName { get; set; }

        public JsonChangeIdAdminNameQuery(string newAdminName)
            : base("ChangeAdminName")
        {
            NewAdminName = newAdminName;
        }
    }
}
