/*
 * Group requests to set or fetch license quotas. The set request stores the minimum, the maximum
 * and the excluded product codes exactly as given, while the fetch request carries only the group
 * name.
 */
using System.Collections.Generic;

namespace AdminTool
{
    public class JsonSetLicenseQuotasQuery : JsonGroupQuery
    {
        public int Min { get; private set; }
        public int Max { get; private set; }
        public List<string> ExcludedProductCodes { get; private set; }

        public JsonSetLicenseQuotasQuery(string group, int min, int max, List<string> excludedProductCodes)
            : base("SetLicenseQuotas", group)
        {
            Min = min;
            Max = max;
            ExcludedProductCodes = excludedProductCodes;
        }
    }

    public class JsonGetLicenseQuotasQuery : JsonGroupQuery
    {
        public JsonGetLicenseQuotasQuery(string group) : base("GetLicenseQuotas", group)
        {
        }
    }
}
