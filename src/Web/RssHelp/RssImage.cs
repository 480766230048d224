/*
 * Holds the title, link and URL of an RSS channel image and writes them as an image element.
 */
using System.Text;

namespace Common.Web.RssHelp
{
    /// <summary>
    /// RSS图像类
    /// </summary>
    public class RssImage
    {
        private string title;

        /// <summary>
        /// 图像标题
        /// </summary>
        public string Title
        {
            get { return title; }
            set { title = value; }
        }
        private string link;

        /// <summary>
        /// 图像链接
        /// </summary>
        public string Link
        {
            get { return link; }
            set { link = value; }
        }
        private string url;

        /// <summary>
        /// 图像地址
        /// </summary>
        public string Url
        {
            get { return url; }
            set { url = value; }
        }

        /// <summary>
        /// The constructor sets all three values; the properties can change them afterwards.
        /// </summary>
        public RssImage(string title, string link, string url)
        {
            this.title = title;
            this.link = link;
            this.url = url;
        }


        /// <summary>
        /// Each value goes inside a CDATA section, so characters like &lt; and &amp; in it need no
        /// entity escaping; for the title Logo, the output begins
        /// &lt;image&gt;&lt;title&gt;&lt;![CDATA[Logo]]&gt;&lt;/title&gt;.
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb=new StringBuilder("<image>");

            sb.Append("<title><![CDATA[");
            sb.Append(title);
            sb.Append("]]></title>");

            sb.Append("<link><![CDATA[");
            sb.Append(link);
            sb.Append("]]></link>");

            sb.Append("<url><![CDATA[");
            sb.Append(url);
            sb.Append("]]></url>");
            sb.Append("</image>");

            return sb.ToString();
        }
    }
}
