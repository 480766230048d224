/*
 * Callbacks for pushing multipart content part by part: headers, data chunks and an end flag.
 */
using System.Collections.Specialized;

namespace Common.SlickUpload
{
    interface IMimePushHandler
    {
        void BeginPart(NameValueCollection headers);

        void EndPart(bool isLast);

        void PartData(ref byte[] data);
    }
}
