/*
 * Checks web helpers that build markup or read the current request. These cover Nav's cursor,
 * Flash and iframe markup, select-list binding, stylesheet and script registration on a page, RSS
 * item XML, a WebCalendar setting, and UrlInfo. Tests that need a request run inside WebDomain.
 * They set HttpContext.Current to a context over a TestWorkerRequest built from a method, a query
 * string and a form body, and reset it to null in finally, so later code in the shared domain
 * starts without a request.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Xml;
using Common.Utilities;
using Common.Web;
using Common.Web.HtmlHelp;
using Common.Web.RssHelp;
using Xunit;

namespace Common.Tests
{
    public class WebHelpTests
    {
        [Fact]
        public void NavCursorMovesAndEnumerationSetsTheCurrentLink()
        {
            // An empty Nav reports itself as at its last item. After the adds, reading Url throws
            // until MoveNext has placed the cursor on the first link.
            var nav = new Nav();
            Assert.True(nav.IsLast());
            nav.Add("/a", "A", "first", "a.png", Nav.Target._blank);
            nav.Add("/b", "B", "second", Nav.Target._self);
            nav.Add("/c", "C", "third", Nav.Target._top);
            Assert.Throws<ArgumentOutOfRangeException>(() => nav.Url);

            Assert.True(nav.MoveNext());
            Assert.Equal("/a|A|first|a.png|_blank", string.Join("|", nav.Url, nav.Text, nav.Title, nav.ImgUrl, nav.TargetUrl));
            Assert.True(nav.MoveNext());
            // A link added without an image URL reports an empty ImgUrl.
            Assert.Equal("|_self", nav.ImgUrl + "|" + nav.TargetUrl);
            nav.MoveLast();
            Assert.True(nav.IsLast());
            Assert.Equal("_top", nav.TargetUrl);
            // MoveNext returns false when the cursor is on the last link.
            Assert.False(nav.MoveNext());
            nav.MoveFirst();
            Assert.False(nav.IsLast());
            Assert.Equal("/a", nav.Url);

            var seen = new List<string>();
            // Enumeration moves the same cursor, so nav.Text inside the loop reads each link in
            // turn. After the loop the cursor is left on the last link.
            foreach (object item in nav) seen.Add(nav.Text);
            Assert.Equal(new[] { "A", "B", "C" }, seen);
            Assert.Equal("/c", nav.Url);
        }

        [Fact]
        public void FlashAndIFrameMarkup()
        {
            string flash = HtmlTagHelp.WriteFlash("m.swf", "fl");
            // WriteFlash produces an object tag with the movie as a param and an embed tag nested
            // inside it. The sized overload writes the given width and height in two places.
            Assert.StartsWith("<object id='fl' classid='clsid:", flash);
            Assert.Contains("<param name='movie' value='m.swf'/>", flash);
            Assert.Contains("<embed src='m.swf' quality='high'", flash);
            Assert.EndsWith("</embed></object>", flash);
            string sized = HtmlTagHelp.WriteFlash("m.swf", "fl", "100%", "40");
            Assert.Equal(2, System.Text.RegularExpressions.Regex.Matches(sized, "width='100%' height='40'").Count);

            var attrs = new ListDic<string, string>();
            attrs.Add("width", "300");
            attrs.Add("frameborder", "0");
            // WriteIFrame writes the extra attributes in the ListDic's insertion order, each
            // followed by a space, ahead of the closing bracket.
            Assert.Equal("<iframe id=\"f\" src=\"in.htm\" width=\"300\" frameborder=\"0\" ></iframe>", HtmlTagHelp.WriteIFrame("in.htm", "f", attrs));
        }

        [Fact]
        public void SelectBindingAndOptionMarkup()
        {
            var ld = new ListDic<int, string>();
            ld.Add(1, "One");
            ld.Add(2, "Two");
            var html = new HtmlSelect();
            var drop = new DropDownList();
            var check = new CheckBoxList();
            var radio = new RadioButtonList();
            // The stale item shows that BindSelect replaces the items already in an HtmlSelect
            // instead of adding to them.
            html.Items.Add("stale");
            SelectHelp.BindSelect(html, ld);
            SelectHelp.BindSelect(drop, ld);
            SelectHelp.BindSelect(check, ld);
            SelectHelp.BindSelect(radio, ld);
            foreach (ListItemCollection items in new[] { html.Items, drop.Items, check.Items, radio.Items })
            {
                // Every control type gets the ListDic key as the item Value and the ListDic value
                // as its Text.
                Assert.Equal("1=One,2=Two", string.Join(",", items.Cast<ListItem>().Select(i => i.Value + "=" + i.Text)));
            }
            // GetSelectedIndex searches by Value, not Text. "2" is found at index 1, while "One",
            // "3", "" and "x" all give -1.
            Assert.Equal(new[] { 1, 1, 1, 1 }, new[] { SelectHelp.GetSelectedIndex(html, "2"), SelectHelp.GetSelectedIndex(drop, "2"),
                SelectHelp.GetSelectedIndex(check, "2"), SelectHelp.GetSelectedIndex(radio, "2") });
            Assert.Equal(new[] { -1, -1, -1, -1 }, new[] { SelectHelp.GetSelectedIndex(html, "One"), SelectHelp.GetSelectedIndex(drop, "3"),
                SelectHelp.GetSelectedIndex(check, ""), SelectHelp.GetSelectedIndex(radio, "x") });

            // GetBindSelect marks the option whose key equals the value given. An unknown value
            // marks no option.
            Assert.Equal("<option value='1'>One</option><option value='2' selected>Two</option>", SelectHelp.GetBindSelect("2", ld));
            Assert.Equal("<option value='1'>One</option><option value='2'>Two</option>", SelectHelp.GetBindSelect("9", ld));
        }

        [Fact]
        public void GetBindSelectMarksThePostedFormValue()
        {
            WebDomain.Run(() =>
            {
                var ld = new ListDic<int, string>();
                ld.Add(1, "One");
                ld.Add(2, "Two");
                try
                {
                    // The form body sets pick to "+2+", which decodes to " 2 ". Option 2 is still
                    // marked, so the surrounding spaces do not prevent the match. A field that is
                    // not in the form marks no option.
                    HttpContext.Current = new HttpContext(new TestWorkerRequest("POST", "", "pick=+2+&other=1", null));
                    Assert.Equal("<option value='1'>One</option><option value='2' selected>Two</option>", SelectHelp.GetBindSelect(ld, "pick"));
                    Assert.Equal("<option value='1'>One</option><option value='2'>Two</option>", SelectHelp.GetBindSelect(ld, "absent"));
                }
                finally
                {
                    HttpContext.Current = null;
                }
            });
        }

        /// <summary>
        /// FrameworkInitialize builds by hand the control tree a parsed page would have: a head for
        /// the stylesheet link and a form.
        /// </summary>
        public class StylePage : Page
        {
            protected override void FrameworkInitialize()
            {
                Controls.Add(new HtmlHead());
                Controls.Add(new HtmlForm { ID = "form1" });
            }

            protected override void OnLoad(EventArgs e)
            {
                HtmlTagHelp.AddStyleSheet(this, "css/site.css");
                // Calling RegisterJs twice checks that the script is emitted only once.
                JsHelp.RegisterJs(ClientScript);
                JsHelp.RegisterJs(ClientScript);
            }
        }

        [Fact]
        public void PageGetsStyleSheetLinkAndRootDirScriptOnce()
        {
            WebDomain.Run(() =>
            {
                var wr = new TestWorkerRequest("GET", "", null, null);
                try
                {
                    HttpContext.Current = new HttpContext(wr);
                    new StylePage().ProcessRequest(HttpContext.Current);
                    // ProcessRequest runs the page life cycle. Flush then pushes the output into
                    // the worker request's Body, where it is read back as UTF-8.
                    HttpContext.Current.Response.Flush();
                    string page = System.Text.Encoding.UTF8.GetString(wr.Body.ToArray());
                    Assert.Matches(new System.Text.RegularExpressions.Regex("<head>.*<link href=\"css/site.css\" rel=\"stylesheet\" type=\"text/css\" ?/>.*</head>", System.Text.RegularExpressions.RegexOptions.Singleline), page);
                    // The registered function returns the request's root URL, which here is the
                    // worker request's host. Equal IndexOf and LastIndexOf show that it appears
                    // exactly once.
                    const string js = "function getRootDir(){return 'http://127.0.0.1';}";
                    Assert.Contains(js, page);
                    Assert.Equal(page.IndexOf(js), page.LastIndexOf(js));
                }
                finally
                {
                    HttpContext.Current = null;
                }
            });
        }

        [Fact]
        public void RssItemWithImageIsWellFormedXmlInFieldOrder()
        {
            // The title contains markup characters and the link contains an ampersand. Loading the
            // result into XmlDocument shows that both are written in a form XML accepts.
            var item = new RssItem("T <1>", "http://x/?a=1&b=2", null, "Mon, 01 Jan 2024", "me", new RssImage("pic", "http://x/", "http://x/p.png"));
            // Elements come out in a fixed field order rather than the order they were supplied:
            // category, added last, still comes before image. The null third argument adds no
            // element.
            item.Add(RssItem.Const_category, "news");
            var doc = new XmlDocument();
            doc.LoadXml(item.ToString());
            XmlElement root = doc.DocumentElement;
            Assert.Equal("item", root.Name);
            Assert.Equal("title,link,pubDate,author,category,image", string.Join(",", root.ChildNodes.Cast<XmlNode>().Select(n => n.Name)));
            Assert.Equal("T <1>|http://x/?a=1&b=2|news", root["title"].InnerText + "|" + root["link"].InnerText + "|" + root["category"].InnerText);
            Assert.Equal("title=pic,link=http://x/,url=http://x/p.png", string.Join(",", root["image"].ChildNodes.Cast<XmlNode>().Select(n => n.Name + "=" + n.InnerText)));

            doc.LoadXml(new RssItem("only", null, null, null, null, null).ToString());
            // With only a title, the item consists of that title in CDATA, and every null field is
            // left out.
            Assert.Equal("<item><title><![CDATA[only]]></title></item>", doc.OuterXml);
        }

        [Fact]
        public void ControlSettingSetBeforeItsNamingContainerIsKept()
        {
            // The page parser sets markup properties before it adds the control to its container.
            var calendar = new Common.Web.AppControl.WebCalendar { ID = "cal", IsContainTime = true };
            // Adding the calendar to the container gives it the UniqueID box$cal. IsContainTime,
            // which was set beforehand, must still read true afterwards.
            var container = new UserControl { ID = "box" };
            container.Controls.Add(calendar);
            Assert.Equal("box$cal", calendar.UniqueID);
            Assert.True(calendar.IsContainTime);
        }

        [Fact]
        public void UrlInfoReadsTheRequestAndDecryptsTheCheckCodeWord()
        {
            WebDomain.Run(() =>
            {
                try
                {
                    // UrlInfo has to undo this encryption: Value_WebCheckCode_Param must return
                    // the plain word AB12.
                    string token = Common.DEncrypt.Factory.GetInstanceRe().EncryptString("AB12");
                    HttpContext.Current = new HttpContext(new TestWorkerRequest("GET", "Ctrl=WebCheckCode&CommonUploadID=u-1&RKWCword=" + token, null, null));
                    // The base URL comes from the worker request's host, 127.0.0.1. The two
                    // handler URLs add the handler file names to it.
                    Assert.Equal("http://127.0.0.1", UrlInfo.UrlBase);
                    Assert.Equal("http://127.0.0.1/CommonToolsASHX.ashx", UrlInfo.Url_CommonToolsASHX);
                    Assert.Equal("http://127.0.0.1/CommonToolsASHX_XML.ashx", UrlInfo.Url_CommonToolsASHX_XML);
                    Assert.Equal("u-1", UrlInfo.Value_UploadId);
                    Assert.Equal(UrlInfo.Value_WebCheckCode_Identity, UrlInfo.Value_Ctrl_Identity);
                    Assert.Equal("AB12", UrlInfo.Value_WebCheckCode_Param);

                    HttpContext.Current = new HttpContext(new TestWorkerRequest("GET", "", null, null));
                    // With an empty query, the upload id and the Ctrl identity both print as
                    // nothing when joined, and the check-code parameter reads as the text Null.
                    Assert.Equal("||Null", UrlInfo.Value_UploadId + "|" + UrlInfo.Value_Ctrl_Identity + "|" + UrlInfo.Value_WebCheckCode_Param);
                }
                finally
                {
                    HttpContext.Current = null;
                }
            });
        }
    }
}
