/*
 * Keeps uploaded files in the order they were added; outside the assembly the list is read-only,
 * and the indexer throws ArgumentOutOfRangeException for an index outside 0 to Count-1.
 */
using System.Collections.Generic;

namespace Common.SlickUpload
{
    /// <summary>
    /// 本次请求上传的文件
    /// </summary>
    public class UploadedFileCollection
    {
        private List<UploadedFile> _files = new List<UploadedFile>();

        internal void Add(UploadedFile file)
        {
            _files.Add(file);
        }

        public int Count
        {
            get { return _files.Count; }
        }

        public UploadedFile this[int index]
        {
            get { return _files[index]; }
        }
    }
}
