/*
 * Tests HttpHelp both as an HTTP client and as a file sender. The fetch test runs a local
 * HttpListener on a background thread and serves fixed-length binary, chunked binary and UTF-8
 * text. The file test builds an HttpContext over TestWorkerRequest, which feeds in a verb, an
 * optional form body and a Range header, and captures the status, headers and body written back.
 * It checks a whole-file 200 response, a 206 response from byte 20000, and the false result for a
 * missing file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Web;
using System.Web.Hosting;
using Common.Web.Net;
using Xunit;

namespace Common.Tests
{
    /// <summary>A request for page.aspx with a verb, query, form and Range header; records the response.</summary>
    public class TestWorkerRequest : SimpleWorkerRequest
    {
        /// <summary>
        /// The verb and range are handed back by the overrides below, and the form is stored as
        /// ASCII bytes; a null form means the request has no body.
        /// </summary>
        private readonly string verb, range;
        private readonly byte[] form;
        /// <summary>
        /// The status starts at 200 and SendStatus overwrites it, so a response that never sets a
        /// status still reads as 200.
        /// </summary>
        public int Status = 200;
        /// <summary>
        /// Keys are case-insensitive, so lookups such as "Content-Length" match however the runtime
        /// spells the header name.
        /// </summary>
        public readonly Dictionary<string, string> Headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        public readonly MemoryStream Body = new MemoryStream();

        public TestWorkerRequest(string verb, string query, string form, string range) : base("page.aspx", query, new StringWriter())
        {
            this.verb = verb;
            this.range = range;
            this.form = form == null ? null : Encoding.ASCII.GetBytes(form);
        }

        public override string GetHttpVerbName() => verb;
        /// <summary>
        /// The Range value comes from the constructor. Content-Type and Content-Length are reported
        /// only when a form is present, so that the body is parsed as form data. Every other header
        /// falls through to the base class.
        /// </summary>
        public override string GetKnownRequestHeader(int index)
        {
            if (index == HeaderRange) return range;
            if (form != null && index == HeaderContentType) return "application/x-www-form-urlencoded";
            if (form != null && index == HeaderContentLength) return form.Length.ToString();
            return base.GetKnownRequestHeader(index);
        }
        public override byte[] GetPreloadedEntityBody() => form;
        /// <summary>
        /// The whole body counts as preloaded, so the runtime has nothing more to read from the
        /// request.
        /// </summary>
        public override bool IsEntireEntityBodyIsPreloaded() => true;
        public override void SendStatus(int statusCode, string statusDescription) => Status = statusCode;
        /// <summary>
        /// Known headers arrive as indexes and are stored under their names, so the test can look
        /// them up by name.
        /// </summary>
        public override void SendKnownResponseHeader(int index, string value) => Headers[GetKnownResponseHeaderName(index)] = value;
        public override void SendUnknownResponseHeader(string name, string value) => Headers[name] = value;
        /// <summary>
        /// Each block the runtime sends is appended, so after a flush Body holds the full response
        /// payload.
        /// </summary>
        public override void SendResponseFromMemory(byte[] data, int length) => Body.Write(data, 0, length);
    }

    public class HttpHelpTests
    {
        [Fact]
        public void FetchesBytesAndTextFromAUrl()
        {
            int port;
            // Binding to port 0 lets the OS pick a free port, which is read back and released for
            // the HttpListener to take.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();

            byte[] bytes = Enumerable.Range(0, 70000).Select(i => (byte)(i * 7)).ToArray();
            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            var server = new Thread(() =>
            {
                try
                {
                    // The server answers exactly five requests, matching the three /bin fetches,
                    // the /chunked fetch and the /text fetch below. After the fifth, the thread
                    // ends, which the Join checks.
                    for (int i = 0; i < 5; i++)
                    {
                        HttpListenerContext ctx = listener.GetContext();
                        // Only /text serves the UTF-8 markup; every other path gets the 70000
                        // binary bytes.
                        byte[] body = ctx.Request.Url.AbsolutePath == "/text" ? Encoding.UTF8.GetBytes("<p>hi é 中文</p>") : bytes;
                        // With SendChunked set there is no Content-Length, so the client has to
                        // read the body up to the end of the chunked stream.
                        if (ctx.Request.Url.AbsolutePath == "/chunked")
                            ctx.Response.SendChunked = true;
                        else
                            ctx.Response.ContentLength64 = body.Length;
                        ctx.Response.OutputStream.Write(body, 0, body.Length);
                        ctx.Response.Close();
                    }
                }
                catch (Exception) { }
            }) { IsBackground = true };
            server.Start();
            try
            {
                for (int i = 0; i < 3; i++)
                    Assert.Equal(bytes, HttpHelp.GetUrlBytes("http://127.0.0.1:" + port + "/bin"));
                Assert.Equal(bytes, HttpHelp.GetUrlBytes("http://127.0.0.1:" + port + "/chunked"));
                // The é and the Chinese characters come back intact only if GetUrlStrs decodes the
                // body as UTF-8.
                Assert.Equal("<p>hi é 中文</p>", HttpHelp.GetUrlStrs("http://127.0.0.1:" + port + "/text"));
                // If any of the five requests never reached the server, the thread is still
                // blocked in GetContext and the 10-second Join returns false.
                Assert.True(server.Join(10000));
            }
            finally
            {
                // Closing the listener in finally releases the port even when an assertion fails.
                listener.Close();
            }
        }

        [Fact]
        public void ResponseFileSendsTheWholeFileOrTheRangeFromN()
        {
            WebDomain.Run(() =>
            {
                string path = Path.GetTempFileName();
                // The byte values repeat every 251 bytes, so a body taken from the wrong offset
                // would not match.
                byte[] data = Enumerable.Range(0, 25000).Select(i => (byte)(i % 251)).ToArray();
                File.WriteAllBytes(path, data);
                try
                {
                    // A null range asks for the whole file, and "bytes=20000-" asks for everything
                    // from offset 20000 to the end.
                    foreach (string range in new[] { null, "bytes=20000-" })
                    {
                        var wr = new TestWorkerRequest("GET", "", null, range);
                        HttpContext.Current = new HttpContext(wr);
                        HttpResponse response = HttpContext.Current.Response;
                        // The file name contains a space so the test can check its encoding:
                        // Content-Disposition must carry "a+b.bin".
                        Assert.True(HttpHelp.ResponseFile(HttpContext.Current.Request, response, "a b.bin", path, 10240000));
                        // Flushing pushes the buffered headers and body through
                        // SendResponseFromMemory into the recorder before they are checked.
                        response.Flush();
                        // Worked example for the ranged pass: start is 20000, so 5000 bytes come
                        // back with status 206, Content-Length "5000" and Content-Range "bytes
                        // 20000-24999/25000". The range ends at the last index, 24999, of the
                        // 25000 total.
                        int start = range == null ? 0 : 20000;
                        Assert.Equal(range == null ? 200 : 206, wr.Status);
                        Assert.Equal(data.Skip(start), wr.Body.ToArray());
                        Assert.Equal((25000 - start).ToString(), wr.Headers["Content-Length"]);
                        Assert.Equal("bytes|application/octet-stream", wr.Headers["Accept-Ranges"] + "|" + wr.Headers["Content-Type"]);
                        Assert.Equal("attachment;filename=a+b.bin", wr.Headers["Content-Disposition"]);
                        string contentRange;
                        // TryGetValue leaves contentRange null in the whole-file pass, where no
                        // Content-Range header is expected.
                        wr.Headers.TryGetValue("Content-Range", out contentRange);
                        Assert.Equal(range == null ? null : "bytes 20000-24999/25000", contentRange == null ? null : contentRange.Trim());
                    }
                    HttpContext.Current = new HttpContext(new TestWorkerRequest("GET", "", null, null));
                    // A path that does not exist makes ResponseFile return false.
                    Assert.False(HttpHelp.ResponseFile(HttpContext.Current.Request, HttpContext.Current.Response, "x", path + ".missing", 1024));
                }
                finally
                {
                    // Clearing HttpContext.Current keeps the last request's context from leaking
                    // into later code on this thread.
                    HttpContext.Current = null;
                    File.Delete(path);
                }
            });
        }
    }
}
