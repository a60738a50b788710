/*
 * Two enums for timestamp layouts and attribute content kinds, each numbered from zero.
 */
using System.Windows.Forms;

namespace ICCapture.Net
{
    public enum TimestampMode
    {
        HH_MM_SS,
        YY_MM_DD_HH_MM_SS,
    }

    public enum AttibuteContentType
    {
        IntegerValue,
        StringList
    }

}
