/*
 * Appends text to a caller-supplied StringBuilder, writing a fixed prefix string a given number of
 * times before each piece and, for AppendLine, a fixed newline string after it.
 */
using System.Text;

namespace Common.StrHelp
{
    /// <summary>
    /// 字符串生成器
    /// </summary>
    public class StrBuilder
    {
        #region 私有变量

        private StringBuilder sb;
        private string prefix;
	    private string newlineStr;

        #endregion

        #region 私有函数

        private void Init(ref StringBuilder sb, string prefix, string newlineStr)
        {
            this.sb = sb;
            this.prefix = prefix;
            this.newlineStr = newlineStr;
        }

        #endregion

        #region 公共函数

        public StrBuilder(ref StringBuilder sb, string prefix, string newlineStr)
        {
            Init(ref sb, prefix, newlineStr);
        }

        /// <summary>
        /// A prefixNum of zero or less writes no prefix; with a prefix of two spaces and prefixNum
        /// 3, six spaces are written before addstr.
        /// </summary>
        public void Append(int prefixNum, string addstr)
        {
            while (prefixNum > 0)
            {
                sb.Append(prefix);
                prefixNum--;
            }
            sb.Append(addstr);
        }

        public void Append(string addstr)
        {
            Append(1, addstr);
        }

        /// <summary>
        /// The newline string follows addstr, so the next call starts on a new line.
        /// </summary>
        public void AppendLine(int prefixNum , string addstr)
        {
            Append(prefixNum, addstr);

            sb.Append(newlineStr);
        }

        public void AppendLine(string addstr)
        {
            AppendLine(1,addstr);
        }
        
        #endregion
    }
}
