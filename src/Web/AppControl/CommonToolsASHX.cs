/*
 * Serves HTTP requests by choosing a content writer from an identity value in UrlInfo. Only the
 * check-code identity maps to a writer; any other value gets an empty response.
 */
using System.Web;

namespace Common.Web.AppControl
{
    public class CommonToolsASHX : IHttpHandler
    {

        public void ProcessRequest(HttpContext context)
        {
            HttpResponse Response = context.Response;
            HttpRequest Request = context.Request;

            string type = UrlInfo.Value_Ctrl_Identity;
            ICtrl_Ashx iAshx = Get_ICtrl_Ashx(type);
            if (iAshx != null)
            {
                Response.ContentType = iAshx.ContentType;
                iAshx.WriteContent(Response, Request);
            }
            // Called on every path, including when no writer was found.
            Response.End();
        }

        public bool IsReusable
        {
            // The class holds no fields, so ASP.NET may reuse one instance for many requests.
            get { return true; }
        }

        private ICtrl_Ashx Get_ICtrl_Ashx(string type)
        {
            ICtrl_Ashx iAshx = null;
            if (type == UrlInfo.Value_WebCheckCode_Identity)
            {
                iAshx = new WebCheckCode.Ashx_WebCheckCode();
            }
            return iAshx;
        }
    }
}
