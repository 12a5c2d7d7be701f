// Stand-in for the company's attribute server, which tells the activation wizard where the
// licence gateways, the web depot and the CodeMeter runtime download are
// (GET <base URL>attributes?name=<attribute>&ticket=<ticket>, answered with the value as text).
// The values come from attributes.json, where {gateway} is the licence gateway stand-in's base
// URL and {self} this server's. The web depot and download pages it points to are answered here
// with a short page each.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using Newtonsoft.Json;

namespace LicenseServers
{
    public class AttributeServerStandIn : HttpStandIn
    {
        private readonly Dictionary<string, string> attributes = new Dictionary<string, string>();

        public AttributeServerStandIn(int port, string gatewayBaseUrl, string attributesFile = null) : base(port)
        {
            string file = attributesFile ?? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "attributes.json");
            foreach (KeyValuePair<string, string> pair in JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(file)))
            {
                attributes[pair.Key] = pair.Value.Replace("{gateway}", gatewayBaseUrl).Replace("{self}", BaseUrl);
            }
        }

        protected override int Handle(HttpListenerRequest request, string body, out string reply, out string contentType)
        {
            contentType = "text/plain; charset=utf-8";
            string path = request.Url.AbsolutePath.Trim('/');
            Console.WriteLine("attributes: " + request.Url.PathAndQuery);
            if (path == "attributes")
            {
                string value;
                if (attributes.TryGetValue(request.QueryString["name"] ?? "", out value))
                {
                    reply = value;
                    return 200;
                }
                reply = "unknown attribute";
                return 404;
            }
            contentType = "text/html; charset=utf-8";
            if (path.StartsWith("depot"))
            {
                reply = "<html><body><h1>Web depot</h1><p>Ticket " + WebUtility.HtmlEncode(request.QueryString["id"]) + "</p><p>The licence gateway of this installation transfers no licences.</p></body></html>";
                return 200;
            }
            if (path.StartsWith("runtime"))
            {
                reply = "<html><body><h1>CodeMeter runtime download</h1><p>Language: " + WebUtility.HtmlEncode(request.QueryString["lang"]) + "</p></body></html>";
                return 200;
            }
            reply = "not found";
            return 404;
        }
    }
}
