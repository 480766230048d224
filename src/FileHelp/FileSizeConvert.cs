/*
 * Formats a byte count as B, KB, MB or GB in steps of 1024, with two decimals in the current
 * culture. 1023 gives "1023 B", 1536 gives "1.50 KB", and anything from 1 GiB up stays in GB.
 */
namespace Common.FileHelp
{
    /// <summary>
    /// 文件大小的显示
    /// </summary>
    public class FileSizeConvert
    {
        /// <summary>
        /// 字节数转为带单位(B、KB、MB、GB)的字符串
        /// </summary>
        public static string FormatBytes(long bytes)
        {
            if (bytes < 1024L)
            {
                return bytes + " B";
            }
            if (bytes < 1024L * 1024)
            {
                return (bytes / 1024.0).ToString("0.00") + " KB";
            }
            if (bytes < 1024L * 1024 * 1024)
            {
                return (bytes / (1024.0 * 1024)).ToString("0.00") + " MB";
            }
            return (bytes / (1024.0 * 1024 * 1024)).ToString("0.00") + " GB";
        }
    }
}
