using System.Collections.Generic;
using System.IO;


namespace Common.FileHelp
{
    /// <summary>
    /// 文件、文件夹 管理
    /// </summary>
    public class DirFile
    {
        /// <summary>
        /// 取得文件名列表 例如 new string[] { "*.jpg", "*.bmp" } 
        /// 调用 例： string[] files = GetSearchPatternFiles("C:\WINDOWS\", new string[] { "*.jpg", "*.bmp" });
        /// </summary>
        /// <param name="folder"></param>
        /// <param name="exts"></param>
        /// <returns></returns>
        public static string[] GetSearchPatternFiles(string folder, params string[] exts)
        {
            List<string> list_files = new List<string>();
            for (int i = 0; i < exts.Length; i++)
            {
                // Searches the top directory only. A file matching two patterns is listed twice.
                // Results stay grouped in pattern order, and no patterns gives an empty array.
                string[] arr = Directory.GetFiles(folder, exts[i]);
                for (int j = 0; j < arr.Length; j++)
                {
                    list_files.Add(arr[j]);
                }
            }
            return list_files.ToArray();

        }
    }
}
