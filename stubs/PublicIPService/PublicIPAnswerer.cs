// Stands in for the web service that NetworkHelper.GetPublicIPAddress asks for this machine's
// public address: an HTTP listener on this machine that answers every request with the caller's
// IP address as plain text.
using System;
using System.Net;
using System.Text;
using System.Threading;

namespace PublicIPService
{
    public class PublicIPAnswerer
    {
        private readonly HttpListener _listener = new HttpListener();

        /// <summary>
        /// Starts answering at the given prefix, e.g. "http://127.0.0.1:14243/".
        /// </summary>
        public PublicIPAnswerer(string prefix)
        {
            _listener.Prefixes.Add(prefix);
            _listener.Start();
            _listener.BeginGetContext(Answer, null);
        }

        public void Stop()
        {
            _listener.Close();
        }

        private void Answer(IAsyncResult result)
        {
            HttpListenerContext context;
            try
            {
                context = _listener.EndGetContext(result);
                _listener.BeginGetContext(Answer, null);
            }
            catch (ObjectDisposedException)
            {
                return;
            }
            catch (HttpListenerException)
            {
                return;
            }
            byte[] body = Encoding.ASCII.GetBytes(context.Request.RemoteEndPoint.Address.ToString());
            context.Response.ContentType = "text/plain";
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        }

        /// <summary>
        /// dotnet run --project stubs/PublicIPService [prefix]; answers until the process is ended.
        /// </summary>
        public static void Main(string[] args)
        {
            string prefix = args.Length > 0 ? args[0] : "http://127.0.0.1:14243/";
            new PublicIPAnswerer(prefix);
            Console.WriteLine("Answering callers' addresses at {0}", prefix);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
