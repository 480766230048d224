/*
 * Builds HTML text by string concatenation for output that does not go through server controls. It
 * produces an object/embed pair for a plugin movie and an iframe with extra attributes, and adds a
 * stylesheet link control to a page's head.
 */
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Text;
using Common.Utilities;
using System.Web.UI;

namespace Common.Web
{
    /// <summary>
    /// 关于Html标签的帮助类。生成Flash的Html代码，Iframe的Html代码 。在不支持 Asp 服务器端控件的接口中有用
    /// </summary>
    public class HtmlTagHelp
    {
        /// <summary>
        /// Writes the movie URL twice: as the movie param of the object tag and as the src of the
        /// nested embed tag, so either element can load it. Quality is fixed at high.
        /// </summary>
        public static string WriteFlash(string url, string id)
        {
            StringBuilder objString = new StringBuilder("<object id='" + id + "' classid='clsid:D27CDB6E-AE6D-11cf-96B8-444553540000' codebase='http://download.macromedia.com/pub/shockwave/cabs/flash/swflash.cab#version=6,0,29,0'>");
            objString.Append("<param name='movie' value='" + url + "'/>");
            objString.Append("<param name='quality' value='high'/>");
            objString.Append("<embed src='" + url + "' quality='high' pluginspage='http://www.macromedia.com/go/getflashplayer' type='application/x-shockwave-flash'></embed>");
            objString.Append("</object>");
            return objString.ToString();
        }

        /// <summary>
        /// Same markup, with width and height set on both the object and embed tags. They are
        /// strings, so values such as 100% can be passed.
        /// </summary>
        public static string WriteFlash(string url, string id, string width, string height)
        {
            StringBuilder objString = new StringBuilder("<object id='" + id + "' classid='clsid:D27CDB6E-AE6D-11cf-96B8-444553540000' codebase='http://download.macromedia.com/pub/shockwave/cabs/flash/swflash.cab#version=6,0,29,0' width='" + width + "' height='" + height + "'>");
            objString.Append("<param name='movie' value='" + url + "'/>");
            objString.Append("<param name='quality' value='high'/>");
            objString.Append("<embed src='" + url + "' quality='high' pluginspage='http://www.macromedia.com/go/getflashplayer' type='application/x-shockwave-flash' width='" + width + "' height='" + height + "'></embed>");
            objString.Append("</object>");
            return objString.ToString();
        }

        /// <summary>
        /// Attributes are written in ListDic index order, each as name="value" followed by a space.
        /// For example, width→300 ends with width="300" &gt;&lt;/iframe&gt;.
        /// </summary>
        public static string WriteIFrame(string url, string id, ListDic<string, string> otherAttributes)
        {
            StringBuilder objString = new StringBuilder("<iframe id=\"" + id + "\" src=\"" + url + "\" ");
            for (int i = 0; i < otherAttributes.Count; i++)
            {
                objString.Append(otherAttributes.IndexOfKey(i));
                objString.Append("=");
                objString.Append("\"" + otherAttributes.IndexOfValue(i) + "\" ");
            }
            objString.Append("></iframe>");
            return objString.ToString();
        }

        /// <summary>
        /// 处理 Html,向Html中加入样式URL地址,例如："../CssJs/MemberCard.css"
        /// 例如:HtmlTagHelp.AddStyleSheet(this,"../CssJs/MemberCard.css");
        ///</summary>  
        public static void AddStyleSheet(Page page, string cssPath)
        {
            // Page.Header is non-null only when the page's head element runs at the server. The
            // link is appended after the header's existing controls.
            HtmlLink cssLink = new HtmlLink();
            cssLink.Href = cssPath;
            cssLink.Attributes["rel"] = "stylesheet";
            cssLink.Attributes["type"] = "text/css";
            page.Header.Controls.Add(cssLink);
        }
    }
}
