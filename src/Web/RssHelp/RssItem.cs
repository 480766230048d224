/*
 * Builds one RSS item element as a string: named child values are kept in a ListDic and read back
 * by position, each written as an element whose content is wrapped in CDATA, followed by the
 * optional image's own markup. The constructor stores only the non-null standard fields, and Add
 * appends further children, such as those named by the Const_ fields.
 */
using System.Text;
using System.Security.Cryptography;

using Common.Utilities;

namespace Common.Web.RssHelp
{
    public class RssItem
    {
        public RssItem(string title, string link, string description, string pubDate, string author, RssImage rssImage)
        {
            itemSubs = new Common.Utilities.ListDic<string, string>();
            // Null arguments are skipped, so the matching element is left out entirely rather than
            // written empty.
            if (title != null) itemSubs.Add(Const_title, title);
            if (link != null) itemSubs.Add(Const_link, link);
            if (description != null) itemSubs.Add(Const_description, description);
            if (pubDate != null) itemSubs.Add(Const_pubDate, pubDate);
            if (author != null) itemSubs.Add(Const_author, author);
            if (rssImage != null) _rssImage = rssImage;
        }

        public const string Const_title = "title";
        public const string Const_link = "link";
        public const string Const_description = "description";
        public const string Const_pubDate = "pubDate";
        public const string Const_source = "source";
        public const string Const_author = "author";
        public const string Const_category = "category";
        public const string Const_comments = "comments";
        public const string Const_guid = "guid";
        public const string Const_enclosure = "enclosure";
        Common.Utilities.ListDic<string, string> itemSubs;


        public void Add(string name, string content)
        {
            itemSubs.Add(name, content);
        }

        public override string ToString()
        {
            StringBuilder stb = new StringBuilder("");
            stb.Append("<item>");

            for (int i = 0; i < itemSubs.Count; i++)
            {
                // The key becomes the element name as given, and the value is placed inside CDATA
                // without any escaping.
                stb.Append("<" + itemSubs.IndexOfKey(i) + "><![CDATA[");
                stb.Append(itemSubs.IndexOfValue(i));
                stb.Append("]]></" + itemSubs.IndexOfKey(i) + ">");
            }

            if (_rssImage != null)
            {
                // The image markup, when present, comes after all child elements and just before
                // the closing item tag.
                stb.Append(_rssImage.ToString());
            }

            stb.Append("</item>");

            return stb.ToString();
        }

        private RssImage _rssImage = null;
    }
}
