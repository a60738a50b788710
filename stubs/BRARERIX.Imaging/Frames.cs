// Stand-in for the camera SDK's frame types: media subtypes, FrameType, IFrame and its per-frame
// metadata (MediaSampleInfo), frame filters (FrameFilterImpl wrapped into a FrameFilter) and the
// FrameHandlerSink that receives the frames of the live thread in its frame type, after passing
// them through its frame filters.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace BRARERIX.Imaging
{
    public static class MediaSubtypes
    {
        static Guid FromFourCC(string fourCC)
        {
            var b = System.Text.Encoding.ASCII.GetBytes(fourCC);
            return new Guid(BitConverter.ToInt32(b, 0), 0x0000, 0x0010, 0x80, 0x00, 0x00, 0xaa, 0x00, 0x38, 0x9b, 0x71);
        }

        public static readonly Guid Y800 = FromFourCC("Y800");
        public static readonly Guid Y16 = FromFourCC("Y16 ");
        public static readonly Guid RGB24 = FromFourCC("RGB3");
        public static readonly Guid RGB32 = FromFourCC("RGB4");
        public static readonly Guid RGB64 = FromFourCC("RGB6");

        /// <summary>Name, FourCC, subtype and bytes per pixel of the frame types the simulated cameras make.</summary>
        internal static readonly Tuple<string, string, Guid, int>[] Table =
        {
            Tuple.Create("Y800", "Y800", Y800, 1),
            Tuple.Create("Y16", "Y16 ", Y16, 2),
            Tuple.Create("RGB24", "RGB24", RGB24, 3),
            Tuple.Create("RGB32", "RGB32", RGB32, 4),
            Tuple.Create("RGB64", "RGB6", RGB64, 8),
        };
    }

    public class FrameType
    {
        /// <summary>Any frame type.</summary>
        public FrameType()
        {
        }

        public FrameType(Guid subtype)
        {
            var t = MediaSubtypes.Table.FirstOrDefault(e => e.Item3 == subtype);
            if (t == null)
                throw new ArgumentException("Unknown media subtype.");
            Set(t);
        }

        /// <summary>A frame type given by its name ("RGB32") or its FourCC ("RGB4").</summary>
        public FrameType(string name)
        {
            var t = MediaSubtypes.Table.FirstOrDefault(e => e.Item1 == name || e.Item2.Trim() == name.Trim());
            if (t == null)
                throw new ArgumentException("Unknown frame type " + name);
            Set(t);
        }

        internal FrameType(FrameType type, int width, int height)
        {
            Name = type.Name; FourCC = type.FourCC; Subtype = type.Subtype; BytesPerPixel = type.BytesPerPixel;
            Width = width;
            Height = height;
        }

        void Set(Tuple<string, string, Guid, int> t)
        {
            Name = t.Item1; FourCC = t.Item2; Subtype = t.Item3; BytesPerPixel = t.Item4;
        }

        public string Name { get; private set; } = string.Empty;
        public Guid Subtype { get; private set; }
        public string FourCC { get; private set; } = string.Empty;
        public int Width { get; private set; }
        public int Height { get; private set; }
        public int BytesPerPixel { get; private set; }
        public int BufferSize { get { return Width * Height * BytesPerPixel; } }

        public override string ToString()
        {
            return $"{Name} ({Width}x{Height})";
        }
    }

    public interface IFrame
    {
        FrameType FrameType { get; }
        IntPtr GetIntPtr();
    }

    /// <summary>A frame in unmanaged memory (bottom-up rows are not used: row 0 is the top row).</summary>
    internal sealed class Frame : IFrame, IDisposable
    {
        public Frame(FrameType type)
        {
            FrameType = type;
            Ptr = Marshal.AllocHGlobal(Math.Max(1, type.BufferSize));
        }

        public FrameType FrameType { get; }
        public IntPtr Ptr { get; private set; }
        public IntPtr GetIntPtr() { return Ptr; }
        public Dictionary<uint, byte[]> Metadata { get; } = new Dictionary<uint, byte[]>();

        public void Dispose()
        {
            if (Ptr != IntPtr.Zero)
                Marshal.FreeHGlobal(Ptr);
            Ptr = IntPtr.Zero;
        }
    }

    public static class MediaSampleInfo
    {
        /// <summary>Reads a metadata entry the camera attached to the frame.</summary>
        public static bool TryQueryRaw(IFrame frame, uint key, out byte[] data)
        {
            data = null;
            var f = frame as Frame;
            if (f == null || !f.Metadata.TryGetValue(key, out data))
                return false;
            data = (byte[])data.Clone();
            return true;
        }
    }

    /// <summary>A frame filter written by the application; the sink calls Transform for every frame.</summary>
    public abstract class FrameFilterImpl
    {
        public virtual void GetSupportedInputTypes(ArrayList frameTypes) { }
        public virtual bool GetTransformOutputTypes(FrameType inType, ArrayList outTypes) { return false; }
        public virtual void NotifyStart(FrameType inType, FrameType outType) { }
        public virtual void NotifyStop() { }
        /// <summary>Returns true when dest holds the filter's output, false to pass src on unchanged.</summary>
        public virtual bool Transform(IFrame src, IFrame dest) { return false; }
    }

    public class FrameFilter
    {
        internal FrameFilter(FrameFilterImpl impl)
        {
            Impl = impl;
        }

        internal FrameFilterImpl Impl { get; }
        internal bool Started;
        internal FrameType InType;

        internal bool Accepts(FrameType type)
        {
            var list = new ArrayList();
            Impl.GetSupportedInputTypes(list);
            return list.Cast<FrameType>().Any(t => t.Subtype == Guid.Empty || t.Subtype == type.Subtype);
        }
    }

    public class FrameHandlerSink : IDisposable
    {
        /// <summary>The frames of the live stream in the given frame type; bufferCount 0 = the default count.</summary>
        public FrameHandlerSink(bool snapMode, int bufferCount, FrameType frameType)
        {
            BufferCount = bufferCount > 0 ? bufferCount : 5;
            FrameType = frameType;
        }

        public int BufferCount { get; }
        public FrameType FrameType { get; }
        public List<FrameFilter> FrameFilters { get; } = new List<FrameFilter>();
        public bool Disposed { get; private set; }

        /// <summary>Runs a frame through the filters: each sees the output of the one before.</summary>
        internal void Deliver(Frame frame, Func<FrameType, Frame> newFrame)
        {
            if (Disposed)
                return;
            IFrame current = frame;
            foreach (var filter in FrameFilters.ToArray())
            {
                if (!filter.Accepts(current.FrameType))
                    continue;
                if (!filter.Started || filter.InType.Subtype != current.FrameType.Subtype || filter.InType.Width != current.FrameType.Width)
                {
                    var outs = new ArrayList();
                    filter.Impl.GetTransformOutputTypes(current.FrameType, outs);
                    filter.InType = current.FrameType;
                    filter.Impl.NotifyStart(current.FrameType, outs.Count > 0 ? (FrameType)outs[0] : current.FrameType);
                    filter.Started = true;
                }
                var dest = newFrame(current.FrameType);
                try
                {
                    if (filter.Impl.Transform(current, dest))
                        current = dest;
                }
                catch (Exception e)
                {
                    // a failing filter loses this frame, as a driver drops a frame it cannot process
                    Console.Error.WriteLine("Frame filter failed: " + e);
                    return;
                }
            }
        }

        internal void Stop()
        {
            foreach (var filter in FrameFilters.Where(f => f.Started))
            {
                filter.Started = false;
                filter.Impl.NotifyStop();
            }
        }

        public void Dispose()
        {
            Disposed = true;
        }
    }
}
