/*
 * Exercises the example site over HTTP through the shared SiteFixture. The tests check that the
 * page renders the calendar and serves its embedded resources, that a form postback carries the
 * calendar's value, and that the check-code handler draws a decrypted word. Each page request
 * carries its own CommonUploadID, because a page fetched without one is answered with a redirect.
 */
using System.Collections.Specialized;
using System.Drawing;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using Common.DEncrypt;
using Common.Img;
using Xunit;

namespace Common.Tests
{
    /// <summary>
    /// The example site's page, its WebCalendar and the check-code handler, as Apache serves them.
    /// </summary>
    [Collection("site")]
    public class SiteTests
    {
        private readonly SiteFixture site;

        public SiteTests(SiteFixture site)
        {
            this.site = site;
        }

        [Fact]
        public void PageServesCalendarAndItsEmbeddedResources()
        {
            string page = site.Get("/Default.aspx?CommonUploadID=page");
            Assert.Contains("<input type=\"text\" maxlength=\"10\" name=\"Calendar1\"", page);
            Assert.Contains("new Calendar(null, null, 0).show(document.getElementById(\"Calendar1\"))", page);

            // Each row holds three things: a pattern whose first group captures a resource URL
            // from the page, the manifest resource name that URL must serve, and the Content-Type
            // prefix the response must carry.
            string[,] resources =
            {
                { "<img border='0' src=\"([^\"]+)\"", "Common.Resources.Image.calendarDrop.gif", "image/gif" },
                { "onmouseover='this.src=\"([^\"]+)\"", "Common.Resources.Image.calendarDrop1.gif", "image/gif" },
                { "<script language='javascript' type='text/javascript' src='([^']+)'", "Common.Resources.Js.calendar.js", "text/javascript" },
                { "showModelessDialog\\(\"([^\"]+)\"", "Common.Resources.Htm.UploadProgressBar.htm", "text/html" },
            };
            for (int i = 0; i < resources.GetLength(0); i++)
            {
                string url = Regex.Match(page, resources[i, 0]).Groups[1].Value;
                Assert.StartsWith("/WebResource.axd?", url);
                MemoryStream expected = new MemoryStream();
                // The expected bytes are read directly from the library assembly's embedded
                // resource, so the served body has to match them byte for byte.
                typeof(Common.Web.UrlInfo).Assembly.GetManifestResourceStream(resources[i, 1]).CopyTo(expected);
                using (WebClient client = new WebClient())
                {
                    Assert.Equal(expected.ToArray(), client.DownloadData(site.Url(url)));
                    // StartsWith allows the header to carry a suffix after the media type, such as
                    // a charset.
                    Assert.StartsWith(resources[i, 2], client.ResponseHeaders["Content-Type"]);
                }
            }
        }

        [Fact]
        public void PostbackShowsTheCalendarValue()
        {
            string path = "/Default.aspx?CommonUploadID=date";
            string page = site.Get(path);
            using (WebClient client = new WebClient())
            {
                NameValueCollection form = new NameValueCollection();
                // Sending back the hidden fields from the GET makes this request a postback of
                // that same page. The ShowDate entry names the button that was clicked.
                form["__VIEWSTATE"] = SiteFixture.Field(page, "__VIEWSTATE");
                form["__EVENTVALIDATION"] = SiteFixture.Field(page, "__EVENTVALIDATION");
                form["Calendar1"] = "2026-02-28";
                form["ShowDate"] = "Show date";
                // UploadValues posts the form url-encoded. The reply must show the posted calendar
                // text inside the DateValue span.
                string reply = Encoding.UTF8.GetString(client.UploadValues(site.Url(path), form));
                Assert.Contains("<span id=\"DateValue\">2026-02-28</span>", reply);
            }
        }

        [Fact]
        public void CheckCodeImageDrawsTheEncryptedWord()
        {
            using (WebClient client = new WebClient())
            {
                // The word is encrypted with EncryptRe before it goes into the URL. The handler
                // has to decrypt it before drawing. The image width is then compared with the
                // width TextUse measures for the plain word in a 12 pt bold sans-serif font.
                byte[] gif = client.DownloadData(site.Url("/CommonToolsASHX.ashx?Ctrl=WebCheckCode&RKWCword=" + new EncryptRe().EncryptString("AB12")));
                Assert.Equal("image/gif", client.ResponseHeaders["Content-Type"]);
                using (Bitmap image = new Bitmap(new MemoryStream(gif)))
                using (Font font = new Font(FontFamily.GenericSansSerif, 12, FontStyle.Bold))
                {
                    Assert.Equal(TextUse.GetTextWidth("AB12", font), image.Width);
                }
                // With no Ctrl parameter the handler returns an empty body.
                Assert.Empty(client.DownloadData(site.Url("/CommonToolsASHX.ashx")));
            }
        }
    }
}
