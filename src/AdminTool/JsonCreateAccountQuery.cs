namespace AdminTool
{
    /// <summary>
    /// Creates an admin account from a licence ticket, with the user name and password the admin
    /// logs in with afterwards (ManageAccountDialog collects them).
    /// </summary>
    public class JsonCreateAccountQuery : JsonAdminActionQuery
    {
        public string UserName { get; private set; }
        public string Password { get; private set; }
        public string Ticket { get; private set; }

        public JsonCreateAccountQuery(string userName, string password, string ticket)
            : base("CreateAccount")
        {
            UserName = userName;
            Password = password;
            Ticket = ticket;
        }
    }
}
