/*
 * Opens a video as a VideoImageSource, either from a path that already exists or from a file
 * picked in an OpenFileDialog. The constructor sets one localized name, which is both the only
 * entry Sources lists and the dialog title. The last folder and filter chosen are kept in static
 * fields, so they carry over to every instance and every later call.
 */
using System;
using System.Collections.Generic;

namespace ImageSource
{
    /// <summary>
    /// Offers one entry, "Import_Video", and opens a video file (one FFmpeg reads, or a raw
    /// recording) as a VideoImageSource, the way BitmapImageSourceFactory opens image files.
    /// </summary>
    public class VideoImageSourceFactory : ImageSourceFactory
    {
        public event EventHandler<DeviceListChangedEventArgs> DeviceListChnaged;

        private string _deviceName = string.Empty;
        public static string _lastDirectory = string.Empty;
        public static int _lastFilterIndex = 0;

        public VideoImageSourceFactory()
        {
            Util.LocalizationManager.Resource = Localization.ResourceManager;
            _deviceName = Util.LocalizationManager.GetString("Import_Video");
            // A missing or empty resource string falls back to the English name.
            if (string.IsNullOrEmpty(_deviceName))
                _deviceName = "Import Video";
        }

        public string GetDeviceSerialNumber(string name)
        {
            return string.Empty;
        }

        public string FileFilter
        {
            // Description|pattern pairs: FilterIndex 1 is the video types and 2 is All Files.
            get { return "Video Files (*.avi;*.mp4;*.mkv;*.mov;*.wmv)|*.avi;*.mp4;*.mkv;*.mov;*.wmv|All Files (*.*)|*.*"; }
        }

        /// <summary>
        /// An existing path opens directly. Anything else shows a file dialog, and cancelling it
        /// throws.
        /// </summary>
        public ImageSource CreateSource(string name, ImageSourceEventContext context)
        {
            if (System.IO.File.Exists(name))
            {
                return new VideoImageSource(name, context);
            }

            var dlg = new System.Windows.Forms.OpenFileDialog();
            dlg.Filter = FileFilter;
            dlg.FilterIndex = _lastFilterIndex;
            // If the remembered folder has since been deleted, the dialog falls back to the user's
            // Documents folder.
            if (!string.IsNullOrEmpty(_lastDirectory) && System.IO.Directory.Exists(_lastDirectory))
            {
                dlg.InitialDirectory = _lastDirectory;
            }
            else
            {
                dlg.InitialDirectory = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
            }
            // Puts the process's current directory back after the dialog closes.
            dlg.RestoreDirectory = true;
            dlg.Title = _deviceName;

            if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // The folder and filter are stored only on OK, so a cancelled dialog leaves the
                // last choice as it was.
                _lastFilterIndex = dlg.FilterIndex;
                _lastDirectory = System.IO.Path.GetDirectoryName(dlg.FileName);
                return new VideoImageSource(dlg.FileName, context);
            }
            throw new Exception();
        }

        public IEnumerable<string> Sources
        {
            get
            {
                return new List<string>() { _deviceName };
            }
        }
    }
}
