// Shared HTTP listener of the two stand-ins in this folder (the CodeMeter licence gateway and the
// company's attribute server): listens on http://127.0.0.1:<port>/ and hands each request to
// Handle on a pool thread until disposed.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace LicenseServers
{
    public abstract class HttpStandIn : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private Thread thread;

        public readonly string BaseUrl;

        protected HttpStandIn(int port)
        {
            BaseUrl = "http://127.0.0.1:" + port + "/";
            listener.Prefixes.Add(BaseUrl);
        }

        public void Start()
        {
            listener.Start();
            thread = new Thread(Serve) { IsBackground = true };
            thread.Start();
        }

        private void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                ThreadPool.QueueUserWorkItem(_ => Answer(context));
            }
        }

        private void Answer(HttpListenerContext context)
        {
            try
            {
                string body;
                using (StreamReader reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                {
                    body = reader.ReadToEnd();
                }
                string contentType;
                int status = Handle(context.Request, body, out string reply, out contentType);
                byte[] bytes = Encoding.UTF8.GetBytes(reply ?? "");
                context.Response.StatusCode = status;
                context.Response.ContentType = contentType;
                context.Response.ContentLength64 = bytes.Length;
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.OutputStream.Close();
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e.Message);
                try { context.Response.Abort(); } catch (Exception) { }
            }
        }

        /// <summary>
        /// Returns the HTTP status of the reply to one request.
        /// </summary>
        protected abstract int Handle(HttpListenerRequest request, string body, out string reply, out string contentType);

        public void Dispose()
        {
            try
            {
                listener.Stop();
                listener.Close();
            }
            catch (ObjectDisposedException)
            {
            }
        }
    }
}
