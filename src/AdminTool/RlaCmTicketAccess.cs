/*
 * Builds an admin action as a JSON query named by its action string and sends it through the
 * shared RLAWebClient to the configured server script. IdentifyTickets reads the reply as a
 * JsonIdentifyTicketsReply, so the ticket list comes back as well. The other three calls go
 * through Send and read a plain JsonReply. The client, script, token and secret given to the
 * constructor stay fixed for the instance and are reused on every call.
 */
using System.Windows.Forms;
using RLACommon;

namespace AdminTool
{
    /// <summary>
    /// Handles the CodeMeter tickets of an RLA license on the RLA server: every call is an admin
    /// query (QueryServer on the admin script) with the session's token and secret.
    /// StatusCode 0 means success; otherwise ErrorMessage holds the server's or the transport's error.
    /// </summary>
    public class RlaCmTicketAccess
    {
        public class Response
        {
            public int StatusCode { get; set; }
            public string ErrorMessage { get; set; }
        }

        public class IdentifyTicketsResponse : Response
        {
            public class Ticket
            {
                public string CmTicket { get; set; }
                public string ProductName { get; set; }
                public string LicenseType { get; set; }
                public string Information { get; set; }
                public int LicenseCount { get; set; }
                public int TotalLicenseCount { get; set; }
                public bool Activateable { get; set; }
                public bool Removeable { get; set; }
            }

            /// <summary>
            /// Null when no reply was parsed, and then StatusCode is -1.
            /// </summary>
            public Ticket[] Tickets { get; set; }
        }

        private readonly RLAWebClient _webClient;
        private readonly string _serverScript;
        private readonly string _token;
        private readonly string _secret;

        public RlaCmTicketAccess(RLAWebClient webClient, string serverScript, string token, string secret)
        {
            _webClient = webClient;
            _serverScript = serverScript;
            _token = token;
            _secret = secret;
        }

        public IdentifyTicketsResponse IdentifyTickets(string license)
        {
            string error = null;
            // No owner form is passed here, and error goes by ref so that QueryServer can set it.
            var reply = _webClient.QueryServer<JsonIdentifyTicketsReply>(null, new JsonLicenseQuery("IdentifyTickets", license),
                _serverScript, _token, _secret, null, false, ref error);
            // A null reply becomes StatusCode -1, which stays apart from any status the server
            // sends, and ErrorMessage holds whatever QueryServer put into error.
            return new IdentifyTicketsResponse { StatusCode = reply?.Status ?? -1, ErrorMessage = error, Tickets = reply?.Tickets };
        }

        public Response RemoveTicket(IWin32Window owner, string cmTicket, string license)
        {
            return Send(owner, new JsonCmTicketQuery("RemoveTicket", license, cmTicket));
        }

        public Response AddTicket(IWin32Window owner, string cmTicket, string license)
        {
            return Send(owner, new JsonCmTicketQuery("AddTicket", license, cmTicket));
        }

        public Response CheckAndUpdateRlaLicense(string license)
        {
            return Send(null, new JsonLicenseQuery("CheckAndUpdateRlaLicense", license));
        }

        private Response Send(IWin32Window owner, JsonAdminActionQuery query)
        {
            string error = null;
            // For an IWin32Window that is not a Form, owner as Form gives null, and
            // CheckAndUpdateRlaLicense passes null itself, so in both cases QueryServer gets no
            // owner.
            var reply = _webClient.QueryServer<JsonReply>(owner as Form, query, _serverScript, _token, _secret, null, false, ref error);
            return new Response { StatusCode = reply?.Status ?? -1, ErrorMessage = error };
        }
    }
}
