/*
 * Hooks a drawing and Lua scripting layer into the host's live view. The constructor stores the
 * context statically in UnsafeContext for the script modules and builds the ribbon buttons. OnLoad
 * subscribes to live-view and device events and loads scripts from the PluginPath folder, and
 * OnClose saves them back. Mouse and key handlers only record state, in volatile fields and in
 * BaseScriptModule's shared statics. The overlay render callback then turns that state into
 * selecting and dragging DrawingManager objects, before rendering drawings and scripts under
 * _overlayRenderLock. Around a video-format change, object positions are stored as relative values
 * and restored afterwards, with overlay work paused in between through _isReady.
 */
using System;
using System.Drawing;
using System.IO;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.Collections.Generic;
using PluginInterface;
using Util;
using Rendering;
using System.Linq;
using Font = System.Drawing.Font;

namespace PluginDrawing
{
    /// <summary>
    /// The factory is tagged as a user-interface plugin and passes the name "Drawing" to its base.
    /// </summary>
    [PluginExport(PluginType.UserInterface)]
    public class PluginDrawingFactory : PluginFactory<PluginDrawing>
    {
        public PluginDrawingFactory() : base("Drawing")
        {
        }
    }

    public class PluginDrawing : Plugin
    {
        /// <summary>
        /// Ribbon tab and group captions. Tab is overwritten with the localized name in
        /// InitializeComponent, and only GroupEdit is used for the buttons added there.
        /// </summary>
        private static class MENU
        {
            public static string Tab = "Drawing";
            public static string GroupConfig = "Configuration";
            public static string GroupTools = "Tools";
            public static string GroupView = "View";
            public static string GroupEdit = "Edit";
        }

        static string CONFIG_PATH = string.Empty;
        /// <summary>
        /// Computed on first read as ProgramPath\Drawing, with the folder created if missing. The
        /// empty string means "not computed yet", so the path stays fixed after the first read even
        /// if UnsafeContext later changes.
        /// </summary>
        public static string PluginPath
        {
            get
            {
                if (CONFIG_PATH == string.Empty)
                {
                    CONFIG_PATH = Path.Combine(UnsafeContext.ProgramPath, "Drawing");

                    if (!Directory.Exists(CONFIG_PATH))
                        Directory.CreateDirectory(CONFIG_PATH);
                }
                return CONFIG_PATH;
            }
        }
        /// <summary>
        /// A static copy of the most recent context, read by code that holds no plugin instance,
        /// such as LiveViewScriptModule. Each constructor or UpdateContext call replaces it.
        /// </summary>
        public static IPluginContext UnsafeContext { get; private set; }
        /// <summary>
        /// Serializes the two render paths, RenderOverlay and the live-view overlay callback, so
        /// DrawingManager and LuaScriptManager are not rendered by both at once.
        /// </summary>
        private object _overlayRenderLock = new object();
        /// <summary>
        /// Latest mouse position, written by the move handler and read by the overlay callback. The
        /// fields are volatile so the callback reads recent writes.
        /// </summary>
        private volatile int mouseX, mouseY;
        /// <summary>
        /// False between the start and the end of a video-format change, and the overlay callback
        /// returns at once while it is false.
        /// </summary>
        private volatile bool _isReady = true;

        /// <summary>
        /// mouseWasDown starts true, so a button already down at the first render counts as held
        /// rather than as a new press. mouseDown is set only by left presses but cleared by any
        /// button release.
        /// </summary>
        private volatile bool mouseWasDown = true, mouseDown;
        /// <summary>
        /// Position seen at the previous render; its difference from mouseX and mouseY is the drag
        /// step.
        /// </summary>
        private volatile int mouseLastX, mouseLastY;
        private ScriptEditor _editor;
        /// <summary>
        /// Current video-format size, used to keep dragged objects inside the image.
        /// </summary>
        private volatile int _deviceWidth, _deviceHeight;
        private PropertiesDialog _propertiesDialog;


        /// <summary>
        /// UnsafeContext is set before the ribbon is built, so modules reading it see this context
        /// from the start.
        /// </summary>
        public PluginDrawing(IPluginContext ctx) : base(ctx)
        {
            UnsafeContext = ctx;
            InitializeComponent();
        }

        public override void UpdateContext(IPluginContext context)
        {
            base.UpdateContext(context);
            UnsafeContext = context;
        }

        /// <summary>
        /// Fills names first, then sets each check state by index. This relies on AddRange keeping
        /// the order of LuaScriptManager.Items.
        /// </summary>
        void UpdateRibbonScriptItemsList()
        {
            _cboScripts.Items.Clear();
            _cboScripts.Items.AddRange((from i in LuaScriptManager.Items
                                        select i.ToString()).ToArray());

            for (int i = 0; i < LuaScriptManager.Items.Count; i++)
            {
                _cboScripts.SetItemChecked(i, LuaScriptManager.Items[i].Enabled);
            }
        }

        public override void OnLoad()
        {
            // Mouse input comes from the plugin's own LiveViewMouse events, and keys come through
            // Context. The handlers only record state, which the overlay callback consumes.
            Context.LiveViewRenderOverlay += Context_LiveViewRenderOverlay;
            Context.DeviceChange += Context_DeviceChange;
            Context.DeviceChanged += Context_DeviceChanged;
            LiveViewMouseDown += Context_LiveViewMouseDown;
            LiveViewMouseUp += Context_LiveViewMouseUp;
            LiveViewMouseMove += Context_LiveViewMouseMove;
            Context.LiveViewKeyDown += Context_LiveViewKeyDown;
            Context.LiveViewKeyUp += Context_LiveViewKeyUp;

            // A loading failure is logged and does not stop the plugin. In that case the ribbon
            // script list is not filled.
            try
            {
                LuaScriptManager.LoadScripts(PluginPath);
                UpdateRibbonScriptItemsList();
            }
            catch (Exception e)
            {
                Log.WriteException(e);
            }
        }

        /// <summary>
        /// Clears the released key in the shared key table that scripts read.
        /// </summary>
        private void Context_LiveViewKeyUp(object sender, KeyEventArgs e)
        {
            try
            {
                // KeyCode excludes modifier bits, so a key released while a modifier is held is
                // still cleared; other exceptions are swallowed.
                BaseScriptModule._KeyStates[(int)e.KeyCode] = false;
            }
            catch { }
        }

        /// <summary>
        /// Records the key by KeyData, which includes modifier bits. For example, Shift+A gives
        /// 0x10041, which is past the table length, so the bound check skips it. The key-up handler
        /// indexes by KeyCode instead.
        /// </summary>
        private void Context_LiveViewKeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                int keyValue = (int)e.KeyData;
                if (keyValue < BaseScriptModule._KeyStates.Length)
                    BaseScriptModule._KeyStates[keyValue] = true;
            }
            catch { }

            // Delete or Backspace removes the selected drawing object, whether or not the key was
            // recorded above.
            if (e.KeyCode == Keys.Delete || e.KeyCode == Keys.Back)
            {
                if (DrawingManager.SelectedObject != null)
                {
                    DrawingManager.DeleteObject(DrawingManager.SelectedObject);
                }
            }
        }

        /// <summary>
        /// Second half of the format-change pair. Objects are placed back from their stored
        /// relative positions, the clamp size is refreshed, and overlay work resumes.
        /// </summary>
        private void Device_PropertyChanged(object sender, ImageSource.PropertyUpdateEventArgs e)
        {
            if (e.PropertyID == ImageSource.PropertyID.VideoFormat)
            {
                DrawingManager.OnRestoreFromRelativeLocation();
                _deviceWidth = Context.Device.VideoFormatCurrrent.Width;
                _deviceHeight = Context.Device.VideoFormatCurrrent.Height;
                _isReady = true;
            }
        }

        /// <summary>
        /// Before the video format changes, positions are stored as relative values and the overlay
        /// callback is paused, so no drag or render uses the old size in between.
        /// </summary>
        private void Device_PropertyChange(object sender, ImageSource.PropertyUpdateEventArgs e)
        {
            if (e.PropertyID == ImageSource.PropertyID.VideoFormat)
            {
                DrawingManager.OnStoreRelavicePositions();
                _isReady = false;
            }
        }

        /// <summary>
        /// Positions are stored while the old device is still valid; Context_DeviceChanged restores
        /// them for the new device.
        /// </summary>
        private void Context_DeviceChange(object sender, EventArgs e)
        {
            if (Context.Device != null && Context.Device.DeviceValid)
            {
                DrawingManager.OnStoreRelavicePositions();
            }
        }

        /// <summary>
        /// Resets the shared key table to 256 cleared entries. It then finds the script whose file
        /// name equals the clicked item's text and applies the item's checked state to it; a click
        /// with no matching script changes nothing else.
        /// </summary>
        void _cboScripts_ItemClick(object sender, EventArgs e)
        {
            BaseScriptModule._KeyStates = new bool[256];
            IMenuListItem item = (IMenuListItem)sender;
            ScriptItem si = (from i in LuaScriptManager.Items
                             where i.FileName == item.ToString()
                             select i).FirstOrDefault();

            if (si != null)
            {
                si.Enabled = item.Checked;
                LuaScriptManager.Update(si);

                // The editor's list is refreshed only while its window still exists.
                if (_editor != null && _editor.Created)
                    _editor.UpdateScriptList();
            }
        }

        /// <summary>
        /// Scripts are saved to PluginPath before LuaScriptManager shuts down, and a failure in
        /// either step is logged.
        /// </summary>
        public override void OnClose()
        {
            try
            {
                LuaScriptManager.SaveScripts(PluginPath);
                LuaScriptManager.OnClose();
            }
            catch (Exception e)
            {
                Log.WriteException(e);
            }
        }

        public override void SetLanguage(string lang)
        {
            // Points the localization manager at this assembly's resources and refreshes the
            // fields registered under the type name.
            LocalizationManager.Resource = Localization.ResourceManager;
            LocalizationManager.UpdateFields(this.GetType().Name, this);
        }

        public override bool HasOverlay { get { return true; } }

        /// <summary>
        /// Draws drawings first and scripts second onto the given bitmap, under the same lock as
        /// the live-view callback. The renderer is disposed after use.
        /// </summary>
        public override void RenderOverlay(Bitmap image)
        {
            lock (_overlayRenderLock)
            {
                using (var r = PluginInterface.GDIRenderer.FromImage(image))
                {
                    DrawingManager.Render(r);
                    LuaScriptManager.Render(r, Context);
                }
            }
        }


        /// <summary>
        /// Creates the editor on first use, and again whenever the previous window has been
        /// destroyed, wiring its events each time. The handlers that change the list refresh the
        /// ribbon list in finally, so the ribbon matches LuaScriptManager even when an operation
        /// throws.
        /// </summary>
        ScriptEditor ScriptEditor
        {
            get
            {
                if (_editor == null || !_editor.Created)
                {
                    _editor = new ScriptEditor(Context, LuaScriptManager.Items);
                    // The editor starts hidden; _cmdShowEditor_Click shows it.
                    _editor.Visible = false;
                    _editor.ScriptFilesChanged += (s, e) =>
                    {
                        try
                        {
                            LuaScriptManager.Update(e.Item);
                            UpdateRibbonScriptItemsList();
                        }
                        finally
                        {
                            UpdateRibbonScriptItemsList();
                        }

                    };
                    _editor.ScriptFileSaved += (s, e) =>
                    {
                        try
                        {
                            // Saved source goes straight to PluginPath under the item's file name.
                            // Errors are shown in a message box instead of being rethrown.
                            File.WriteAllText(Path.Combine(PluginPath, e.Item.FileName), e.Item.Source);
                        }
                        catch (Exception ex)
                        {
                            System.Windows.Forms.MessageBox.Show(ex.ToString());
                        }

                    };
                    _editor.ScriptItemDelete += (s, e) =>
                    {
                        try
                        {
                            LuaScriptManager.Remove(e.Item);
                            // After a removal or reorder, the editor is handed the manager's list
                            // again so both show the same order.
                            _editor.Items = LuaScriptManager.Items;
                        }
                        finally
                        {
                            UpdateRibbonScriptItemsList();
                        }

                    };
                    _editor.ScriptItemUp += (s, e) =>
                    {
                        try
                        {
                            LuaScriptManager.MoveUp(e.Item);
                            _editor.Items = LuaScriptManager.Items;

                        }
                        finally
                        {
                            UpdateRibbonScriptItemsList();
                        }

                    };
                    _editor.ScriptItemDown += (s, e) =>
                    {
                        try
                        {
                            LuaScriptManager.MoveDown(e.Item);
                            _editor.Items = LuaScriptManager.Items;
                        }
                        finally
                        {
                            UpdateRibbonScriptItemsList();
                        }

                    };
                    _editor.NewScriptItem += (s, e) =>
                    {
                        try
                        {
                            // A name without an extension gets ".lua", so "spin" becomes
                            // "spin.lua". Serialization.UpdateFilename then gives the final path,
                            // and the script is registered under that path's file name.
                            string filename = e.Filename;

                            if (!Path.HasExtension(filename))
                                filename += ".lua";

                            string filepath = Serialization.UpdateFilename(Path.Combine(PluginPath, filename));
                            LuaScriptManager.CreateScript(Path.GetFileName(filepath));
                            // CreateText followed by Close leaves an empty file on disk for the
                            // new script.
                            File.CreateText(filepath).Close();

                            _editor.Items = LuaScriptManager.Items;

                        }
                        catch (IOException ioe)
                        {
                            System.Windows.Forms.MessageBox.Show(ioe.ToString());
                        }
                        catch (Exception ex)
                        {
                            System.Windows.Forms.MessageBox.Show(ex.ToString());
                        }
                        finally
                        {
                            UpdateRibbonScriptItemsList();
                        }
                    };

                }

                return _editor;
            }
        }

        /// <summary>
        /// Subscribes to the new device's frame and property events and records its video size. It
        /// then re-runs Update on every script and restores the positions stored in
        /// Context_DeviceChange.
        /// </summary>
        private void Context_DeviceChanged(object sender, EventArgs e)
        {
            if (Context.Device != null && Context.Device.DeviceValid)
            {
                Context.Device.ImageReady += Device_ImageReady;
                Context.Device.PropertyBeforeChange += Device_PropertyChange;
                Context.Device.PropertyChanged += Device_PropertyChanged;
                _deviceWidth = Context.Device.VideoFormatCurrrent.Width;
                _deviceHeight = Context.Device.VideoFormatCurrrent.Height;
                foreach (var item in LuaScriptManager.Items)
                {
                    LuaScriptManager.Update(item);
                }
                DrawingManager.OnRestoreFromRelativeLocation();
            }
        }

        /// <summary>
        /// Each frame's image descriptor is passed on to the scripts.
        /// </summary>
        private void Device_ImageReady(object sender, ImageSource.ImageReadyEventArgs e)
        {
            LuaScriptManager.ImageReady(e.ImageDescriptor);
        }

        /// <summary>
        /// Copies the position into BaseScriptModule's shared statics, so script functions read the
        /// same coordinates as the drag logic.
        /// </summary>
        private void Context_LiveViewMouseMove(object sender, MouseEventArgs e)
        {
            mouseX = e.X;
            mouseY = e.Y;
            BaseScriptModule._MouseX = mouseX;
            BaseScriptModule._MouseY = mouseY;
        }

        private void Context_LiveViewMouseUp(object sender, MouseEventArgs e)
        {
            // Capture is released only if this plugin holds it, as a left press on an object sets
            // it.
            if (Context.CapturedPlugin == this)
                Context.SetCapture(null);

            mouseDown = false;
            // Middle uses bit 4, the bit MouseDown(3) tests.
            if (e.Button == MouseButtons.Left) BaseScriptModule._MouseDown &= ~(1);
            else if (e.Button == MouseButtons.Right) BaseScriptModule._MouseDown &= ~(2);
            else if (e.Button == MouseButtons.Middle) BaseScriptModule._MouseDown &= ~(4);
        }

        /// <summary>
        /// A left press over an object takes mouse capture for this plugin; the selection itself
        /// happens later, in the render callback. Each button sets its bit in the shared mask, so
        /// holding left and right gives 3.
        /// </summary>
        private void Context_LiveViewMouseDown(object sender, MouseEventArgs e)
        {
            if (MouseButtons.Left == e.Button)
            {
                var p = DrawingManager.Pick(new System.Drawing.Point(e.X, e.Y));
                if (p != null)
                {
                    Context.SetCapture(this);
                }
                mouseDown = true;
            }

            if (e.Button == MouseButtons.Left) BaseScriptModule._MouseDown |= (1);
            else if (e.Button == MouseButtons.Right) BaseScriptModule._MouseDown |= (2);
            else if (e.Button == MouseButtons.Middle) BaseScriptModule._MouseDown |= (4);
        }

        /// <summary>
        /// Handles mouse work at render time. A press first seen since the last render selects the
        /// object under the cursor, and while the button stays down any cursor movement drags the
        /// selected, unlocked object. Drawings and scripts are rendered afterwards.
        /// </summary>
        private void Context_LiveViewRenderOverlay(object sender, RenderOverlayEventArgs e)
        {
            if (!_isReady) return;
            // True when the cursor moved since the previous render, whatever the button state.
            var mousePressed = (mouseLastX != mouseX || mouseLastY != mouseY);
            if (mouseDown)
            {
                // Pick may return null, in which case the click clears the selection.
                if (!mouseWasDown)
                {
                    // find selected 
                    DrawingManager.SelectedObject = DrawingManager.Pick(new Point(mouseX, mouseY));
                    if (_propertiesDialog != null && _propertiesDialog.Created)
                        _propertiesDialog.SelectedObject = DrawingManager.SelectedObject;
                }
                else
                {
                    if (mousePressed && DrawingManager.SelectedObject != null)
                    {
                        if (!DrawingManager.SelectedObject.LockLocation)
                        {
                            var so = DrawingManager.SelectedObject;
                            // Both cursor points are converted to data coordinates, so the step is
                            // in the same units as Location.
                            var locTo = Context.DataPointFromWindowPoint(new System.Drawing.PointF(mouseX, mouseY));
                            var locFrom = Context.DataPointFromWindowPoint(new System.Drawing.PointF(mouseLastX, mouseLastY));
                            // The location is clamped to between 0 and the device size minus the
                            // scaled object size. With width 1024, object width 100 and scaling 2,
                            // x stays between 0 and 824. For an object wider than the image, the
                            // upper bound goes negative and Max yields 0.
                            float x = Math.Max(0, Math.Min(so.Location.X + (locTo.X - locFrom.X), _deviceWidth - so.Size.Width * so.Scaling.Width));
                            float y = Math.Max(0, Math.Min(so.Location.Y + (locTo.Y - locFrom.Y), _deviceHeight - so.Size.Height * so.Scaling.Height));
                            DrawingManager.SelectedObject.Location = new System.Drawing.PointF(x, y);
                            if (_propertiesDialog != null && _propertiesDialog.Created)
                                _propertiesDialog.SelectedObject = DrawingManager.SelectedObject;
                        }
                    }
                }
            }

            // The current position and button state become the reference for the next render.
            mouseLastX = mouseX;
            mouseLastY = mouseY;
            mouseWasDown = mouseDown;
            var dpi = Context.GetExternalValue("PluginMeasurement.CurrentDPI") as float?;

            lock (_overlayRenderLock)
            {
                DrawingManager.Render(e.Renderer);
                LuaScriptManager.Render(e.Renderer, Context);
            }


            // The error text is read here and set on the editor through BeginInvoke, so the
            // assignment runs on the editor's UI thread.
            string sre = LuaScriptManager.RuntimeError;
            if (_editor != null && _editor.Created)
                _editor.BeginInvoke(new MethodInvoker(() => _editor.RuntimeError = sre));
        }



        #region Menu Handling
        //---------------------Menu Handling---------------------//
        IMenuListButton _cboScripts;
        /// <summary>
        /// Ribbon controls created in InitializeComponent and kept for the list refresh and the
        /// click handlers.
        /// </summary>
        IMenuButton _cmdEditScrits;

        /// <summary>
        /// Shows the editor centered on the main form if it is hidden, then focuses it.
        /// </summary>
        private void _cmdShowEditor_Click(object sender, EventArgs e)
        {
            if (!this.ScriptEditor.Visible)
            {
                this.ScriptEditor.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
                this.ScriptEditor.Show(Context.MainForm);
            }

            this.ScriptEditor.Focus();
        }

        /// <summary>
        /// Creates the dialog once per window lifetime. Each change event writes into
        /// DrawingManager.SelectedObject as it is at event time, so a selection must exist when the
        /// dialog raises a change.
        /// </summary>
        private void _cmdProperties_Click(object sender, EventArgs e)
        {
            if (_propertiesDialog == null || !_propertiesDialog.Created)
            {
                _propertiesDialog = new PropertiesDialog();
                _propertiesDialog.PositionChanged += new EventHandler((s, args) =>
                {
                    DrawingManager.SelectedObject.Location = _propertiesDialog.ImageLocation;
                });
                _propertiesDialog.ScalingChanged += new EventHandler((s, args) =>
                {
                    DrawingManager.SelectedObject.Size = _propertiesDialog.ImageScaling;
                });

                _propertiesDialog.ColorChanged += new EventHandler((s, args) =>
                {
                    DrawingManager.SelectedObject.Color = _propertiesDialog.ImageColor;
                });

                _propertiesDialog.AlphaChnaged += new EventHandler((s, args) =>
                {
                    DrawingManager.SelectedObject.Alpha = _propertiesDialog.ImageAlpha;
                });
                _propertiesDialog.FilterChanged += new EventHandler((s, args) =>
                {
                    DrawingManager.SelectedObject.Filter = _propertiesDialog.ImageFilter;
                });

                _propertiesDialog.LockPositionChanged += new EventHandler((s, args) =>
                {
                    DrawingManager.SelectedObject.LockLocation = _propertiesDialog.LockPosition;
                });
                _propertiesDialog.AutoReloadChanged += new EventHandler((s, args) =>
                {
                    DrawingManager.SelectedObject.AutoReload = _propertiesDialog.AutoReload;
                });

                _propertiesDialog.Show(Context.MainForm);
                _propertiesDialog.SelectedObject = DrawingManager.SelectedObject;
            }

            _propertiesDialog.Focus();
        }

        /// <summary>
        /// Lets the user pick image files and creates a drawing object from FileName, the first
        /// selected file, only if it exists.
        /// </summary>
        private void _cmdPaste_Click(object sender, EventArgs e)
        {
            using (OpenFileDialog dlg = new OpenFileDialog())
            {
                dlg.Multiselect = true;
                dlg.DefaultExt = "jpg";      // Default file extension.
                dlg.Filter = ImageFormatsFilter;
                dlg.FilterIndex = 0;
                dlg.AddExtension = true;    // add extension to the filename
                dlg.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                dlg.RestoreDirectory = true;
                dlg.Title = "Import Image";
                if (dlg.ShowDialog() == DialogResult.OK)
                {
                    if (File.Exists(dlg.FileName))
                        DrawingManager.CreateImageDrawingObj(dlg.FileName);
                }
            }
        }
        #endregion


        #region Bitmap
        /// <summary>
        /// Builds a file-dialog filter with one "Name (exts)|exts" pair for each installed GDI+
        /// encoder, plus a final "All Documents" pair joining every extension. Dropping the first
        /// eight characters of CodecName and renaming "Codec" to "Files" turns "Built-in PNG Codec"
        /// into "PNG Files".
        /// </summary>
        private String ImageFormatsFilter
        {
            get
            {
                string filter = string.Empty;
                ImageCodecInfo[] codecs = ImageCodecInfo.GetImageEncoders();
                string seperator = string.Empty;
                string allFilter = "";
                foreach (ImageCodecInfo codec in codecs)
                {
                    // strip the codec prefix such that PNG Codec will show as PNG Files.
                    string name = codec.CodecName.Substring(8).Replace("Codec", "Files").Trim();

                    // Bitmap Files (*.bmp;*.jpg) | *.bmp;*.jpg
                    filter = string.Format("{0}{1}{2} ({3})|{3}", filter, seperator, name, codec.FilenameExtension);
                    // Each codec's extension list is appended with a semicolon, so the combined
                    // list ends in one.
                    allFilter += codec.FilenameExtension + ";";
                    seperator = "|";
                }
                filter = string.Format("{0}{1}{2} ({3})|{3}", filter, seperator, "All Documents", allFilter);
                return filter;
            }
        } 
        #endregion

        #region initial Ribbon-TabPage and Buttons
        /// <summary>
        /// Sets the tab caption from localization and adds four Edit-group items: the script editor
        /// button, the multi-select checked script list, and the Import Image and Image Properties
        /// buttons. Button images come from resources embedded in this assembly.
        /// </summary>
        public void InitializeComponent()
        {
            MENU.Tab = Localization.PluginDrawing__tab;

            _cmdEditScrits = Context.AddMenuButton(MENU.Tab, MENU.GroupEdit, "Edit Scripts");
            _cmdEditScrits.ButtonImagePosition = ImagePosition.Top;
            _cmdEditScrits.Image = new Bitmap(this.GetType(), "images.lua.png");
            _cmdEditScrits.Click += new EventHandler(_cmdShowEditor_Click);

            _cboScripts = Context.AddMenuButtonList(MENU.Tab, MENU.GroupEdit, "Scripts");
            _cboScripts.Image = new Bitmap(this.GetType(), "images.enabled_scripts.png");
            _cboScripts.ItemClick += new EventHandler(_cboScripts_ItemClick);
            _cboScripts.AutoCheckOnClick = true;
            _cboScripts.MultiSelectEnabled = true;
            Context.AddMenuButton(MENU.Tab, MENU.GroupEdit, "Import Image").Click += _cmdPaste_Click;
            Context.AddMenuButton(MENU.Tab, MENU.GroupEdit, "Image Properties").Click += _cmdProperties_Click;

        } 
        #endregion
    }


    /// <summary>
    /// Describes one script file. Only FileName and Enabled are serialized to XML; Source and the
    /// runtime Error are ignored. ToString returns FileName, which the ribbon list shows and
    /// _cboScripts_ItemClick matches against.
    /// </summary>
    public class ScriptItem
    {
        public string FileName { get; set; }
        [XmlIgnore()]
        public string Source { get; set; }
        public bool Enabled { get; set; }
        [XmlIgnore()]
        public string Error { get; set; }

        public override string ToString()
        {
            return FileName;
        }
    }
}
