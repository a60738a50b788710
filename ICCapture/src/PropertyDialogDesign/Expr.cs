/*
 * A boolean condition that is evaluated against one ImageSource instance.
 */
using System.Windows.Forms;
using System.Xml.Serialization;
using System.Xml.XPath;
using ImageSource;

namespace PropertyDialogDesign
{
    public interface Expr
    {
        bool Eval(ImageSource.ImageSource ic);
    }
}
