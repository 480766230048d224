/*
 * Holds a string, font, color and a caller-supplied Graphics, and draws the text onto that surface
 * either plainly or mixed with random lines, random pixel colors and an optional border. Width
 * estimates multiply the encoded byte count of the text by a per-character pixel width taken from
 * the font, which falls back to a fixed point-to-pixel table for non-pixel units. Lines, text and
 * border go through the stored Graphics, while the noise pixels are written straight into the
 * Bitmap argument of DrawTextAddNoise.
 */
using System;
using System.Text;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;

namespace Common.Img
{
    public class TextUse
    {
        #region 字段
        private string text;
        private Font font;
        private Graphics graphics;
        private Color color;

        /// <summary>
        /// 返回字型的字符宽度，按照Pixel为单位。
        /// </summary>
        private static int fontWidth(Font font)
        {
            // Pixel-unit fonts use Size directly, truncated; other units go through SizeInPoints
            // and the lookup table, so a 12pt font gives 16 pixels per character.
            if (font.Unit == GraphicsUnit.Pixel)
            {
                return (int)font.Size;
            }
            else
            {
                return CovertPointsToPixels(font.SizeInPoints);
            }
        }
        #endregion


        #region 构造函数

        public TextUse(string text, Font font, Color color, Graphics graphics)
        {
            this.text = text;
            this.font = font;
            this.color = color;

            this.graphics = graphics;

        }

        #endregion

        #region 公共属性

        public string Text
        {
            set { text = value; }
            get { return text; }
        }

        public Font TextFont
        {
            set { font = value; }
            get { return font; }
        }

        public Graphics TextGraphics
        {
            set { graphics = value; }
            get { return graphics; }
        }

        public Color TextColor
        {
            set { color = value; }
            get { return color; }
        }
        //文本的显示宽度
        public int TextWidth
        {
            get
            {
                return TextUse.GetTextWidth(text, font);
            }
        }
        //文本的显示高度
        public int TextHeight
        {
            get
            {
                return (int)font.GetHeight();
            }
        }
        #endregion

        #region 公共方法
        //直接在背景画布上输出字符
        public void DrawText(float x, float y)
        {
            // A new brush is made on each call, so it picks up the current TextColor, and it is
            // disposed right after drawing.
            SolidBrush brush = new SolidBrush(color);

            // 增加文字
            graphics.DrawString(text, font, brush, x, y);

            brush.Dispose();
        }

        //在背景画布上输出字符
        public void DrawTextAddNoise(Bitmap bitmap, float x, float y, bool isAddBorder)
        {
            Random rnd = new Random();

            int i = 0;
            int x1, x2, y1, y2;
            Pen pen = new Pen(Color.Silver);

            // Twenty-five silver lines with random endpoints inside the bitmap are drawn before
            // the text, so the text is painted over them.
            for (i = 0; i < 25; i++)
            {
                x1 = rnd.Next(bitmap.Width);
                x2 = rnd.Next(bitmap.Width);
                y1 = rnd.Next(bitmap.Height);
                y2 = rnd.Next(bitmap.Height);


                // 加入背景噪音,横线条
                graphics.DrawLine(pen, x1, y1, x2, y2);

            }

            SolidBrush brush = new SolidBrush(color);

            // 增加文字
            graphics.DrawString(text, font, brush, x, y);

            // 加入图片背景噪音
            for (i = 0; i < 100; i++)
            {
                // The 100 noise pixels are set after the text and can land on it; rnd.Next() is
                // non-negative, so the alpha byte of each color stays within 0–127.
                int pixelX = rnd.Next(bitmap.Width);
                int pixelY = rnd.Next(bitmap.Height);

                bitmap.SetPixel(pixelX, pixelY, Color.FromArgb(rnd.Next()));
            }

            // 增加边框形状
            if (isAddBorder)
            {
                // Width - 1 and Height - 1 keep the one-pixel border inside the bitmap's edges.
                graphics.DrawRectangle(pen, 0, 0, bitmap.Width - 1, bitmap.Height - 1);
            }

            pen.Dispose();
            brush.Dispose();
        }


        #endregion


        #region 静态方法

        //对字符方法
        public static int GetTextWidth(string text, Font font)
        {
            // The estimate counts bytes under the system default encoding rather than characters,
            // for example "abc" in a single-byte encoding with a 16-pixel font gives 3 × 16 = 48.
            byte[] Bytes = System.Text.Encoding.Default.GetBytes(text);
            return Bytes.Length * fontWidth(font);
        }

        public static int GetTextWidth(string text, Font font, System.Text.Encoding encoding)
        {
            // Same estimate with a caller-chosen encoding; with UTF-16 each ordinary character
            // counts as two bytes and doubles the width.
            byte[] Bytes = encoding.GetBytes(text);
            return Bytes.Length * fontWidth(font);
        }

        public static int GetTextHeight(Font font)
        {
            // The line height from GetHeight() is truncated toward zero.
            return (int)font.GetHeight();
        }

        public static int CovertPointsToPixels(float points)
        {
            // Point sizes found in the table map to fixed pixel values; any other size is
            // multiplied by 1.4 and truncated, so 30 points gives 42 and 6.5 gives 9.
            if (points == 6) return 8;
            else if (points == 7) return 9;
            else if (points == 7.5) return 10;
            else if (points == 8) return 11;
            else if (points == 9) return 12;
            else if (points == 10) return 13;
            else if (points == 10.5) return 14;
            else if (points == 11) return 15;
            else if (points == 12) return 16;
            else if (points == 13) return 17;
            else if (points == 13.5) return 18;
            else if (points == 14) return 19;
            else if (points == 14.5) return 20;
            else if (points == 15) return 21;
            else if (points == 16) return 22;
            else if (points == 17) return 23;
            else if (points == 18) return 24;
            else return (int)(points * 1.4);
        }

        #endregion

    }
}
