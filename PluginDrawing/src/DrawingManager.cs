/*
 * Keeps a lock-guarded list of overlay drawing objects, draws them in list order onto a renderer,
 * and picks the topmost one under a window point. List order is also z-order: later entries are
 * drawn over earlier ones, and Pick searches from the end and moves the hit to the end. Storing
 * relative positions turns rendering off and records each location as a fraction of the current
 * video format. Restoring maps those fractions onto the current format and turns rendering back
 * on, so the two calls bracket a format change.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Rendering;
using static PluginDrawing.PluginDrawing;

namespace PluginDrawing
{
    static public class DrawingManager
    {
        /// <summary>
        /// Guards _objects and _selectedObj; C# locks are reentrant, so reading SelectedObject
        /// while Render already holds the lock does not deadlock.
        /// </summary>
        static private object lockObj = new object();
        static private List<DrawingObject> _objects = new List<DrawingObject>();
        static private DrawingObject _selectedObj;
        /// <summary>
        /// Cleared by OnStoreRelavicePositions and set again by OnRestoreFromRelativeLocation; it
        /// is volatile so Render sees the change without taking the lock.
        /// </summary>
        static volatile bool _overlayEnabled = true;

        static public ImageDrawingObject CreateImageDrawingObj(string filename)
        {
            var obj = new ImageDrawingObject(filename);
            lock (lockObj)
            {
                _objects.Add(obj);
            }
            return obj;
        }

        static public DrawingObject SelectedObject
        {
            get
            {
                lock (lockObj)
                {
                    return _selectedObj;
                }
            }
            set
            {
                lock (lockObj)
                {
                    _selectedObj = value;
                }
            }
        }

        static public void Render(IRenderer r)
        {
            if (_overlayEnabled == false) return;

            // The GDI path never calls UpdateResource.
            if (r is PluginInterface.GDIRenderer)
            {
                r.Filter = FilterMode.Point;
                r.Blending = BlendMode.Alpha;
                lock (lockObj)
                {
                    foreach (DrawingObject obj in _objects)
                    {
                        obj.Draw(r, obj == SelectedObject);
                    }
                }
                return;
            }

            // Textures are created on the first draw after NeedUpdate is set, inside the lock so
            // the list cannot change during the loop.
            lock (lockObj)
            {
                r.Filter = FilterMode.Point;
                r.Blending = BlendMode.Alpha;
                foreach (DrawingObject obj in _objects)
                {
                    if (obj.NeedUpdate == true) { obj.UpdateResource(r); }
                    obj.Draw(r, obj == SelectedObject);
                }
            }
        }

        static public void OnRestoreFromRelativeLocation()
        {
            var sz = UnsafeContext.Device.VideoFormatCurrrent;
            foreach (DrawingObject obj in _objects)
            {
                obj.Location = new PointF(obj.RelativeLocation.X * sz.Width, obj.RelativeLocation.Y * sz.Height);
            }
            _overlayEnabled = true;
        }

        /// <summary>
        /// Example: Location (320, 240) in a 640x480 format is stored as (0.5, 0.5), and a restore
        /// in 1280x720 turns it into (640, 360).
        /// </summary>
        static public void OnStoreRelavicePositions()
        {
            _overlayEnabled = false;
            var sz = UnsafeContext.Device.VideoFormatCurrrent;
            foreach (DrawingObject o in _objects)
            {
                o.RelativeLocation = new PointF(o.Location.X / sz.Width, o.Location.Y / sz.Height);
            }
        }

        static public void DeleteObject(DrawingObject obj)
        {
            lock (lockObj)
            {
                // Null or unknown objects are ignored, so an object is disposed through here at
                // most once.
                if (obj != null && _objects.Contains(obj))
                {
                    _objects.Remove(obj);
                    obj.Dispose();
                }
            }
        }

        static public DrawingObject Pick(Point p)
        {
            lock (lockObj)
            {
                // 画像上の座標
                PointF pt = UnsafeContext.DataPointFromWindowPoint(p);
                var pickRect = new RectangleF(pt.X, pt.Y, 1, 1);

                int hitObjIndex = -1;
                // The search starts from the last-drawn object; with [A, B, C] and a click over
                // both A and C, C wins and the order stays the same, while a click over A alone
                // gives [B, C, A].
                for (int i=_objects.Count-1; i>=0; i--)
                {
                    var obj = _objects[i];
                    var targetRect = new RectangleF(obj.Location, obj.Size);
                    if (targetRect.IntersectsWith(pickRect))
                    {
                        hitObjIndex = i;
                        break;
                    }
                }

                if (hitObjIndex >= 0)
                {
                    var item = _objects[hitObjIndex];
                    _objects.RemoveAt(hitObjIndex);
                    _objects.Add(item);
                    return item;
                }
                return null;
            }
        }
    }
}
