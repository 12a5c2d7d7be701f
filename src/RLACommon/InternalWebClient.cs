/*
 * Each request made through GetWebRequest gets the constructor's timeout. Each response read by
 * either GetWebResponse overload records its content type, so the caller can read it after the
 * call returns.
 */
using System;
using System.Net;

namespace RLACommon
{
    /// <summary>
    /// WebClient that applies a timeout to every request and keeps the content type of the last
    /// reply.
    /// </summary>
    internal class InternalWebClient : WebClient
    {
        public int Timeout { get; private set; }

        public string ResponseContentType { get; private set; }

        public InternalWebClient(int timeout)
        {
            Timeout = timeout;
        }

        protected override WebRequest GetWebRequest(Uri address)
        {
            // Cleared first, so a request that gets no response does not keep the previous reply's
            // content type.
            ResponseContentType = null;
            var request = base.GetWebRequest(address);
            if (request != null)
            {
                request.Timeout = Timeout;
                // Only HttpWebRequest has ReadWriteTimeout, which limits stream reads and writes.
                // Timeout is in milliseconds.
                if (request is HttpWebRequest httpRequest)
                    httpRequest.ReadWriteTimeout = Timeout;
            }
            return request;
        }

        protected override WebResponse GetWebResponse(WebRequest request)
        {
            var response = base.GetWebResponse(request);
            ResponseContentType = response?.ContentType;
            return response;
        }

        protected override WebResponse GetWebResponse(WebRequest request, IAsyncResult result)
        {
            var response = base.GetWebResponse(request, result);
            ResponseContentType = response?.ContentType;
            return response;
        }
    }
}
