/*
 * Intercepts multipart POST requests that carry an upload id and reads the body in chunks,
 * recording progress in a shared UploadStatus. Each chunk goes to MimePushReader, whose FileWriter
 * saves every file part to a temporary file. The buffered body then becomes the request's input
 * stream so ASP.NET still parses the form. EndRequest deletes the temporary files, so pages must
 * use GetUploadedFiles within the same request, while progress pages poll GetUploadStatus from
 * other requests through the static dictionary.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Web;
using Common.Web;

namespace Common.SlickUpload
{
    /// <summary>
    /// Reads a multipart upload whose query carries the upload id while it arrives, keeps its
    /// UploadStatus for the progress page, stores each file in a temporary file and then hands the
    /// body back to ASP.NET, so that the page still gets its form and postback.
    /// Register it under system.web/httpModules.
    /// </summary>
    public class HttpUploadModule : IHttpModule
    {
        private const string FilesKey = "Common.SlickUpload.UploadedFiles";
        private const int ChunkSize = 64 * 1024;
        /// <summary>
        /// Shared by every request and locked on itself; a new upload whose id is already present
        /// replaces the old entry.
        /// </summary>
        private static readonly Dictionary<string, UploadStatus> statuses = new Dictionary<string, UploadStatus>();

        public void Init(HttpApplication application)
        {
            application.BeginRequest += OnBeginRequest;
            application.EndRequest += OnEndRequest;
        }

        public void Dispose()
        {
        }

        /// <summary>
        /// 获取上传状态；未知的上传标识返回 null
        /// </summary>
        public static UploadStatus GetUploadStatus(string uploadId)
        {
            lock (statuses)
            {
                UploadStatus status;
                if (!statuses.TryGetValue(uploadId, out status))
                {
                    return null;
                }
                // A status with AutoDropState is removed once it has left ReceivingData, so the
                // first poll that sees it finished is the last one to find it.
                if (status.AutoDropState && status.State != UploadState.ReceivingData)
                {
                    statuses.Remove(uploadId);
                }
                return status;
            }
        }

        /// <summary>
        /// 当前请求上传的文件；没有上传时返回 null
        /// </summary>
        public static UploadedFileCollection GetUploadedFiles()
        {
            return HttpContext.Current.Items[FilesKey] as UploadedFileCollection;
        }

        private void OnBeginRequest(object sender, EventArgs e)
        {
            HttpApplication application = (HttpApplication)sender;
            HttpContext context = application.Context;
            HttpRequest request = context.Request;
            string uploadId = UrlInfo.Value_UploadId;
            // Any request other than a multipart POST with a body and a non-empty upload id passes
            // through untouched, and no status or file collection is created for it.
            if (request.HttpMethod != "POST" || uploadId == "" || request.ContentLength <= 0
                || !request.ContentType.StartsWith("multipart/form-data", StringComparison.OrdinalIgnoreCase))
            {
                return;
            }

            UploadStatus status = new UploadStatus(request.ContentLength, uploadId);
            lock (statuses)
            {
                statuses[uploadId] = status;
            }
            UploadedFileCollection files = new UploadedFileCollection();
            context.Items[FilesKey] = files;
            FileWriter writer = new FileWriter(status, files);
            try
            {
                byte[] body = ReadBody(context, status, writer);
                // Replaces HttpRequest's private input_stream with the buffered body, so later
                // Form and InputStream reads see the whole request. GetField returns null if no
                // such field exists, and the call then throws.
                typeof(HttpRequest).GetField("input_stream", BindingFlags.Instance | BindingFlags.NonPublic)
                    .SetValue(request, new MemoryStream(body, 0, body.Length, false, true));
                status.SetState(UploadState.Complete);
            }
            catch (Exception ex)
            {
                // Close a file cut off midway, so that EndRequest deletes it with the others.
                writer.EndPart(true);
                status.SetState(UploadState.Error);
                // A client that drops out ends the request through CompleteRequest, which still
                // runs EndRequest to remove the temp files; any other error is rethrown.
                if (!(ex is DisconnectedException))
                {
                    throw;
                }
                application.CompleteRequest();
            }
        }

        private static byte[] ReadBody(HttpContext context, UploadStatus status, FileWriter writer)
        {
            HttpWorkerRequest worker = (HttpWorkerRequest)((IServiceProvider)context).GetService(typeof(HttpWorkerRequest));
            // Takes the boundary with or without quotes, up to a quote or semicolon:
            // boundary="ab12"; x=1 gives ab12.
            Match boundary = Regex.Match(context.Request.ContentType, "boundary=\"?([^\";]+)");
            MimePushReader reader = new MimePushReader(boundary.Groups[1].Value, writer);
            // The whole body is held in memory, sized by Content-Length, because it is handed back
            // to ASP.NET afterwards.
            byte[] body = new byte[status.ContentLength];
            int received = 0;

            // Bytes the server read before the module ran come first, capped at Content-Length.
            byte[] preloaded = worker.GetPreloadedEntityBody();
            if (preloaded != null && preloaded.Length > 0)
            {
                received = Math.Min(preloaded.Length, body.Length);
                Buffer.BlockCopy(preloaded, 0, body, 0, received);
                reader.Push(body, 0, received);
                status.SetPosition(received);
            }
            byte[] buffer = new byte[ChunkSize];
            // Each read asks for at most 64 KiB or what is left. With Content-Length 200,000 and
            // 49,152 preloaded bytes, full reads ask for 65,536, 65,536 and then 19,776 bytes.
            while (received < body.Length)
            {
                int read = worker.ReadEntityBody(buffer, Math.Min(buffer.Length, body.Length - received));
                // A read of zero or less, or a lost client, before Content-Length is reached
                // counts as a disconnect.
                if (read <= 0 || !worker.IsClientConnected())
                {
                    throw new DisconnectedException();
                }
                Buffer.BlockCopy(buffer, 0, body, received, read);
                reader.Push(body, received, read);
                received += read;
                status.SetPosition(received);
            }
            return body;
        }

        private void OnEndRequest(object sender, EventArgs e)
        {
            UploadedFileCollection files = ((HttpApplication)sender).Context.Items[FilesKey] as UploadedFileCollection;
            // Runs for every request; requests the module did not handle have no collection in
            // Items and delete nothing.
            for (int i = 0; files != null && i < files.Count; i++)
            {
                File.Delete(files[i].TempFileName);
            }
        }

        /// <summary>
        /// Writes each file part to a temporary file and adds it to the request's files.
        /// </summary>
        private class FileWriter : IMimePushHandler
        {
            private readonly UploadStatus _status;
            private readonly UploadedFileCollection _files;
            private UploadedFile _file;
            private FileStream _stream;

            public FileWriter(UploadStatus status, UploadedFileCollection files)
            {
                _status = status;
                _files = files;
            }

            public void BeginPart(NameValueCollection headers)
            {
                // Only parts whose Content-Disposition has a non-empty filename are saved. Other
                // form fields and empty file inputs leave _stream null, so PartData ignores them.
                Match fileName = Regex.Match(headers["Content-Disposition"] ?? "", "filename=\"([^\"]*)\"");
                if (fileName.Success && fileName.Groups[1].Value != "")
                {
                    _file = new UploadedFile(fileName.Groups[1].Value, Path.GetTempFileName());
                    _stream = File.OpenWrite(_file.TempFileName);
                    _status.SetCurrentFileName(_file.ClientName);
                }
            }

            public void PartData(ref byte[] data)
            {
                if (_stream != null)
                {
                    _stream.Write(data, 0, data.Length);
                }
            }

            /// <summary>
            /// A file joins the collection only after its stream is closed. The reader calls this
            /// before each later BeginPart, so at most one stream is open at a time.
            /// </summary>
            public void EndPart(bool isLast)
            {
                if (_stream != null)
                {
                    _stream.Close();
                    _stream = null;
                    _files.Add(_file);
                }
            }
        }
    }
}
