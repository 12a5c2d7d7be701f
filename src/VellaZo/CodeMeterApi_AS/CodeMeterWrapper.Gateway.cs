/*
 * Client side of the licence gateway. Each public method builds a JSON request for one operation
 * and passes it to CallGateway. CallGateway posts it and turns transport problems and the reply's
 * "Error" field into an ErrorCodes value and a message. The overload taking replyField pulls one
 * string, such as "Lif" or "Rau", out of a successful reply. An activation runs DoActivation,
 * imports the returned update, reads the container's context again as a receipt and sends it with
 * ConfirmLicenseUpdate.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace CodeMeterApi_AS
{
    public static partial class CodeMeterWrapper
    {
        /// <summary>
        /// 60 * 1000 = 60000, passed unchanged as the timeout argument of GatewayHttp.Send for
        /// every operation.
        /// </summary>
        private const int GatewayTimeout = 60 * 1000;

        /// <summary>
        /// Sends one request to the licence gateway: POST gatewayUrl + operation with a JSON
        /// object; the gateway answers with a JSON object, which names an "Error" (one of
        /// <see cref="ErrorCodes"/>) and a "Message" when it refuses.
        /// </summary>
        private static ErrorCodes CallGateway(string gatewayUrl, string operation, JObject request, out JObject reply, out string message)
        {
            reply = null;
            message = null;
            // A blank or whitespace URL fails before any request is sent.
            if (String.IsNullOrWhiteSpace(gatewayUrl))
            {
                message = GetErrorMessage(ErrorCodes.NoServerGiven);
                return ErrorCodes.NoServerGiven;
            }
            string body;
            // The operation is appended as is, so gatewayUrl must end with its path separator: a
            // base ending in "/" plus "lif" gives a path ending in "/lif".
            int status = GatewayHttp.Send(gatewayUrl + operation, request.ToString(Formatting.None), GatewayTimeout, out body);
            // A proxy refusal is reported before the body is parsed, since that body is not the
            // gateway's JSON.
            if (status == GatewayHttp.ProxyRefused)
            {
                message = GetErrorMessage(ErrorCodes.ProxyAuthenticationRequired);
                return ErrorCodes.ProxyAuthenticationRequired;
            }
            try
            {
                // A null body becomes empty text, which throws like any body that isn't a JSON
                // object, and the call ends as ServerNotReachable.
                reply = JObject.Parse(body ?? "");
            }
            catch (JsonException)
            {
                message = GetErrorMessage(ErrorCodes.ServerNotReachable);
                return ErrorCodes.ServerNotReachable;
            }
            ErrorCodes error;
            // The reply's "Error" wins over the HTTP status. Without it, status 200 counts as OK
            // and any other status gives "", which fails to parse and becomes ServerNotReachable:
            // 500 with {} gives ServerNotReachable, and 200 with "Error":"UnknownTicket" gives
            // UnknownTicket. A numeric text also parses, even one naming no member, and
            // GetErrorMessage then gives "Unknown error N.".
            if (!Enum.TryParse((string)reply["Error"] ?? (status == 200 ? "OK" : ""), out error))
            {
                error = ErrorCodes.ServerNotReachable;
            }
            // The gateway's own "Message" is preferred; without it the standard text for the code
            // is used.
            message = (string)reply["Message"] ?? GetErrorMessage(error);
            return error;
        }

        private static ErrorCodes CallGateway(string gatewayUrl, string operation, JObject request, string replyField, out string value)
        {
            JObject reply;
            string message;
            ErrorCodes result = CallGateway(gatewayUrl, operation, request, out reply, out message);
            // reply is read only on OK, which is reached only after a successful parse. A missing
            // field still gives null there.
            value = result == ErrorCodes.OK ? (string)reply[replyField] : null;
            return result;
        }

        private static string GetErrorMessage(ErrorCodes code)
        {
            switch (code)
            {
                case ErrorCodes.OK: return "OK";
                case ErrorCodes.ServerNotReachable: return "The license server cannot be reached.";
                case ErrorCodes.RequestRefused: return "The license server refused the request.";
                case ErrorCodes.UnknownTicket: return "The ticket is unknown to the license server.";
                case ErrorCodes.ProxyAuthenticationRequired: return "The proxy server requires credentials.";
                case ErrorCodes.NoServerGiven: return "No license server is given.";
                // Codes with no case of their own, including numeric ones parsed from the reply,
                // show their number.
                default: return "Unknown error " + (int)code + ".";
            }
        }

        /// <summary>
        /// Looks the ticket up on the gateway and aggregates its licences.
        /// </summary>
        public static ReturnType GetTicketInfo(string gatewayUrl, string ticket, out TicketInfo info, out string extendedErrorMessage)
        {
            info = null;
            JObject reply;
            // CallGateway has already set extendedErrorMessage for every result, so only the parse
            // failure below replaces it.
            ErrorCodes result = CallGateway(gatewayUrl, "ticketinfo", new JObject { ["Ticket"] = ticket }, out reply, out extendedErrorMessage);
            switch (result)
            {
                case ErrorCodes.OK:
                    try
                    {
                        // A reply without "Licenses" gives a ticket with no licences rather than
                        // an error.
                        info = new TicketInfo(ticket, reply["Licenses"]?.ToObject<List<License>>() ?? new List<License>());
                        return ReturnType.Ok;
                    }
                    catch (JsonException e)
                    {
                        // The gateway's message is replaced by the deserializer's, because the
                        // gateway reported OK.
                        extendedErrorMessage = e.Message;
                        return ReturnType.UnknownError;
                    }
                case ErrorCodes.UnknownTicket:
                    return ReturnType.UnknownTicket;
                case ErrorCodes.ServerNotReachable:
                // Transport, proxy, missing-URL and refusal codes all reach the caller as
                // ServerError; any other code is reported as UnknownError.
                case ErrorCodes.RequestRefused:
                case ErrorCodes.ProxyAuthenticationRequired:
                case ErrorCodes.NoServerGiven:
                    return ReturnType.ServerError;
                default:
                    return ReturnType.UnknownError;
            }
        }

        /// <summary>
        /// The licence information file from which a CmActLicense container is created.
        /// </summary>
        public static ErrorCodes GetLicenseInformationFile(string gatewayUrl, uint firmCode, string cmActId, out string lif)
        {
            // FirmCode goes out as a JSON number; a non-OK result leaves lif null.
            return CallGateway(gatewayUrl, "lif", new JObject { ["FirmCode"] = firmCode, ["CmActId"] = cmActId }, "Lif", out lif);
        }

        /// <summary>
        /// Activates the licences into the container of rac; reactivate restores licences whose
        /// container was lost. Gives the remote update to import.
        /// </summary>
        public static ErrorCodes DoActivation(bool reactivate, string gatewayUrl, string ticket, uint firmCode, string rac, List<uint> licenseIds, string cmActId, out string rau)
        {
            // LicenseIds becomes a JSON array with one number per id, and the Reactivate flag is
            // sent as a JSON boolean.
            return CallGateway(gatewayUrl, "activate", new JObject { ["Ticket"] = ticket, ["Reactivate"] = reactivate, ["FirmCode"] = firmCode, ["Rac"] = rac, ["LicenseIds"] = new JArray(licenseIds), ["CmActId"] = cmActId }, "Rau", out rau);
        }

        /// <summary>
        /// Updates licences already in container serial (replacement licences).
        /// </summary>
        public static ErrorCodes DoActivation2(string gatewayUrl, string ticket, uint firmCode, string rac, List<uint> licenseIds, string cmActId, string serial, out string rau)
        {
            return CallGateway(gatewayUrl, "update", new JObject { ["Ticket"] = ticket, ["FirmCode"] = firmCode, ["Rac"] = rac, ["LicenseIds"] = new JArray(licenseIds), ["CmActId"] = cmActId, ["Serial"] = serial }, "Rau", out rau);
        }

        public static ErrorCodes DoDeactivation(string gatewayUrl, string ticket, uint firmCode, string rac, List<uint> licenseIds, string cmActId, string serial, out string rau)
        {
            // Like activation, this gives a remote update to import; the container is named by
            // serial.
            return CallGateway(gatewayUrl, "deactivate", new JObject { ["Ticket"] = ticket, ["FirmCode"] = firmCode, ["Rac"] = rac, ["LicenseIds"] = new JArray(licenseIds), ["CmActId"] = cmActId, ["Serial"] = serial }, "Rau", out rau);
        }

        /// <summary>
        /// Sends the receipt (the context read after the import), which completes the transfer.
        /// </summary>
        public static ErrorCodes ConfirmLicenseUpdate(string gatewayUrl, string receiptRac, string ticket, string serial)
        {
            string unused;
            // Only the result counts; the "Serial" field read from the reply is thrown away.
            return CallGateway(gatewayUrl, "confirm", new JObject { ["Ticket"] = ticket, ["Rac"] = receiptRac, ["Serial"] = serial }, "Serial", out unused);
        }

        /// <summary>
        /// The next remote update still pending for container serial.
        /// </summary>
        public static ErrorCodes GetLicenseUpdateAgain(string gatewayUrl, string ticket, string serial, out string rau)
        {
            // Returns null in rau unless the gateway answers OK with a "Rau" field.
            return CallGateway(gatewayUrl, "updateagain", new JObject { ["Ticket"] = ticket, ["Serial"] = serial }, "Rau", out rau);
        }
    }
}
