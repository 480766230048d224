/*
 * Builds random strings by drawing each character uniformly from a pool picked by RandomWordType,
 * with all calls sharing one System.Random.
 */
using System.Text;

namespace Common.StrHelp
{
    /// <summary>
    /// 随机字符
    /// </summary>
    public class Random
    {
        private const string Nums = "0123456789";
        private const string Words = "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ";
        private static readonly System.Random rnd = new System.Random();

        /// <summary>
        /// 获取指定长度、指定类型的随机字符串
        /// </summary>
        public static string GetRandomWord(int length, RandomWordType type)
        {
            // Num gives the 10 digits, WordNoNum the 52 letters, and any other value both, 62
            // characters in all.
            string chars = type == RandomWordType.Num ? Nums : (type == RandomWordType.WordNoNum ? Words : Words + Nums);
            StringBuilder sb = new StringBuilder(length);
            // System.Random is not thread-safe, so the shared instance is only used under this
            // lock.
            lock (rnd)
            {
                for (int i = 0; i < length; i++)
                {
                    sb.Append(chars[rnd.Next(chars.Length)]);
                }
            }
            return sb.ToString();
        }
    }
}
