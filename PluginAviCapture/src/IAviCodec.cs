using System;
using System.Linq;

namespace PluginAviCapture
{
    /// <summary>
    /// Interface for a video compressor.
    /// </summary>
    public interface IAviCodec : IDisposable
    {
        /// <summary>
        /// Gets a value indicating whether this instance has a dialog for
        /// codec properties.
        /// </summary>
        bool HasDialog
        {
            // Read-only; callers can check this before calling ShowDialog, which returns false
            // when no dialog was shown.
            get;
        }

        /// <summary>
        /// Gets the name of the codec.
        /// </summary>
        string Name
        {
            // Read-only; each codec instance reports its own name, which can label it when a
            // compression codec is being chosen.
            get;
        }

        /// <summary>
        /// Loads the codec settings from a file.
        /// </summary>
        /// <param name="filename">The name of a file.</param>
        void Load(string filename);

        /// <summary>
        /// Saves codec settings to a file.
        /// </summary>
        /// <param name="filename">The file name.</param>
        void Save(string filename);

        /// <summary>
        /// Shows the compression property dialog.
        /// </summary>
        /// <param name="handle">The handle to the parent window.</param>
        /// <returns>true, when the dialog has been shown, otherwise false.</returns>
        bool ShowDialog(IntPtr handle);
    }
}
