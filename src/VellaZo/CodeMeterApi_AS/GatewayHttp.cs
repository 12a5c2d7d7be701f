/*
 * Sends one GET or JSON POST and turns the outcome into an int: an HTTP status with its body, or a
 * negative code when no HTTP reply came or a proxy's demand for credentials went unanswered. On a
 * 407 reply Send asks the user through AskForProxyCredentials and sends the request again, as long
 * as the user keeps giving credentials. Credentials the user chose to remember sit in a static
 * field and go with every later request of the process.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Windows.Forms;

namespace CodeMeterApi_AS
{
    /// <summary>
    /// HTTP requests of the wrapper and of <see cref="GatewayCall"/>. A proxy that asks for
    /// credentials gets them from the proxy-credentials dialog, shown over
    /// CodeMeterWrapper.proxyDialogParentWindow; without a parent window no dialog is shown.
    /// </summary>
    internal static class GatewayHttp
    {
        /// <summary>
        /// Negative, so neither code can be mistaken for an HTTP status, which GatewayCall compares
        /// against 200.
        /// </summary>
        public const int NotReachable = -1;
        public const int ProxyRefused = -2;

        /// <summary>
        /// Set only when the user ticks the remember box; until then the first attempt of each
        /// request goes without proxy credentials.
        /// </summary>
        private static NetworkCredential proxyCredentials;

        /// <summary>
        /// GET (postJson null) or POST of JSON. Returns the HTTP status with the reply body, or
        /// NotReachable / ProxyRefused.
        /// </summary>
        public static int Send(string url, string postJson, int timeoutMs, out string body)
        {
            body = null;
            NetworkCredential credentials = proxyCredentials;
            // Each pass builds a new request, because an HttpWebRequest cannot be sent twice; the
            // loop ends on any reply other than 407 or when no credentials come.
            while (true)
            {
                HttpWebRequest request;
                try
                {
                    request = (HttpWebRequest)WebRequest.Create(url);
                }
                catch (Exception)
                {
                    // WebRequest.Create throws for a malformed URL or an unsupported scheme, which
                    // is reported like a missing server.
                    return NotReachable;
                }
                request.Timeout = timeoutMs;
                if (request.Proxy != null && credentials != null)
                {
                    request.Proxy.Credentials = credentials;
                }
                HttpWebResponse response = null;
                try
                {
                    if (postJson != null)
                    {
                        byte[] data = Encoding.UTF8.GetBytes(postJson);
                        request.Method = "POST";
                        request.ContentType = "application/json";
                        request.ContentLength = data.Length;
                        using (Stream stream = request.GetRequestStream())
                        {
                            stream.Write(data, 0, data.Length);
                        }
                    }
                    response = (HttpWebResponse)request.GetResponse();
                }
                catch (WebException e)
                {
                    // GetResponse also throws a WebException for error statuses, with the reply
                    // attached; only failures with no reply at all, such as a timeout or a failed
                    // connection, become NotReachable.
                    response = e.Response as HttpWebResponse;
                    if (response == null)
                    {
                        return NotReachable;
                    }
                }
                catch (Exception)
                {
                    return NotReachable;
                }
                using (response)
                {
                    if (response.StatusCode == HttpStatusCode.ProxyAuthenticationRequired)
                    {
                        if (!AskForProxyCredentials(out credentials))
                        {
                            return ProxyRefused;
                        }
                        // Retries with the credentials just entered; a proxy that rejects them
                        // answers 407 again and the user is asked once more.
                        continue;
                    }
                    using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
                    {
                        body = reader.ReadToEnd();
                    }
                    // Error statuses such as 404 or 500 come back here with their body, not as
                    // NotReachable.
                    return (int)response.StatusCode;
                }
            }
        }

        /// <summary>
        /// Asks the user; credentials to be remembered are used for every later request.
        /// </summary>
        private static bool AskForProxyCredentials(out NetworkCredential credentials)
        {
            credentials = null;
            // The "as" cast yields null for an owner that is no WinForms Control, so such an owner
            // gets no dialog either.
            Control parent = CodeMeterWrapper.proxyDialogParentWindow as Control;
            if (parent == null || parent.IsDisposed)
            {
                return false;
            }
            Func<NetworkCredential> ask = () =>
            {
                using (ProxyCredentialsDialog dialog = new ProxyCredentialsDialog(CodeMeterWrapper.proxyDialogTexts))
                {
                    if (dialog.ShowDialog(parent) != DialogResult.OK)
                    {
                        return null;
                    }
                    NetworkCredential given = new NetworkCredential(dialog.UserName, dialog.Password);
                    if (dialog.Remember)
                    {
                        proxyCredentials = given;
                    }
                    return given;
                }
            };
            // Control.Invoke runs the dialog on the thread that owns the parent window when Send
            // runs on a worker thread.
            credentials = parent.InvokeRequired ? (NetworkCredential)parent.Invoke(ask) : ask();
            return credentials != null;
        }
    }
}
