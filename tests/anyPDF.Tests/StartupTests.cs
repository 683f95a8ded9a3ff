/*
 * Tests the start-up helpers that run without WPF: the update check and the user fingerprint.
 * CheckAgainstServedVersion binds an HttpListener to a free loopback port and answers one request
 * on a background task. It then runs UpdateManager.IsNewerVersionAvailable against that server's
 * version.txt and waits for the serving task before the listener is disposed. The unreachable case
 * uses a port that nothing listens on.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using anyPDF.Tools;
using Xunit;

namespace anyPDF.Tests
{
    /// <summary>
    /// The start-up helpers that run without WPF: the update check against a local web server and
    /// the user fingerprint. (SingleInstance needs a WPF Application type, which does not load here.)
    /// </summary>
    public class StartupTests
    {
        /// <summary>
        /// Port 0 lets the system choose an unused port. The listener is stopped right away so that
        /// the port is free for the caller to bind or to leave closed.
        /// </summary>
        private static int GetFreePort()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// Serves versionText once on 127.0.0.1 and runs the update check against it.
        /// </summary>
        private static bool CheckAgainstServedVersion(string versionText, Version currentVersion)
        {
            string prefix = "http://127.0.0.1:" + GetFreePort() + "/";
            using (HttpListener server = new HttpListener())
            {
                server.Prefixes.Add(prefix);
                server.Start();
                // GetContext blocks until one request arrives and answers it with versionText,
                // whatever path was asked for.
                Task serving = Task.Run(() =>
                {
                    HttpListenerContext context = server.GetContext();
                    byte[] body = Encoding.UTF8.GetBytes(versionText);
                    context.Response.OutputStream.Write(body, 0, body.Length);
                    context.Response.Close();
                });
                bool newer = UpdateManager.IsNewerVersionAvailable(prefix + "version.txt", currentVersion);
                // Waiting makes sure the response has been sent, and any error from the serving
                // task is rethrown, before the using block disposes the listener.
                serving.Wait();
                return newer;
            }
        }

        [Fact]
        public void UpdateCheck_FindsNewerVersion()
        {
            Assert.True(CheckAgainstServedVersion("1.0.1.0\n", new Version(1, 0, 0, 0)));
        }

        [Fact]
        public void UpdateCheck_SameVersionIsNotNewer()
        {
            // An equal version counts as not newer, so only a strictly higher one returns true.
            Assert.False(CheckAgainstServedVersion("1.0.0.0\n", new Version(1, 0, 0, 0)));
        }

        [Fact]
        public void UpdateCheck_FailsWhenUnreachable()
        {
            string closedAddress = "http://127.0.0.1:" + GetFreePort() + "/version.txt";
            // Nothing listens on the freed port, so the connection fails; the check throws rather
            // than returning false.
            Assert.ThrowsAny<Exception>(() => UpdateManager.IsNewerVersionAvailable(closedAddress, new Version(1, 0, 0, 0)));
        }

        [Fact]
        public void FingerPrint_IsStableAndNotEmpty()
        {
            UserManager.Manage();
            string first = UserManager.Snitch.FingerPrint;
            // Manage runs twice, and the fingerprint must come out the same and non-empty both
            // times.
            UserManager.Manage();

            Assert.False(string.IsNullOrEmpty(first));
            Assert.Equal(first, UserManager.Snitch.FingerPrint);
        }
    }
}
