// STAND-IN: a licence API that refuses every request. It is not the real licence service and
// knows no keys; it answers activation, validation and deactivation the way a licence API answers
// an unknown key, and serves 127.0.0.1 only. Tests point the add-in at it with
// LicenseManager.SetClient(new LicenseClient(null, server.BaseUrl)).
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Stubs.LicenseServer
{
    public sealed class RefusingLicenseServer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private int requests;

        public RefusingLicenseServer()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            BaseUrl = "http://127.0.0.1:" + port + "/v1/licenses/";
            listener.Prefixes.Add(BaseUrl);
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        /// <summary>The address to hand to LicenseClient (ends with a slash; the action is appended).</summary>
        public string BaseUrl { get; }

        /// <summary>Test-only: how many requests reached the server.</summary>
        public int Requests => requests;

        private void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = listener.GetContext(); }
                catch (Exception) { return; }
                Interlocked.Increment(ref requests);
                using (var reader = new StreamReader(context.Request.InputStream)) reader.ReadToEnd();
                string action = context.Request.Url.AbsolutePath.TrimEnd('/');
                action = action.Substring(action.LastIndexOf('/') + 1);
                string body;
                switch (action)
                {
                    case "activate":
                        body = "{\"activated\":false,\"error\":\"license_key not found.\",\"license_key\":null,\"instance\":null,\"meta\":null}";
                        break;
                    case "validate":
                        body = "{\"valid\":false,\"error\":\"license_key not found.\",\"license_key\":null,\"instance\":null,\"meta\":null}";
                        break;
                    case "deactivate":
                        body = "{\"deactivated\":false,\"error\":\"license_key not found.\",\"license_key\":null,\"meta\":null}";
                        break;
                    default:
                        body = "{\"error\":\"Not found.\"}";
                        break;
                }
                byte[] bytes = Encoding.UTF8.GetBytes(body);
                context.Response.StatusCode = 404;
                context.Response.ContentType = "application/json";
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        public void Dispose()
        {
            try { listener.Stop(); listener.Close(); } catch (Exception) { }
        }
    }
}
