// Stand-in for the CodeMeter licence gateway, the licence server the activation wizard sends its
// ticket lookups, activations, updates, deactivations, confirmations, update-again requests and
// licence information file requests to (POST <gateway base URL><operation> with a JSON body).
// It is a licence server, so it refuses every request: a ticket that is not five groups of five
// letters or digits is refused as unknown, every other request as refused. No request or setting
// makes it succeed.
using System;
using System.Net;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LicenseServers
{
    public class LicenseGatewayStandIn : HttpStandIn
    {
        private static readonly Regex TicketFormat = new Regex("^[A-Z0-9]{5}(-[A-Z0-9]{5}){4}$");

        public LicenseGatewayStandIn(int port) : base(port)
        {
        }

        protected override int Handle(HttpListenerRequest request, string body, out string reply, out string contentType)
        {
            contentType = "application/json";
            string operation = request.Url.Segments[request.Url.Segments.Length - 1].Trim('/');
            string ticket = null;
            try
            {
                ticket = (string)JObject.Parse(body)["Ticket"];
            }
            catch (JsonException)
            {
            }
            Console.WriteLine("gateway: " + request.HttpMethod + " " + request.Url.AbsolutePath + (ticket != null ? " ticket " + ticket : ""));
            if (ticket != null && !TicketFormat.IsMatch(ticket))
            {
                reply = new JObject { ["Error"] = "UnknownTicket", ["Message"] = "The ticket " + ticket + " is unknown." }.ToString();
                return 404;
            }
            reply = new JObject { ["Error"] = "RequestRefused", ["Message"] = "The licence gateway refuses the request '" + operation + "'." }.ToString();
            return 403;
        }
    }
}
