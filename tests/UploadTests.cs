/*
 * Drives file upload with a progress bar through the example site. Multipart builds a form body
 * from a fetched page's hidden fields plus the files. Tests send that body over a raw socket,
 * either slowly or cut off partway, and meanwhile post <UploadState id='...'/> XML whose id is the
 * page's CommonUploadID, reading the state reported for that upload. One test instead runs inside
 * WebDomain and calls WebUploadProgressBar.SaveUploadFile on a file collection placed in
 * HttpContext.Items.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using Common.FileHelp;
using Xunit;

namespace Common.Tests
{
    /// <summary>
    /// Upload with a progress bar through the example site: HttpUploadModule reads the body as it
    /// arrives, CommonToolsASHX_XML reports its state, the page's button saves the files.
    /// </summary>
    [Collection("site")]
    public class UploadTests
    {
        private readonly SiteFixture site;

        public UploadTests(SiteFixture site)
        {
            this.site = site;
        }

        /// <summary>
        /// Lays out the body in this order: the two hidden fields from page, the Upload button's
        /// value, each file as file1, file2 and so on under its given file name, and then the
        /// closing boundary. File bytes are written raw, so binary content passes through
        /// unchanged. Each part ends in CRLF before the next boundary line.
        /// </summary>
        private static byte[] Multipart(string boundary, string page, params KeyValuePair<string, byte[]>[] files)
        {
            MemoryStream body = new MemoryStream();
            StringBuilder fields = new StringBuilder();
            foreach (string name in new[] { "__VIEWSTATE", "__EVENTVALIDATION" })
            {
                fields.AppendFormat("--{0}\r\nContent-Disposition: form-data; name=\"{1}\"\r\n\r\n{2}\r\n", boundary, name, SiteFixture.Field(page, name));
            }
            fields.AppendFormat("--{0}\r\nContent-Disposition: form-data; name=\"Upload\"\r\n\r\nUpload\r\n", boundary);
            byte[] text = Encoding.ASCII.GetBytes(fields.ToString());
            body.Write(text, 0, text.Length);
            for (int i = 0; i < files.Length; i++)
            {
                text = Encoding.ASCII.GetBytes(string.Format("--{0}\r\nContent-Disposition: form-data; name=\"file{1}\"; filename=\"{2}\"\r\nContent-Type: application/octet-stream\r\n\r\n", boundary, i + 1, files[i].Key));
                body.Write(text, 0, text.Length);
                body.Write(files[i].Value, 0, files[i].Value.Length);
                body.Write(new byte[] { 13, 10 }, 0, 2);
            }
            text = Encoding.ASCII.GetBytes("--" + boundary + "--\r\n");
            body.Write(text, 0, text.Length);
            return body.ToArray();
        }

        [Fact]
        public void PageWithoutUploadIdIsRedirectedToANewOne()
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(site.Url("/Default.aspx"));
            request.AllowAutoRedirect = false;
            using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
            {
                Assert.Equal(HttpStatusCode.Found, response.StatusCode);
                Assert.Matches("/Default.aspx\\?CommonUploadID=[0-9a-f]{32}$", response.Headers["Location"]);
            }
        }

        [Fact]
        public async Task SlowUploadReportsProgressAndSavesTheFiles()
        {
            // Environment.TickCount makes the upload id differ from run to run, so the progress
            // state of an earlier upload is not read back.
            string path = "/Default.aspx?CommonUploadID=slow" + Environment.TickCount;
            byte[] big = new byte[300000];
            // A fixed seed produces the same 300000 bytes on every run.
            new Random(7).NextBytes(big);
            // This file contains a line that looks like a boundary but is not the declared one.
            // The saved copy must still match it byte for byte.
            byte[] small = Encoding.UTF8.GetBytes("a small file\r\n--not a boundary\r\n");
            byte[] body = Multipart("----testboundary", site.Get(path),
                new KeyValuePair<string, byte[]>("big.bin", big), new KeyValuePair<string, byte[]>("small.txt", small));

            // With 16384-byte chunks 60 ms apart, a body a little over 300 KB goes out in about 19
            // chunks. That takes over a second, long enough for several polls at 100 ms.
            Task<string> post = Task.Run(() => site.RawPost(path, "multipart/form-data; boundary=----testboundary", body, 16384, 60, body.Length));
            List<string> replies = new List<string>();
            while (!post.IsCompleted)
            {
                // The id sent is the part of path after '=', which is the CommonUploadID the page
                // was fetched with.
                replies.Add(site.PostXml("<UploadState id='" + path.Substring(path.IndexOf('=') + 1) + "'/>"));
                await Task.Delay(100);
            }
            string page = await post;

            // Replies in any state other than ReceivingData are left out of the checks below.
            List<string> receiving = replies.FindAll(reply => reply.Contains("state=\"ReceivingData\""));
            long last = 0;
            string files = "";
            for (int i = 0; i < receiving.Count; i++)
            {
                string reply = receiving[i];
                Assert.Contains("haveStatus=\"true\"", reply);
                long position = long.Parse(Regex.Match(reply, "positionRaw=\"(\\d+)\"").Groups[1].Value);
                // Positions may stay the same but never go backwards, and never exceed the body
                // length. last holds the previous reply's position.
                Assert.InRange(position, last, body.Length);
                last = position;
                Assert.Contains("contentLengthRaw=\"" + body.Length + "\"", reply);
                // Both text fields must equal FileSizeConvert.FormatBytes of the corresponding raw
                // byte counts.
                Assert.Contains("positionText=\"" + FileSizeConvert.FormatBytes(position) + "\"", reply);
                Assert.Contains("contentLengthText=\"" + FileSizeConvert.FormatBytes(body.Length) + "\"", reply);
                if (position > 0)
                {
                    // Time left is the elapsed time per byte so far times the bytes still to come. The handler reads
                    // the position again for it while the upload goes on, so that position lies between this reply's
                    // positionRaw and the next reply's; the last reply has no lower bound.
                    double elapsed = double.Parse(Regex.Match(reply, "elapsedTimeText=\"(\\S+) Min\"").Groups[1].Value, CultureInfo.InvariantCulture);
                    double left = double.Parse(Regex.Match(reply, "remainingTimeText=\"(\\S+) Min\"").Groups[1].Value, CultureInfo.InvariantCulture);
                    double lower = 0;
                    if (i + 1 < receiving.Count)
                    {
                        long next = long.Parse(Regex.Match(receiving[i + 1], "positionRaw=\"(\\d+)\"").Groups[1].Value);
                        // For example, take a 300000-byte body with an elapsed time of 0.5 min at
                        // position 100000. The upper bound is 0.5*200000/100000*1.1 = 1.1 min. If
                        // the next reply's position is 150000, the lower bound is
                        // 0.5*150000/150000*0.9 = 0.45 min.
                        lower = elapsed * (body.Length - next) / next * 0.9;
                    }
                    Assert.InRange(left, lower, elapsed * (body.Length - position) / position * 1.1);
                }
                // Collects every reported current file name, so that big.bin can be shown to have
                // appeared while data was arriving.
                files += Regex.Match(reply, "currentFileName=\"([^\"]*)\"").Groups[1].Value + " ";
            }
            Assert.Contains("big.bin", files);
            // More than three progress readings are required. The last one must lie strictly
            // between 0 and the body length, which shows a reading was taken in mid-upload.
            Assert.True(receiving.Count > 3, "progress seen " + receiving.Count + " times");
            Assert.InRange(last, 1, body.Length - 1);

            // The reply to the post lists the saved files with their sizes. The copies under the
            // site's App_Data/uploads must equal the bytes that were sent.
            Assert.Contains("<li>big.bin (300000 bytes)</li>", page);
            string uploads = Path.Combine(site.SiteDir, "App_Data", "uploads");
            Assert.Equal(big, File.ReadAllBytes(Path.Combine(uploads, "big.bin")));
            Assert.Equal(small, File.ReadAllBytes(Path.Combine(uploads, "small.txt")));
        }

        [Fact]
        public void SaveUploadFileNamesTheFirstFileAndKeepsTheClientNamesOfTheOthers()
        {
            WebDomain.Run(() =>
            {
                string dir = Path.Combine(Path.GetTempPath(), "named-" + Guid.NewGuid().ToString("N"));
                var files = new Common.SlickUpload.UploadedFileCollection();
                foreach (string name in new[] { "a.bin", "b.txt" })
                {
                    // Each source file holds its own client name as text, so reading a saved file
                    // shows which upload ended up under which name.
                    File.WriteAllText(dir + "." + name, name);
                    files.Add(new Common.SlickUpload.UploadedFile(name, dir + "." + name));
                }
                // The request's query carries CommonUploadID=n1, and the collection is placed
                // under the Items key the upload code reads.
                HttpContext.Current = new HttpContext(new TestWorkerRequest("POST", "CommonUploadID=n1", null, null));
                HttpContext.Current.Items["Common.SlickUpload.UploadedFiles"] = files;
                try
                {
                    // The library joins folder and name with a backslash.
                    new Common.Web.AppControl.WebUploadProgressBar().SaveUploadFile("one.bin", true, dir);
                    // The first file is saved under the name passed in, one.bin. The second keeps
                    // its client name, b.txt.
                    Assert.Equal("a.bin", File.ReadAllText(dir + "\\one.bin"));
                    Assert.Equal("b.txt", File.ReadAllText(dir + "\\b.txt"));
                }
                finally
                {
                    // Clearing HttpContext.Current keeps this fake request from affecting later
                    // code in the shared domain. The deletes remove both saved copies and both
                    // source files.
                    HttpContext.Current = null;
                    foreach (string name in new[] { "\\one.bin", "\\b.txt", ".a.bin", ".b.txt" })
                        File.Delete(dir + name);
                }
            });
        }

        [Fact]
        public void ProgressHandlerAnswersUnknownIdsAndBadRequests()
        {
            // An id with no upload state is answered with haveStatus false. XML without any id
            // gets a ResponseError document.
            Assert.Contains("<UploadState haveStatus=\"false\" />", site.PostXml("<UploadState id='nosuchupload'/>"));
            Assert.Matches("^<ResponseError>\\s*<Value>", site.PostXml("<UploadState/>"));
        }

        [Fact]
        public void ClientCutOffMidBodyEndsInError()
        {
            string id = "cut" + Environment.TickCount;
            byte[] body = Multipart("cutboundary", site.Get("/Default.aspx?CommonUploadID=" + id), new KeyValuePair<string, byte[]>("cut.bin", new byte[200000]));
            // Sends only the first 65536 bytes of the body, as four 16384-byte chunks, and then
            // closes. RawPost returns null here without reading a reply.
            site.RawPost("/Default.aspx?CommonUploadID=" + id, "multipart/form-data; boundary=cutboundary", body, 16384, 20, 65536);
            string reply = "";
            // Polls up to 100 times, 100 ms apart, until the state becomes Error. No reply along
            // the way may mention Complete, since the body never arrived in full.
            for (int i = 0; i < 100 && !reply.Contains("state=\"Error\""); i++)
            {
                Thread.Sleep(100);
                reply = site.PostXml("<UploadState id='" + id + "'/>");
                Assert.DoesNotContain("Complete", reply);
            }
            Assert.Contains("state=\"Error\"", reply);
        }
    }
}
