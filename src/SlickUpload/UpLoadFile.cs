using System;

namespace Common.SlickUpload
{
    /// <summary>
    /// 上传标识
    /// </summary>
    public class UpLoadFile
    {
        /// <summary>
        /// 每次读取都是一个新的上传标识
        /// </summary>
        public static string ValueUploadId
        {
            get { return Guid.NewGuid().ToString("N"); }
        }
    }
}
