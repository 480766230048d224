/*
 * Tests MimePushReader on a two-part multipart body pushed in two pieces, at every possible split
 * point. Recorder keeps each part's headers, collects its data into a stream, and logs begin and
 * end events. The file part's content holds text that looks like parts of the boundary, plus raw
 * bytes. That content must come through byte for byte, and the epilogue after the closing boundary
 * must be ignored.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Text;
using Common.SlickUpload;
using Xunit;

namespace Common.Tests
{
    public class MimePushReaderTests
    {
        private class Recorder : IMimePushHandler
        {
            /// <summary>
            /// BeginPart adds one header set and one stream per part, and PartData writes to the
            /// latest stream.
            /// </summary>
            public readonly List<NameValueCollection> Headers = new List<NameValueCollection>();
            public readonly List<MemoryStream> Data = new List<MemoryStream>();
            public readonly List<string> Events = new List<string>();

            public void BeginPart(NameValueCollection headers)
            {
                Headers.Add(headers);
                Data.Add(new MemoryStream());
                Events.Add("begin");
            }

            public void PartData(ref byte[] data)
            {
                // Data may only arrive after a part has begun and before it has ended.
                Assert.Equal("begin", Events.Last());
                Data.Last().Write(data, 0, data.Length);
            }

            public void EndPart(bool isLast)
            {
                // isLast is logged so the test can see which part closed the body.
                Events.Add("end " + isLast);
            }
        }

        [Fact]
        public void PartsArriveWholeWhenTheBoundaryIsSplitAcrossTwoPushes()
        {
            // The content includes "--BOUNDAR", a lone dash and line breaks, so the reader has to
            // hold back partial matches until it knows whether a real boundary follows.
            byte[] file = Encoding.ASCII.GetBytes("line1\r\n--BOUNDAR not yet\r\n-\r\n\r\n").Concat(new byte[] { 0, 255, 13, 10, 45 }).ToArray();
            byte[] body = Encoding.ASCII.GetBytes("--BOUNDARY\r\nContent-Disposition: form-data; name=\"title\"\r\n\r\nhello\r\n"
                + "--BOUNDARY\r\nContent-Disposition: form-data; name=\"f\"; filename=\"a.bin\"\r\nContent-Type: application/octet-stream\r\n\r\n")
                .Concat(file).Concat(Encoding.ASCII.GetBytes("\r\n--BOUNDARY--\r\nepilogue")).ToArray();

            // Every cut point, so each boundary is split at each of its bytes in turn.
            for (int cut = 0; cut <= body.Length; cut++)
            {
                var handler = new Recorder();
                var reader = new MimePushReader("BOUNDARY", handler);
                // Cuts at 0 and at body.Length make one of the two pushes empty.
                reader.Push(body, 0, cut);
                reader.Push(body, cut, body.Length - cut);

                // Only the second part ends with isLast true, and the epilogue produces no further
                // part.
                Assert.Equal(new[] { "begin", "end False", "begin", "end True" }, handler.Events);
                // The header is found with both lower-case and mixed-case names.
                Assert.Equal("form-data; name=\"title\"", handler.Headers[0]["content-disposition"]);
                Assert.Equal("form-data; name=\"f\"; filename=\"a.bin\"", handler.Headers[1]["Content-Disposition"]);
                Assert.Equal("application/octet-stream", handler.Headers[1]["Content-Type"]);
                Assert.Equal("hello", Encoding.ASCII.GetString(handler.Data[0].ToArray()));
                Assert.Equal(file, handler.Data[1].ToArray());
            }
        }
    }
}
