using System;
using System.Drawing;
using BRARERIX.Image;

namespace PluginAviCapture
{
    /// <summary>
    /// This is the interface to an AVI file writer.
    /// </summary>
    public interface IAviWriter : IDisposable
    {
        /// <summary>
        /// Add an ImageDescriptor as new frame to the AVI file.
        /// </summary>
        /// <param name="desc"></param>
        void AddFrame(ImageDescriptor desc);

        /// <summary>
        /// Add an image frame.
        /// </summary>
        /// <param name="bmp">The .NET Bitmap object containing the new frame.</param>
        void AddFrame(Bitmap bmp);

        /// <summary>
        /// Close the AVI file.
        /// </summary>
        void Close();
    }
}
