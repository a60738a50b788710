/*
 * Apart from writing the current item's Source and Enabled, the form changes no script itself.
 * Every action raises an event that carries the item, and list changes reach the form only through
 * Items or UpdateScriptList. _current is the script loaded in the editor, and ShowSelected moves
 * it to the list selection. _updating keeps the list's own events quiet while UpdateScriptList
 * rebuilds the list. The error box joins the current script's Error with the runtime error set
 * from outside.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using PluginInterface;

namespace PluginDrawing
{
    /// <summary>
    /// Carries the script that an editor action applies to; Raise never sends it with a null item.
    /// </summary>
    class ScriptItemEventArgs : EventArgs
    {
        public ScriptItemEventArgs(ScriptItem item)
        {
            Item = item;
        }

        public ScriptItem Item { get; private set; }
    }

    /// <summary>
    /// Carries the trimmed, non-empty name typed into the New Script dialog.
    /// </summary>
    class NewScriptItemEventArgs : EventArgs
    {
        public NewScriptItemEventArgs(string filename)
        {
            Filename = filename;
        }

        public string Filename { get; private set; }
    }

    /// <summary>
    /// The script list (checked = enabled) beside the editor of the selected script. Each action
    /// is raised as an event; the plugin carries it out through LuaScriptManager and hands the
    /// list back through Items. Saving (button or Ctrl+S) stores the text as the script's Source.
    /// </summary>
    class ScriptEditor : Form
    {
        public event EventHandler<ScriptItemEventArgs> ScriptFilesChanged;
        public event EventHandler<ScriptItemEventArgs> ScriptFileSaved;
        public event EventHandler<ScriptItemEventArgs> ScriptItemDelete;
        public event EventHandler<ScriptItemEventArgs> ScriptItemUp;
        public event EventHandler<ScriptItemEventArgs> ScriptItemDown;
        public event EventHandler<NewScriptItemEventArgs> NewScriptItem;

        CheckedListBox _lstScripts = new CheckedListBox();
        MyScintilla _txtScript = new MyScintilla();
        TextBox _txtError = new TextBox();
        /// <summary>
        /// Held by reference, not copied: a handler that adds to this same list is seen by OnNew's
        /// count check.
        /// </summary>
        List<ScriptItem> _items = new List<ScriptItem>();
        /// <summary>
        /// The script whose text is in the editor. It lags the list selection until ShowSelected
        /// runs, and it stays null while the editor is disabled.
        /// </summary>
        ScriptItem _current;
        string _runtimeError = string.Empty;
        /// <summary>
        /// Set while UpdateScriptList rebuilds the list, so ShowSelected and the ItemCheck handler
        /// ignore the events raised by Clear, Add and the new SelectedIndex.
        /// </summary>
        bool _updating;

        public ScriptEditor(IPluginContext ctx, List<ScriptItem> items)
        {
            Text = "Scripts - " + ctx.ProgramName;
            Size = new Size(800, 600);

            var tools = new ToolStrip();
            tools.Items.Add("New", null, (s, e) => OnNew());
            tools.Items.Add("Save", null, (s, e) => Save());
            tools.Items.Add("Delete", null, (s, e) => OnDelete());
            // Up and Down pass _current, and Raise drops them when no script is loaded.
            tools.Items.Add("Up", null, (s, e) => Raise(ScriptItemUp, _current));
            tools.Items.Add("Down", null, (s, e) => Raise(ScriptItemDown, _current));

            _lstScripts.Dock = DockStyle.Left;
            _lstScripts.Width = 200;
            _lstScripts.SelectedIndexChanged += (s, e) => ShowSelected();
            _lstScripts.ItemCheck += _lstScripts_ItemCheck;

            _txtScript.Dock = DockStyle.Fill;
            _txtScript.Enabled = false;
            _txtScript.Save += (s, e) => Save();

            _txtError.Dock = DockStyle.Bottom;
            _txtError.Multiline = true;
            _txtError.ReadOnly = true;
            _txtError.Height = 60;
            _txtError.ForeColor = Color.Red;

            // Docked last-added first: tool strip on top, errors at the bottom, list left, editor fills.
            Controls.Add(_txtScript);
            Controls.Add(_lstScripts);
            Controls.Add(_txtError);
            Controls.Add(tools);

            // Setting Items fills the list; when scripts are present, selecting index 0 then loads
            // the first one through SelectedIndexChanged.
            Items = items;
            if (_items.Count > 0)
                _lstScripts.SelectedIndex = 0;
        }

        public List<ScriptItem> Items
        {
            set
            {
                _items = value;
                UpdateScriptList();
            }
        }

        /// <summary>
        /// Shown below the script's own (compile) error.
        /// </summary>
        public string RuntimeError
        {
            set
            {
                _runtimeError = value ?? string.Empty;
                UpdateErrorText();
            }
        }

        /// <summary>
        /// Shows the list again (order and enabled state), keeping the selection.
        /// </summary>
        public void UpdateScriptList()
        {
            var selected = _current;
            _updating = true;
            _lstScripts.Items.Clear();
            foreach (var item in _items)
                _lstScripts.Items.Add(item, item.Enabled);
            // IndexOf gives -1 when nothing was loaded or the loaded script is gone from the list,
            // which clears the selection; ShowSelected then finds a null item and empties and
            // disables the editor.
            _lstScripts.SelectedIndex = _items.IndexOf(selected);
            _updating = false;
            ShowSelected();
        }

        /// <summary>
        /// Loads the selected script into the editor when the selection changed to another script.
        /// </summary>
        void ShowSelected()
        {
            if (_updating)
                return;
            var item = _lstScripts.SelectedItem as ScriptItem;
            // The text reloads only when the script changes, so a list rebuild that keeps the same
            // selection leaves unsaved edits in the editor.
            if (item != _current)
            {
                _current = item;
                _txtScript.Text = item != null ? item.Source : string.Empty;
                _txtScript.Enabled = item != null;
            }
            UpdateErrorText();
        }

        void UpdateErrorText()
        {
            // The compile error comes first on its own line, then the runtime error; e.g. Error
            // "x" and runtime error "y" give "x", a newline, then "y".
            string text = _current != null && !string.IsNullOrEmpty(_current.Error) ? _current.Error + Environment.NewLine : string.Empty;
            text += _runtimeError;
            if (_txtError.Text != text)
                _txtError.Text = text;
        }

        void _lstScripts_ItemCheck(object sender, ItemCheckEventArgs e)
        {
            if (_updating)
                return;
            // ItemCheck fires before the check state changes, so the item is updated here and the
            // handler runs with the new Enabled value.
            var item = (ScriptItem)_lstScripts.Items[e.Index];
            item.Enabled = e.NewValue == CheckState.Checked;
            Raise(ScriptFilesChanged, item);
            // A script that fails to start comes back disabled.
            e.NewValue = item.Enabled ? CheckState.Checked : CheckState.Unchecked;
            UpdateErrorText();
        }

        /// <summary>
        /// Asks for the new script's name; the plugin adds ".lua" and makes the name unique.
        /// </summary>
        void OnNew()
        {
            string name;
            using (var dlg = new Form { Text = "New Script", FormBorderStyle = FormBorderStyle.FixedDialog, ClientSize = new Size(280, 70), StartPosition = FormStartPosition.CenterParent, MinimizeBox = false, MaximizeBox = false })
            {
                var txt = new TextBox { Location = new Point(10, 10), Width = 260 };
                var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(110, 38) };
                var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(195, 38) };
                dlg.Controls.AddRange(new Control[] { txt, ok, cancel });
                dlg.AcceptButton = ok;
                dlg.CancelButton = cancel;
                // Cancel, or a name that is empty after trimming, ends without raising anything.
                if (dlg.ShowDialog(this) != DialogResult.OK || txt.Text.Trim().Length == 0)
                    return;
                name = txt.Text.Trim();
            }
            // Counting before and after the event shows whether the handler added a script; the
            // new script is taken to be the last entry and selected, which loads it into the
            // editor.
            int count = _items.Count;
            if (NewScriptItem != null)
                NewScriptItem(this, new NewScriptItemEventArgs(name));
            if (_items.Count > count)
                _lstScripts.SelectedIndex = _items.Count - 1;
        }

        void Save()
        {
            if (_current == null)
                return;
            // Only the editor text is written to the item. Both events follow, then the list is
            // rebuilt so that any enabled states and errors the handlers changed show up.
            _current.Source = _txtScript.Text;
            Raise(ScriptFileSaved, _current);
            Raise(ScriptFilesChanged, _current);
            UpdateScriptList();
        }

        void OnDelete()
        {
            // Asks only when a script is loaded; removing it from the list is left to the
            // ScriptItemDelete handler.
            if (_current != null && MessageBox.Show(this, "Delete " + _current.FileName + "?", Text, MessageBoxButtons.YesNo) == DialogResult.Yes)
                Raise(ScriptItemDelete, _current);
        }

        void Raise(EventHandler<ScriptItemEventArgs> handler, ScriptItem item)
        {
            // With no subscriber or a null item, the action does nothing.
            if (handler != null && item != null)
                handler(this, new ScriptItemEventArgs(item));
        }
    }
}
