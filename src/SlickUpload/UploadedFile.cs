/*
 * Wraps one uploaded file as two strings fixed when code in this assembly creates it: the name the
 * browser sent and the path of a temporary file that holds the contents.
 */
using System.IO;

namespace Common.SlickUpload
{
    /// <summary>
    /// 一个已上传的文件，内容暂存在临时文件中
    /// </summary>
    public class UploadedFile
    {
        private string _clientName;
        private string _tempFileName;

        internal UploadedFile(string clientName, string tempFileName)
        {
            _clientName = clientName;
            _tempFileName = tempFileName;
        }

        /// <summary>
        /// 浏览器提交的文件名
        /// </summary>
        public string ClientName
        {
            get { return _clientName; }
        }

        internal string TempFileName
        {
            get { return _tempFileName; }
        }

        /// <summary>
        /// 保存文件；文件已存在且不覆盖时抛出 IOException
        /// </summary>
        public void SaveAs(string fileName, bool isOverride)
        {
            // Copies rather than moves, so the temporary file stays in place and SaveAs can be
            // called again for another target.
            File.Copy(_tempFileName, fileName, isOverride);
        }
    }
}
