/*
 * Brings the example web site up on a loopback port for the hosted tests and tears it down at the
 * end. The constructor walks up from the test output folder to find example/site.sh, takes a free
 * port, runs the script with "start" and then polls a page until it answers. Dispose runs "stop"
 * and deletes the port-named folder under /tmp. Between those calls, tests reach the site through
 * Url, Get, PostXml and RawPost, which all build their addresses from the same Port. Field reads
 * hidden form values out of a fetched page.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

namespace Common.Tests
{
    /// <summary>
    /// Starts the example site under Apache with mod_mono (example/site.sh) on a free port for the
    /// tests of the hosted parts, and stops it afterwards.
    /// </summary>
    public class SiteFixture : IDisposable
    {
        public readonly string ExampleDir;
        public readonly int Port;
        /// <summary>
        /// The folder Apache serves: site.sh's copy of example/.
        /// </summary>
        public string SiteDir
        {
            get { return "/tmp/common-example-" + Port + "/site"; }
        }

        public SiteFixture()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            // Climbs one folder at a time until a parent holds example/site.sh. TrimEnd('/') is
            // needed because GetDirectoryName of a path ending in a slash returns that same
            // folder, so the loop would not move up from the base directory.
            while (!File.Exists(Path.Combine(dir, "example", "site.sh")))
            {
                dir = Path.GetDirectoryName(dir.TrimEnd('/'));
            }
            ExampleDir = Path.Combine(dir, "example");
            // Binding port 0 lets the OS choose a free port. The number is read and the listener
            // stopped at once, so that site.sh can bind Apache to that port.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            Site("start");
            // Polls up to 120 times, 500 ms apart, so the site gets at least a minute to start.
            // Any WebException counts as not ready yet, whether the connection is refused or an
            // error status comes back.
            for (int i = 0; i < 120; i++)
            {
                try
                {
                    Get("/Default.aspx?CommonUploadID=warmup");
                    return;
                }
                catch (WebException)
                {
                    Thread.Sleep(500);
                }
            }
            throw new Exception("the example site did not answer");
        }

        private void Site(string command)
        {
            // Runs site.sh in example/ with the command and this fixture's port, and waits for it
            // to exit. Passing the same port to start and stop addresses the same site instance. A
            // non-zero exit code fails through Assert.Equal.
            Process p = Process.Start(new ProcessStartInfo("bash", string.Format("site.sh {0} {1} --no-build", command, Port)) { WorkingDirectory = ExampleDir, UseShellExecute = false });
            p.WaitForExit();
            Assert.Equal(0, p.ExitCode);
        }

        public string Url(string path)
        {
            return "http://127.0.0.1:" + Port + path;
        }

        public string Get(string path)
        {
            using (WebClient client = new WebClient())
            {
                return client.DownloadString(Url(path));
            }
        }

        public string PostXml(string xml)
        {
            using (WebClient client = new WebClient())
            {
                return client.UploadString(Url("/CommonToolsASHX_XML.ashx"), xml);
            }
        }

        /// <summary>
        /// Sends a request over a raw socket, the body in chunks with a pause between them; stops
        /// after sendBytes bytes of the body (and then closes) when sendBytes is less than its length.
        /// </summary>
        public string RawPost(string path, string contentType, byte[] body, int chunk, int pauseMs, int sendBytes)
        {
            using (TcpClient client = new TcpClient("127.0.0.1", Port))
            {
                NetworkStream stream = client.GetStream();
                // Content-Length always states the full body length, even when sendBytes is
                // smaller. The server then expects bytes that never come and sees the connection
                // close in mid-body. For example, with chunk 16384 and sendBytes 65536 the loop
                // makes four writes, pausing after each one.
                byte[] head = Encoding.ASCII.GetBytes(string.Format("POST {0} HTTP/1.0\r\nHost: 127.0.0.1\r\nContent-Type: {1}\r\nContent-Length: {2}\r\n\r\n", path, contentType, body.Length));
                stream.Write(head, 0, head.Length);
                for (int sent = 0; sent < sendBytes; sent += chunk)
                {
                    stream.Write(body, sent, Math.Min(chunk, sendBytes - sent));
                    Thread.Sleep(pauseMs);
                }
                if (sendBytes < body.Length)
                {
                    return null;
                }
                // Under HTTP/1.0 the server closes the connection after responding, which ends
                // ReadToEnd. The string returned includes the status line and the headers.
                return new StreamReader(stream).ReadToEnd();
            }
        }

        public static string Field(string page, string name)
        {
            // Matches an input whose name and id both equal name, which is how ASP.NET writes
            // __VIEWSTATE and __EVENTVALIDATION. When there is no match the empty Group value
            // makes the result an empty string.
            return Regex.Match(page, "name=\"" + name + "\" id=\"" + name + "\" value=\"([^\"]*)\"").Groups[1].Value;
        }

        public void Dispose()
        {
            Site("stop");
            // Removes the parent of SiteDir, the whole /tmp/common-example-<port> folder, along
            // with the site copy inside it.
            Directory.Delete(Path.GetDirectoryName(SiteDir), true);
        }
    }

    /// <summary>
    /// Every class marked [Collection("site")] shares one SiteFixture instance. The site therefore
    /// starts once for all of them, and xunit does not run those classes in parallel.
    /// </summary>
    [CollectionDefinition("site")]
    public class SiteCollection : ICollectionFixture<SiteFixture>
    {
    }
}
