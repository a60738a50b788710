/*
 * Adds a Save event to the Scintilla editor control, raised when Ctrl+S is pressed.
 */
using System;
using System.Windows.Forms;

namespace PluginDrawing
{
    public class MyScintilla : ScintillaNET.Scintilla
    {
        public event EventHandler Save;

        protected void OnSave()
        {
            if (Save != null)
            {
                Save(this, EventArgs.Empty);
            }
        }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if(keyData == (Keys.Control | Keys.S))
            {
                OnSave();
                // Returning true marks the key as handled, so the editor does not process Ctrl+S
                // itself.
                return true;
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }
    }
}
