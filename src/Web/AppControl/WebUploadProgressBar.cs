/*
 * A page control that pairs file uploads with a progress dialog. When UploadId is empty, the
 * constructor redirects to the same URL with UrlInfo.KeyValue_NewUploadId appended. While view
 * state is saved, it writes a ShowUploadBar script that opens the embedded progress page in a
 * modeless dialog, passing the upload id as the dialog argument. After posting, the
 * SaveUploadFiles and SaveUploadFile overloads copy the files returned by
 * SlickUpload.HttpUploadModule into a folder, which is either passed in or taken from UploadPath
 * in view state.
 */
using System;
using System.Web.UI;
using System.Web;
using System.Text;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.ComponentModel;
using System.Web.UI.Design;
using System.IO;

namespace Common.Web.AppControl
{
    /// <summary>
    /// WebUploadProgressBar 使用此智能标记属性的多个属性为其提供可视化的设计器支持。
    /// </summary>
    [Designer(typeof(WebUploadProgressBar.Designer))]
    [ToolboxData("<{0}:WebUploadProgressBar runat=server></{0}:WebUploadProgressBar>")]
    public class WebUploadProgressBar : System.Web.UI.Control, INamingContainer
    {
        #region 私有变量

        /// <summary>
        /// Cached web-resource URL, filled on the first read of Url_UploadProgressBar.
        /// </summary>
        private string _Url_UploadProgressBar = null;

        #endregion

        #region 构造函数

        public WebUploadProgressBar()
        {
            // An empty UploadId sends the browser back to the current absolute URL with the
            // new-upload-id pair appended, using ? or & depending on whether a query string
            // already exists.
            if (UploadId == "")
            {
                string nowPageUrl = HttpContext.Current.Request.Url.AbsoluteUri;

                if (nowPageUrl.IndexOf("?") == -1)
                {
                    nowPageUrl = nowPageUrl + "?" + UrlInfo.KeyValue_NewUploadId;
                }
                else
                {
                    nowPageUrl = nowPageUrl + "&" + UrlInfo.KeyValue_NewUploadId;
                }
                // Response.Redirect ends the current response, so the rest of this request's page
                // processing does not run.
                HttpContext.Current.Response.Redirect(nowPageUrl);
            }
        }
        #endregion
        
        #region 上传相关处理

        //显示上传进度条的Url
        public string Url_UploadProgressBar
        {
            get
            {
                if (_Url_UploadProgressBar == null)
                {
                    _Url_UploadProgressBar = this.Page.ClientScript.GetWebResourceUrl(this.GetType(), Common.Resources.Help.Htm_UploadProgressBar);
                }
                return _Url_UploadProgressBar;
            }
        }

        //获取“上传文件”按钮对应的Javascript
        public string GetUploadClick_Javascript
        {
            // Returns a call to the function written in SaveViewState, so that script must be on
            // the page for the button to work.
            get
            {
                return "ShowUploadBar();";
            }

        }

        //获取“上传文件取消”按钮对应的Javascript
        public string GetUploadCancelClick_Javascript
        {
            get
            {
                return "window.location.reload();";
            }

        }

        //获取本次上传的标识
        public string UploadId
        {
            get
            {
                return UrlInfo.Value_UploadId;
            }
        }

        //缓存路径
        public string UploadPath
        {
            get
            {
                // Null means no folder was set; the overloads without a path argument then save
                // nothing.
                if (ViewState["UploadPath"] == null) return null;
                else return ViewState["UploadPath"].ToString();
            }
            set { ViewState["UploadPath"] = value; }
        }

        //上传的文件
        public Common.SlickUpload.UploadedFileCollection UploadedFiles
        {
            get
            {
                return SlickUpload.HttpUploadModule.GetUploadedFiles();
            }
        }

        //保存文件
        public void SaveUploadFiles(bool isOverride, string path)
        {
            SlickUpload.UploadedFileCollection files = UploadedFiles;
            if (files != null)
            {
                for (int i = 0; i < files.Count; i++)
                {
                    // Only the file-name part of the client's name is kept, so a client path like
                    // C:\docs\a.txt is saved as path\a.txt.
                    string aFileName = path + "\\" + Path.GetFileName(files[i].ClientName);
                    files[i].SaveAs(aFileName, isOverride);
                }
            }
        }

        //保存文件
        public void SaveUploadFiles(string path)
        {
            SaveUploadFiles(false, path);
        }


        /// <summary>
        /// Files are matched to names by position: with names {"x.jpg"} and three uploads, the
        /// first file is saved as path\x.jpg and the other two keep their client file names.
        /// </summary>
        public void SaveUploadFiles(string[] fileNames, bool isOverride, string path)
        {
            SlickUpload.UploadedFileCollection files = SlickUpload.HttpUploadModule.GetUploadedFiles();
            if (files != null)
            {
                for (int i = 0; i < files.Count; i++)
                {
                    string aFileName = path + "\\" + (i < fileNames.Length ? fileNames[i] : Path.GetFileName(files[i].ClientName));
                    files[i].SaveAs(aFileName, isOverride);                                           
                }
            }
        }

        //保存文件
        public void SaveUploadFiles(bool isOverride)
        {
            if (UploadPath != null)
            {
                SaveUploadFiles(isOverride, UploadPath);
            }
        }

        //保存文件
        public void SaveUploadFiles()
        {
            if (UploadPath != null)
            {
                SaveUploadFiles(UploadPath);
            }
        }

        //保存文件
        public void SaveUploadFiles(string[] fileNames, bool isOverride)
        {
            if (UploadPath != null)
            {
                SaveUploadFiles(fileNames, isOverride, UploadPath);
            }
        }

        /// <summary>
        /// Wraps one name in an array, so only the first uploaded file is renamed and any others
        /// keep their client names.
        /// </summary>
        public void SaveUploadFile(string fileName, bool isOverride, string path)
        {
            string[] fileNames = new string[] { fileName };
            SaveUploadFiles(fileNames, isOverride, path);
        }

        public void SaveUploadFile(string fileName, bool isOverride)
        {
            if (UploadPath != null)
            {
                SaveUploadFile(fileName, isOverride, UploadPath);
            }
        }

        #endregion

        #region SaveViewState
        /// <summary>
        /// The dialog script is added to the page's controls while view state is saved, after
        /// pre-render, so it is in place when the page renders.
        /// </summary>
        protected override object SaveViewState()
        {
            LiteralControl lc = new LiteralControl();
            StringBuilder html = new StringBuilder();

            html.Append("<script language='javascript' type='text/javascript'>");
            html.Append("function ShowUploadBar()");
            html.Append("{");
            html.Append("window.showModelessDialog(");
            html.Append('"');
            html.Append(this.Url_UploadProgressBar);
            html.Append('"');
            // UploadId is written inside single quotes as the dialog's argument object.
            html.Append(", '"+UploadId+"', ");
            html.Append('"');
            html.Append("dialogHeight:100px;dialogWidth:250px;center:yes;help:no;resizable:no;status:no;scroll:no;");
            html.Append('"');
            html.Append(");");
            html.Append("}");
            html.Append("</script>");

            lc.Text = html.ToString();
            Page.Controls.Add(lc);

            return base.SaveViewState();
        }
        #endregion

        #region designer
        /// <summary>
        /// Supplies the placeholder shown for the control in a visual designer instead of its
        /// runtime output.
        /// </summary>
        internal class Designer : ControlDesigner
        {
            public Designer()
            {

            }

            public override string GetDesignTimeHtml()
            {
                return "<span style='border-right: #ff6666 1px dotted; border-top: #ff6666 1px dotted; border-left: #ff6666 1px dotted; width: 20px; border-bottom: #ff6666 1px dotted; height: 70px; background-color: #cccccc;font-size:13px; padding-right: 3px; padding-left: 3px; padding-bottom: 3px; padding-top: 3px;'>上传进度条控件</span>";
            }
        }
        #endregion
    }
}
