/*
 * Builds wss endpoint URLs for a port and opens client web sockets that present a client
 * certificate loaded from disk. TestConnection and SendWSSMessage both get a socket from
 * CreateWebSocket, connect by blocking on ConnectAsync with Wait, and dispose the socket when
 * their using block ends. CreateWebSocket also sets static ServicePointManager values, the
 * certificate callback and allowed TLS versions, which are shared by the whole process and reset
 * on every call.
 */
#region Usings

using System;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.WebSockets;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;

#endregion

namespace MineVio.Infrastructure.Helpers
{
    /// <summary>
    ///     Helper class for web sockets
    /// </summary>
    public sealed class WebSocketHelper
    {
        public static readonly string WSS_BASE_URL = "wss://wss.vendor.example";
        public static readonly string WSS_LOCAL_BASE_URL = "wss://localhost";




        /// <summary>
        ///     Gets the Web socket End point URL
        /// </summary>
        /// <param name="port">the port on which java web socket is opened</param>
        /// <returns></returns>
        public static string GetWSSUrl(int port)
        {
            // With port 8443 the result is WSS_BASE_URL followed by ":8443/websocket".
            return string.Format("{0}:{1}/websocket", WSS_BASE_URL, port);
        }

        public static string GetLocalWSSUrl(int port)
        {
            return string.Format("{0}:{1}/websocket", WSS_LOCAL_BASE_URL, port);
        }

        #region private

        /// <summary>
        ///     Private consturctor
        /// </summary>
        private WebSocketHelper()
        {
        }

        #endregion

        #region Public Methods

        /// <summary>
        ///     tests whether a web socket connection can be opened at the given url
        /// </summary>
        /// <param name="wssUrl"></param>
        /// <returns></returns>
        public static bool TestConnection(string wssUrl)
        {
            // Any exception here yields false instead of reaching the caller: a malformed URL, an
            // unreadable certificate file, or a refused or failed connection (which Wait wraps in
            // an AggregateException).
            try
            {
                using (var client = CreateWebSocket())
                {
                    var url = new Uri(wssUrl);
                    client.ConnectAsync(url, CancellationToken.None).Wait();
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private static ClientWebSocket CreateWebSocket()
        {
            // A null proxy makes the socket connect directly, skipping any default system proxy.
            var theWebSocket = new ClientWebSocket { Options = { Proxy = null } };
            ServicePointManager.ServerCertificateValidationCallback = ValidateServerCertificate;
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls |
                                                   SecurityProtocolType.Tls11 |
                                                   SecurityProtocolType.Tls12;


            // The certificate file is read on every call, so a missing file throws here.
            X509Certificate2 cert =
                new X509Certificate2(Path.Combine(Helper.ServiceLocation,Helper.CERT_FILE_NAME));
            theWebSocket.Options.ClientCertificates.Add(cert);
            return theWebSocket;
        }

        /// <summary>
        /// Unlike TestConnection, failures reach the caller. The text is sent as one complete UTF-8
        /// text frame, and only when the socket reports Open.
        /// </summary>
        public static void SendWSSMessage(string wssUrl, string msg)
        {
            using (var client = CreateWebSocket())
            {
                var url = new Uri(wssUrl);
                client.ConnectAsync(url, CancellationToken.None).Wait();
                
                if (client.State != WebSocketState.Open)
                {
                    client.ConnectAsync(url, CancellationToken.None);
                }
                if (client.State == WebSocketState.Open)
                {
                    var outputBuffer = new ArraySegment<byte>(Encoding.UTF8.GetBytes(msg));
                    client.SendAsync(outputBuffer, WebSocketMessageType.Text, true, CancellationToken.None).Wait();
                }
            }
            
        }

        /// <summary>
        /// A server certificate is accepted only when no SSL policy errors are reported, so a
        /// certificate whose name does not match the URL host is rejected.
        /// </summary>
        private static bool ValidateServerCertificate(object sender,
                                                      X509Certificate certificate,
                                                      X509Chain chain,
                                                      SslPolicyErrors sslPolicyErrors)
        {
            return sslPolicyErrors == SslPolicyErrors.None;
        }

        #endregion
    }
}
