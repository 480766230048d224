/*
 * Registers a script block under the key JsShare that defines getRootDir(), a client function
 * returning UrlInfo.UrlBase.
 */
using System;
using System.Text;
using System.Web;
using System.Web.UI;

namespace Common.Web.HtmlHelp
{
    /// <summary>
    /// Js助手类，生成所有用到的Js方法
    /// </summary>
    public class JsHelp
    {
        #region Js分享
        private static string JsShare
        {
            get
            {
                StringBuilder sbJs = new StringBuilder("");

                sbJs.Append("function getRootDir(){");
                sbJs.Append(String.Format("return '{0}';", UrlInfo.UrlBase));
                sbJs.Append("}");

                return sbJs.ToString();
            }
        }
        private static string Key
        {
            get { return "JsShare"; }
        }


        public static void RegisterJs(ClientScriptManager clientScriptManager)
        {
            if (!clientScriptManager.IsClientScriptBlockRegistered(Key))
            {
                // Passing true makes the manager wrap JsShare in script tags, and the block is
                // registered under the manager's own type.
                clientScriptManager.RegisterClientScriptBlock(clientScriptManager.GetType(), Key, JsShare, true);
            }
        }
        #endregion
    }
}
