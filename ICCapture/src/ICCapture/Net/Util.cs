/*
 * Saves, rotates and flips bitmaps, maps between file extensions and GDI+ image formats, and reads
 * the screen DPI once. SaveImage gets its format from GetImageFormat, which takes the extension
 * from the file name and hands it to ExtensionToImageFormat. ExtensionFromImageFormat maps formats
 * back to an extension. Unknown formats raise UnknownImageFormatException. The DPI values are set
 * by the static constructor on first use and never change afterwards.
 */
using System;
using System.Linq;
using System.IO;
using System.Text;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace ICCapture.Net
{
public class DPI
{
    static DPI()
    {
        using (Graphics screen = Graphics.FromHwnd(IntPtr.Zero))
        {
            // The screen's logical DPI as the Graphics reports it (GetDeviceCaps has no counterpart
            // in Mono's gdi32 mapping).
            int LogicalScreenHeight = (int)screen.DpiY;
            int LogicalScreenWidth = (int)screen.DpiX;
            DpiX = LogicalScreenWidth;
            DpiY = LogicalScreenHeight;
            // Scaling is relative to the 96 DPI baseline and uses the horizontal value only, so a
            // 144 DPI screen gives 144 / 96 = 1.5. The int casts above drop any fractional DPI.
            ScalingFactor = LogicalScreenWidth / 96f;
        }
    }

    public static float ScalingFactor { get; private set; }

    public static int DpiX { get; private set; }
    public static int DpiY { get; private set; }

    private enum DeviceCap
    {
        LOGPIXELSX = 88,
        LOGPIXELSY = 90,
    }

    private static class NativeMethods
    {
        [DllImport("gdi32.dll", ExactSpelling = true, SetLastError = true,
            CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        public static extern int GetDeviceCaps(IntPtr hDC, int nIndex);
    }
}
public class UnknownImageFormatException : Exception
{ }

public static class ImageUtil
{
    /// <summary>
    /// quality is used only for JPEG names, as the encoder's quality level. The other listed
    /// formats are saved with their default encoder. Exif, which .dng and .exif names map to,
    /// matches neither branch, so nothing is written for those names.
    /// </summary>
    public static void SaveImage(Image image, string filename,
            long quality)
    {
        ImageFormat format = ImageUtil.GetImageFormat(filename);

        if (format == ImageFormat.Jpeg)
        {

            var ratio = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, quality);

            var codecs = ImageCodecInfo.GetImageEncoders();

            var encoderParms = new EncoderParameters(1);

            encoderParms.Param[0] = ratio;

            // Single throws if no installed encoder, or more than one, reports the JPEG MIME type.
            image.Save(filename, codecs.Single(i => i.MimeType == "image/jpeg"), encoderParms);


        }
        else if (format == ImageFormat.Bmp ||
            format == ImageFormat.Gif ||
            format == ImageFormat.Tiff ||
            format == ImageFormat.Png ||
            format == ImageFormat.Icon ||
            format == ImageFormat.Wmf)
        {
            image.Save(filename, format);
        }
    }

    /// <summary>
    /// Path.GetExtension keeps the leading dot, so "shot.JPG" yields ".JPG", which maps to Jpeg. A
    /// name with no extension, or null, gives an empty or null extension and raises
    /// ArgumentException.
    /// </summary>
    public static ImageFormat GetImageFormat(string fileName)
    {
        string extensionName = Path.GetExtension(fileName);
        if (string.IsNullOrEmpty(extensionName))
        {
            throw new ArgumentException(string.Format("Unable to determine file extension for fileName: {0}", fileName));
        }
        return ImageUtil.ExtensionToImageFormat(extensionName);
    }

    /// <summary>
    /// rotate & flip
    /// </summary>
    /// <param name="rotation"> can be 0, 90, 180, 270</param>
    /// <param name="img"></param>
    /// <param name="vFlip"></param>
    /// <param name="hFlip"></param>
    /// <returns></returns>
    /// 
    /// https://stackoverflow.com/questions/16963320/c-sharp-bitmap-rotate-and-flip-method-rotatelfipx-rotatelfipy-issue
    public static Bitmap TransformBitmap(Bitmap img, float rotation, bool vFlip, bool hFlip)
    {
        Bitmap canvas = null;

        // Any rotation other than 0 and 180 is treated as a quarter turn and gets a canvas with
        // width and height swapped.
        if(rotation == 0 || rotation == 180)
        {
            canvas = new Bitmap(img.Width, img.Height);
        }
        else
        {
            canvas = new Bitmap(img.Height, img.Width);
        }

       
        using (var g = Graphics.FromImage(canvas))
        {
            // m flips the y axis and moves the origin to the canvas centre, so a centred, y-up
            // point (x, y) becomes canvas pixel (x + W/2, H/2 - y).
            Matrix m = new Matrix(1, 0, 0, -1, 0, 0);
            m.Translate(canvas.Width / 2, canvas.Height / 2, MatrixOrder.Append);

            float sx = vFlip ? -1f : 1f;
            float sy = hFlip ? -1f : 1f;

            // After a quarter turn the image's vertical axis lies along the canvas x axis, so the
            // two flip flags swap which scale factor they drive.
            if (rotation == 180f || rotation == 0)
            {
                sx = hFlip ? -1f : 1f;
                sy = vFlip ? -1f : 1f;
            }

            // m1 rotates by 360 - rotation about the image centre, moves that centre to the origin
            // and then applies the flips. Trace for a 100x50 image at 0 degrees with no flips: the
            // corners (0,50), (100,50) and (0,0) become (-50,25), (50,25) and (-50,-25), and m
            // then places them at (0,0), (100,0) and (0,50), which gives an unchanged copy.
            Matrix m1 = new Matrix();
            m1.RotateAt(360f - rotation, new PointF(img.Width / 2, img.Height / 2), MatrixOrder.Append);

            m1.Translate(-img.Width / 2, -img.Height / 2, MatrixOrder.Append);

            m1.Scale(sx, sy, MatrixOrder.Append);


            System.Drawing.Drawing2D.GraphicsPath p = new System.Drawing.Drawing2D.GraphicsPath();
            // DrawImage maps the image's upper-left, upper-right and lower-left corners to these
            // three points. They are given in y-up order so that they match the flipped axis in
            // m.
            p.AddPolygon(new Point[] { new Point(0, img.Height), new Point(img.Width, img.Height), new Point(0, 0 ) });
            p.Transform(m1);
            // m is applied to the points, not set as g.Transform: Mono's DrawImage(Image, PointF[]) ignores the latter.
            p.Transform(m);

            var dp = p.PathPoints;

    
            g.DrawImage(img, dp);
        }

        return canvas;
    }

    /// <summary>
    /// Icon has no case here and throws. The map is not a strict inverse of ExtensionToImageFormat:
    /// ".jpeg" gives Jpeg, which comes back as ".jpg", and Exif comes back as ".dng".
    /// </summary>
    public static string ExtensionFromImageFormat(ImageFormat fmt)
    {
        if (fmt == ImageFormat.Bmp)
        {
            return ".bmp";
        }
        if (fmt == ImageFormat.Gif)
        {
            return ".gif";
        }
        if (fmt == ImageFormat.Jpeg)
        {
            return ".jpg";
        }
        if (fmt == ImageFormat.Png)
        {
            return ".png";
        }
        if (fmt == ImageFormat.Tiff)
        {
            return ".tif";
        }
        if (fmt == ImageFormat.Wmf)
        {
            return ".wmf";
        }

        if (fmt == ImageFormat.Exif)
        {
            return ".dng";
        }

        throw new UnknownImageFormatException();
    }

    public static ImageFormat ExtensionToImageFormat(string extension)
    {
        // Lowercasing makes the match case-insensitive. The extension must include the dot ("jpg"
        // alone throws), and a null extension fails at ToLower.
        switch (extension.ToLower())
        {
            case ".bmp":
                return ImageFormat.Bmp;
            case ".gif":
                return ImageFormat.Gif;
            case ".ico":
                return ImageFormat.Icon;
            case ".jpg":
            case ".jpeg":
            case ".jfif":
            case ".jpe":
                return ImageFormat.Jpeg;
            case ".png":
                return ImageFormat.Png;
            case ".tif":
            case ".tiff":
                return ImageFormat.Tiff;
            case ".wmf":
                return ImageFormat.Wmf;
            case ".dng":
            case ".exif":
                return ImageFormat.Exif;

            default:
                throw new UnknownImageFormatException();
        }
    }
}
}
