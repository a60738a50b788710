/*
 * Turns drawing, text, colour and input calls from scripts into calls on the current Renderer,
 * with an optional coordinate mapping between data points and window points. Each draw call first
 * runs DebugRender. When IsGDI is true and overlay rendering is turned off, the shape is skipped.
 * Otherwise the points go through TransformCoordinates, which maps data points to window points
 * only for a non-GDI renderer while relative coordinates are on. The font cache and the current
 * and default fonts are static, so every instance shares them. BeginRender loads the default font
 * on first use, and the text calls fall back to that font.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using PluginInterface;
using Rendering;
using System.Windows.Forms;
using NLua;

namespace PluginDrawing
{
    class GraphicsScriptModule : BaseGraphicsScriptModule
    {
        /// <summary>
        /// Volatile, so a change made through SetOverlayEnabled on another thread is seen by the
        /// next draw call. It starts true, so shapes are drawn by default.
        /// </summary>
        volatile bool _overlayEnabled = true;
        /// <summary>
        /// Set by EnabledRelativeCoordinates and cleared by DisableRelativeCoordinates.
        /// TransformCoordinates and DrawCircle read it to decide whether to map points between
        /// window and data space.
        /// </summary>
        bool realiveEnabled = false;

        [ScriptApiFunction]
        [ScriptApiDesc(
        Text = @"Enables or disables overlay rendering in saved images.")]
        public override void SetOverlayEnabled(bool enabled)
        {
            _overlayEnabled = enabled;
        }

        public override void BeginRender()
        {
            base.BeginRender();

            // The default font is static, so only the first BeginRender in the process loads it,
            // and that call also makes it the current font.
            if(_defaultFont == null)
            {
                _defaultFont = Renderer.LoadFont("arial", 12, FontStyle.Regular);
                _currentFont = _defaultFont;
            }
        }

        public override void OnLoad()
        {
        }
        public override void OnClose()
        {
        }

        [ScriptApiFunction]
        public override bool MouseDown(int button)
        {
            // Script button numbers 1, 2 and 3 test bits 1, 2 and 4 of _MouseDown. For example,
            // button 3 with _MouseDown = 5 gives 5 & 4 = 4, so it returns true. Any other button
            // number returns false.
            switch(button)
            {
                case 1: return (_MouseDown & 1) != 0;
                case 2: return (_MouseDown & 2) != 0;
                case 3: return (_MouseDown & 4) != 0;
                default: return false;
            }
        }

        [ScriptApiFunction]
        public override float MouseX()
        {
            return _MouseX;
        }

        [ScriptApiFunction]
        public override float MouseY()
        {
            return _MouseY;
        }

        [ScriptApiFunction]
        public override bool KeyDown(int key)
        {
            // Any exception from the lookup, such as a key outside the table, is swallowed and the
            // key counts as not pressed.
            try
            {
                return _KeyStates[key];
            }
            catch {}
            return false;
        }

        [ScriptApiFunction]
        [ScriptApiDesc(
        Text = @"Draw a filled rectangle.")]
        public override void DrawRectangle(float x0, float y0, float w, float h)
        {
            DebugRender();
            if(IsGDI && !_overlayEnabled)
                return; // only renderer shapes in overlay

            // Both corners are worked out before the transform and mapped one by one, so width and
            // height come from the mapped corners and follow any scaling of the mapping.
            float x1 = x0 + w;
            float y1 = y0 + h;
            TransformCoordinates(ref x0, ref y0);
            TransformCoordinates(ref x1, ref y1);

            Renderer.DrawRectangle(new RectangleF(x0, y0, x1-x0, y1-y0));
        }

        [ScriptApiFunction]
        [ScriptApiDesc(
        Text = @"Draw a rectangle outline.")]
        public override void DrawFilledRectangle(float x0, float y0, float w, float h)
        {
            DebugRender();
            if(IsGDI && !_overlayEnabled)
                return; // only renderer shapes in overlay

            float x1 = x0 + w;
            float y1 = y0 + h;
            TransformCoordinates(ref x0, ref y0);
            TransformCoordinates(ref x1, ref y1);
            // Width and height get 1 added after the transform. With no mapping, x0 = 10 and w = 5
            // give x1 = 15 and a width of 6.
            Renderer.DrawFilledRectangle(x0, y0, x1-x0+1, y1-y0+1);
        }

        [ScriptApiFunction]
        [ScriptApiDesc(
        Text = @"DrawLine draws a line from x, y to x2, y2 with the current drawing color.")]
        public override void DrawLine(float x0, float y0, float x1, float y1)
        {
            DebugRender();
            if(IsGDI && !_overlayEnabled)
                return; // only renderer shapes in overlay

            TransformCoordinates(ref x0, ref y0);
            TransformCoordinates(ref x1, ref y1);

            Renderer.DrawLine(x0, y0, x1, y1);
        }

        [ScriptApiFunction]
        [ScriptApiDesc(
        Text = @"DrawFilledCircle draws an filled circle that fits in the rectangular area defined by x, y, w and h parameters.")]
        public override void DrawFilledCircle(float x0, float y0, float w, float h)
        {
            DebugRender();
            if(IsGDI && !_overlayEnabled)
                return; // only renderer shapes in overlay


            float x1 = x0 + w;
            float y1 = y0 + h;
            TransformCoordinates(ref x0, ref y0);
            TransformCoordinates(ref x1, ref y1);

            // The rectangle is passed as the oval's bounding box, so unequal w and h give an
            // ellipse.
            Renderer.DrawOval(x0, y0, x1 - x0, y1 - y0);
        }

        [ScriptApiFunction]
        [ScriptApiDesc(
        Text = @"The SetColor command affects the color of DrawCircle, DrawFilledCircle, DrawRectangle, DrawFilledRectangle, DrawLine and DrawText. 
                                The red, green and blue parameters should be in the range of 0 to 255.")]
        public override void SetColor(int red, int green, int blue)
        {
            DebugRender();
            // Each channel goes through Clip with bounds 0 and 255 first. Color.FromArgb throws
            // for components outside that range.
            red = BRARERIX.Image.Algorithm.Clip(red, 0, 255);
            green = BRARERIX.Image.Algorithm.Clip(green, 0, 255);
            blue = BRARERIX.Image.Algorithm.Clip(blue, 0, 255);
            Renderer.Color = Color.FromArgb(red, green, blue);
        }

        [ScriptApiFunction]
        [ScriptApiDesc(
        Text = @"Set current alpha level. 
                                alpha should be in the range 0 to 1.")]
        public override void SetAlpha(float alpha)
        {
            DebugRender();
            // Alpha is passed on without limits here, so the 0 to 1 range is up to the caller and
            // the Renderer.
            Renderer.Alpha = alpha;
        }

        [ScriptApiFunction]
        [ScriptApiDesc(
        Text = @"Set current scale. 
                                scale_x and scale_y multiply the width and height of drawing commands where 0.5 will half the size of the drawing and 2.0 is equivalent to doubling the size. ")]
        public override void SetScale(float scale_x, float scale_y)
        {
            DebugRender();
            Renderer.Scaling = new SizeF(scale_x, scale_y);
        }

        [ScriptApiFunction]
        [ScriptApiDesc(
        Text = @"Set current rotation. 
                                rotation is given in degrees and should be in the range 0 to 360. ")]
        public override void SetRotation(float rotation)
        {
            DebugRender();
            Renderer.Rotation = rotation;
        }

        [ScriptApiFunction]
        [ScriptApiDesc(
        Text = @"Get width of current live display view.")]
        public override int GraphicsWidth()
        {
            // Comes from the live view size, not the video format. DataWidth and DataHeight give
            // the device format instead.
            return UnsafeContext.LiveViewSize.Width;
        }

        [ScriptApiFunction]
        [ScriptApiDesc(
        Text = @"Get height of current live display view.")]
        public override int GraphicsHeight()
        {
            return UnsafeContext.LiveViewSize.Height;
        }

        [ScriptApiFunction]
        [ScriptApiDesc(
        Text = @"Get the width of the current device videoformat.")]
        public override int DataWidth()
        {
            // Any failure while reading the device format, such as having no device, gives 0
            // instead of an error.
            try
            {
                Size videofmt = UnsafeContext.Device.VideoFormatCurrrent;
                return videofmt.Width;
            }
            catch { }
            return 0;
        }

        [ScriptApiFunction]
        public override string GetExternalValueString(string name)
        {
            // If the value is missing or its lookup or ToString throws, the result is an empty
            // string.
            try
            {
                return UnsafeContext.GetExternalValue(name).ToString();
            }
            catch{}
            return string.Empty;
        }

        [ScriptApiFunction]
        public override float GetExternalValueNumber(string name)
        {
            try
            {
                // A value that Convert.ToSingle cannot turn into a number, or a lookup that
                // throws, gives 0.
                return Convert.ToSingle(UnsafeContext.GetExternalValue(name));
            }
            catch { }
            return 0;
        }

        [ScriptApiFunction]
        public override bool GetExternalValueBoolean(string name)
        {
            try
            {
                return Convert.ToBoolean(UnsafeContext.GetExternalValue(name));
            }
            catch { }
            return false;
        }

        [ScriptApiFunction]
        [ScriptApiDesc(
        Text = @"Get the height of the current device videoformat.")]
        public override int DataHeight()
        {
            try
            {
                Size videofmt = UnsafeContext.Device.VideoFormatCurrrent;
                return videofmt.Height;
            }
            catch { }
            return 0;
        }

        [ScriptApiFunction]
        [ScriptApiDesc(
        Text = @"Sets pixel width of lines drawn with the DrawLine command ")]
        public override void SetLineWidth(float width)
        {
            DebugRender();
            Renderer.LineWidth = width;
        }

        [ScriptApiFunction]
        [ScriptApiDesc(
        Text = @"Get width of text. 
                                This command is useful for calculating horizontal alignment of text when using the DrawText command.")]
        public override float TextWidth(string text)
        {
            DebugRender();
            // If no font has been set, the size is measured with the default font, the same one
            // DrawText would use.
            var font = _currentFont != null ? _currentFont : _defaultFont;
            var sizeF = Renderer.MeasureString(text, font);
            return sizeF.Width;
        }

        [ScriptApiFunction]
        [ScriptApiDesc(
        Text = @"Get height of text. 
                                This command is useful for calculating vertical alignment of text when using the DrawText command.")]
        public override float TextHeight(string text)
        {
            DebugRender();
            var font = _currentFont != null ? _currentFont : _defaultFont;
            var sizeF = Renderer.MeasureString(text, font);
            return sizeF.Height;
        }

        [ScriptApiFunction]
        [ScriptApiDesc(
        Text = @"Set current ttf font. 
                                In order to DrawText in fonts other than the default system font use the SetFont.")]
        public override void SetFont(string name, float size)
        {
            DebugRender();
            // The cache key is the name joined to the size as text. For example, "arial" with size
            // 12 gives "arial12", so each name and size pair is loaded only once.
            var id = name + size.ToString();
            if (!_fonts.ContainsKey(id))
            {
                try
                {
                    _fonts[id] = Renderer.LoadFont(name, size, FontStyle.Regular);
                }
                catch
                {
                    // A font that fails to load is cached as the default font under its key, so
                    // later calls with the same name and size do not try to load it again.
                    _fonts[id] = _defaultFont;
                }
            }
            _currentFont = _fonts[id];
        }

        [ScriptApiFunction]
        public override float RelativeFromAbsoluteX(float value)
        {
            // Unlike the other conversions, this one neither calls DebugRender nor checks IsGDI.
            // It always maps a window point to a data point.
            return Context.DataPointFromWindowPoint(new PointF(value, 0)).X;
        }

        [ScriptApiFunction]
        public override float RelativeFromAbsoluteY(float value)
        {
            DebugRender();
            return Context.DataPointFromWindowPoint(new PointF(0, value )).Y;
        }

        [ScriptApiFunction]
        public override float AbsoluteToRelativeX(float value)
        {
            DebugRender();
            // Under GDI the value comes back unchanged. For other renderers the data coordinate is
            // mapped to a window coordinate.
            if(IsGDI)
                return value;

            return Context.WindowPointFromDataPoint(new PointF(value, 0)).X;
        }

        [ScriptApiFunction]
        public override float AbsoluteToRelativeY(float value)
        {
            DebugRender();
            if(IsGDI)
                return value;

            return Context.WindowPointFromDataPoint(new PointF(0, value)).Y;
        }

        [ScriptApiFunction]
        [ScriptApiDesc(
        Text = @"Enables automatic coordinate transform from window points to data points.")]
        public override void EnabledRelativeCoordinates()
        {
            realiveEnabled = true;
        }

        [ScriptApiFunction]
        [ScriptApiDesc(
        Text = @"Returns true if relative coordinate system is active.")]
        public override bool IsRelativeEnabled()
        {
            return realiveEnabled;
        }

        [ScriptApiFunction]
        [ScriptApiDesc(
        Text = @"Disables automatic coordinate transform from window points to data points.")]
        public override void DisableRelativeCoordinates()
        {
            realiveEnabled = false;
        }

        [ScriptApiFunction]
        [ScriptApiDesc(
        Text = @"Draw text. 
                                DrawText prints strings at position x,@y of the graphics display usingthe current image font specified by the SetFont command.")]
        public override  void DrawText(string txt, float x, float y)
        {
            DebugRender();
            if(IsGDI && !_overlayEnabled)
                return; // only renderer shapes in overlay

            TransformCoordinates(ref x, ref y);
            Renderer.DrawText(txt, x, y, _currentFont != null ? _currentFont : _defaultFont);
        }

        [ScriptApiFunction]
        [ScriptApiDesc(
        Text = @"Draw an circle. 
                                DrawCircle draws an oval that fits in the rectangular area defined by x, y, w and h parameters.")]
        public override void DrawCircle(float x, float y, float w, float h)
        {
            DebugRender();
            if(IsGDI && !_overlayEnabled)
                return; // only renderer shapes in overlay

            float sw = w;
            float sh = h;

            // The radius comes from the rectangle's diagonal, so the circle passes through all
            // four corners of w by h rather than fitting inside it. For example, w = 30 and h = 40
            // give diag = 50.
            float diag = (float)System.Math.Sqrt(sw * sw + sh * sh);

            // With the example, the centre is (x + 15, y + 20) and rx = ry = 25.
            PointF centro = new PointF(x + sw / 2, y + sh / 2);

            float x1 = centro.X - diag / 2;
            float y1 = centro.Y - diag / 2;
            float x2 = centro.X + diag / 2;
            float y2 = centro.Y + diag / 2;

            float rx = (x2 - x1) * .5f;
            float ry = (y2 - y1) * .5f;

            // The segment count grows with the radius. rx + ry = 50 gives 50 segments, which
            // becomes 48 after the next step.
            int divisions = (int)(System.Math.Abs(rx) + System.Math.Abs(ry));
            // The count is raised to at least 12, then the low two bits are cleared, so it is a
            // multiple of 4. A tiny circle with rx + ry = 3 still gets 12 segments.
            divisions = System.Math.Max(divisions, 12) & ~3;

            // After this step x1 and y1 hold the centre, which the segment points below are offset
            // from.
            x1 += rx;
            y1 += ry;

            for (int n = 0; n < divisions; n++)
            {
                // Multiplying by 0.017453292 (π/180) turns degrees into radians. Consecutive n
                // values give adjacent points that close the loop at n = divisions.
                float angle0 = -n * 360f / divisions * 0.017453292f;
                float angle1 = -(n + 1) * 360f / divisions * 0.017453292f;

                PointF p0 = new PointF(
                    x1 + (float)System.Math.Cos(angle0) * rx,
                    y1 - (float)System.Math.Sin(angle0) * ry);

                PointF p1 = new PointF(
                    x1 + (float)System.Math.Cos(angle1) * rx,
                    y1 - (float)System.Math.Sin(angle1) * ry);

                // This mapping differs from TransformCoordinates. Under GDI with relative
                // coordinates off, each point is mapped from window to data. Under any other
                // renderer with them on, it is mapped from data to window.
                if(Renderer is GDIRenderer)
                {
                    if(!realiveEnabled)
                    {
                        p0 = Context.DataPointFromWindowPoint(p0);
                        p1 = Context.DataPointFromWindowPoint(p1);
                    }
                }
                else if(realiveEnabled)
                {
                    p0 = Context.WindowPointFromDataPoint(p0);
                    p1 = Context.WindowPointFromDataPoint(p1);
                }

                Renderer.DrawLine(p0, p1);
            }
        }

        /// <summary>
        /// Static, so fonts loaded by one instance are reused by every other instance, and entries
        /// are never removed.
        /// </summary>
        private static Dictionary<string, IFont> _fonts = new Dictionary<string, IFont>();
        /// <summary>
        /// Also static, so SetFont on one instance changes the font that all instances use for
        /// text.
        /// </summary>
        private static IFont _currentFont = null;
        private static IFont _defaultFont = null;

        /// <summary>
        /// Changes x and y only for a non-GDI renderer with relative coordinates on. In every other
        /// case the values pass through unchanged.
        /// </summary>
        void TransformCoordinates(ref float x, ref float y)
        {
            if(!(Renderer is GDIRenderer) && realiveEnabled)
            {
                var pf = Context.WindowPointFromDataPoint(new PointF(x, y));
                x = pf.X;
                y = pf.Y;
            }
        }
    }
}
