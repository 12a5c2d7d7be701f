namespace ASLanguage
{
    /// <summary>
    /// Proxy login used for the requests of RLAWebClient; both null means no proxy login.
    /// </summary>
    public static class ProxyCredentials
    {
        public static string proxyUserName;
        public static string proxyPassword;
    }
}
