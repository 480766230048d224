/*
 * Serves a check-code image: the text from UrlInfo.Value_WebCheckCode_Param is measured in a
 * 12-point bold sans-serif font to size the bitmap, drawn in navy on white through
 * TextUse.DrawTextAddNoise, and saved as GIF straight into the response stream, matching
 * ContentType; the using blocks dispose the font, bitmap and graphics afterwards.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.Web;
using Common.Img;

namespace Common.Web.AppControl.WebCheckCode
{
    /// <summary>
    /// 验证码图片：文字取自 Url 中加密的参数
    /// </summary>
    public class Ashx_WebCheckCode : ICtrl_Ashx
    {
        public void WriteContent(HttpResponse response, HttpRequest request)
        {
            string word = UrlInfo.Value_WebCheckCode_Param;
            using (Font font = new Font(FontFamily.GenericSansSerif, 12, FontStyle.Bold))
            using (Bitmap bitmap = new Bitmap(TextUse.GetTextWidth(word, font), TextUse.GetTextHeight(font)))
            using (Graphics graphics = Graphics.FromImage(bitmap))
            {
                graphics.Clear(Color.White);
                new TextUse(word, font, Color.Navy, graphics).DrawTextAddNoise(bitmap, 0, 0, true);
                bitmap.Save(response.OutputStream, ImageFormat.Gif);
            }
        }

        public string ContentType
        {
            get { return "image/gif"; }
        }
    }
}
