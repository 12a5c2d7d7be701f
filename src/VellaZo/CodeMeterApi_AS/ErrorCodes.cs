namespace CodeMeterApi_AS
{
    /// <summary>
    /// Results of the licence gateway calls of <see cref="CodeMeterWrapper"/>.
    /// </summary>
    public enum ErrorCodes
    {
        OK = 0,
        // the gateway could not be reached or answered with something that is no gateway reply
        ServerNotReachable = 1,
        // the gateway answered and refused the request
        RequestRefused = 2,
        // the gateway does not know the ticket
        UnknownTicket = 3,
        // the proxy asked for credentials and none were given
        ProxyAuthenticationRequired = 4,
        // no gateway URL was given
        NoServerGiven = 5,
    }
}
