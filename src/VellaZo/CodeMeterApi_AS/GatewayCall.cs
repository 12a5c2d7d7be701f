using System;
using System.Configuration;

namespace CodeMeterApi_AS
{
    /// <summary>
    /// Reads attributes (where the licence gateways, the web depot and the runtime download are)
    /// from the company's attribute server, whose URL is the setting "AttributeServerUrl":
    /// GET &lt;url&gt;?name=&lt;attribute&gt;&amp;ticket=&lt;ticket&gt;, answered with the value as text.
    /// </summary>
    public static class GatewayCall
    {
        private static string attributeServerUrl = ConfigurationManager.AppSettings["AttributeServerUrl"];

        /// <summary>
        /// Returns 0 with the value, or a negative code: -1 no server or no answer, -2 the server
        /// does not know the attribute (or refused), -3 proxy credentials missing.
        /// </summary>
        public static int GetAttributeValueFromAS_Server(string attributeName, int timeoutMs, string ticket, out string value)
        {
            value = null;
            if (String.IsNullOrWhiteSpace(attributeServerUrl))
            {
                return -1;
            }
            string url = attributeServerUrl + "?name=" + Uri.EscapeDataString(attributeName ?? "")
                + (ticket != null ? "&ticket=" + Uri.EscapeDataString(ticket) : "");
            string body;
            int status = GatewayHttp.Send(url, null, timeoutMs, out body);
            if (status == GatewayHttp.NotReachable)
            {
                return -1;
            }
            if (status == GatewayHttp.ProxyRefused)
            {
                return -3;
            }
            if (status != 200 || String.IsNullOrWhiteSpace(body))
            {
                return -2;
            }
            value = body.Trim();
            return 0;
        }
    }
}
