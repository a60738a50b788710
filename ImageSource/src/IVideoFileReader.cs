/*
 * Contract for video file readers: after Open, each ReadVideoFrame call fills the passed
 * descriptor, which a reader may replace.
 */
namespace ImageSource
{
    public interface IVideoFileReader
    {
        double FrameRate { get; }

        int FrameCount { get; }
        int BitRate { get; }
        string CodecName { get; }
        bool IsOpen { get;  }
        int Height { get; }
        int Width { get;  }

        BayerFormat Format { get; }
        void Close();
        void Open(string fileName);

        void ReadVideoFrame(ref BRARERIX.Image.ImageDescriptor desc);
    }
}
