using System;
using System.Drawing;

namespace Common.Img
{
    /// <summary>
    /// 对颜色的操作
    /// </summary>
    public class ColorHelp
    {
        /// <summary>
        /// 颜色值 10进制整数
        /// </summary>
        /// <param name="colorInt"></param>
        /// <returns></returns>
        public static Color GetColor(int colorInt)
        {
            // Splits the integer into three bytes: 0x123456 gives blue 0x56, green 0x34 and red
            // 0x12. Bits above the third byte are ignored.
            int blue = colorInt & 0xff;
            int green = (colorInt & 0xff00) >> 8; // &0xff00 取得 G ，右移8位
            int red = (colorInt & 0xff0000) >> 16; //右移16位
            return Color.FromArgb(red, green, blue);
        }

        /// <summary>
        /// 颜色字符串 是16进制表示的，例如：“FFFFFF”,需要转换调用的函数：ConvertStringConvertDigit
        /// </summary>
        /// <param name="color16"></param>
        /// <returns></returns>
        public static Color GetColor(string color16)
        {
            // Hex text is parsed, written back as decimal text, then parsed again: "FFFFFF"
            // becomes "16777215", then 16777215. Non-hex characters throw FormatException.
            int i = Convert.ToInt32(ConvertStringConvertDigit(color16, 16, 10)); //convert the string to desiml 
            return GetColor(i);
        }

        public static string ConvertStringConvertDigit(string values, int fromBase, int toBase)
        {
            // Eight hex digits with the top bit set come back negative, because base 16 is read as
            // two's complement.
            int s = Convert.ToInt32(values, fromBase);    //convert to desiml int
            return Convert.ToString(s, toBase);
        }

        /// <summary>
        /// 获取 16 种颜色 # 可以作为 流程 颜色
        /// </summary>
        /// <returns></returns>
        public static string[] GetColorStrArray()
        {
            // A new array is built on every call, so callers may change it. Entries are six
            // lowercase hex digits without '#', in the form GetColor(string) takes.
            string[] arr = new string[16];
            arr[0] = "0000ff";
            arr[1] = "669900";
            arr[2] = "99ccff";
            arr[3] = "9900ff";
            arr[4] = "ffcc00";
            arr[5] = "66cccc";
            arr[6] = "00ff00";
            arr[7] = "ff00ff";
            arr[8] = "ff0000";
            arr[9] = "cc00ff";
            arr[10] = "ff00cc";
            arr[11] = "cc6600";
            arr[12] = "cccccc";
            arr[13] = "ffff00";
            arr[14] = "000000";
            arr[15] = "00ffff";
            return arr;
        }
    }
}
