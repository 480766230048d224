/*
 * Parses multipart/form-data incrementally. Each Push appends the new bytes to a pending buffer
 * and runs a state machine that calls BeginPart, PartData and EndPart on the handler. Bytes not
 * yet consumed are shifted to the buffer's front to wait for the next Push. One file's data can
 * arrive as several PartData calls.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Text;

namespace Common.SlickUpload
{
    /// <summary>
    /// Reads a multipart/form-data body as it arrives and pushes each part to an IMimePushHandler.
    /// A boundary may be split across two pushes.
    /// </summary>
    internal class MimePushReader
    {
        /// <summary>
        /// Data scans for the next boundary, AfterDelimiter reads the two bytes after it, Headers
        /// waits for the blank line, and Done ignores everything after the closing boundary.
        /// </summary>
        private enum ReadState { Data, AfterDelimiter, Headers, Done }

        private static readonly byte[] HeadersEnd = { 13, 10, 13, 10 };
        private readonly byte[] _delimiter;
        private readonly IMimePushHandler _handler;
        private byte[] _pending;
        private int _pendingCount;
        private ReadState _state = ReadState.Data;
        private bool _inPart;

        public MimePushReader(string boundary, IMimePushHandler handler)
        {
            // The first boundary has no CRLF before it: start with one so every boundary looks alike.
            _delimiter = Encoding.ASCII.GetBytes("\r\n--" + boundary);
            _handler = handler;
            _pending = new byte[4096];
            _pending[0] = (byte)'\r';
            _pending[1] = (byte)'\n';
            _pendingCount = 2;
        }

        public void Push(byte[] data, int offset, int count)
        {
            // Grows to double the size or to exactly what is needed, whichever is larger, so one
            // large push always fits.
            if (_pendingCount + count > _pending.Length)
            {
                Array.Resize(ref _pending, Math.Max(_pending.Length * 2, _pendingCount + count));
            }
            Buffer.BlockCopy(data, offset, _pending, _pendingCount, count);
            _pendingCount += count;

            int pos = 0;
            bool more = true;
            while (more && _state != ReadState.Done)
            {
                switch (_state)
                {
                    case ReadState.Data:
                        int found = IndexOf(_delimiter, pos);
                        // Without a match, the last delimiter-length-minus-one bytes are held
                        // back, since they could begin a boundary split across pushes. With
                        // boundary XYZ the delimiter CRLF--XYZ is 7 bytes, so of 100 pending bytes
                        // 94 go on and 6 stay; Max keeps end from moving back before pos.
                        int end = found >= 0 ? found : Math.Max(pos, _pendingCount - _delimiter.Length + 1);
                        // Bytes before the first boundary are dropped. The CRLF ending a part's
                        // data belongs to the delimiter, so it never reaches the handler.
                        if (_inPart && end > pos)
                        {
                            byte[] chunk = new byte[end - pos];
                            Buffer.BlockCopy(_pending, pos, chunk, 0, chunk.Length);
                            _handler.PartData(ref chunk);
                        }
                        pos = end;
                        if (found >= 0)
                        {
                            pos += _delimiter.Length;
                            _state = ReadState.AfterDelimiter;
                        }
                        else
                        {
                            more = false;
                        }
                        break;
                    case ReadState.AfterDelimiter:
                        if (_pendingCount - pos < 2)
                        {
                            more = false;
                            break;
                        }
                        // Two dashes mark the closing boundary; otherwise the two bytes are taken
                        // as the CRLF ending the boundary line, without being checked.
                        bool isLast = _pending[pos] == '-' && _pending[pos + 1] == '-';
                        pos += 2;
                        if (_inPart)
                        {
                            _handler.EndPart(isLast);
                            _inPart = false;
                        }
                        _state = isLast ? ReadState.Done : ReadState.Headers;
                        break;
                    case ReadState.Headers:
                        int headersEnd = IndexOf(HeadersEnd, pos);
                        if (headersEnd < 0)
                        {
                            more = false;
                            break;
                        }
                        // Header text is decoded as UTF-8, so file names sent in UTF-8 keep their
                        // characters.
                        _handler.BeginPart(ParseHeaders(Encoding.UTF8.GetString(_pending, pos, headersEnd - pos)));
                        _inPart = true;
                        pos = headersEnd + HeadersEnd.Length;
                        _state = ReadState.Data;
                        break;
                }
            }
            if (_state == ReadState.Done)
            {
                // After the closing boundary any trailing bytes are discarded, and later pushes
                // are appended and dropped without being parsed.
                pos = _pendingCount;
            }
            Buffer.BlockCopy(_pending, pos, _pending, 0, _pendingCount - pos);
            _pendingCount -= pos;
        }

        private int IndexOf(byte[] pattern, int start)
        {
            for (int i = start; i <= _pendingCount - pattern.Length; i++)
            {
                int j = 0;
                while (j < pattern.Length && _pending[i + j] == pattern[j])
                {
                    j++;
                }
                if (j == pattern.Length)
                {
                    return i;
                }
            }
            return -1;
        }

        private static NameValueCollection ParseHeaders(string text)
        {
            NameValueCollection headers = new NameValueCollection(StringComparer.OrdinalIgnoreCase);
            // Header names match ignoring case, lines with no colon after a name are skipped, and
            // a repeated name keeps its last value.
            foreach (string line in text.Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries))
            {
                int colon = line.IndexOf(':');
                if (colon > 0)
                {
                    headers[line.Substring(0, colon).Trim()] = line.Substring(colon + 1).Trim();
                }
            }
            return headers;
        }
    }
}
