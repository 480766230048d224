using System;

namespace Common.SlickUpload
{
    /// <summary>
    /// 上传状态 类
    /// </summary>
    public sealed class UploadStatus
    {
        /// <summary>
        /// Progress of one upload. Changes go through the internal setters under lock(this).
        /// ContentLength, Start and UploadId are set only in the constructor.
        /// </summary>
        bool _autoDropState;
        long _contentLength;
        long _position;
        /// <summary>
        /// 当前文件名
        /// </summary>
        string _currentFileName;
        DateTime _start; //开始上传时间
        UploadState _state; //状态值
        string _uploadId;

        /// <summary>
        /// 初始化一个上传状态
        /// </summary>
        /// <param name="contentLength"></param>
        /// <param name="uploadId"></param>
        internal UploadStatus(long contentLength, string uploadId)
        {
            _contentLength = contentLength;
            // Start is local time taken at construction, so elapsed time is DateTime.Now - Start.
            _start = DateTime.Now;
            _uploadId = uploadId;
            // Every new status starts with AutoDropState true.
            AutoDropState = true; //设置为 true;
        }

        /// <summary>
        /// 设置当前文件名
        /// </summary>
        /// <param name="fileName"></param>
        internal void SetCurrentFileName(string fileName)
        {
            lock (this)
            {
                _currentFileName = fileName;
            }
        }

        /// <summary>
        /// 设置位置
        /// </summary>
        /// <param name="position"></param>
        internal void SetPosition(long position)
        {
            lock (this)
            {
                _position = position;
            }
        }

        /// <summary>
        /// 设置当前状态
        /// </summary>
        /// <param name="state"></param>
        internal void SetState(UploadState state)
        {
            lock (this)
            {
                _state = state;
            }
        }

        /// <summary>
        /// 自动空状态 上传状态
        /// </summary>    
        public bool AutoDropState
        {
            get
            {
                lock (this)
                {
                    return _autoDropState;
                }
            }
            set
            {
                lock (this)
                {
                    _autoDropState = value;
                }
            }
        }

        /// <summary>
        /// 需要上传的字节数
        /// </summary>
        public long ContentLength
        {
            // Fixed for the whole upload. With Position 512 and ContentLength 2048, a quarter has
            // arrived.
            get { return _contentLength; }
        }

        /// <summary>
        /// 当前文件名
        /// </summary>
        public string CurrentFileName
        {
            get { return _currentFileName; }
        }

        /// <summary>
        /// 当前位置
        /// </summary>
        public long Position
        {
            get { return _position; }
        }

        /// <summary>
        /// 开始上传时间
        /// </summary>
        public DateTime Start
        {
            get { return _start; }
        }

        /// <summary>
        /// 状态
        /// </summary>
        public UploadState State
        {
            get { return _state; }
        }

        /// <summary>
        /// uploadId
        /// </summary>
        internal String UploadId
        {
            get { return _uploadId; }
        }

    }
}
