/*
 * Small extension helpers for System.Drawing points, sizes and rectangles, plus two that switch a
 * WinForms form between a borderless maximized state and a normal sizable one. The geometry
 * helpers take and return struct values, so each returns a new value and leaves its input
 * unchanged.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Rendering
{
    public static class ExtensionMethods
    {
        public static PointF Multiply(this PointF pt, float val)
        {
            return new PointF(pt.X * val, pt.Y * val);
        }

        public static PointF Divide(this PointF pt, float val)
        {
            return new PointF(pt.X / val, pt.Y / val);
        }

        public static SizeF ToSizeF(this PointF pt)
        {
            return new SizeF(pt.X, pt.Y);
        }

        public static Size ToSize(this Point pt)
        {
            return new Size(pt.X, pt.Y);
        }

        public static Point CenterPoint(this Rectangle rc)
        {
            // Integer division truncates, so a 5x5 rectangle at 0,0 gives center 2,2; odd extents
            // lean toward the top-left.
            return new Point(rc.Left + rc.Width / 2, rc.Top + rc.Height / 2);
        }

        public static PointF ToPointF(this Point pt)
        {
            return new PointF(pt.X, pt.Y);
        }

        /// <summary>
        /// Math.Round rounds midpoints to even by default, so 2.5 becomes 2 and 3.5 becomes 4.
        /// </summary>
        public static Point Round(this PointF pt)
        {
            return new Point((int)Math.Round(pt.X), (int)Math.Round(pt.Y));
        }

        public static Size Round(this SizeF sz)
        {
            return new Size((int)Math.Round(sz.Width), (int)Math.Round(sz.Height));
        }

        public static Rectangle Round(this RectangleF sz)
        {
            return new Rectangle(sz.Location.Round(), sz.Size.Round());
        }

        /// <summary>
        /// Any state other than maximized, including minimized, goes to borderless maximized; a
        /// maximized window that still has its border goes back to normal instead.
        /// </summary>
        public static void ToggleFullscreen(this Form form)
        {
            if (form.WindowState != FormWindowState.Maximized)
            {
                form.FormBorderStyle = FormBorderStyle.None;
                form.WindowState = FormWindowState.Maximized;
            }
            else
            {
                form.FormBorderStyle = FormBorderStyle.Sizable;
                form.WindowState = FormWindowState.Normal;
            }
        }

        /// <summary>
        /// Both conditions are checked, so a window maximized with its border still showing is not
        /// counted as fullscreen.
        /// </summary>
        public static bool IsFullscreen(this Form form)
        {
            return form.WindowState == FormWindowState.Maximized && form.FormBorderStyle == FormBorderStyle.None;
        }

        public static Size Swap(this Size sz)
        {
            return new Size(sz.Height, sz.Width);
        }

        /// <summary>
        /// Each side moves outward by its own amount: inflating 10,10,20x20 by 1,2,3,4 gives
        /// 9,8,24x26.
        /// </summary>
        public static Rectangle Inflate(this Rectangle rc, int left, int top, int right, int bottom)
        {
            Rectangle sz = rc;
            sz.X -= left;
            sz.Y -= top;
            sz.Width += left + right;
            sz.Height += top + bottom;
            return sz;
        }

        /// <summary>
        /// Insets larger than the size leave a negative width or height.
        /// </summary>
        public static Rectangle Deflate(this Rectangle rc, int left, int top, int right, int bottom)
        {
            Rectangle sz = rc;
            sz.X += left;
            sz.Y += top;
            sz.Width -= left + right;
            sz.Height -= top + bottom;
            return sz;
        }

        /// <summary>
        /// Keeps the same area but makes the extents positive: x 10 with width -4 becomes x 6 with
        /// width 4.
        /// </summary>
        public static RectangleF Normalize(this RectangleF rc)
        {
            float x = rc.X;
            float y = rc.Y;
            float width = rc.Width;
            float height = rc.Height;
            if (width < 0)
            {
                x = x + width;
                width = -width;
            }
            if (height < 0)
            {
                y = y + height;
                height = -height;
            }
            return new RectangleF(x, y, width, height);
        }
    }
}
