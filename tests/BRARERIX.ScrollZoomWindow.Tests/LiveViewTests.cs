/*
 * Tests a ScrollZoomWindow hosted in a real, shown 400x300 form. They cover wheel zoom steps and
 * clamping, the mapping between window and data points, painting of frames handed in as images or
 * as pipeline buffers, the render thread's lifetime and dragging an overlay label. Every test goes
 * through Run, which builds the form and disposes it afterwards. Painting and size changes take
 * effect later on the message loop, so tests poll with WaitFor and check painting by reading
 * pixels back from the screen.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using BRARERIX.Image;
using BRARERIX.ScrollZoomWindow;
using FilterLibNet;
using Xunit;

namespace ScrollZoomWindowTests
{
    public class LiveViewTests
    {
        /// <summary>
        /// Subclass that makes the protected input handlers callable, so tests feed wheel and mouse
        /// events straight in without real input.
        /// </summary>
        class View : ScrollZoomWindow
        {
            /// <summary>
            /// The wheel event is placed at the centre of the control; a delta of 120 is one notch.
            /// </summary>
            public void Wheel(int delta) => OnMouseWheel(new MouseEventArgs(MouseButtons.None, 0, Width / 2, Height / 2, delta));
            public void Mouse(string what, int x, int y)
            {
                var e = new MouseEventArgs(MouseButtons.Left, 1, x, y, 0);
                // Any string other than "down" or "move" is sent as a button release.
                if (what == "down") OnMouseDown(e); else if (what == "move") OnMouseMove(e); else OnMouseUp(e);
            }
        }

        /// <summary>
        /// The view fills the 400x300 client area, so window point (200,150) is its centre, which
        /// several tests rely on. Disposing the form in finally also disposes the view, and the
        /// render-thread test checks exactly that.
        /// </summary>
        static void Run(Action<Form, View> test)
        {
            var form = new Form { ClientSize = new Size(400, 300), StartPosition = FormStartPosition.Manual, Location = new Point(0, 0) };
            var view = new View { Dock = DockStyle.Fill };
            form.Controls.Add(view);
            form.Show();
            try { test(form, view); }
            finally { form.Dispose(); }
        }

        /// <summary>
        /// Polls for up to 10 s and calls DoEvents each round so painting and posted work on this
        /// thread can run. It returns false on timeout instead of throwing, so callers wrap it in
        /// Assert.True.
        /// </summary>
        static bool WaitFor(Func<bool> condition)
        {
            var sw = Stopwatch.StartNew();
            while (sw.ElapsedMilliseconds < 10000)
            {
                Application.DoEvents();
                if (condition())
                    return true;
                Thread.Sleep(20);
            }
            return false;
        }

        // Sampled off centre: MyGui keeps the overlay panels of the views of earlier tests (one view per
        // program), and their zoom labels sit in the middle.
        static Color ScreenPixel(Control c, int x, int y)
        {
            // Copies one screen pixel at a control-relative point, so the result depends on the
            // form being visible and uncovered.
            using (var bmp = new Bitmap(1, 1))
            {
                using (var g = Graphics.FromImage(bmp))
                    g.CopyFromScreen(c.PointToScreen(new Point(x, y)), Point.Empty, bmp.Size);
                return bmp.GetPixel(0, 0);
            }
        }

        /// <summary>
        /// Builds a solid-colour frame; the source bitmap is disposed when the method returns.
        /// </summary>
        static ImageDescriptor Frame(int w, int h, Color color)
        {
            using (var bmp = new Bitmap(w, h))
            {
                using (var g = Graphics.FromImage(bmp))
                    g.Clear(color);
                return new ImageDescriptor(bmp);
            }
        }

        /// <summary>
        /// True when each channel differs by at most 7.
        /// </summary>
        static bool Near(Color a, Color b) => Math.Abs(a.R - b.R) < 8 && Math.Abs(a.G - b.G) < 8 && Math.Abs(a.B - b.B) < 8;

        [Fact]
        public void WheelZoomSnapsToStepsAndCapsAt25()
        {
            // From 0.9 one notch up lands on the next step, 1, then 1.2, and one notch down
            // returns to 1. From 1.8 it goes to 2, and from 24 it stops at 25, below the
            // property's own limit of 50.
            Run((form, view) =>
            {
                view.ZoomFactor = 0.9f;
                view.Wheel(120);
                Assert.Equal(1f, view.ZoomFactor);
                view.Wheel(120);
                Assert.Equal(1.2f, view.ZoomFactor, 3);
                view.Wheel(-120);
                Assert.Equal(1f, view.ZoomFactor, 3);
                view.ZoomFactor = 1.8f;
                view.Wheel(120);
                Assert.Equal(2f, view.ZoomFactor);
                view.ZoomFactor = 24f;
                view.Wheel(120);
                Assert.Equal(25f, view.ZoomFactor);
            });
        }

        [Fact]
        public void ZoomFactorIsClampedAndSmallContentIsCentred()
        {
            Run((form, view) =>
            {
                // The setter clamps to the range 0.25 to 50.
                view.ZoomFactor = 100f;
                Assert.Equal(50f, view.ZoomFactor);
                view.ZoomFactor = 0.01f;
                Assert.Equal(0.25f, view.ZoomFactor);
                // The 256x256 placeholder at zoom 1 is smaller than the window: it stays centred.
                view.ZoomFactor = 1f;
                // The window centre maps to the centre of the 256x256 placeholder.
                Assert.Equal(new PointF(128, 128), view.DataPointFromWindowPoint(new PointF(200, 150)));
            });
        }

        [Fact]
        public void FrameSetsImageSizeAndRotationTurnsTheDataMapping()
        {
            Run((form, view) =>
            {
                view.Start();
                view.UpdateBuffer(Frame(200, 100, Color.Red), 0f);
                // The image size is only updated once the frame has been handled, so it is polled.
                Assert.True(WaitFor(() => view.ImageSize == new Size(200, 100)));
                // Fit with a 15 px margin: min(385/200, 285/100).
                Assert.Equal(1.925f, view.ZoomFactor, 3);

                // At zoom 2, 20 window pixels are 10 data pixels, and WindowPointFromDataPoint
                // maps the shifted data point back to the same window point.
                view.ZoomFactor = 2f;
                var centre = view.DataPointFromWindowPoint(new PointF(200, 150));
                Assert.Equal(new PointF(centre.X + 10, centre.Y), view.DataPointFromWindowPoint(new PointF(220, 150)));
                Assert.Equal(new PointF(220, 150), view.WindowPointFromDataPoint(new PointF(centre.X + 10, centre.Y)));

                // A 90-degree angle swaps the width and height of DataSize; turning back to 0
                // restores them.
                view.Angle = 90;
                Assert.Equal(new Size(100, 200), view.DataSize);
                view.Angle = 0;
                Assert.Equal(new Size(200, 100), view.DataSize);
            });
        }

        [Fact]
        public void FrameGivenAsImageDescriptorIsPainted()
        {
            Run((form, view) =>
            {
                view.Start();
                var color = Color.FromArgb(200, 30, 40);
                // Fit zoom for 320x240 is min(385/320, 285/240) = 1.1875, giving 380x285 centred
                // at about x 10..390 and y 7.5..292.5, so (60,60) falls on the frame. The frame is
                // disposed straight after UpdateBuffer returns.
                using (var frame = Frame(320, 240, color))
                    view.UpdateBuffer(frame, 0f);
                Assert.True(WaitFor(() => Near(ScreenPixel(view, 60, 60), color)));
            });
        }

        [Fact]
        public void FrameGivenAsBufferIsPainted()
        {
            Run((form, view) =>
            {
                var color = Color.FromArgb(20, 160, 90);
                // The pipeline turns the frame into a buffer. The ReleaseBuffer handler disposes
                // each buffer the view hands back and counts the releases.
                using (var pipeline = new FilterPipeline())
                using (var frame = Frame(320, 240, color))
                {
                    var released = 0;
                    view.ReleaseBuffer += (s, e) => { released++; e.Buffer.Dispose(); };
                    // UpdateBuffer is expected to return true when it accepts the buffer.
                    Assert.True(view.UpdateBuffer(pipeline.Process(frame), 33333f));
                    Assert.True(WaitFor(() => Near(ScreenPixel(view, 60, 60), color)));
                    // A second buffer replaces the first, and the first is then released exactly
                    // once.
                    view.UpdateBuffer(pipeline.Process(frame), 33333f);
                    Assert.True(WaitFor(() => released == 1));
                }
            });
        }

        [Fact]
        public void RenderThreadEndsWhenTheControlIsDisposed()
        {
            Thread thread = null;
            Run((form, view) =>
            {
                // Reads the private fields _renderThread and _thread by name, so renaming either
                // breaks this test.
                var renderThread = typeof(ScrollZoomWindow).GetField("_renderThread", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(view);
                thread = (Thread)renderThread.GetType().GetField("_thread", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(renderThread);
                Assert.True(thread.IsAlive);
            });
            // Checked as soon as Run has disposed the form, with no wait.
            Assert.False(thread.IsAlive);
        }

        [Fact]
        public void OverlayLabelIsDraggedWithTheMouse()
        {
            Run((form, view) =>
            {
                // The panel is attached to neither the form nor the view, yet mouse events sent to
                // the view are expected to reach its label.
                var panel = new GraphicsGui.MyPanel { Size = new Size(400, 300) };
                var label = new GraphicsGui.MyLabel("note") { Parent = panel, Location = new Point(10, 10), Size = new Size(50, 20), Dragable = true };
                int moved = 0, up = 0;
                label.Moved += (s, e) => moved++;
                label.MouseUp += (s, e) => up++;
                // (20,15) lies inside the label, which spans (10,10) to (60,30).
                view.Mouse("down", 20, 15);
                Assert.True(GraphicsGui.MyGui.IsDragging);
                Assert.True(label.Focus);
                view.Mouse("move", 120, 65);
                view.Mouse("up", 120, 65);
                Assert.False(GraphicsGui.MyGui.IsDragging);
                // A move of (100,50) takes the label from (10,10) to (110,60).
                Assert.Equal(new Point(110, 60), label.Location);
                // The whole drag raises exactly one Moved and one MouseUp.
                Assert.Equal(1, moved);
                Assert.Equal(1, up);
                // The panel is disposed by hand because the form does not own it.
                panel.Dispose();
            });
        }
    }
}
