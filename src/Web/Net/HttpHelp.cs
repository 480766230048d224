/*
 * Offers static HTTP helpers: download a URL's body as bytes or as UTF-8 text, and stream a local
 * file to a client as an attachment, with byte-range resume and a rough speed limit. ResponseFile
 * reports failure through its bool result instead of throwing.
 */
using System;
using System.Text;
using System.Net;
using System.IO;
using System.Web;
using System.Threading;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;

namespace Common.Web.Net
{
    public class HttpHelp
    {
        /// <summary>
        /// 得到某个url所指的页面的字节数组
        /// </summary>
        /// <param name="urlPage"></param>
        /// <returns></returns>
        public static byte[] GetUrlBytes(string urlPage)
        {
            //-------得到html页面字节流
            HttpWebRequest htmlRequest = (HttpWebRequest)WebRequest.Create(urlPage);
            using (HttpWebResponse htmlResponse = (HttpWebResponse)htmlRequest.GetResponse())
            {
                // Chunked or unsized replies have no length (-1): read them to the end.
                if (htmlResponse.ContentLength < 0)
                {
                    MemoryStream allStream = new MemoryStream();
                    htmlResponse.GetResponseStream().CopyTo(allStream);
                    return allStream.ToArray();
                }

                // With a known length, the body is read in a loop because Read may return fewer
                // bytes than asked. If the stream ends early, the remaining bytes stay zero and
                // the full-size array is still returned.
                byte[] htmlBuffer = new byte[htmlResponse.ContentLength];
                Stream htmlStream = htmlResponse.GetResponseStream();

                // Convert.ToInt32 throws OverflowException for lengths above int.MaxValue.
                int total = Convert.ToInt32(htmlResponse.ContentLength);
                int offset = 0;
                while (offset < total)
                {
                    int read = htmlStream.Read(htmlBuffer, offset, total - offset);
                    if (read <= 0)
                        break;
                    offset += read;
                }

                return htmlBuffer;
            }
        }

        /// <summary>
        /// 得到某个url所指的页面的html字符串
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        public static string GetUrlStrs(string url)
        {
            WebRequest request = WebRequest.Create(url);
            using (Stream s = request.GetResponse().GetResponseStream())
            {
                // The body is always decoded as UTF-8, whatever charset the response declares.
                using (StreamReader sr = new StreamReader(s, Encoding.UTF8))
                {
                    return sr.ReadToEnd();
                }
            }
        }

        /// <summary>
        /// 响应流
        /// </summary>
        /// <param name="_Request"></param>
        /// <param name="_Response"></param>
        /// <param name="_fileName"></param>
        /// <param name="_fullPath"></param>
        /// <param name="_speed"></param>
        public static bool ResponseFile(HttpRequest _Request, HttpResponse _Response, string _fileName, string _fullPath, long _speed)
        {
            try
            {
                // FileShare.ReadWrite lets other processes keep the file open for writing while it
                // is sent. A missing or locked file lands in the outer catch and returns false.
                FileStream _fileStream = new FileStream(_fullPath, FileMode.Open,
                            FileAccess.Read, FileShare.ReadWrite);
                BinaryReader _binaryReader = new BinaryReader(_fileStream);
                try
                {
                    _Response.AddHeader("Accept-Ranges", "bytes");
                    // Unbuffered, so each BinaryWrite goes out to the client instead of collecting
                    // in memory.
                    _Response.Buffer = false;
                    long fileLength = _fileStream.Length;
                    long startBytes = 0;

                    int pack = 10240; //10K bytes
                    // Milliseconds to pause after each packet: with _speed 102400,
                    // 1000*10240/102400 = 100, plus 1 gives 101 ms per 10 KB. A _speed of 0 throws
                    // and returns false through the inner catch.
                    int sleep = (int)(1000 * pack / _speed) + 1;
                    if (_Request.Headers["Range"] != null)
                    {
                        _Response.StatusCode = 206;
                        // "bytes=500-" splits into "bytes", "500" and "", so startBytes is 500.
                        // Any end offset is ignored, and the reply always runs to the end of the
                        // file.
                        string[] range = _Request.Headers["Range"].Split(new char[] { '=', '-' });
                        startBytes = Convert.ToInt64(range[1]);
                    }
                    _Response.AddHeader("Content-Length", (fileLength - startBytes).ToString());
                    if (_Request.Headers["Range"] != null)
                    {
                        _Response.AddHeader("Content-Range", string.Format(" bytes {0}-{1}/{2}", startBytes, fileLength - 1, fileLength));
                    }
                    _Response.AddHeader("Connection", "Keep-Alive");
                    _Response.ContentType = "application/octet-stream";
                    _Response.AddHeader("Content-Disposition", "attachment;filename=" +
                    HttpUtility.UrlEncode(_fileName, System.Text.Encoding.UTF8));

                    //---循环下载
                    _binaryReader.BaseStream.Seek(startBytes, SeekOrigin.Begin);
                    // With 25000 bytes left this gives 3 packets of 10240, 10240 and 4520 bytes.
                    // When the remainder is an exact multiple of pack, the last ReadBytes returns
                    // an empty array.
                    int maxCount = (int)((fileLength - startBytes) / pack) + 1;
                    for (int i = 0; i < maxCount; i++)
                    {
                        if (_Response.IsClientConnected)
                        {
                            _Response.BinaryWrite(_binaryReader.ReadBytes(pack));
                            Thread.Sleep(sleep);
                        }
                        else
                        {
                            // Setting i to maxCount ends the loop once the client disconnects; the
                            // method still returns true.
                            i = maxCount;
                        }
                    }
                }
                catch
                {
                    return false;
                }
                finally
                {
                    // Runs on success and failure alike, closing the reader and the file before
                    // the method returns.
                    _binaryReader.Close();
                    _fileStream.Close();
                }
            }
            catch
            {
                return false;
            }
            return true;
        }
    }
}
