/*
 * Holds the state that the whole plugin shares: the object list, guarded by _lock and handed out
 * as copies, the selection, the undo history, the configuration and the appearance. Every add or
 * removal of a non-calibration object, and every load, stores an XML snapshot of all
 * non-calibration objects; undo and redo rebuild the objects from such a snapshot. Points are
 * mapped by the IViewTransform given to Init, which has to run before the coordinate and size
 * members are used, except that RenderOverlayToBitmap sets a thread-static mapping that
 * RenderPointFromDataPoint uses instead.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Serialization;
using GraphicsGui;
using PluginInterface;
using Rendering;
using UnitsNet.Units;
using Util;

namespace PluginMeasurement
{
    /// <summary>
    /// The measurement engine: the objects and the selection, undo and redo, the configuration and
    /// appearance files, object files, and the mapping between data, window and render points.
    /// </summary>
    public static class Measurement
    {
        /// <summary>
        /// The history holds at most 100 snapshots, the current one included; the oldest is dropped
        /// first.
        /// </summary>
        private const int MAX_UNDO = 100;

        private static IViewTransform _view;
        /// <summary>
        /// Used only while the selected configuration has no positive DotsPerUnit.
        /// </summary>
        private static float _defaultDpi = 300f;
        /// <summary>
        /// Guards only the _objects reference and its contents; selection and history are not
        /// locked.
        /// </summary>
        private static readonly object _lock = new object();
        private static List<BaseMeasurementObject> _objects = new List<BaseMeasurementObject>();
        private static List<BaseMeasurementObject> _selectedObjects = new List<BaseMeasurementObject>();
        /// <summary>
        /// The objects last passed through StoreRelativeLocation, so that a restore moves only
        /// those.
        /// </summary>
        private static List<BaseMeasurementObject> _relativeStored = new List<BaseMeasurementObject>();

        /// <summary>
        /// Undo history: every entry is the XML of all objects; _historyIndex is the current state.
        /// </summary>
        private static List<string> _history = new List<string>();
        /// <summary>
        /// Stays -1 until the first snapshot; Init sets it to 0.
        /// </summary>
        private static int _historyIndex = -1;
        /// <summary>
        /// True while a deferred SaveToStack is posted, so more removals in the same message post
        /// nothing more.
        /// </summary>
        private static bool _savePending;

        /// <summary>
        /// Set while objects are drawn onto a bitmap: data origin (X, Y) and scale (Width, Height).
        /// </summary>
        [ThreadStatic]
        private static RectangleF? _bitmapMapping;

        public static event EventHandler UndoRedoStackChanged;
        public static event EventHandler SelectedObjectsChanged;

        /// <summary>
        /// A completed default configuration until LoadConfiguration replaces it.
        /// </summary>
        public static Configuration Config { get; private set; } = NewConfiguration();
        public static AppearanceSettings Appearance { get; private set; } = new AppearanceSettings();
        public static bool MicroscopyMeasureEnabled { get; set; }
        public static BaseMeasurementObject PickedObject { get; private set; }

        /// <summary>
        /// view maps the points; defaultDpi gives the dots per inch used while not calibrated.
        /// </summary>
        public static void Init(IViewTransform view, int defaultDpi)
        {
            _view = view;
            _defaultDpi = defaultDpi;
            ResetHistory();
        }

        private static Configuration NewConfiguration()
        {
            var c = new Configuration();
            c.Complete();
            return c;
        }

        #region Values
        public static Size DataSize
        {
            get { return _view.DataSize; }
        }

        /// <summary>
        /// Dots (data pixels) per configured unit.
        /// </summary>
        public static float Dpi
        {
            // A positive calibrated value wins; otherwise the default is scaled by the unit's size
            // in inches, e.g. 300 dpi in millimetres is 300 × 0.03937 ≈ 11.81 dots per mm.
            get
            {
                var c = Config.SelectedConfiguration;
                if (c.DotsPerUnit > 0f)
                {
                    return c.DotsPerUnit;
                }
                return _defaultDpi * (float)UnitsNet.Length.From(1, c.Unit).As(LengthUnit.Inch);
            }
        }

        /// <summary>
        /// Rounds to two decimals with the default midpoint-to-even rule of Math.Round.
        /// </summary>
        public static float Round(float v)
        {
            return (float)Math.Round(v, 2);
        }
        #endregion

        #region Objects and selection
        /// <summary>
        /// A copy of the object list, so it may be walked while objects are added or removed.
        /// </summary>
        public static List<BaseMeasurementObject> Objects
        {
            get { lock (_lock) { return _objects.ToList(); } }
        }

        public static List<BaseMeasurementObject> SelectedObjects
        {
            // The getter returns the live list, while the setter replaces it, turns null into an
            // empty list and raises SelectedObjectsChanged with a null sender.
            get { return _selectedObjects; }
            set
            {
                _selectedObjects = value ?? new List<BaseMeasurementObject>();
                if (SelectedObjectsChanged != null)
                {
                    SelectedObjectsChanged(null, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// The list is changed under the lock but the snapshot is taken outside it; adding a
        /// calibration line records no undo step.
        /// </summary>
        private static T Add<T>(T obj) where T : BaseMeasurementObject
        {
            lock (_lock)
            {
                _objects.Add(obj);
            }
            if (!(obj is CalibObject))
            {
                SaveToStack(obj);
            }
            return obj;
        }

        public static BaseMeasurementObject CreateLineObject(PointF a, PointF b) { return Add(new LineObject(a, b)); }
        public static BaseMeasurementObject CreateMultilineObject(PointF[] points) { return Add(new MultilineObject(points)); }
        public static BaseMeasurementObject CreatePolygonObject(PointF[] points) { return Add(new PolygonObject(points)); }
        public static BaseMeasurementObject CreateCircleObject(PointF a, PointF b) { return Add(new CircleObject(a, b)); }
        public static BaseMeasurementObject CreateAngularObject(PointF vertex, PointF a, PointF b) { return Add(new AngularObject(vertex, a, b)); }
        public static BaseMeasurementObject CreateHardnessMeasureObject(PointF p) { return Add(new HardnessMeasureObject(p)); }
        public static BaseMeasurementObject CreateArrowObject(PointF a, PointF b) { return Add(new ArrowObject(a, b)); }
        public static BaseMeasurementObject CreateAnnotationObject(PointF p) { return Add(new AnnotationObject(p)); }
        public static CalibObject CreateCalibObject(PointF a, PointF b) { return Add(new CalibObject(a, b)); }

        /// <summary>
        /// An object that is not in the list is ignored; otherwise it leaves the selection and
        /// PickedObject before it is disposed. The selection field is replaced directly, so
        /// SelectedObjectsChanged is not raised here.
        /// </summary>
        public static void RemoveObject(BaseMeasurementObject obj)
        {
            lock (_lock)
            {
                if (_objects.Remove(obj) == false)
                {
                    return;
                }
            }
            // The selection list is replaced, not changed, so callers may walk the old one.
            if (_selectedObjects.Contains(obj))
            {
                _selectedObjects = _selectedObjects.Where(o => o != obj).ToList();
            }
            if (PickedObject == obj)
            {
                PickedObject = null;
            }
            obj.Dispose();
            if (!(obj is CalibObject))
            {
                SaveToStackLater();
            }
        }

        /// <summary>
        /// On the UI thread, removals made while one event is handled (a deleted selection)
        /// become one undo step.
        /// </summary>
        private static void SaveToStackLater()
        {
            // Only a Windows Forms context defers the step; on other threads the step is saved at
            // once. Deleting three selected objects in one click makes three calls but one Post
            // and thus one undo step.
            var context = SynchronizationContext.Current as WindowsFormsSynchronizationContext;
            if (context == null)
            {
                SaveToStack(null);
            }
            else if (_savePending == false)
            {
                _savePending = true;
                // The flag is cleared before saving, so a removal made while saving posts a new
                // step.
                context.Post(s => { _savePending = false; SaveToStack(null); }, null);
            }
        }

        /// <summary>
        /// Calibration lines are removed as well; the list is swapped under the lock and disposed
        /// outside it, and the result is one undo step.
        /// </summary>
        public static void ClearAll()
        {
            List<BaseMeasurementObject> all;
            lock (_lock)
            {
                all = _objects;
                _objects = new List<BaseMeasurementObject>();
            }
            foreach (var obj in all)
            {
                obj.Dispose();
            }
            PickedObject = null;
            SelectedObjects = new List<BaseMeasurementObject>();
            SaveToStack(null);
        }

        /// <summary>
        /// Records no undo step; SaveToStack has to be called for the move to become one.
        /// </summary>
        public static void MoveObjects(List<BaseMeasurementObject> objects, float dx, float dy)
        {
            foreach (var obj in objects)
            {
                obj.Move(dx, dy);
            }
        }

        /// <summary>
        /// The topmost object under the mouse point (x, y), or null; it becomes PickedObject.
        /// </summary>
        public static BaseMeasurementObject pickObject(int x, int y, bool linePick)
        {
            // Walking from the end makes the last-added object win where objects overlap; a miss
            // sets PickedObject to null.
            BaseMeasurementObject picked = null;
            var objs = Objects;
            for (int i = objs.Count - 1; i >= 0; i--)
            {
                if (objs[i].checkMouseOver(x, y, linePick))
                {
                    picked = objs[i];
                    break;
                }
            }
            PickedObject = picked;
            return picked;
        }
        #endregion

        #region Undo and redo
        public static bool UndoEnabled
        {
            // Entry 0 is the oldest state, so undo needs an index above 0.
            get { return _historyIndex > 0; }
        }

        public static bool RedoEnabled
        {
            get { return _historyIndex < _history.Count - 1; }
        }

        /// <summary>
        /// Records the current objects as a new undo step (obj is the object that changed, or null).
        /// </summary>
        public static void SaveToStack(BaseMeasurementObject obj)
        {
            // A snapshot equal to the current one adds nothing, e.g. after adding or removing a
            // calibration line. Otherwise redo steps are cut off: with five entries at index 2 a
            // new state replaces entries 3 and 4 and becomes entry 3. On the 101st entry the
            // oldest goes and the index drops back to 99.
            string state = Snapshot();
            if (_historyIndex >= 0 && _history[_historyIndex] == state)
            {
                return;
            }
            _history.RemoveRange(_historyIndex + 1, _history.Count - _historyIndex - 1);
            _history.Add(state);
            _historyIndex++;
            if (_history.Count > MAX_UNDO)
            {
                _history.RemoveAt(0);
                _historyIndex--;
            }
            OnUndoRedoStackChanged();
        }

        /// <summary>
        /// Goes back one step; returns whether a further undo is possible.
        /// </summary>
        public static bool Undo()
        {
            // Restore replaces the objects and clears selection and PickedObject; the returned
            // flag is read after the step.
            if (UndoEnabled)
            {
                _historyIndex--;
                Restore(_history[_historyIndex]);
                OnUndoRedoStackChanged();
            }
            return UndoEnabled;
        }

        /// <summary>
        /// Goes forward one step; returns whether a further redo is possible.
        /// </summary>
        public static bool Redo()
        {
            if (RedoEnabled)
            {
                _historyIndex++;
                Restore(_history[_historyIndex]);
                OnUndoRedoStackChanged();
            }
            return RedoEnabled;
        }

        /// <summary>
        /// Starts a new history from the current objects (after a rotation or flip the stored
        /// steps would no longer fit).
        /// </summary>
        private static void ResetHistory()
        {
            // Drops all steps, redo included, keeping only the current objects at index 0.
            _history = new List<string>() { Snapshot() };
            _historyIndex = 0;
            OnUndoRedoStackChanged();
        }

        private static void OnUndoRedoStackChanged()
        {
            if (UndoRedoStackChanged != null)
            {
                UndoRedoStackChanged(null, EventArgs.Empty);
            }
        }

        private static string Snapshot()
        {
            // Before Init every snapshot is the empty string.
            if (_view == null)
            {
                return string.Empty;
            }
            var sb = new StringBuilder();
            using (var w = XmlWriter.Create(sb))
            {
                // Calibration lines never enter a snapshot, so undo and redo leave a running
                // calibration in place.
                WriteObjects(w, Objects.Where(o => !(o is CalibObject)));
            }
            return sb.ToString();
        }

        private static void Restore(string state)
        {
            List<BaseMeasurementObject> restored;
            // Whitespace is skipped because ReadObjects expects the object elements to follow one
            // another directly.
            using (var r = XmlReader.Create(new StringReader(state), new XmlReaderSettings() { IgnoreWhitespace = true }))
            {
                restored = ReadObjects(r);
            }
            ReplaceObjects(restored);
        }

        /// <summary>
        /// Replaces every object except a running calibration by the given ones.
        /// </summary>
        private static void ReplaceObjects(List<BaseMeasurementObject> objects)
        {
            List<BaseMeasurementObject> old;
            lock (_lock)
            {
                old = _objects.Where(o => !(o is CalibObject)).ToList();
                _objects = _objects.Where(o => o is CalibObject).Concat(objects).ToList();
            }
            foreach (var obj in old)
            {
                obj.Dispose();
            }
            PickedObject = null;
            SelectedObjects = new List<BaseMeasurementObject>();
        }
        #endregion

        #region Files
        /// <summary>
        /// A missing or unreadable file yields a default Configuration, the exception being logged;
        /// Complete runs in either case.
        /// </summary>
        public static void LoadConfiguration(string file)
        {
            var config = new Configuration();
            try
            {
                if (File.Exists(file))
                {
                    using (var s = File.OpenRead(file))
                    {
                        config = (Configuration)new XmlSerializer(typeof(Configuration)).Deserialize(s);
                    }
                }
            }
            catch (Exception e)
            {
                Log.WriteException(e);
            }
            config.Complete();
            Config = config;
        }

        /// <summary>
        /// Unlike loading, errors from creating the file or serializing are not caught here.
        /// </summary>
        public static void SaveConfiguration(string file)
        {
            using (var s = File.Create(file))
            {
                new XmlSerializer(typeof(Configuration)).Serialize(s, Config);
            }
        }

        /// <summary>
        /// If the file is missing or cannot be read, the current Appearance stays.
        /// </summary>
        public static void LoadAppearanceSettings(string file)
        {
            try
            {
                if (File.Exists(file))
                {
                    Appearance = AppearanceSettings.Load(file);
                }
            }
            catch (Exception e)
            {
                Log.WriteException(e);
            }
        }

        public static void SaveAppearanceSettings(string file)
        {
            Appearance.Save(file);
        }

        /// <summary>
        /// Replaces the objects by those of an XML file written by SaveObjects.
        /// </summary>
        public static void LoadObjects(string file)
        {
            // The file is read into a separate list first, so on any error a message is shown and
            // the current objects stay untouched; a successful load becomes one undo step.
            List<BaseMeasurementObject> loaded;
            try
            {
                using (var r = XmlReader.Create(file, new XmlReaderSettings() { IgnoreWhitespace = true }))
                {
                    loaded = ReadObjects(r);
                }
            }
            catch (Exception e)
            {
                Log.WriteException(e);
                MessageBox.Show(e.Message);
                return;
            }
            ReplaceObjects(loaded);
            SaveToStack(null);
        }

        public static void SaveObjects(string file)
        {
            using (var w = XmlWriter.Create(file, new XmlWriterSettings() { Indent = true }))
            {
                WriteObjects(w, Objects.Where(o => !(o is CalibObject)));
            }
        }

        /// <summary>
        /// Writes &lt;Objects&gt; with one element per object, named after its class.
        /// </summary>
        private static void WriteObjects(XmlWriter w, IEnumerable<BaseMeasurementObject> objects)
        {
            // An object is written as an element named after its class, e.g. a LineObject as
            // LineObject, and ReadObjects resolves that name in this namespace and assembly again.
            w.WriteStartElement("Objects");
            foreach (var obj in objects)
            {
                w.WriteStartElement(obj.GetType().Name);
                obj.WriteXml(w);
                w.WriteEndElement();
            }
            w.WriteEndElement();
        }

        private static List<BaseMeasurementObject> ReadObjects(XmlReader r)
        {
            var list = new List<BaseMeasurementObject>();
            r.MoveToContent();
            // An empty Objects element has no end tag, so ReadStartElement and ReadEndElement
            // below cannot be used on it.
            if (r.IsEmptyElement)
            {
                return list;
            }
            r.ReadStartElement("Objects");
            while (r.IsStartElement())
            {
                Type t = typeof(Measurement).Assembly.GetType(typeof(Measurement).Namespace + "." + r.LocalName);
                // Only concrete BaseMeasurementObject classes of this namespace are accepted; any
                // other name aborts the whole read with InvalidDataException, which LoadObjects
                // catches.
                if (t == null || t.IsAbstract || typeof(BaseMeasurementObject).IsAssignableFrom(t) == false)
                {
                    throw new InvalidDataException("Unknown measurement object: " + r.LocalName);
                }
                // Needs a public parameterless constructor, such as those of LineObject.
                var obj = (BaseMeasurementObject)Activator.CreateInstance(t);
                r.ReadStartElement();
                // ReadXml must leave the reader on the object's end element for ReadEndElement to
                // match.
                obj.ReadXml(r);
                r.ReadEndElement();
                list.Add(obj);
            }
            r.ReadEndElement();
            return list;
        }
        #endregion

        #region Rendering
        public static void RenderOverlay(IRenderer r)
        {
            RenderOverlay<BaseMeasurementObject>(r);
        }

        /// <summary>
        /// Each label is brought up to date just before its object draws.
        /// </summary>
        public static void RenderOverlay<T>(IRenderer r) where T : BaseMeasurementObject
        {
            foreach (var obj in Objects.OfType<T>())
            {
                UpdateAnnotationText(obj);
                obj.RenderOverlay(r);
            }
        }

        /// <summary>
        /// Keeps each label showing its object's current values.
        /// </summary>
        private static void UpdateAnnotationText(BaseMeasurementObject obj)
        {
            // Only labels of type MyLabel are updated, and the text is set only when it changed.
            var label = obj.Annotation as MyLabel;
            if (label != null)
            {
                string text = obj.ToString();
                if (label.Text != text)
                {
                    label.Text = text;
                }
            }
        }

        /// <summary>
        /// Draws the objects, and optionally their labels and a scale bar, onto a bitmap of the
        /// data; rect is the part of the data the bitmap shows, as fractions (0, 0, 1, 1: all).
        /// </summary>
        public static void RenderOverlayToBitmap(Bitmap bmp, Rectangle rect, bool annotations, bool scaling)
        {
            // Example: data 2000×1000, rect (0, 0, 1, 1) and a 1000×500 bitmap give sx = sy = 0.5
            // and origin (0, 0), so data point (400, 200) lands on (200, 100). The mapping is
            // cleared in finally, so later rendering on this thread uses the view again even after
            // an exception.
            Size ds = DataSize;
            float sx = bmp.Width / (ds.Width * (float)rect.Width);
            float sy = bmp.Height / (ds.Height * (float)rect.Height);
            _bitmapMapping = new RectangleF(rect.X * ds.Width, rect.Y * ds.Height, sx, sy);
            try
            {
                using (var r = GDIRenderer.FromImage(bmp))
                {
                    // The renderer is reset to no offset, rotation or scaling, so the mapping
                    // alone places the points.
                    r.Blending = BlendMode.Alpha;
                    r.Origin = new PointF(0, 0);
                    r.Rotation = 0;
                    r.Scaling = new SizeF(1, 1);
                    r.Alpha = 1f;
                    foreach (var obj in Objects.Where(o => !(o is CalibObject)))
                    {
                        obj.RenderOverlay(r);
                        // Arrows get no label.
                        if (annotations && !(obj is ArrowObject))
                        {
                            DrawAnnotation(r, obj);
                        }
                    }
                    if (scaling)
                    {
                        DrawScaleBar(r, bmp.Size, sx);
                    }
                }
            }
            finally
            {
                _bitmapMapping = null;
            }
        }

        /// <summary>
        /// The label position goes from window to data to bitmap coordinates; its box is padded by
        /// 5 pixels on each side and takes its alpha from the back colour.
        /// </summary>
        private static void DrawAnnotation(IRenderer r, BaseMeasurementObject obj)
        {
            string text = obj.ToString();
            if (string.IsNullOrEmpty(text))
            {
                return;
            }
            Font f = obj.Annotation.Font;
            IFont font = r.LoadFont(f.FontFamily.Name, f.Size, f.Style);
            SizeF size = r.MeasureString(text, font);
            PointF p = RenderPointFromDataPoint(DataPointFromWindowPoint(new PointF(obj.Annotation.Location.X, obj.Annotation.Location.Y)));
            r.Color = obj.Annotation.BackColor;
            r.Alpha = obj.Annotation.BackColor.A / 255f;
            r.DrawFilledRectangle(p.X, p.Y, size.Width + 10, size.Height + 10);
            r.Color = obj.Annotation.Color;
            r.Alpha = 1f;
            r.DrawText(text, p.X + 5, p.Y + 5, font);
        }

        /// <summary>
        /// A bar of a round length (1, 2 or 5 times a power of ten units) at the bottom left.
        /// </summary>
        private static void DrawScaleBar(IRenderer r, Size size, float scale)
        {
            // scale is the bitmap pixels per data pixel, so dots is bitmap pixels per unit. The
            // search tries 1, 2 and 5 per decade from 1e-6 up and takes the first value at least
            // 100 pixels long: at 11.81 dots per mm and scale 0.5 (5.9 pixels per mm), 10 mm gives
            // 59 pixels and 20 mm gives 118, so the bar shows 20 mm. If no value up to 5e6 reaches
            // 100 pixels, value stays 0 and the bar has no length.
            float dots = Dpi * scale;
            float value = 0;
            for (int e = -6; e <= 6 && value == 0; e++)
            {
                foreach (float m in new float[] { 1, 2, 5 })
                {
                    float v = m * (float)Math.Pow(10, e);
                    if (v * dots >= 100)
                    {
                        value = v;
                        break;
                    }
                }
            }
            float length = value * dots;
            // The 50-pixel box starts 11 pixels from the left and ends 11 pixels above the bottom.
            float x = 11, y = size.Height - 61;
            IFont font = r.LoadFont("Arial", 12f, FontStyle.Regular);
            string text = value.ToString() + " " + Config.SelectedConfiguration.Unit.ToFriendlyString();
            r.Color = Color.White;
            r.Alpha = 0.65f;
            r.DrawFilledRectangle(x, y, length + 10, 50);
            r.Color = Color.Black;
            r.Alpha = 1f;
            // A 2-pixel bar with a 10-pixel tick at each end.
            r.DrawFilledRectangle(x + 5, y + 35, length, 2);
            r.DrawFilledRectangle(x + 5, y + 30, 2, 10);
            r.DrawFilledRectangle(x + 5 + length - 2, y + 30, 2, 10);
            SizeF ts = r.MeasureString(text, font);
            // The text is centred over the bar.
            r.DrawText(text, x + 5 + (length - ts.Width) / 2, y + 5, font);
        }
        #endregion

        #region View changes
        /// <summary>
        /// Each object stores its own position relative to size, and the list remembers which
        /// objects did.
        /// </summary>
        public static void StoreRelativeLocation(Size size)
        {
            var objs = Objects;
            foreach (var obj in objs)
            {
                obj.StoreRelativeLocation(size);
            }
            _relativeStored = objs;
        }

        /// <summary>
        /// Puts the objects stored by StoreRelativeLocation at the same places of a frame of the given size.
        /// </summary>
        public static void RestoreFromRelativeLocation(Size size)
        {
            // Objects removed in between are skipped and those added in between are not moved; the
            // stored list is emptied, so a second restore does nothing.
            var objs = Objects.Intersect(_relativeStored).ToList();
            _relativeStored = new List<BaseMeasurementObject>();
            foreach (var obj in objs)
            {
                obj.RestoreFromRelativeLocation(size);
            }
        }

        /// <summary>
        /// Moves the labels after the view was zoomed or panned.
        /// </summary>
        public static void UpdateLayout()
        {
            foreach (var obj in Objects)
            {
                obj.UpdateAnnotationLocation();
            }
        }

        public static void RotateRight() { Transform(o => o.RotateRight()); }
        public static void RotateLeft() { Transform(o => o.RotateLeft()); }
        public static void FlipHorizontal() { Transform(o => o.FlipHorizontal()); }
        public static void FlipVertical() { Transform(o => o.FlipVertical()); }

        /// <summary>
        /// Applied to every object, calibration lines included; the history is then restarted from
        /// the transformed objects, so undo cannot step back across a rotation or flip.
        /// </summary>
        private static void Transform(Action<BaseMeasurementObject> transform)
        {
            foreach (var obj in Objects)
            {
                transform(obj);
            }
            ResetHistory();
        }
        #endregion

        #region Coordinates
        public static PointF DataPointFromWindowPoint(PointF p)
        {
            return _view.DataPointFromWindowPoint(p);
        }

        public static PointF MousePointFromDataPoint(PointF p)
        {
            return _view.MousePointFromDataPoint(p);
        }

        public static PointF RenderPointFromDataPoint(PointF p)
        {
            // During a bitmap export the point is shifted by the mapping's origin and multiplied
            // by its scale instead of going through the view.
            if (_bitmapMapping.HasValue)
            {
                RectangleF m = _bitmapMapping.Value;
                return new PointF((p.X - m.X) * m.Width, (p.Y - m.Y) * m.Height);
            }
            return _view.RenderPointFromDataPoint(p);
        }

        public static Rectangle ViewRectangle()
        {
            return _view.ViewRectangle();
        }
        #endregion
    }
}
