/*
 * Keeps an ordered list of links, each with url, text, title, image and target, plus one shared
 * cursor. The Url, Text, Title, ImgUrl and TargetUrl properties read whichever entry the cursor
 * points at. The cursor moves through MoveNext, MoveFirst and MoveLast, or through foreach, whose
 * enumerator sets it before each entry is yielded. This is why the example reads nav.Text instead
 * of the loop variable.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Common.Web
{
    /// <summary>
    /// 自定义简单的导航器对象。常用的来存储许多连接Url 及文本值。迭代器配合取得数据。
    ///<example>
    ///private void InitNav() 
    ///{
    ///    Nav nav = new Nav();
    ///    nav.Add("http://www.baidu.com", "百度", "百度搜索网站",Nav.Target._blank);
    ///    nav.Add("http://www.baidu.com", "百度", "百度搜索网站", Nav.Target._blank);
    ///    nav.Add("http://www.bQidu.com", "百度", "百度搜索网站", Nav.Target._blank);
    ///    foreach (object item in nav) //获取迭代器
    ///    {
    ///        Response.Write(nav.Text + "---" + nav.Url);
    ///    }
    /// }
    ///</example>
    /// </summary>
    public class Nav : IEnumerable
    {
        #region INNER CLASS

        #region NavUrlInfo - store url and text
        /// <summary>
        /// Holds one link. target stores the text of a Target value, such as _blank.
        /// </summary>
        internal class NavUrlInfo
        {
            public string url = "";
            public string title = "";
            public string text = "";
            /// <summary>
            /// 网站上的图片
            /// </summary>
            public string imgUrl = "";

            /// <summary>
            /// 打开方式
            /// </summary>
            public string target = "_self";

            public NavUrlInfo(string url,
                string text,
                string title,
                string imgUrl,
                string target)
		    {
                this.url = url;
                this.text = text;
                this.title = title;
                this.imgUrl = imgUrl;				
                this.target = target;
		    }
        }
        #endregion
        #endregion

        #region Variables

        /// <summary>
        /// target - A way of open url
        /// </summary>
        public enum Target
        {
            /// <summary>
            /// The member names are the HTML target keywords, so ToString gives the attribute text
            /// directly. The numbers are never stored.
            /// </summary>
            _self = 1,
            _blank = 2, //新窗口
            _parent = 3,
            _top = 4, //当前窗口替换成所有内容
            _search = 5
        }
        #endregion
        List<NavUrlInfo> list = new List<NavUrlInfo>(); //文本与对应连接列表
        /// <summary>
        /// -1 means before the first entry. The reading properties throw while the cursor is -1 or
        /// past the end.
        /// </summary>
        int currentIndex = -1; //当前索引

        #region Public Methods

        public Nav()
        {
        }

        /// <summary>
        /// The cursor is not reset here.
        /// </summary>
        public void Clear()
        {
            list.Clear();
        }

        public void Add(string url, string text, string title, string imgUrl, Target target)
        {
            // Stores the enum's name, not its number.
            list.Add(new NavUrlInfo(url, text, title, imgUrl, target.ToString()));
        }

        public void Add(string url, string text, string title, Target target)
        {
            // The image URL defaults to an empty string.
            list.Add(new NavUrlInfo(url, text, title, "", target.ToString()));
        }

        /// <summary>
        /// 反转
        /// </summary>
        public void Reverse()
        {
            // Reverses the entries in place. The cursor keeps its index, so it now points at a
            // different entry.
            list.Reverse();
        }

        #endregion

        #region Public Properties

        public int Count
        {
            get { return list.Count; }
        }

        public string TargetUrl
        {
            // Returns the target keyword, such as _blank, not a URL.
            get { return list[currentIndex].target; }
        }


        public string Url
        {
            get { return list[currentIndex].url; }
        }


        public string Text
        {
            get { return list[currentIndex].text; }
        }

        /// <summary>
        /// 图片
        /// </summary>
        public string ImgUrl
        {
            get { return list[currentIndex].imgUrl; }
        }

        public string Title
        {
            get { return list[currentIndex].title; }
        }
        #endregion

        #region 枚举操作
        public void Reset()
        {
            currentIndex = -1;
        }

        public bool MoveNext()
        {
            // Increments first and tests second, so starting from -1 the first call selects entry
            // 0.
            currentIndex++;
            return currentIndex < list.Count;
        }

        public void MoveFirst()
        {
            // Sets 0 even when the list is empty; the properties then throw.
            currentIndex = 0;
        }

        public void MoveLast()
        {
            // On an empty list this sets the cursor to -1.
            currentIndex = list.Count - 1;
        }

        public bool IsLast()
        {
            return currentIndex == list.Count - 1;
        }
        #endregion

        #region IEnumerable 成员

        public System.Collections.IEnumerator GetEnumerator()
        {
            for (int i = 0; i < list.Count; i++)
            {
                // The cursor is set before yielding, so inside a foreach the properties describe
                // the yielded entry. The loop variable is the NavUrlInfo itself.
                currentIndex = i;
                yield return list[i];
            }
        }

        #endregion
    }
}
