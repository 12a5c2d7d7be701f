using RLACommon;

namespace AdminTool
{
    /// <summary>
    /// represents a query that names the RLA license whose CodeMeter tickets are handled.
    /// </summary>
    public class JsonLicenseQuery : JsonAdminActionQuery
    {
        #region public properties

        /// <summary>
        /// The RLA license the tickets belong to
        /// </summary>
        public string License { get; private set; }

        #endregion

        #region constructors

        /// <summary>
        /// create an instance and set its corresponding properties.
        /// Used with the actions IdentifyTickets and CheckAndUpdateRlaLicense.
        /// </summary>
        public JsonLicenseQuery(string action, string license) : base(action)
        {
            License = license;
        }

        #endregion
    }

    /// <summary>
    /// represents a query for one CodeMeter ticket of an RLA license (actions AddTicket and RemoveTicket).
    /// </summary>
    public class JsonCmTicketQuery : JsonLicenseQuery
    {
        #region public properties

        /// <summary>
        /// The CodeMeter ticket number
        /// </summary>
        public string CmTicket { get; private set; }

        #endregion

        #region constructors

        /// <summary>
        /// create an instance and set its corresponding properties.
        /// </summary>
        public JsonCmTicketQuery(string action, string license, string cmTicket) : base(action, license)
        {
            CmTicket = cmTicket;
        }

        #endregion
    }

    /// <summary>
    /// Lists the CodeMeter tickets of an RLA license.
    /// </summary>
    public class JsonIdentifyTicketsReply : JsonReply
    {
        public RlaCmTicketAccess.IdentifyTicketsResponse.Ticket[] Tickets { get; set; }
    }
}
