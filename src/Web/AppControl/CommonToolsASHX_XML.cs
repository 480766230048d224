/*
 * HTTP handler that reads an XML request body, acts on the root element's name and writes an XML
 * reply, all through the one per-request document in _xmlResult. Only an UploadState root is acted
 * on: it looks up upload progress by key and replaces the document with an UploadState element
 * carrying attributes. Any exception in loading or handling replaces the document with a
 * ResponseError carrying the message and stack trace. The finally block always saves whatever the
 * document holds and ends the response, so any other root name echoes the request back unchanged.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Web;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using Common.Utilities;
using System.Security.Cryptography;
using Common;
using System.Xml;
using Common.FileHelp;
using Common.SlickUpload;

namespace Common.Web.AppControl
{
    public class CommonToolsASHX_XML : IHttpHandler
    {
        #region 变量区

        /// <summary>
        /// Holds the request on entry and the reply by the end. It is per-request instance state,
        /// and IsReusable returns false, so one instance never serves two requests.
        /// </summary>
        protected XmlDocument _xmlResult;

        #endregion



        #region 实现接口处理方法

        public void ProcessRequest(HttpContext context)
        {
            context.Response.ContentType = "text/xml";

            _xmlResult = new XmlDocument();
            // With no resolver, external resources that the request refers to, such as a DTD or an
            // external entity, are not fetched while loading.
            _xmlResult.XmlResolver = null;
            
            try
            {
                // Malformed or empty input throws here and gets an error reply.
                _xmlResult.Load(context.Request.InputStream);

                switch (_xmlResult.DocumentElement.Name)
                {
                    case "UploadState":
                        UploadState();
                        break;
                }
            }
            catch (Exception ex)
            {
                // SetErrorResult replaces whatever the document held, including a half-built
                // reply.
                SetErrorResult(ex.Message, ex.StackTrace);
            }
            finally
            {
                _xmlResult.Save(context.Response.OutputStream);
                // In classic ASP.NET, Response.End aborts the thread after flushing, so nothing
                // after this call runs.
                context.Response.End();
            }
        }

        /// <summary>
        /// 上传进度
        /// </summary>
        private void UploadState()
        {
            // The key is the root's first attribute, whatever its name. If the root has no
            // attributes, the lookup throws, and the catch in ProcessRequest sends an error reply.
            string uploadKey=_xmlResult.DocumentElement.Attributes[0].Value;
            
            // A null status means nothing is known for this key, and the reply then carries
            // haveStatus='false'.
            Common.SlickUpload.UploadStatus state = Common.SlickUpload.HttpUploadModule.GetUploadStatus(uploadKey);

            // The reply is built as text and parsed at the end, so every value placed in an
            // attribute must keep it well formed. The numeric values do, and the file name is
            // escaped below.
            StringBuilder xmlText=new StringBuilder("<UploadState ");

            if (state != null)
            {
                TimeSpan elapsed = DateTime.Now.Subtract(state.Start);

                xmlText.Append("haveStatus='true' ");
                xmlText.Append(string.Format("state='{0}' ", state.State.ToString()));
                xmlText.Append(string.Format("positionRaw='{0}' ",state.Position.ToString()));
                xmlText.Append(string.Format("contentLengthRaw='{0}' ", state.ContentLength.ToString()));
                // Worked numbers: ContentLength 100 and Position 25 give remaining 75 and
                // transferred 100 - 75 = 25, so the transferred figure always equals Position.
                xmlText.Append(string.Format("remainingLengthRaw='{0}' ", (state.ContentLength - state.Position).ToString()));
                xmlText.Append(string.Format("transferredLengthRaw='{0}' ", (state.ContentLength - (state.ContentLength - state.Position)).ToString()));

                xmlText.Append(string.Format("positionText='{0}' ", FileSizeConvert.FormatBytes(state.Position)));
                xmlText.Append(string.Format("contentLengthText='{0}' ", FileSizeConvert.FormatBytes(state.ContentLength)));
                xmlText.Append(string.Format("remainingLengthText='{0}' ", FileSizeConvert.FormatBytes(state.ContentLength - state.Position)));
                xmlText.Append(string.Format("transferredLengthText='{0}' ", FileSizeConvert.FormatBytes(state.ContentLength - (state.ContentLength - state.Position))));

                // G2 keeps two significant digits, so 2.346 minutes prints as 2.3 Min.
                xmlText.Append(string.Format("elapsedTimeText='{0}' ", elapsed.TotalMinutes.ToString("G2") + " Min"));
                // Time left: elapsed/Position times bytes left. Example: 2 min for 25 of 100 bytes
                // gives 2/25*75 = 6. When Position is 0, the double division yields Infinity or NaN.
                xmlText.Append(string.Format("remainingTimeText='{0}' ", (elapsed.TotalMinutes / state.Position * (state.ContentLength - state.Position)).ToString("G2") + " Min"));

                // SecurityElement.Escape turns quotes, apostrophes, ampersands and angle brackets
                // into entities, so the file name cannot break out of the attribute.
                xmlText.Append(string.Format("currentFileName='{0}' ", System.Security.SecurityElement.Escape(state.CurrentFileName)));
            }
            else
            {
                xmlText.Append("haveStatus='false' ");
            }

            xmlText.Append("/>");

            // Replacing the request document with the reply is what lets the finally block in
            // ProcessRequest send it.
            _xmlResult.LoadXml(xmlText.ToString());
        }

        public bool IsReusable
        {
            get
            {
                return false;
            }
        }

        #endregion

        #region 设置回馈数据

        /// <summary>
        /// Builds a ResponseOK document with one Value element per string, each holding its text in
        /// a CDATA section. An empty call leaves just the root element.
        /// </summary>
        protected void SetOKResult(params string[] strValues)
        {
            _xmlResult.LoadXml("<ResponseOK />");

            XmlElement root = _xmlResult.DocumentElement;

            for (int i = 0; i < strValues.Length; i++)
            {
                XmlNode node = _xmlResult.CreateNode(XmlNodeType.Element, "Value", "");
        
                XmlNode cdataNode = _xmlResult.CreateNode(XmlNodeType.CDATA,"","");
                cdataNode.InnerText = strValues[i];

                node.AppendChild(cdataNode);
                root.AppendChild(node);
            }
        }

        /// <summary>
        /// The message goes into Value and the stack trace into Stack, in that order, each in a
        /// CDATA section so markup characters in the text are kept as written.
        /// </summary>
        protected void SetErrorResult(string strError,string strStack)
        {
            _xmlResult.LoadXml("<ResponseError />");

            XmlElement root = _xmlResult.DocumentElement;

            XmlNode node = _xmlResult.CreateNode(XmlNodeType.Element, "Value", "");
            XmlNode cdataNode = _xmlResult.CreateNode(XmlNodeType.CDATA, "", "");
            cdataNode.InnerText = strError;

            node.AppendChild(cdataNode);
            root.AppendChild(node);

            node = _xmlResult.CreateNode(XmlNodeType.Element, "Stack", "");
            cdataNode = _xmlResult.CreateNode(XmlNodeType.CDATA, "", "");
            cdataNode.InnerText = strStack;

            node.AppendChild(cdataNode);
            root.AppendChild(node);
        }

        #endregion
    }
}
