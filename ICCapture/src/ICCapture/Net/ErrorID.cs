/*
 * Error kinds, numbered implicitly from zero, with Unknown as the last one.
 */
using System.Windows.Forms;
using ImageSource;

namespace ICCapture.Net
{
    public enum ErrorID
    {
        IOError,
        SnapError,
        UnknownImageFormat,
        DNGFormatError,
        Unknown,
    }
}
