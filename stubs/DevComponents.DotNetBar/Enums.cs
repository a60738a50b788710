// Stand-in for the DevComponents DotNetBar ribbon library: the enums and styles its callers set.
namespace DevComponents.DotNetBar
{
    public enum eButtonStyle { Default, ImageAndText, TextOnlyAlways }
    public enum eImagePosition { Left, Right, Top, Bottom }
    public enum eMenuVisibility { VisibleAlways, VisibleIfRecentlyUsed }
    public enum eCornerType { Square, Rounded }
    public enum eHorizontalItemsAlignment { Left, Center, Right }
    public enum eVerticalItemsAlignment { Top, Middle, Bottom }
    public enum eOrientation { Horizontal, Vertical }
    public enum eDotNetBarStyle { StyleManagerControlled, Office2007 }

    /// <summary>Style of an item's background or title; only the corner type is kept.</summary>
    public class ElementStyle
    {
        public eCornerType CornerType { get; set; }
    }

    public class CheckBoxChangeEventArgs : System.EventArgs
    {
        public CheckBoxChangeEventArgs(bool newChecked) { NewChecked = newChecked; }
        public bool NewChecked { get; private set; }
    }

    public delegate void CheckBoxChangeEventHandler(object sender, CheckBoxChangeEventArgs e);

    /// <summary>Message box with the owner window, shown as the plain Windows Forms message box.</summary>
    public static class MessageBoxEx
    {
        public static System.Windows.Forms.DialogResult Show(System.Windows.Forms.IWin32Window owner, string text, string caption, System.Windows.Forms.MessageBoxButtons buttons)
        {
            return System.Windows.Forms.MessageBox.Show(owner, text, caption, buttons);
        }
    }
}
