/*
 * Reply shape with the Min and Max quota values and a list of excluded product codes.
 */
using System.Collections.Generic;
using RLACommon;

namespace AdminTool
{
    public class JsonGroupLicenseQuotasReply : JsonReply
    {
        public int Min { get; set; }
        public int Max { get; set; }
        public List<string> ExcludedProductCodes { get; set; }
    }
}
