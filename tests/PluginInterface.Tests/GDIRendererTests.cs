/*
 * Draws on a 200 x 200 bitmap through GDIRenderer and then reads single pixels to pin down how the
 * renderer's state (Color, LineWidth, Origin, Scaling, Rotation, Filter) affects each kind of
 * drawing. The first test shows that lines and rectangles are shifted by Origin but ignore Scaling
 * and Rotation. The second shows that text lands where it is placed and that a texture is scaled,
 * turned and moved. Pixels are read only after the renderer's using block has ended.
 */
using System.Drawing;
using System.Drawing.Imaging;
using PluginInterface;
using Rendering;
using Xunit;

namespace PluginInterface.Tests
{
    public class GDIRendererTests
    {
        /// <summary>
        /// Compares the full ARGB value, so a pixel counts as drawn if it differs from opaque black
        /// in any channel, alpha included.
        /// </summary>
        static bool Lit(Bitmap b, int x, int y) => b.GetPixel(x, y).ToArgb() != Color.Black.ToArgb();

        [Fact]
        public void LinesAndRectanglesAreMovedByOriginButNotScaledOrTurned()
        {
            using (var bmp = new Bitmap(200, 200, PixelFormat.Format32bppArgb))
            {
                using (var r = GDIRenderer.FromImage(bmp))
                {
                    r.Cls();
                    r.Color = Color.Red;
                    r.LineWidth = 3;
                    r.DrawLine(10, 10, 60, 10);
                    r.Origin = new PointF(100, 0);
                    // With Origin (100, 0) the outline runs over x 100..140 and y 20..40: (120,
                    // 20) lies on its top edge and (100, 30) on its left edge, while the inside
                    // point (120, 30) and the unshifted spot (20, 20) stay dark.
                    r.DrawRectangle(new RectangleF(0, 20, 40, 20));
                    r.Origin = PointF.Empty;
                    r.Scaling = new SizeF(2, 2);
                    // If the size were doubled, the square would reach (30, 120) and cover (28,
                    // 118); at 10 x 10 it ends at (20, 110).
                    r.DrawFilledRectangle(10, 100, 10, 10);
                    r.Scaling = new SizeF(1, 1);
                    r.Rotation = 90;
                    // The line stays horizontal through (170, 100), and (150, 135), below its
                    // start, stays dark.
                    r.DrawLine(150, 100, 190, 100);
                }
                // The 3-pixel red line along y = 10 covers its midpoint (30, 10) exactly.
                Assert.Equal(Color.Red.ToArgb(), bmp.GetPixel(30, 10).ToArgb());
                Assert.True(Lit(bmp, 120, 20) && Lit(bmp, 100, 30) && !Lit(bmp, 120, 30) && !Lit(bmp, 20, 20));
                // As the live renderer draws them: Scaling and Rotation are for textures.
                Assert.True(Lit(bmp, 15, 105) && !Lit(bmp, 28, 118));
                Assert.True(Lit(bmp, 170, 100) && !Lit(bmp, 150, 135));
            }
        }

        [Fact]
        public void TextAndTexturesLandAtTheirPlace()
        {
            using (var bmp = new Bitmap(200, 200, PixelFormat.Format32bppArgb))
            using (var green = new Bitmap(4, 4))
            {
                using (var g = Graphics.FromImage(green))
                    g.Clear(Color.Lime);
                using (var r = GDIRenderer.FromImage(bmp))
                {
                    r.Cls();
                    r.DrawText("XXXX", 20, 20, r.LoadFont(FontFamily.GenericSansSerif.Name, 20, FontStyle.Bold));
                    var tex = r.CreateTexture(green, true);
                    r.Filter = FilterMode.Point;
                    r.Scaling = new SizeF(3, 3);
                    r.Rotation = 45;
                    r.Origin = new PointF(100, 100);
                    r.DrawTexture(tex, 50, 50);
                }
                int text = 0;
                for (int x = 0; x < 200; x++)
                    for (int y = 0; y < 100; y++)
                        if (Lit(bmp, x, y))
                        {
                            Assert.InRange(x, 20, 100);
                            Assert.InRange(y, 20, 45);
                            text++;
                        }
                // Every drawn pixel in the top half must fall within the text's box, and more than
                // 40 of them prove that the text was drawn at all.
                Assert.True(text > 40);
                // A 12 x 12 square turned 45 degrees about its middle at (150, 150): a diamond with smoothed edges.
                Assert.Equal(Color.Lime.ToArgb(), bmp.GetPixel(150, 146).ToArgb());
                Assert.Equal(Color.Lime.ToArgb(), bmp.GetPixel(154, 150).ToArgb());
                // A 12 x 12 square spans 144..156, so (145, 145) lies inside the unturned square.
                // In the diamond, however, |dx| + |dy| = 10 exceeds the half-diagonal 6 * sqrt 2 ≈
                // 8.5, while the points checked above give 4.
                Assert.False(Lit(bmp, 145, 145));
            }
        }
    }
}
