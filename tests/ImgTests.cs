/*
 * Checks three areas of the image helpers. First, ColorHelp's parsing of ints and hex strings, its
 * base conversion and its 16-entry palette. Second, TextUse's width estimate and its
 * point-to-pixel conversion. Third, DrawTextAddNoise's rendering onto an 80×30 bitmap, with and
 * without a border.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Text;
using Common.Img;
using Xunit;

namespace Common.Tests
{
    public class ImgTests
    {
        [Fact]
        public void ColorsComeFromIntHexAndThePalette()
        {
            // "RRGGBB": the third byte is red, the low byte blue; the palette's first entry is blue.
            Color c = ColorHelp.GetColor(0x7F123456);
            // For 0x7F123456 the top byte 7F is dropped and the color comes back fully opaque (A
            // 255), with R 0x12, G 0x34 and B 0x56.
            Assert.Equal(new[] { 255, 0x12, 0x34, 0x56 }, new int[] { c.A, c.R, c.G, c.B });
            Assert.Equal(Color.Blue.ToArgb(), ColorHelp.GetColor(ColorHelp.GetColorStrArray()[0]).ToArgb());
            Assert.Equal(c, ColorHelp.GetColor("123456"));
            // "FFFFFFFF" in base 16 becomes "-1" in base 10, so the value is read as a signed
            // 32-bit number.
            Assert.Equal("-1", ColorHelp.ConvertStringConvertDigit("FFFFFFFF", 16, 10));
            Assert.Throws<FormatException>(() => ColorHelp.GetColor("zz"));

            string[] palette = ColorHelp.GetColorStrArray();
            Assert.Equal(16, palette.Distinct().Count());
            // For each six-digit palette entry, shifting the parsed value right by 16 leaves its
            // red byte.
            Assert.All(palette, hex => Assert.Equal(Convert.ToInt32(hex, 16) >> 16, ColorHelp.GetColor(hex).R));
            // Changing the returned array does not change what the next call returns.
            palette[0] = "changed";
            Assert.Equal("0000ff", ColorHelp.GetColorStrArray()[0]);
        }

        [Fact]
        public void TextWidthCountsBytesTimesCharacterPixels()
        {
            using (Font pixels = new Font("DejaVu Sans", 12.7f, GraphicsUnit.Pixel))
            using (Font points = new Font("DejaVu Sans", 9f))
            using (Font otherPoints = new Font("DejaVu Sans", 20f))
            {
                // Width is byte count times a per-character pixel size. "ab" at 12.7 px gives 2 ×
                // 12 = 24; "abc" at 9 pt gives 3 × 12 = 36; "a" at 20 pt gives 28. "中" is 3 bytes
                // in UTF-8, so it gives 3 × 12 = 36.
                Assert.Equal(24, TextUse.GetTextWidth("ab", pixels));
                Assert.Equal(36, TextUse.GetTextWidth("abc", points));
                Assert.Equal(28, TextUse.GetTextWidth("a", otherPoints));
                Assert.Equal(36, TextUse.GetTextWidth("中", pixels, Encoding.UTF8));
            }
            // The expected pixels are points × 4/3, with the fractions going up: 14.5 pt (19.33)
            // gives 20 and 19 pt (25.33) gives 26.
            Assert.Equal(new[] { 8, 10, 14, 20, 24, 26 }, new[] { 6f, 7.5f, 10.5f, 14.5f, 18f, 19f }.Select(TextUse.CovertPointsToPixels));
        }

        [Fact]
        public void DrawTextAddNoiseDrawsTextNoiseAndOptionalBorder()
        {
            int silver = Color.Silver.ToArgb();
            for (int pass = 0; pass < 2; pass++)
            {
                bool border = pass == 0;
                using (Bitmap bmp = new Bitmap(80, 30))
                using (Font font = new Font("DejaVu Sans", 14f, GraphicsUnit.Pixel))
                {
                    using (Graphics g = Graphics.FromImage(bmp))
                    {
                        g.Clear(Color.White);
                        new TextUse("AB", font, Color.Black, g).DrawTextAddNoise(bmp, 5, 5, border);
                    }
                    var all = from x in Enumerable.Range(0, 80) from y in Enumerable.Range(0, 30) select bmp.GetPixel(x, y).ToArgb();
                    // More than 100 non-white pixels out of 2400 show that the text and noise were
                    // drawn.
                    Assert.True(all.Count(p => p != Color.White.ToArgb()) > 100);
                    Assert.Contains(Color.Black.ToArgb(), all);
                    // The count adds each column whose top and bottom pixels are both silver to
                    // each row whose left and right pixels are both silver. A full border gives 80
                    // + 30 = 110.
                    int edge = Enumerable.Range(0, 80).Count(x => bmp.GetPixel(x, 0).ToArgb() == silver && bmp.GetPixel(x, 29).ToArgb() == silver)
                        + Enumerable.Range(0, 30).Count(y => bmp.GetPixel(0, y).ToArgb() == silver && bmp.GetPixel(79, y).ToArgb() == silver);
                    if (border) Assert.Equal(110, edge);
                    else Assert.True(edge < 20);
                }
            }
        }
    }
}
