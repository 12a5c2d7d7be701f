using System;
using System.IO;
using System.Net;

namespace RLACommon
{
    /// <summary>
    /// Raw body and content type of a server reply that could not be used, so it can be shown,
    /// copied or saved.
    /// </summary>
    [Serializable]
    public class ServerResponse
    {
        public string ContentType { get; private set; }
        public string Content { get; private set; }

        public ServerResponse(string contentType, string content)
        {
            ContentType = contentType;
            Content = content;
        }

        /// <summary>
        /// Reads the body of a (error) response; null when there is no response.
        /// </summary>
        public static ServerResponse Create(WebResponse response)
        {
            if (response == null)
                return null;

            string content = null;
            try
            {
                using (var stream = response.GetResponseStream())
                {
                    if (stream != null)
                    {
                        using (var reader = new StreamReader(stream))
                            content = reader.ReadToEnd();
                    }
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("Exception in ServerResponse.Create: " + ex.Message);
            }
            return new ServerResponse(response.ContentType, content);
        }

        /// <summary>
        /// True when the reply is an HTML page (e.g. from a proxy) instead of the expected data.
        /// </summary>
        public bool IsHtmlResponse()
        {
            if (!string.IsNullOrEmpty(ContentType) &&
                ContentType.IndexOf("text/html", StringComparison.OrdinalIgnoreCase) >= 0)
                return true;

            string start = (Content ?? "").TrimStart();
            return start.StartsWith("<!DOCTYPE html", StringComparison.OrdinalIgnoreCase) ||
                   start.StartsWith("<html", StringComparison.OrdinalIgnoreCase);
        }
    }
}
