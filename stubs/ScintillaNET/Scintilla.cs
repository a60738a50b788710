// Stand-in for ScintillaNET's Scintilla editor control: a multi-line, unwrapped, monospaced
// TextBox that takes Tab and Enter as text, which is all the drawing plugin's script editor uses.
using System.Drawing;
using System.Windows.Forms;

namespace ScintillaNET
{
    public class Scintilla : TextBox
    {
        public Scintilla()
        {
            Multiline = true;
            AcceptsTab = true;
            AcceptsReturn = true;
            WordWrap = false;
            ScrollBars = ScrollBars.Both;
            Font = new Font(FontFamily.GenericMonospace, 10f);
        }
    }
}
