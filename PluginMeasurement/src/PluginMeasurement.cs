/*
 * Adds measurement tools to a live camera view. It builds the ribbon controls and turns live view
 * mouse and keyboard events into measurement objects held by Measurement. Each render it draws
 * tool previews, edge-snap markers and a scale bar into the overlay. OnLoad wires the events, and
 * device events enable the ribbon and store or restore object positions around a change of frame
 * geometry. Mouse down, move and up handle selection, dragging and the rubber band, while clicks
 * collect points in _dropPoints until the active tool builds an object. The volatile flags written
 * by the input handlers are read by the render callback. _snapToEdgeLock guards the cached frame
 * and the snap results shared between mouse moves and rendering.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using System.Drawing;
using System.Windows.Forms;
using PluginInterface;
using BRARERIX.Image;
using GraphicsGui;
using Rendering;
using ImageSource;
using Util;
using System.IO;
using static PluginMeasurement.Configuration;
using System.Text;
using UnitsNet;
using UnitsNet.Units;

namespace PluginMeasurement
{
    public class PluginMeasurement : Plugin, IViewTransform, IMeasurementController
    {
        /// <summary>
        /// Measured-values window. It is created by CreateDataViewDialog and replaced there once
        /// disposed, and it stays null until first shown.
        /// </summary>
        private DataView _dataView;
        
        /// <summary>
        /// Mirrors the Ctrl key from every live view key event. It extends the selection and also
        /// serves as the modifier for Ctrl+Z and Ctrl+Y.
        /// </summary>
        private volatile bool _multiSelectEnabled;

        /// <summary>
        /// Set when a valid device is reported and cleared on DeviceLost. LiveView_TransformChanged
        /// ignores every transform change while it is false.
        /// </summary>
        private volatile bool _deviceInitializated = false;
        /// <summary>
        /// Points of the object under construction, in data coordinates and rounded to whole
        /// pixels. A tool change or a finished object clears them.
        /// </summary>
        private List<Point> _dropPoints = new List<Point>();
        /// <summary>
        /// Backing field of SelectedToolType. Write it through that property so the tool buttons,
        /// the drop points and the change event stay in step.
        /// </summary>
        private volatile ToolType _selectedToolType = ToolType.Select;
        /// <summary>
        /// Last mouse position in window coordinates. The snap search, drag deltas and the drawing
        /// previews all read it.
        /// </summary>
        private Point _mousePosition = Point.Empty;

        /// <summary>
        /// True when the last mouse position lies inside the image rectangle. Clicks are ignored
        /// and non-select tools show the No cursor while it is false.
        /// </summary>
        private volatile bool _mousePositionValid = true;

        /// <summary>
        /// Last rotation and flip state seen from the live view. LiveView_TransformChanged compares
        /// against these values so only the difference is applied to the objects.
        /// </summary>
        private volatile int _viewAngle;
        private volatile bool _hFlip;
        private volatile bool _vFlip;

        /// <summary>
        /// Text of the scale bar. DrawScaling sets its position, size, text and visibility on every
        /// render.
        /// </summary>
        private MyLabel _scalingLabel;
        /// <summary>
        /// Parent panel of the scale label and the calibration hint. It sits at the origin and is
        /// sized 5000 by 5000, so both children can be placed anywhere in the view.
        /// </summary>
        private MyPanel _infoPanel;
        /// <summary>
        /// Text annotation toggle, driven by the Text Annotations check box, OverlayVisible and
        /// AnnotationsVisible.
        /// </summary>
        private volatile bool _annotationsVisible = true;
        private volatile bool _showOverlay = true;
        /// <summary>
        /// Cleared by OnStoreRelavicePositions and set again by OnRestoreFromRelativeLocation.
        /// While it is false, LiveView_RenderOverlay draws nothing.
        /// </summary>
        private volatile bool _overlayEnabled = true;

        /// <summary>
        /// Hint shown during calibration. It is shown when calibration starts, hidden when the
        /// dialog closes and centred at the top of the view on each render while visible.
        /// </summary>
        private MyLabel _calibrationInfotext;
        /// <summary>
        /// Reference length from the last confirmed calibration, passed to the next
        /// CalibrationDialog. Before any calibration it is 100.
        /// </summary>
        private float _lastCalibLength = 100f;

        /// <summary>
        /// Set on the first MouseDown and cleared on MouseUp, so further MouseDown events during
        /// the same press are ignored.
        /// </summary>
        private bool _mouseIsDown = false;
        /// <summary>
        /// Press location in window coordinates. UpdateObject moves it to the current mouse
        /// position after each drag step.
        /// </summary>
        private Point _mouseDownPoint = Point.Empty;

        /// <summary>
        /// Set when a drag or edit changed objects. LiveView_MouseUp then saves one undo entry and
        /// clears the flag.
        /// </summary>
        private volatile bool _objectsUpdated = false;

        /// <summary>
        /// this fields are used to store the actual mouseover and mousedown objects
        /// since these object are thrown back to the main program when the overlay gets rendered
        /// </summary>
        private BaseMeasurementObject _mouseOverObj;

        /// <summary>
        /// Object under the press, picked with the second pickObject argument true. Null when the
        /// press hit empty space, which lets a drag become a rubber band. It is cleared on release.
        /// </summary>
        private BaseMeasurementObject _mouseDownObj;
        /// <summary>
        /// Object picked at the press with the second argument false. When it is not null,
        /// UpdateObject calls its Update with the mouse position instead of moving the whole
        /// selection.
        /// </summary>
        private BaseMeasurementObject _mousePickObj;
        /// <summary>
        /// Rubber band in window coordinates. Width and height are negative after a drag up or left
        /// until FixSelectionRectangle normalises them.
        /// </summary>
        private Rectangle SelectionRect = Rectangle.Empty;
        /// <summary>
        /// True while a rubber band exists. It makes MouseUp select by rectangle and the render
        /// callback draw the rectangle instead of tool previews.
        /// </summary>
        private volatile bool SelectionRectEnabled = false;

        /// <summary>
        /// Scale bar toggle, driven by the Scaling check box and ScalingVisible.
        /// </summary>
        private volatile bool _scalingVisible;
        /// <summary>
        /// True from ShowCalibrationDialog until the calibration dialog closes. Meanwhile deletion
        /// is blocked, dragging is limited to the calibration object and rendering switches to the
        /// calibration view.
        /// </summary>
        private volatile bool _calibrationIsRunning;

        /// <summary>
        /// Endpoints of the last confirmed calibration line as fractions of DataSize, so (0.1, 0.5)
        /// is 10% across and halfway down whatever the frame size.
        /// </summary>
        private PointF _calibPoint0;
        private PointF _calibPoint1;
        /// <summary>
        /// Becomes true after the first calibration confirmed with OK. From then on the stored
        /// fractions are used for the starting line.
        /// </summary>
        private bool _calibDefaultsInitalizated = false;
        /// <summary>
        /// Line adjusted during calibration. The dialog's close handler removes it from Measurement
        /// and sets it to null.
        /// </summary>
        private CalibObject _calibrationObject;
        /// <summary>
        /// Calibration dialog. A new one is created only when none exists or the old one is
        /// disposed.
        /// </summary>
        private CalibrationDialog _calibDialog;

        /// <summary>
        /// Serialises UpdateObject so two drag steps never move objects at the same time.
        /// </summary>
        private object _lockObjects = new object();
        /// <summary>
        /// Set by the data view's selection handler just before it changes the selection.
        /// Measurement_SelectedObjectsChanged reads it and always clears it.
        /// </summary>
        private bool skipByDataDialog = false;

        /// <summary>
        /// Mirrors the Shift key. While it is set, frames are cached and every mouse move runs the
        /// edge search.
        /// </summary>
        private volatile bool _snapToEdgeEnabled;
        /// <summary>
        /// 180 divided by pi as a float, used by getAngle.
        /// </summary>
        private const float RAD_TO_DEG = 57.29578f;
        /// <summary>
        /// 8-bit grey copy of the latest frame. CreateCopy reuses it through its ref parameter, and
        /// it stays null until a frame arrives while snapping is active.
        /// </summary>
        private ImageDescriptor _DestCache;
        /// <summary>
        /// Top-left corner of the last search window in data coordinates. Adding it to
        /// _snapToEdgePoint gives the snap point in data coordinates.
        /// </summary>
        private Point _snapToEdgeOffset;
        /// <summary>
        /// Snap point in search-window coordinates. Negative coordinates mean the last search found
        /// no line.
        /// </summary>
        private PointF _snapToEdgePoint;
        /// <summary>
        /// Lines found by the last search, in search-window coordinates.
        /// </summary>
        private List<Line> _snapToEdgeLines;
        /// <summary>
        /// Guards _DestCache, _snapToEdgeLines, _snapToEdgePoint and _snapToEdgeOffset between the
        /// frame callback, mouse moves and rendering.
        /// </summary>
        private object _snapToEdgeLock = new object();
        private ObjectPropertiesDialog _objPropertiesDlg;
        /// <summary>
        /// Set around code-driven selection changes of the configuration combo box so its handler
        /// does not select the configuration again.
        /// </summary>
        private bool skip_ConfigSelectedIndexChanged = false;
        /// <summary>
        /// Read by InitializeComponent to decide whether undo and redo buttons are created. It must
        /// be set before OnLoad, because later handlers use _cmdUndo and _cmdRedo whenever the flag
        /// is true.
        /// </summary>
        private volatile bool _InitUndoRedoButtons = true;
        /// <summary>
        /// Stored only. No code here reads it except its own property.
        /// </summary>
        private bool _CustomConfigurationTabEnabled = false;
        /// <summary>
        /// When true, InitializeComponent keeps the tab name from MeasurementTab instead of the
        /// localised default.
        /// </summary>
        private bool _CustomMeasureTabTabEnabled = false;
        /// <summary>
        /// Decides in InitializeComponent whether the Hardness tool button exists. The
        /// HardnessAvailable setter also forwards the value to
        /// Measurement.MicroscopyMeasureEnabled.
        /// </summary>
        private volatile bool _HardnessAvailable = true;
        /// <summary>
        /// Corner of the scale bar. BottomLeft puts it on the left, and every other value puts it
        /// on the right.
        /// </summary>
        private ContentAlignment _scalingAlignment = ContentAlignment.BottomLeft;
        /// <summary>
        /// Passed to ConfigurationDialog as its second argument.
        /// </summary>
        private bool _showMagnificationConfigControls = true;

        /// <summary>
        /// Ribbon controls created in InitializeComponent. _cmdUndo and _cmdRedo stay null when
        /// InitUndoRedoButtons was false at load time, and _cmdHardness stays null when hardness is
        /// unavailable.
        /// </summary>
        private IMenuButton _cmdUndo;
        private IMenuButton _cmdRedo;
        private IMenuButton _cmdSelect;
        private IMenuButton _cmdCalibration;
        private IMenuButton _cmdLine;
        private IMenuButton _cmdMultiline;
        private IMenuButton _cmdPolygon;
        private IMenuButton _cmdCircle;
        private IMenuButton _cmdAngle;
        private IMenuButton _cmdArrow;
        private IMenuButton _cmdAnnotation;
        private IMenuButton _cmdEraser;
        private IMenuButton _cmdHardness;
        
        private IMenuButton _cmdLoadObjects;
        private IMenuButton _cmdSaveObjects;
        private IMenuButton _cmdClearObjects;
        private IMenuButton _cmdConfigurations;
        private IMenuButton _cmdAppearance;
        private IMenuButton _cmdShowDialog;
        private IMenuButton _cmdExportCSV;
        private IMenuComboBox _cboConfigurations;
        private IMenuComboBox _cboZoom;
        private IMenuComboBox _cboMeasurementUnit;
        private IMenuCheckBox _chkScale;
        private IMenuCheckBox _chkOverlay;
        private IMenuCheckBox _chkText;
        /// <summary>
        /// Every button whose Tag holds a ToolType, the calibration button included.
        /// SelectedToolType and the click handlers use this list to keep exactly one of them
        /// checked.
        /// </summary>
        private List<IMenuButton> _toolButtons = new List<IMenuButton>();
        /// <summary>
        /// Ribbon containers that group the buttons. editContainer exists only when undo and redo
        /// buttons are created.
        /// </summary>
        private IMenuContainer toolsContainer, filerContainer,settingsContainer,viewContainer,editContainer,configContainer;
        /// <summary>
        /// Static, so the cached path is shared by every plugin instance in the process. An empty
        /// value means ConfigFileName has not run yet.
        /// </summary>
        private static string CONFIG_FILE = string.Empty;
        private static string APPEARANCE_FILE = string.Empty;

        /// <summary>
        /// Pairs a display name with a LengthUnit. ToString returns the name, which list controls
        /// display.
        /// </summary>
        public class UnitItem
        {
            public string Name { get; set; }
            public LengthUnit Unit { get; set; }
            public override string ToString()
            {
                return Name;
            }
        }

        /// <summary>
        /// Ribbon tab and group names, static and mutable. InitializeComponent replaces several
        /// with localised text, and the ConfigTab and MeasurementTab setters write them.
        /// </summary>
        private static class MENU
        {
            public static string TabConfig = "Configuration";
            public static string Tab = "Measurement";
            public static string TAB_HARDNESS = "Hardness Measurement";
            public static string GroupConfig = "ribbonBarMicroscopyConfig";
            public static string GroupSettings = "ribbonBarMicroscopySettings";
            public static string GroupTools = "Tools";
            public static string GroupView = "View";
            public static string GroupEdit = "Edit";
        }

        #region Constructor
        private void RestoreFromAppdata(string filename)
        {
            // When the file is missing in the common application data folder, it is moved there
            // once from the program folder if a copy exists there.
            string xmpPath = System.IO.Path.Combine(Context.CommonApplicationData, filename);
            if (System.IO.File.Exists(xmpPath) == false)
            {
                var xmpExport = System.IO.Path.Combine(Context.ProgramPath, filename);
                if (System.IO.File.Exists(xmpExport))
                {
                    // The file is moved, not copied, so later calls find it only in the common
                    // application data folder.
                    System.IO.File.Move(xmpExport, xmpPath);
                }
            }
        }
        public string ConfigFileName
        {
            get
            {
                // The file path is built once and kept in a static field; the first access also
                // performs the move from the program folder.
                if (string.IsNullOrEmpty(CONFIG_FILE))
                {
                    CONFIG_FILE = System.IO.Path.Combine(Context.CommonApplicationData, "measurement.xml");
                    RestoreFromAppdata("measurement.xml");
                }
                return CONFIG_FILE;
            }
        }
        public string AppearanceFilename
        {
            get
            {
                // Same lazy pattern as ConfigFileName, for the appearance file.
                if (string.IsNullOrEmpty(APPEARANCE_FILE))
                {
                    APPEARANCE_FILE = System.IO.Path.Combine(Context.CommonApplicationData, "measurement_annotations.xml");
                    RestoreFromAppdata("measurement_annotations.xml");
                }
                return APPEARANCE_FILE;
            }
        }
        [ExternalValue]
        public float CurrentDPI
        {
            get {
                // Returns pixels per inch: DotsPerUnit divided by the length of one unit in
                // inches. With 10 dots per millimetre and 1 mm = 0.03937 in, this gives about 254.
                // It returns 0 when no configuration is selected or it is not calibrated
                // (DotsPerUnit <= 0).
                if (Measurement.Config.SelectedConfiguration != null && Measurement.Config.SelectedConfiguration.DotsPerUnit > 0f)
                {
                    if (Measurement.Config.SelectedConfiguration.Unit != LengthUnit.Inch)
                    {
                        return Measurement.Config.SelectedConfiguration.DotsPerUnit / (float)UnitsNet.Length.From(1, Measurement.Config.SelectedConfiguration.Unit).As(LengthUnit.Inch);
                    }
                    else
                    {
                        return Measurement.Config.SelectedConfiguration.DotsPerUnit;
                    }
                }
                return 0.0f;
            }
        }
        [ExternalValue]
        public string CurrentUnit
        {
            get
            {
                // Reports "Inch" whenever CurrentDPI would report 0, so an uncalibrated state
                // reads as 0 dots per inch.
                if (Measurement.Config.SelectedConfiguration != null && Measurement.Config.SelectedConfiguration.DotsPerUnit > 0f)
                {
                    // ToFriendlyString turns the unit into its display text. That helper is not
                    // part of UnitsNet itself.
                    return Measurement.Config.SelectedConfiguration.Unit.ToFriendlyString();
                }
                return "Inch";
            }
        }
        /// <summary>
        /// Same guard as CurrentDPI but without unit conversion. It returns dots per configured
        /// unit, or 0 when uncalibrated.
        /// </summary>
        [ExternalValue]
        public float CurrentDotsPerUnit
        {
            get
            {
                if (Measurement.Config.SelectedConfiguration != null && Measurement.Config.SelectedConfiguration.DotsPerUnit > 0f)
                {
                    return Measurement.Config.SelectedConfiguration.DotsPerUnit;
                }
                return 0;
            }
        }

        public PluginMeasurement(IPluginContext ctx) : base(ctx)
        {
            // Configuration and appearance are loaded from the common application data files
            // before any event is wired. OnClose saves them back.
            Measurement.Init(this, 300);
            Measurement.LoadConfiguration(ConfigFileName);
            Measurement.LoadAppearanceSettings(AppearanceFilename);
            // Subscribed in the constructor, so these handlers also see changes made while the
            // configuration loads and before OnLoad creates the ribbon.
            Measurement.UndoRedoStackChanged += Measurement_UndoRedoStackChanged;
            Measurement.SelectedObjectsChanged += Measurement_SelectedObjectsChanged;
        }
        #endregion

        #region Controls

        /// <summary>
        /// Opens the properties dialog without blocking. A new dialog is made when none exists or
        /// the old one was closed (Created false), and in every case the dialog gets focus.
        /// </summary>
        private void _cmdObjProperties_Click(object sender, EventArgs e)
        {
            if (_objPropertiesDlg == null || _objPropertiesDlg.Created == false)
            {
                _objPropertiesDlg = new ObjectPropertiesDialog(Measurement.SelectedObjects);
                _objPropertiesDlg.Show(Context.MainForm);
            }
            _objPropertiesDlg.Focus();
        }

        /// <summary>
        /// Runs on every selection change and moves an open properties dialog to the new selection.
        /// Whatever the branch, skipByDataDialog is cleared at the end, so it suppresses exactly
        /// one data view update.
        /// </summary>
        private void Measurement_SelectedObjectsChanged(object sender, EventArgs e)
        {
            if (_objPropertiesDlg != null && _objPropertiesDlg.Created)
            {
                _objPropertiesDlg.SelectedObjects = Measurement.SelectedObjects;
                _objPropertiesDlg.Update();
            }
            // The data view is not refreshed when the change came from its own selection.
            if (skipByDataDialog == false && _dataView != null && _dataView.Visible)
            {
                _dataView.UpdateSelection();
            }
            skipByDataDialog = false;
        }

        #endregion
        #region overrides

        /// <summary>
        /// Order matters here. InitializeComponent creates the combo boxes that
        /// UpdateConfigurationComboBox and UpdateZoomComboBox fill, and InitializeOverlay creates
        /// the calibration hint that calibration shows.
        /// </summary>
        public override void OnLoad()
        {
            InitializeComponent();
            InitializeOverlay();
            Context.LiveViewRenderOverlay += LiveView_RenderOverlay;
            Context.LiveViewTransformChanged += LiveView_TransformChanged;
            // Two handlers share LiveViewKeyDown. This one deletes on Delete or Backspace, and
            // Context_LiveViewKeyDown tracks the modifiers and runs undo and redo.
            Context.LiveViewKeyDown += LiveView_KeyDown;
            Context.DeviceChanged += Context_DeviceChanged;
            Context.DeviceChange += Context_DeviceChange;
            Context.LiveViewKeyDown += Context_LiveViewKeyDown;
            Context.LiveViewKeyUp += Context_LiveViewKeyUp;
            // These mouse events belong to the Plugin base class rather than the context.
            LiveViewMouseMove += LiveView_MouseMove;
            LiveViewMouseDown += LiveView_MouseDown;
            LiveViewMouseUp += LiveView_MouseUp;
            LiveViewMouseClick += LiveView_MouseClick;

            // The starting rotation and flips are taken from the live view, so the first transform
            // change is compared against the real state rather than zero.
            _viewAngle = (int)Context.LiveViewAngle;
            _hFlip = Context.LiveViewHFlip;
            _vFlip = Context.LiveViewVFlip;

            UpdateConfigurationComboBox();
            UpdateZoomComboBox();

            // The ribbon stays disabled until Context_DeviceChanged reports a valid device.
            RibbonUiEnabled = false;
        }

        /// <summary>
        /// Called for every frame from Device_ImageReady. Frames that arrive without Shift held
        /// cost nothing.
        /// </summary>
        private void UpdateSnapToEdgeImage(ImageDescriptor img)
        {
            if (_snapToEdgeEnabled == false)
            {
                return;
            }
            lock (_snapToEdgeLock)
            {
                // Copies the frame into a reused 8-bit grey cache, and only while snapping (Shift
                // held) is active.
                ImageDescriptor.CreateCopy(ImageType.BW8, img, ref _DestCache, false);
            }
        }

        /// <summary>
        /// Called on every mouse move. It searches the cached frame around the mouse for lines and
        /// stores the intersection closest to the cursor for clicks and rendering.
        /// </summary>
        private unsafe void UpdateSnapToEdgeLocation()
        {
            if (_snapToEdgeEnabled == false)
            {
                return;
            }
            // _snapToEdgeLock guards the cached BW8 frame together with the snap results, which
            // the render callback reads under the same lock.
            lock (_snapToEdgeLock)
            {
                try
                {
                    if (_DestCache == null)
                    {
                        return;
                    }

                    using (var pinned = _DestCache.GetImageData(System.Drawing.Imaging.ImageLockMode.ReadOnly, false))
                    {
                        // The mouse is clamped to the live view area before conversion, so a
                        // cursor outside the control still gives a search centre on the view
                        // border.
                        PointF mi = DataPointFromWindowPoint(new Point(Math.Max(0, Math.Min(Context.LiveViewSize.Width, _mousePosition.X)), Math.Max(0, Math.Min(Context.LiveViewSize.Height, _mousePosition.Y))));

                        // Searches a window reaching 128 pixels on each side of the mouse, clipped
                        // to the frame. The snap circle drawn in LiveView_RenderOverlay uses the
                        // same 128 radius.
                        int searchwidth = 128;
                        int searchheight = 128;
                        // These full-window sizes are replaced below by the sizes of the clipped
                        // window.
                        int width = searchwidth * 2 + 1;
                        int height = searchheight * 2 + 1;
                        int x = (int)mi.X;
                        int y = (int)mi.Y;
                        int xStart = Math.Max(0, x - searchwidth);
                        // Clipped to the last valid column and row of the current video format.
                        int xEnd = Math.Min(Context.Device.VideoFormatCurrrent.Width - 1, x + searchwidth);
                        int yStart = Math.Max(0, y - searchheight);
                        int yEnd = Math.Min(Context.Device.VideoFormatCurrrent.Height - 1, y + searchheight);
                        // After clipping, the width can be below 257 near the image borders, and
                        // zero or negative when the mouse is outside the frame. The size check
                        // below then skips detection.
                        width = xEnd - xStart;
                        height = yEnd - yStart;
                        if (width * height > 0)
                        {
                            // Copies the window row by row into a tightly packed buffer, so the
                            // detector sees stride == width.
                            byte[] foo = new byte[width * height];

                            // Source rows lie Stride bytes apart. Stride can exceed the width
                            // because of padding, which is why the window is copied into a packed
                            // buffer first.
                            byte* buffer = pinned.BytePtr;
                            int stride = pinned.Stride;
                            for (int j = 0; j < height; j++)
                            {
                                // Guard the source reads so no row or column past the video format
                                // is touched.
                                if (yStart + j <= Context.Device.VideoFormatCurrrent.Height - 1)
                                {
                                    for (int i = 0; i < width; i++)
                                    {
                                        if (xStart + i <= Context.Device.VideoFormatCurrrent.Width - 1)
                                        {
                                            foo[i + j * width] = buffer[xStart + i + (yStart + j) * stride];
                                        }
                                    }
                                }
                            }
                            // foo is pinned so its address can be passed to ImageDescriptor.Adapt.
                            // The pointer is only valid inside this fixed block, so detection and
                            // result selection both happen here.
                            fixed (byte* foo2 = &foo[0])
                            {
                                var searchItem = ImageDescriptor.Adapt((IntPtr)foo2, width, height, ImageType.BW8);
                                var lns = LineDetection.DetectLines(searchItem);
                                // Keeps the intersection closest to (searchwidth, searchheight),
                                // the window centre in local coordinates. (-1, -1) means no line
                                // was found, and callers test X >= 0 for that.
                                float d = 100000000f;
                                PointF p = new PointF(-1, -1);
                                // When no line is detected the loop does not run and p stays (-1,
                                // -1).
                                foreach (var item in lns)
                                {
                                    // Each detected line gives a point through
                                    // linePointIntersection with the window centre. The point with
                                    // the smallest Distance to the centre becomes the snap point.
                                    var l = item.linePointIntersection(searchwidth, searchheight);
                                    var ld = l.Distance(new PointF(searchwidth, searchheight));
                                    if (ld < d)
                                    {
                                        d = ld;
                                        p = l;
                                    }
                                }
                                // This lock is already held by the outer block. Monitor locks in
                                // C# are re-entrant, so the inner lock does not block.
                                lock (_snapToEdgeLock)
                                {
                                    _snapToEdgeLines = new List<Line>(lns);
                                    _snapToEdgePoint = p;
                                    // Stores the window origin so the local snap point can be
                                    // turned back into data coordinates by adding this offset.
                                    _snapToEdgeOffset = new Point(xStart, yStart);
                                }
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    // A failed search is only logged, and the snap point and offset from the
                    // previous search are kept.
                    Log.WriteException(e);
                }

            }
        }

        private float getAngle(float dy, float dx)
        {
            // Converts to degrees and adds 450 (90 + 360), so the result always lies in [0, 360)
            // and 0 points to negative y (screen up). Examples: (dx=1, dy=0) gives 90, (dx=0,
            // dy=1) gives 180, (dx=0, dy=-1) gives 0.
            return (((float)Math.Atan2(dy, dx) * RAD_TO_DEG + 450) % 360);
        }

        /// <summary>
        /// Attached in Context_DeviceChanged for the device that was valid at that time.
        /// </summary>
        private void Device_ImageReady(object sender, ImageReadyEventArgs e)
        {
            UpdateSnapToEdgeImage(e.ImageDescriptor);
        }

        /// <summary>
        /// Forwards the event to IMeasurementController subscribers with the original sender.
        /// </summary>
        private void Measurement_UndoRedoStackChanged(object sender, EventArgs e)
        {
            if (UndoRedoStackChanged != null)
            {
                UndoRedoStackChanged(sender, e);
            }
            // The plugin's own undo and redo buttons exist only when InitUndoRedoButtons is true,
            // so they are updated only then.
            if (InitUndoRedoButtons)
            {
                _cmdUndo.Enabled = Measurement.UndoEnabled;
                _cmdRedo.Enabled = Measurement.RedoEnabled;
            }
        }

        /// <summary>
        /// Write-only. It enables or disables the whole tab named by MENU.Tab at the time of the
        /// call.
        /// </summary>
        private bool RibbonUiEnabled
        {
            set
            {
                Context.SetMenuEnabled(MENU.Tab, value);
            }
        }
        /// <summary>
        /// Puts objects back from the positions stored by OnStoreRelavicePositions, using the
        /// current DataSize. The render callback then resets each label's visibility on every
        /// frame, which shows the annotations that the store step hid.
        /// </summary>
        private void OnRestoreFromRelativeLocation()
        {
            Measurement.RestoreFromRelativeLocation(DataSize);
            _overlayEnabled = true;
        }
        /// <summary>
        /// Hides all annotations and stops overlay drawing, then stores positions relative to the
        /// current DataSize. OnRestoreFromRelativeLocation turns drawing back on.
        /// </summary>
        private void OnStoreRelavicePositions()
        {
            foreach (var item in Measurement.Objects)
            {
                item.Annotation.Visible = false;
            }

            _overlayEnabled = false;
            Measurement.StoreRelativeLocation(DataSize);
        }

        public override bool HasOverlay
        {
            get { return true; }
        }

        /// <summary>
        /// Draws the objects into a caller-supplied bitmap, passing the text and scale bar toggles
        /// on. Nothing is drawn while the overlay check box is off.
        /// </summary>
        public override void RenderOverlay(Bitmap image)
        {
            if (_showOverlay)
            {
                Measurement.RenderOverlayToBitmap(image, new Rectangle(0, 0, 1, 1), _annotationsVisible, _scalingVisible);
            }
        }
        public override void OnClose()
        {
            // Settings are saved before the objects are cleared, and a failure is only logged so
            // the dialog still gets disposed.
            try
            {
                Measurement.SaveConfiguration(ConfigFileName);
                Measurement.SaveAppearanceSettings(AppearanceFilename);
                Measurement.ClearAll();
            }
            catch (Exception e)
            {
                Log.WriteException(e);
            }
            // Only a data view that was actually created is disposed. The properties and
            // calibration dialogs are left as they are.
            if (_dataView != null && _dataView.Created)
            {
                _dataView.Dispose();

            }
        }

        /// <summary>
        /// The lang argument is not read. The localisation manager gets this plugin's resources and
        /// fills the object's localisable fields by class name.
        /// </summary>
        public override void SetLanguage(string lang)
        {
            LocalizationManager.Resource = Localization.ResourceManager;
            LocalizationManager.UpdateFields(this.GetType().Name, this);
        }
        #endregion
        /// <summary>
        /// Assigning the current value does nothing: no button update, no drop point reset and no
        /// event.
        /// </summary>
        public ToolType SelectedToolType
        {
            get
            {
                return _selectedToolType;
            }
            set
            {
                if (_selectedToolType != value)
                {
                    _selectedToolType = value;
                    if (_toolButtons != null)
                    {
                        // Only buttons whose Tag holds the matching ToolType are checked. If no
                        // button matches, the check states are left unchanged.
                        var button = _toolButtons.OfType<IMenuButton>().FirstOrDefault(i => i.Tag != null ? (ToolType)i.Tag == value : false);
                        if (button != null)
                        {
                            foreach (var item in _toolButtons)
                            {
                                item.Checked = item == button ? true : false;
                            }
                        }
                    }
                    if (value == ToolType.CalibTool)
                    {
                        // Calibration disables the measurement ribbon until the calibration dialog
                        // closes and re-enables it.
                        RibbonUiEnabled = false;
                        // ShowCalibrationDialog sets SelectedToolType back to Select from inside
                        // this setter. By the time the outer call continues, the value is already
                        // Select, so SelectedToolTypeChanged is raised twice, both times after the
                        // switch to Select.
                        ShowCalibrationDialog();
                    }

                    // Changing tool always discards the points collected for an unfinished object.
                    if (_dropPoints != null && _dropPoints.Count > 0)
                    {
                        _dropPoints.Clear();
                    }
                    if (SelectedToolTypeChanged != null)
                    {
                        SelectedToolTypeChanged(this, EventArgs.Empty);
                    }
                }

            }
        }
        
        /// <summary>
        /// Raised after a device property changed. Only OverlayBitmapPosition does anything, and
        /// the other listed IDs are no-ops.
        /// </summary>
        private void Device_PropertyChanged(object sender, PropertyUpdateEventArgs e)
        {
            switch (e.PropertyID)
            {
                case PropertyID.Framerate:
                    break;
                case PropertyID.PartialScanOffset:
                    break;
                // Objects are stored relative to the frame before the overlay position changes
                // (Device_PropertyChange) and restored after it (here).
                case PropertyID.OverlayBitmapPosition:
                    OnRestoreFromRelativeLocation();
                    break;
                case PropertyID.OverlayBitmapPositionX:
                    break;
                case PropertyID.OverlayBitmapPositionY:
                    break;
            }
        }
        /// <summary>
        /// Attached to the device's PropertyBeforeChange event, so it runs before the property
        /// changes, while the old frame geometry still holds.
        /// </summary>
        private void Device_PropertyChange(object sender, PropertyUpdateEventArgs e)
        {
            switch (e.PropertyID)
            {
                case PropertyID.Framerate:
                    break;
                case PropertyID.PartialScanOffset:
                    break;
                case PropertyID.OverlayBitmapPosition:
                    OnStoreRelavicePositions();
                    break;
                case PropertyID.OverlayBitmapPositionX:
                    break;
                case PropertyID.OverlayBitmapPositionY:
                    break;
                default:
                    break;
            }
        }
        private void Context_DeviceChange(object sender, EventArgs e)
        {
            // Positions are stored before the device changes and restored in Context_DeviceChanged
            // once the new device is valid.
            if (Context.Device != null && Context.Device.DeviceValid)
            {
                OnStoreRelavicePositions();
            }
        }

        private void Context_LiveViewKeyUp(object sender, KeyEventArgs e)
        {
            // Ctrl enables multi-select and Shift enables edge snapping. Both states follow every
            // key down and key up.
            _multiSelectEnabled = e.Control;
            _snapToEdgeEnabled = e.Shift;
        }

        private void Context_LiveViewKeyDown(object sender, KeyEventArgs e)
        {
            _multiSelectEnabled = e.Control;
            _snapToEdgeEnabled = e.Shift;
            // Ctrl+Z undoes and Ctrl+Y redoes.
            if (_multiSelectEnabled && e.KeyCode == Keys.Z)
            {
                Undo();
            }
            else if (_multiSelectEnabled && e.KeyCode == Keys.Y)
            {
                Redo();
            }
        }

        /// <summary>
        /// Each call with a valid device attaches these handlers to the device that is current
        /// then. The lambdas for LiveStarted and DeviceLost capture nothing beyond this plugin.
        /// </summary>
        private void Context_DeviceChanged(object sender, EventArgs e)
        {
            if (Context.Device != null && Context.Device.DeviceValid)
            {
                _deviceInitializated = true;
                RibbonUiEnabled = true;
                Context.Device.PropertyBeforeChange += Device_PropertyChange;
                Context.Device.PropertyChanged += Device_PropertyChanged;
                Context.Device.LiveStarted += (object s, EventArgs ee) => { RibbonUiEnabled = true; };
                // Losing the device clears all objects and disables the ribbon until the device is
                // valid again.
                Context.Device.DeviceLost += (object s, DeviceLostEventArgs ee) => { RibbonUiEnabled = false; _deviceInitializated = false; Measurement.ClearAll(); };
                Context.Device.ImageReady += Device_ImageReady;
                // Restores the positions that Context_DeviceChange stored, now measured against
                // the new device's DataSize.
                OnRestoreFromRelativeLocation();
            }
            else
            {
                RibbonUiEnabled = false;
            }
        }
        private void _cmdRedo_Click(object sender, EventArgs e)
        {
            Redo();
        }

        private void _cmdUndo_Click(object sender, EventArgs e)
        {
            Undo();
        }

        private void _cmdAppearance_Click(object sender, EventArgs e)
        {
            ShowAppearanceDialog();
        }

        private void _cmdConfigurations_Click(object sender, EventArgs e)
        {
            ShowConfigurationsDialog();
        }


        private void _cmdClearObjects_Click(object sender, EventArgs e)
        {
            ClearAllObjects();
        }

        private void _chkOverlay_CheckedChanged(object sender, EventArgs e)
        {
            _showOverlay = _chkOverlay.Checked;
        }

        /// <summary>
        /// The unit combo box holds boxed LengthUnit values (filled from Enum.GetValues), so the
        /// selected item casts directly.
        /// </summary>
        private void _cboMeasurementUnito_SelectedIndexChanged(object sender, EventArgs e)
        {
            var unit = (LengthUnit)_cboMeasurementUnit.SelectedItem;
            SetMeasurementUnit(unit);
        }

        /// <summary>
        /// The combo index is used directly on ZoomValues. UpdateZoomComboBox fills the items from
        /// that same list in the same order, which keeps the two aligned.
        /// </summary>
        private void _cboZoom_SelectedIndexChanged(object sender, EventArgs e)
        {
            Measurement.Config.SelectedConfiguration.SelectedZoomFactor = Measurement.Config.SelectedConfiguration.ZoomValues[_cboZoom.SelectedIndex];
        }

        private void _cboConfigurations_SelectedIndexChanged(object sender, EventArgs e)
        {

            // Skipped when the selection was set from code. The ConfigurationChanged event is
            // still raised and the skip flag is cleared.
            if (skip_ConfigSelectedIndexChanged == false)
            {
                // The configuration is found by display name, so when two share a name the first
                // one wins.
                Measurement.Config.SelectedConfiguration = Measurement.Config.Configurations.FirstOrDefault(config => { return config.Name == _cboConfigurations.SelectedItem.ToString(); });

                // Update Unit selection
                _cboMeasurementUnit.SelectedIndex = _cboMeasurementUnit.Items.OfType<LengthUnit>().ToList().FindIndex(u => u == Measurement.Config.SelectedConfiguration.Unit);

                UpdateZoomComboBox();
            }
                

            if (ConfigurationChanged != null) ConfigurationChanged(this, EventArgs.Empty);

            skip_ConfigSelectedIndexChanged = false;

        }
        private void chkScale_CheckedChanged(object sender, EventArgs e)
        {
            _scalingVisible = _chkScale.Checked;
        }

        private void _chkText_CheckedChanged(object sender, EventArgs e)
        {
            _annotationsVisible = _chkText.Checked;
        }
        private void _cmdExportCSV_Click(object sender, System.EventArgs e)
        {
            // With no objects a localised failure message appears and no file dialog opens.
            if (Measurement.Objects.Count > 0)
            {
                SaveCSV();
            }
            else
            {
                MessageBox.Show(Localization.PluginMeasurement_ExportFailed);
            }
        }
        private void _cmdLoadObjects_Click(object sender, EventArgs e)
        {
            LoadObjects();
        }

        private void _cmdSaveObjects_Click(object sender, EventArgs e)
        {
            SaveObjects();
        }
        
        private void _cmdShowDialog_Click(object sender, EventArgs e)
        {
            ShowDataViewDialog();
        }

        /// <summary>
        /// Attached to the context's LiveViewKeyDown next to Context_LiveViewKeyDown, which handles
        /// modifiers and undo.
        /// </summary>
        private void LiveView_KeyDown(object sender, KeyEventArgs e)
        {
            // Delete and Backspace both remove the selection or a focused annotation.
            if (e.KeyCode == Keys.Delete || e.KeyCode == Keys.Back)
            {
                DeleteSelectedObject();
            }
        }
        private void LiveView_TransformChanged(object sender, EventArgs e)
        {
            if (_deviceInitializated)
            {
                // Runs only after a valid device has been seen; before that DataSize is the
                // 256x256 fallback and the objects have no frame to follow.
                Measurement.UpdateLayout();
                int newViewAngle = (int)Context.LiveViewAngle;

                if (_viewAngle != newViewAngle)
                {
                    // A step of +90 degrees (for example 0 to 90, or 270 to 0) rotates the objects
                    // right. Any other change, including 180, is treated as a left rotation.
                    // _viewAngle must be updated afterwards so the next change is measured from
                    // the new angle.
                    if ((newViewAngle - _viewAngle + 360) % 360 == 90)
                    {
                        Measurement.RotateRight();
                    }
                    else
                    {
                        Measurement.RotateLeft();
                    }
                    _viewAngle = newViewAngle;

                }
                // Each flip toggle mirrors the objects once. Turning a flip on and then off again
                // mirrors them twice, which puts them back.
                bool newHFlip = Context.LiveViewHFlip;
                if (_hFlip != newHFlip)
                {
                    Measurement.FlipHorizontal();
                    _hFlip = newHFlip;
                }
                bool newVFlip = Context.LiveViewVFlip;
                if (_vFlip != newVFlip)
                {
                    Measurement.FlipVertical();
                    _vFlip = newVFlip;
                }
            }
        }

        /// <summary>
        /// Only the first MouseDown of a press is handled, and only the Select tool with the left
        /// button changes the selection here.
        /// </summary>
        private void LiveView_MouseDown(object sender, MouseEventArgs e)
        {
            if (_mouseIsDown == false)
            {
                _mouseIsDown = true;
                _mouseDownPoint = e.Location;
                // Only a left press with the Select tool picks objects. Ctrl (multi-select) adds
                // to the existing selection, and clicking empty space without Ctrl clears it.
                if (SelectedToolType == ToolType.Select && e.Button == MouseButtons.Left)
                {
                    // capture pickable object using both mouse position as well as mouse positions from input device event arguments
                    _mousePickObj = Measurement.pickObject(e.X, e.Y, false);
                    // The two picks differ only in their second argument. _mousePickObj decides in
                    // UpdateObject whether one object is edited directly, and _mouseDownObj
                    // decides whether the press starts a drag or a rubber band.
                    _mouseDownObj = Measurement.pickObject(e.X, e.Y, true);
                    if (_mouseDownObj != null)
                    {
                        // Pressing on an object that is already selected keeps the whole
                        // selection, so several selected objects can be dragged together.
                        if (Measurement.SelectedObjects.Contains(_mouseDownObj) == false)
                        {
                            var selections = new List<BaseMeasurementObject>() { _mouseDownObj };
                            // Without Ctrl the pressed object replaces the selection. With Ctrl it
                            // comes first and the earlier selection follows it.
                            if (_multiSelectEnabled && Measurement.SelectedObjects.Count > 0)
                            {
                                selections.AddRange(Measurement.SelectedObjects.ToArray());
                            }
                            Measurement.SelectedObjects = selections;
                        }
                    }
                    else
                    {
                        if (_multiSelectEnabled == false)
                        {
                            Measurement.SelectedObjects = new List<BaseMeasurementObject>();
                        }
                    }
                }

            }
        }
        /// <summary>
        /// Example: SelectionRect (100, 100, -40, -30) gives a start of (100, 100) and an end of
        /// (60, 70). Both coordinates are reversed, so the points are swapped and the result is
        /// (60, 70, 40, 30).
        /// </summary>
        private void FixSelectionRectangle()
        {
            var selectionStartPoint = new PointF(SelectionRect.Location.X, SelectionRect.Location.Y);
            var selectionEndPoint = new PointF((SelectionRect.X + SelectionRect.Width), (SelectionRect.Y + SelectionRect.Height));
            // Normalises a rectangle dragged up or left (negative width or height) so it has a
            // top-left origin and non-negative size before hit testing.
            if (selectionStartPoint.X > selectionEndPoint.X)
            {
                if (selectionStartPoint.Y > selectionEndPoint.Y)
                {
                    var tmp = selectionStartPoint;
                    selectionStartPoint = selectionEndPoint;
                    selectionEndPoint = tmp;
                }
                else
                {
                    // PointF is a value type, so tmp keeps the old coordinates after
                    // selectionStartPoint.X is overwritten.
                    var tmp = selectionStartPoint;
                    selectionStartPoint.X = selectionEndPoint.X;
                    selectionEndPoint.X = tmp.X;
                }
            }
            else
            {
                if (selectionStartPoint.Y > selectionEndPoint.Y)
                {
                    var tmp = selectionStartPoint;
                    selectionStartPoint.Y = selectionEndPoint.Y;
                    selectionEndPoint.Y = tmp.Y;
                }
            }
            SelectionRect = new Rectangle((int)selectionStartPoint.X, (int)selectionStartPoint.Y, (int)selectionEndPoint.X - (int)selectionStartPoint.X, (int)selectionEndPoint.Y - (int)selectionStartPoint.Y);

        }
        /// <summary>
        /// Three stages: finish a rubber-band selection, finish a multi-point object on right
        /// release, then record one undo entry when a drag changed anything.
        /// </summary>
        private void LiveView_MouseUp(object sender, MouseEventArgs e)
        {
            if (_mouseIsDown && e.Button == MouseButtons.Left && SelectionRectEnabled == true)
            {
                var type = SelectedToolType;

                switch (type)
                {
                    case ToolType.Select:
                        List<BaseMeasurementObject> selections = new List<BaseMeasurementObject>();
                        foreach (var m in Measurement.Objects)
                        {
                            // Called once per object. After the first call the rectangle is
                            // already normalised, so later calls leave it as it is.
                            FixSelectionRectangle();
                            Rectangle selection = SelectionRect;
                            var vertexObjects = m as VerexListObject;
                            // Only vertex-list objects can be caught by the rubber band, and one
                            // vertex inside the rectangle is enough. Objects already selected are
                            // skipped here and added back only when Ctrl is held.
                            if (vertexObjects != null && (vertexObjects.Vertices.Any(vtx =>
                            {
                                // Vertices are data points. They are turned into window
                                // coordinates and rounded to match SelectionRect, which is in
                                // window coordinates.
                                return selection.Contains(MousePointFromDataPoint(vtx).Round());
                            }) && Measurement.SelectedObjects.Contains(m) == false))
                            {
                                selections.Add(m);
                            }
                        }
                        if (_multiSelectEnabled && Measurement.SelectedObjects.Count > 0)
                        {
                            selections.AddRange(Measurement.SelectedObjects.ToArray());
                        }
                        // Without Ctrl the rubber band replaces the selection, and an empty band
                        // clears it.
                        Measurement.SelectedObjects = selections;
                        SelectionRectEnabled = false;
                        break;
                }

            }
            else if (_mouseIsDown && e.Button == MouseButtons.Right && _dropPoints.Count > 1)
            {
                var tool = ToolEnumerator.GetTool(SelectedToolType);
                if (tool != null && tool.IsMultiPointTool)
                {
                    // The integer drop points become PointF because CreateObject takes
                    // floating-point data coordinates.
                    var locPoints = _dropPoints.Select(p => new PointF(p.X, p.Y)).ToArray();
                    BaseMeasurementObject newObj = tool.CreateObject(locPoints.ToList());
                    if (newObj != null)
                    {
                        SelectObj(newObj);
                        // When CreateObject returns null the drop points are kept, so the user can
                        // keep adding points.
                        UpdateDataViewWindow();
                        SelectedToolType = ToolType.Select;
                        _dropPoints.Clear();
                    }
                }
            }

            // One undo entry per completed drag or edit, saved on release rather than on every
            // move event.
            if (_objectsUpdated)
            {
                _objectsUpdated = false;
                // _objectsUpdated is set only in UpdateObject, which runs only when the press hit
                // an object, so _mouseDownObj is not null here.
                Measurement.SaveToStack(_mouseDownObj);
            }
            _mouseIsDown = false;
            _mouseDownObj = null;
        }


        #region Calibration

        private CalibrationDialog ShowCalibrationDialog()
        {
            // A second request while calibration runs only brings the existing dialog to the
            // front.
            if (_calibrationIsRunning == false)
            {
                // Set before the dialog appears, so mouse and render handlers switch to
                // calibration behaviour at once.
                _calibrationIsRunning = true;
                if (_calibrationInfotext != null)
                {
                    _calibrationInfotext.Visible = true;
                }

                if (_calibDialog == null || _calibDialog.IsDisposed)
                {
                    _calibDialog = new CalibrationDialog(_lastCalibLength);
                    _calibDialog.StartPosition = FormStartPosition.CenterParent;

                    // Reuses the last confirmed endpoints. The first calibration starts with a
                    // horizontal line from 10% to 90% of the width at mid-height.
                    if (_calibDefaultsInitalizated)
                    {
                        _calibrationObject = Measurement.CreateCalibObject(
                        new PointF(Measurement.DataSize.Width * _calibPoint0.X, Measurement.DataSize.Height *  _calibPoint0.Y),
                        new PointF(Measurement.DataSize.Width * _calibPoint1.X, Measurement.DataSize.Height * _calibPoint1.Y));
                    }
                    else
                    {
                        // create inital calibration points
                        _calibrationObject = Measurement.CreateCalibObject(
                        new PointF(Measurement.DataSize.Width * 0.1f, Measurement.DataSize.Height * 0.5f),
                        new PointF(Measurement.DataSize.Width * 0.9f, Measurement.DataSize.Height * 0.5f));
                    }
                }

                // immediately select calibration object
                SelectObj(_calibrationObject);
                SelectedToolType = ToolType.Select;

                // Runs whenever the dialog closes, whatever the result. Only an OK result stores
                // new calibration values.
                _calibDialog.FormClosed += (s, e) =>
                {

                    _calibrationIsRunning = false;
                    _calibrationInfotext.Visible = false;

                    if (_calibrationObject != null)
                    {
                        if (_calibDialog.DialogResult == System.Windows.Forms.DialogResult.OK)
                        {
                            // scale pixelPositionsXXX to data dimensions 
                            _calibPoint0 = new PointF(_calibrationObject.A.X / Measurement.DataSize.Width, _calibrationObject.A.Y / Measurement.DataSize.Height);
                            _calibPoint1 = new PointF(_calibrationObject.B.X / Measurement.DataSize.Width, _calibrationObject.B.Y / Measurement.DataSize.Height);
                            _lastCalibLength = _calibDialog.DeninedLength;
                            _calibDefaultsInitalizated = true;
                            // The unit is written before DotsPerUnit, so the new scale is
                            // expressed in the unit chosen in the dialog.
                            Measurement.Config.SelectedConfiguration.Unit = _calibDialog.Unit;
                            // Calibration scale: on-screen line length in data pixels divided by
                            // the length entered by the user. A 500 pixel line entered as 5 mm
                            // gives 100 dots per millimetre.
                            Measurement.Config.SelectedConfiguration.DotsPerUnit = _calibrationObject.Length / _lastCalibLength;
                            // Changing the unit index runs SetMeasurementUnit with the unit just
                            // stored. The factor is 1, so the fresh DotsPerUnit is not rescaled.
                            _cboMeasurementUnit.SelectedIndex = _cboMeasurementUnit.Items.OfType<LengthUnit>().ToList().FindIndex(u => u == Measurement.Config.SelectedConfiguration.Unit);
                        }
                        // remove calibration object if tool is deselected by user
                        Measurement.RemoveObject(_calibrationObject);
                        _calibrationObject = null;
                    }
                    SelectedToolType = ToolType.Select;
                    // Re-enables the tab that SelectedToolType disabled when calibration began.
                    RibbonUiEnabled = true;
                };
                _calibDialog.Show(Context.MainForm);
            }
            else
            {
                // A repeated calibration request sets the tool back to Select and focuses the open
                // dialog.
                SelectedToolType = ToolType.Select;
                _calibDialog.Focus();
            }
            return _calibDialog;
        }
        #endregion



        private void LiveView_MouseClick(object sender, MouseEventArgs e)
        {
            // Gives the live view keyboard focus on every click.
            Context.LiveView.Focus();
            if (_mousePositionValid)
            {
                #region mouseclickleft
                // Clicks with the Select tool do nothing here; MouseDown and MouseUp handle that
                // tool.
                if (SelectedToolType != ToolType.Select)
                {
                    bool addObj = false;
                    BaseMeasurementObject newObj = null;
                    if (e.Button == MouseButtons.Left)
                    {
                        var tool = ToolEnumerator.GetTool(SelectedToolType);
                        // Stores a point for each left click except with the eraser, with
                        // calibration or with tools that close on a custom click. With snapping
                        // active and a snap point found, the snapped edge point is used instead of
                        // the mouse position.
                        if (SelectedToolType != ToolType.ToolEraser && SelectedToolType != ToolType.CalibTool && tool.CustomCloseEnabled == false)
                        {
                            if (_snapToEdgeEnabled == true && _snapToEdgePoint.X >= 0)
                            {
                                // The window-local snap point plus the window origin gives data
                                // coordinates, rounded like unsnapped points.
                                var p = new PointF(_snapToEdgeOffset.X + _snapToEdgePoint.X, _snapToEdgeOffset.Y + _snapToEdgePoint.Y).Round();
                                _dropPoints.Add(p);
                            }
                            else
                            {
                                _dropPoints.Add(Context.DataPointFromWindowPoint(new PointF(e.X, e.Y)).Round());
                            }
                        }
                        // Removes the object under the cursor, as found by the last hover pick in
                        // LiveView_MouseMove.
                        if (SelectedToolType == ToolType.ToolEraser)
                        {
                            if (_mouseOverObj != null)
                            {
                                Measurement.RemoveObject(_mouseOverObj);
                                UpdateDataViewWindow();
                                _mouseOverObj = null;
                            }
                        }
                        else if (tool != null)
                        {
                            // Single-shot tools, and tools with custom closing, try to create
                            // their object on every click. A null result means more points are
                            // needed.
                            if (tool.CustomCloseEnabled || tool.IsMultiPointTool == false)
                            {
                                //if click end is closing tool input
                                var locPoints = _dropPoints.Select(p => new PointF(p.X, p.Y));
                                var locPoints2 = locPoints.ToList();
                                newObj = tool.CreateObject(locPoints2);
                                if (newObj != null)
                                {
                                    addObj = true;
                                    // A new annotation gets a text box attached to the live view
                                    // so its text can be typed.
                                    if (newObj is AnnotationObject)
                                    {
                                        (newObj as AnnotationObject).InitTextBox(Context.LiveView);
                                    }
                                }
                            }
                        }
                    }

                    // A finished object refreshes the data view and becomes the only selection.
                    // Then the tool returns to Select, which also checks the Select button.
                    if (addObj)
                    {
                        UpdateDataViewWindow();
                        //immediately select created object
                        SelectObj(newObj);
                        _dropPoints.Clear();
                        SelectedToolType = ToolType.Select;
                    }
                }
                #endregion
            }
        }

        /// <summary>
        /// Null objects are ignored. Other objects become the only selection.
        /// </summary>
        private void SelectObj(BaseMeasurementObject newObj)
        {
            if (newObj == null)
            {
                return;
            }
            // immediately select created object
            if (!(newObj is AnnotationObject) && !(newObj is ArrowObject))
            {
                // A new handler is attached on every call, including the call for the calibration
                // object.
                newObj.AnnotationDoubleClick += (s, args) =>
                {
                    // Invoke runs ShowAppearanceDialog on the main form's thread and waits until
                    // the modal dialog has closed.
                    Context.MainForm.Invoke(new MethodInvoker(() =>
                    {
                        ShowAppearanceDialog();
                    }));
                };
            }
            // Replaces the selection with only this object.
            Measurement.SelectedObjects = new List<BaseMeasurementObject>() { newObj };
        }

        /// <summary>
        /// With the Select tool, the cursor becomes SizeAll over a pickable object and is otherwise
        /// left unchanged. Other tools show No outside the image and Default inside it.
        /// </summary>
        private void UpdateCursor()
        {
            if (SelectedToolType == ToolType.Select)
            {
                bool isCalibrating = _mouseOverObj is CalibObject;
                // During calibration the move cursor is shown only over the calibration object.
                if ((_calibrationIsRunning && isCalibrating) || !_calibrationIsRunning)
                {
                    if (_mouseOverObj != null)
                    {
                        Cursor.Current = Cursors.SizeAll;
                    }
                }
            }
            else if (_mousePositionValid == false)
            {
                Cursor.Current = Cursors.No;
            }
            else
            {
                Cursor.Current = Cursors.Default;
            }
        }

        /// <summary>
        /// Each move first updates the position and its validity, then the snap point and the
        /// cursor, then the tool-specific handling below.
        /// </summary>
        private void LiveView_MouseMove(object sender, MouseEventArgs e)
        {
            _mousePosition = e.Location;
            _mousePositionValid = PointIsValid(_mousePosition);

            UpdateSnapToEdgeLocation();
            UpdateCursor();

            var tool = ToolEnumerator.GetTool(SelectedToolType);
            if (tool != null)
            {
                // With the eraser, holding the left button while moving deletes each object the
                // cursor passes over.
                if (e.Button == MouseButtons.Left && SelectedToolType == ToolType.ToolEraser && _mouseOverObj != null)
                {
                    Measurement.RemoveObject(_mouseOverObj);
                    UpdateDataViewWindow();
                    _mouseOverObj = null;
                }
                // Pick tools either drag with the button held or record the object under the
                // cursor while hovering.
                if (tool.IsPickTool)
                {
                    if (SelectedToolType == ToolType.Select && _mouseIsDown && e.Button == MouseButtons.Left)
                    {
                        // Dragging from empty space, outside a GUI drag and outside calibration,
                        // starts a rubber-band selection instead of moving objects.
                        if (MyGui.IsDragging == false && _mouseDownObj == null && _calibrationIsRunning == false)
                        {
                            Point mouseDownPoint = _mouseDownPoint;
                            Point pt2 = e.Location;
                            // The rectangle runs from the press to the current point. It is
                            // normalised only when the button is released.
                            SelectionRect = new Rectangle(mouseDownPoint.X, mouseDownPoint.Y, pt2.X - mouseDownPoint.X, pt2.Y - mouseDownPoint.Y);
                            SelectionRectEnabled = true;
                        }
                        else if (_mouseDownObj != null)
                        {
                            UpdateObject();
                        }
                    }
                    else
                    {
                        // The hover pick feeds the eraser highlight, eraser deletion and the
                        // SizeAll cursor.
                        _mouseOverObj = Measurement.pickObject(e.X, e.Y, true);
                    }
                }
                // Every tool sees every move with the current drop points, whether or not anything
                // above applied.
                tool.MouseMove(e, _dropPoints);
            }
        }

        private void UpdateObject()
        {

            lock (_lockObjects)
            {
                // With no directly picked object, the whole selection is moved. Otherwise only the
                // picked object is changed through its Update.
                if (_mousePickObj == null)
                {
                    if (Measurement.SelectedObjects.Count > 0)
                    {
                        // Moves the selection by the mouse delta since the last update, then makes
                        // the current position the new reference, so each move event applies only
                        // the increment.
                        PointF pt1 = DataPointFromWindowPoint(_mousePosition);
                        PointF pt2 = DataPointFromWindowPoint(_mouseDownPoint);
                        // The flag is true when any selected object is not the calibration object.
                        bool hasCalibObjectsSelected = (Measurement.SelectedObjects.Any(o => (!(o is CalibObject))));
                        
                        // While calibrating, a selection that contains any object other than the
                        // calibration object is not moved. The reference point is still advanced.
                        if (!(_calibrationIsRunning && (_calibrationIsRunning && hasCalibObjectsSelected)))
                        {
                            Measurement.MoveObjects(Measurement.SelectedObjects, pt1.X - pt2.X, pt1.Y - pt2.Y);
                        }

                        _mouseDownPoint = _mousePosition;
                        // Marks the drag so LiveView_MouseUp stores exactly one undo entry for it.
                        _objectsUpdated = true;
                    }
                }
                else
                {
                    bool isCalibrating = _mouseOverObj is CalibObject;
                    // During calibration only the calibration object under the mouse may be
                    // changed.
                    if ((_calibrationIsRunning && isCalibrating) || !_calibrationIsRunning)
                    {
                        // The mouse position is converted with the context's transform before it
                        // is passed to the object.
                        _mousePickObj.Update(Context.DataPointFromWindowPoint(new PointF(_mousePosition.X, _mousePosition.Y)), Point.Empty);
                        _objectsUpdated = true;
                    }
                }
            }
        }

        /// <summary>
        /// Drawing order: reset renderer state, then tool and objects, then the rubber band, eraser
        /// highlight or point preview, then the calibration view, label visibility, snap marker and
        /// finally the scale bar on top.
        /// </summary>
        private void LiveView_RenderOverlay(object sender, RenderOverlayEventArgs e)
        {
            var toolType = SelectedToolType;
            var tool = ToolEnumerator.GetTool(toolType);
            // A relative position store (see OnStoreRelavicePositions) disables all drawing until
            // the positions have been restored.
            if (_overlayEnabled == false)
            {
                return;
            }

            // The renderer state is reset first because earlier overlay code may have changed
            // filter, blending, scaling or rotation.
            e.Renderer.Filter = FilterMode.Linear;
            e.Renderer.Blending = BlendMode.Alpha;
            e.Renderer.Color = Color.White;                           // set color to white and alpha to 100% (no transparency)
            e.Renderer.Alpha = 1.0f;
            e.Renderer.Scaling = new SizeF(1.0f, 1.0f);                  // no scaling
            e.Renderer.Rotation = 0.0f;
            e.Renderer.Origin = Context.LiveViewOrigin;
            e.Renderer.Color = Color.White;

            //
            //  draw overlay if visible
            //
            if (_showOverlay && _calibrationIsRunning == false)
            {
                if (tool != null)
                {
                    tool.RenderOverlay(e.Renderer, _dropPoints);
                }
                Measurement.RenderOverlay(e.Renderer);
                if (SelectionRectEnabled == true)
                {
                    e.Renderer.LineWidth = 1.0f;
                    e.Renderer.Color = Color.White;
                    e.Renderer.Scaling = new SizeF(1.0f, 1.0f);
                    e.Renderer.Origin = new PointF(0, 0);
                    e.Renderer.DrawRectangle(new RectangleF(SelectionRect.X, SelectionRect.Y, SelectionRect.Width, SelectionRect.Height));
                }
                //
                //  execute tool specific overlay code
                //
                else if (toolType == ToolType.ToolEraser)
                {
                    if (_mouseOverObj != null)
                    {
                        // mouseOverObj was set in mouseMoveHandler.
                        _mouseOverObj.EdgeColor = Color.Red;
                        _mouseOverObj.LineColor = Color.Red;
                        _mouseOverObj.EdgeOverColor = Color.Red;
                        _mouseOverObj.RenderOverlay(e.Renderer);
                        _mouseOverObj.EdgeColor = Color.Green;
                        _mouseOverObj.LineColor = Color.White;
                        _mouseOverObj.EdgeOverColor = Color.Red;
                    }
                }
                else
                {
                    if (_dropPoints.Count > 0)
                    {
                        e.Renderer.LineWidth = 2.0f;
                        e.Renderer.Color = Color.Red;
                        e.Renderer.Rotation = 0.0f;
                        e.Renderer.Scaling = new SizeF(1.0f, 1.0f);
                        // The mouse position goes through data coordinates and back, so the
                        // preview's last vertex follows the cursor.
                        PointF t = WindowPointFromDataPoint(DataPointFromWindowPoint(_mousePosition));
                        switch (SelectedToolType)
                        {
                            // For Hardness the preview points are built but nothing is drawn.
                            case ToolType.Hardness:
                                var points = _dropPoints.Select(p => WindowPointFromDataPoint(p)).ToList();
                                points.Add(t);
                                break;
                            case ToolType.Line:
                            case ToolType.Polygon:
                            case ToolType.Angle:
                            case ToolType.Multiline:
                            case ToolType.CalibTool:
                            case ToolType.Arrow:
                                var pts = _dropPoints.Select(p => WindowPointFromDataPoint(p)).ToList();
                                pts.Add(t);
                                e.Renderer.DrawPolygon(pts);
                                break;
                            case ToolType.Circle:
                                // The circle preview runs from the first placed point to the mouse
                                // position.
                                e.Renderer.DrawCircle(WindowPointFromDataPoint(_dropPoints[0]), t);
                                break;
                        }
                    }
                }

            }
            // During calibration, placed points get a red preview. Without points only CalibObject
            // instances are drawn.
            if (_calibrationIsRunning)
            {
                if (_dropPoints.Count > 0)
                {
                    PointF t = WindowPointFromDataPoint(DataPointFromWindowPoint(_mousePosition));
                    var pts = _dropPoints.Select(p => WindowPointFromDataPoint(p)).ToList();
                    pts.Add(t);
                    e.Renderer.LineWidth = 2.0f;
                    e.Renderer.Color = Color.Red;
                    e.Renderer.Rotation = 0.0f;
                    e.Renderer.Scaling = new SizeF(1.0f, 1.0f);
                    e.Renderer.DrawPolygon(pts);
                }
                else
                {
                    Measurement.RenderOverlay<CalibObject>(e.Renderer);
                }
            }

            foreach (BaseMeasurementObject item in Measurement.Objects)
            {
                if (item is ArrowObject == false)
                {
                    // Annotation labels follow the overlay and text toggles and are hidden during
                    // calibration. Arrows keep their own visibility.
                    item.Annotation.Visible = _showOverlay && _annotationsVisible && !_calibrationIsRunning;
                }
            }
            if (_calibrationInfotext != null)
            {
                if (_calibrationInfotext.Visible)
                {
                    // Centred again on every render so the hint follows changes in the live view
                    // width.
                    _calibrationInfotext.Location = new Point(Context.LiveView.Width / 2 - (int)_calibrationInfotext.Size.Width / 2, 16);
                }
            }

            // The snap circle is drawn only while Shift is held with an active tool, outside
            // calibration, for tools that do not close on a custom click, and not during a
            // rubber-band drag.
            if (_snapToEdgeEnabled && tool != null && _calibrationIsRunning == false && tool.CustomCloseEnabled == false && SelectionRectEnabled == false)
            {
                lock (_snapToEdgeLock)
                {
                    e.Renderer.LineWidth = 1.0f;
                    e.Renderer.Blending = BlendMode.Alpha;
                    e.Renderer.Color = Color.Red;
                    e.Renderer.Alpha = 0.575f;
                    PointF t = RenderPointFromDataPoint(DataPointFromWindowPoint(_mousePosition));
                    e.Renderer.LineWidth = 1.5f;
                    e.Renderer.Alpha = 0.175f;
                    e.Renderer.Color = Color.Yellow;
                    float f = Context.LiveViewZoomfactor;
                    // The circle is 256 data pixels across, times the zoom. At zoom 0.5 it is 128
                    // screen pixels wide, centred on the mouse.
                    e.Renderer.DrawOval(t.X - 128 * f, t.Y - 128 * f, 256 * f, 256 * f);

                    // The snap point is marked with a green X reaching 5 data pixels along each
                    // diagonal.
                    if (_snapToEdgePoint.X >= 0 && _snapToEdgePoint.Y >= 0)
                    {
                        e.Renderer.Color = Color.Green;
                        e.Renderer.Alpha = 1f;
                        var p1 = RenderPointFromDataPoint(new PointF(_snapToEdgeOffset.X + _snapToEdgePoint.X - 5, _snapToEdgeOffset.Y + _snapToEdgePoint.Y - 5));
                        var p2 = RenderPointFromDataPoint(new PointF(_snapToEdgeOffset.X + _snapToEdgePoint.X + 5, _snapToEdgeOffset.Y + _snapToEdgePoint.Y + 5));
                        e.Renderer.DrawLine(p1, p2);
                        p1 = RenderPointFromDataPoint(new PointF(_snapToEdgeOffset.X + _snapToEdgePoint.X - 5, _snapToEdgeOffset.Y + _snapToEdgePoint.Y + 5));
                        p2 = RenderPointFromDataPoint(new PointF(_snapToEdgeOffset.X + _snapToEdgePoint.X + 5, _snapToEdgeOffset.Y + _snapToEdgePoint.Y - 5));
                        e.Renderer.DrawLine(p1, p2);

                    }
                }
            }

            DrawScaling(e.Renderer);
        }

        /// <summary>
        /// Reads true only when both the overlay and the text toggles are on. Setting it changes
        /// both together.
        /// </summary>
        public bool OverlayVisible
        {
            get
            {
                return _showOverlay && _annotationsVisible;
            }
            set
            {
                _showOverlay = value;
                _annotationsVisible = value;
            }
        }
        
        #region IMeasurementController
        public event EventHandler ConfigurationChanged;
        public event EventHandler SelectedToolTypeChanged;
        public event EventHandler UndoRedoStackChanged;
        /// <summary>
        /// indicates if the UndoButton is enabled
        /// </summary>
        public bool UndoEnabled
        {
            get { return Measurement.UndoEnabled; }
        }
        /// <summary>
        /// indicates if the RedoButton is enabled
        /// </summary>
        public bool RedoEnabled
        {
            get { return Measurement.RedoEnabled; }
        }
        /// <summary>
        /// Measurement configurations
        /// </summary>
        public List<String> Configurations
        {
            get
            {
                // Names come in stored order. The SelectedConfiguration setter looks them up by
                // name.
                return Measurement.Config.Configurations.Select(c => c.Name).ToList();
            }
        }
        /// <summary>
        /// if true, the plugin creates and updates its own undo - redo buttons
        /// </summary>
        public bool InitUndoRedoButtons
        {
            get
            {
                return _InitUndoRedoButtons;
            }
            set
            {
                _InitUndoRedoButtons = value;
            }
        }
        /// <summary>
        /// Reading it is free. Setting it also switches Measurement.MicroscopyMeasureEnabled, while
        /// the Hardness button only follows the value InitializeComponent saw.
        /// </summary>
        public bool HardnessAvailable
        {
            get
            {
                return _HardnessAvailable;
            }
            set
            {
                _HardnessAvailable = value;
                Measurement.MicroscopyMeasureEnabled = value;
            }
        }
        /// <summary>
        /// current configuration
        /// </summary>
        public String SelectedConfiguration
        {
            get
            {
                return Measurement.Config.SelectedConfiguration.Name;
            }
            set
            {
                // Names with no matching configuration are ignored, with no change and no error.
                Configuration.Config c = Measurement.Config.Configurations.FirstOrDefault(config => { return config.Name == value; });
                if (c != null)
                {
                    // Suppresses the combo box handler during this programmatic change; the flag
                    // is cleared afterwards.
                    skip_ConfigSelectedIndexChanged = true;
                    Measurement.Config.SelectedConfiguration = c;
                    // FindIndex returns -1 when the unit is not in the combo list.
                    var unitListIndex = _cboMeasurementUnit.Items.OfType<LengthUnit>().ToList().FindIndex(u => u == Measurement.Config.SelectedConfiguration.Unit);
                    if (unitListIndex != _cboMeasurementUnit.SelectedIndex)
                    {
                        _cboMeasurementUnit.SelectedIndex = unitListIndex;
                    }

                    // The configuration combo box holds plain name strings, as added in
                    // UpdateConfigurationComboBox.
                    var configListIndex = _cboConfigurations.Items.OfType<String>().ToList().FindIndex(u => u == c.Name);
                    if (configListIndex != _cboConfigurations.SelectedIndex)
                    {
                        _cboConfigurations.SelectedIndex = configListIndex;
                    }
                    skip_ConfigSelectedIndexChanged = false;
                }
            }
        }
        /// <summary>
        /// available zoom values for selected configuration
        /// </summary>
        public List<String> ConfigZoomFactors
        {
            get
            {
                return Measurement.Config.SelectedConfiguration.ZoomValues.Select(v => v.Name).ToList();
            }
        }
        /// <summary>
        /// current zoom value
        /// </summary>
        public String SelectedZoomFactor
        {
            get
            {
                return Measurement.Config.SelectedConfiguration.SelectedZoomFactor.Name;
            }
            set
            {
                // Unknown names are ignored. Only the configuration changes here; the _cboZoom
                // selection is not touched.
                ConfigValues c = Measurement.Config.SelectedConfiguration.ZoomValues.FirstOrDefault(zv => { return zv.Name == value; });
                if (c != null)
                {
                    Measurement.Config.SelectedConfiguration.SelectedZoomFactor = c;
                }
            }
        }
        /// <summary>
        /// number of dots equal to 1 unit
        /// </summary>
        public float DotsPerPixel
        {
            // Unlike CurrentDotsPerUnit this has no calibration guard and returns the stored value
            // as it is.
            get
            {
                return Measurement.Config.SelectedConfiguration.DotsPerUnit;
            }
        }
        /// <summary>
        /// current unit
        /// </summary>
        public LengthUnit Unit
        {
            get
            {
                return Measurement.Config.SelectedConfiguration.Unit;
            }
            // Goes through SetMeasurementUnit, so DotsPerUnit is rescaled to keep the physical
            // scale. The unit combo box is not updated.
            set
            {
                SetMeasurementUnit(value);
            }
        }
        public bool AnnotationsVisible
        {
            set { _annotationsVisible = value; }
            get { return _annotationsVisible; }
        }
        public bool ScalingVisible
        {
            set { _scalingVisible = value; }
            get { return _scalingVisible; }
        }
        public ContentAlignment ScalingAlignment
        {
            get
            {
                return _scalingAlignment;
            }
            set
            {
                _scalingAlignment = value;
            }
        }
        public bool CustomConfigurationTabEnabled
        {
            get
            {
                return _CustomConfigurationTabEnabled;
            }
            set
            {
                _CustomConfigurationTabEnabled = value;
            }
        }
        public bool CustomMeasureTabTabEnabled
        {
            get
            {
                return _CustomMeasureTabTabEnabled;
            }
            set
            {
                _CustomMeasureTabTabEnabled = value;
            }
        }
        public String ConfigTab
        {
            get
            {
                return MENU.TabConfig;
            }
            // Writes the static menu name. InitializeComponent later overwrites TabConfig with
            // localised text.
            set
            {
                MENU.TabConfig = value;
            }
        }
        public String MeasurementTab
        {
            get
            {
                return MENU.Tab;
            }
            // InitializeComponent uses this value as the tab name only when
            // CustomMeasureTabTabEnabled is true.
            set
            {
                MENU.Tab = value;
            }
        }
        public bool ShowMagnificationConfigControls
        {
            get
            {
                return _showMagnificationConfigControls;
            }
            set
            {
                _showMagnificationConfigControls = value;
            }
        }
        /// <summary>
        /// The image is an embedded resource found relative to this type's namespace. The Tag holds
        /// the ToolType that SelectedToolType and the click handler compare against.
        /// </summary>
        private IMenuButton CreateToolButton(string name, string image, ToolType tooltype)
        {
            var button = Context.AddMenuButton(MENU.Tab, MENU.GroupTools, name);
            button.Image = new Bitmap(GetType(), image);
            button.AutoCheckOnClick = true;
            button.Tag = tooltype;
            button.ButtonImagePosition = ImagePosition.Top;
            _toolButtons.Add(button);
            return button;
        }
        /// <summary>
        /// Sets the localised tab and group names, then creates the containers, buttons, check
        /// boxes and combo boxes. The calibration button joins _toolButtons but not the tools
        /// container. Each tool button click unchecks all the others, checks itself and sets
        /// SelectedToolType from its Tag. Undo and redo buttons exist only when InitUndoRedoButtons
        /// is true, and the Hardness button only when HardnessAvailable is true. An exception is
        /// logged, and the controls it prevented stay null.
        /// </summary>
        public void InitializeComponent()
        {
            MENU.TabConfig = Localization.PluginMeasurement_TabConfig;
            MENU.Tab = CustomMeasureTabTabEnabled ? MeasurementTab : Localization.PluginMeasurement_Tab;
            MENU.GroupTools = Localization.PluginMeasurement_GroupTools;
            MENU.GroupView = Localization.PluginMeasurement_GroupView;
            MENU.GroupEdit = Localization.PluginMeasurement_GroupEdit;

            try
            {
                string configTab = MENU.TabConfig;
                if (InitUndoRedoButtons)
                {
                    editContainer = Context.AddMenuContainer(MENU.Tab, MENU.GroupEdit, "Edit");
                    editContainer.VerticalLayout = false;
                    editContainer.CenterAlignmentEnabled = true;
                }
                configContainer = Context.AddMenuContainer(configTab, MENU.GroupConfig, "ConfigContainer");
                configContainer.VerticalLayout = true;
                configContainer.CenterAlignmentEnabled = true;
                toolsContainer = Context.AddMenuContainer(MENU.Tab, MENU.GroupTools, "Tools");
                toolsContainer.VerticalLayout = false;
                filerContainer = Context.AddMenuContainer(MENU.Tab, MENU.GroupView, "File");
                settingsContainer = Context.AddMenuContainer(MENU.Tab, MENU.GroupView, "Settings");
                viewContainer = Context.AddMenuContainer(MENU.Tab, MENU.GroupView, "View");



                //
                //  view tab
                //            
                _cmdLoadObjects = Context.AddMenuButton(MENU.Tab, MENU.GroupView, "Load Objects");
                _cmdLoadObjects.Image = new Bitmap(GetType(), "images.load.png");
                _cmdLoadObjects.ButtonImagePosition = ImagePosition.Left;
                _cmdLoadObjects.Text = "Load Objects";
                _cmdLoadObjects.Click += _cmdLoadObjects_Click;

                _cmdSaveObjects = Context.AddMenuButton(MENU.Tab, MENU.GroupView, "Save Objects");
                _cmdSaveObjects.Image = new Bitmap(GetType(), "images.save.png");
                _cmdSaveObjects.ButtonImagePosition = ImagePosition.Left;
                _cmdSaveObjects.Text = "Save Objects";
                _cmdSaveObjects.Click += _cmdSaveObjects_Click;

                _cmdClearObjects = Context.AddMenuButton(MENU.Tab, MENU.GroupView, "Delete Objects");
                _cmdClearObjects.Image = new Bitmap(GetType(), "images.delete.png");
                _cmdClearObjects.ButtonImagePosition = ImagePosition.Left;
                _cmdClearObjects.Text = "Delete Objects";
                _cmdClearObjects.Click += _cmdClearObjects_Click;

                filerContainer.AddItem(_cmdLoadObjects);
                filerContainer.AddItem(_cmdSaveObjects);
                filerContainer.AddItem(_cmdClearObjects);

                _cmdAppearance = Context.AddMenuButton(MENU.Tab, MENU.GroupTools, "Appearance");
                _cmdAppearance.Image = new Bitmap(GetType(), "images.appearance2.png");
                _cmdAppearance.ButtonImagePosition = ImagePosition.Left;
                _cmdAppearance.Text = "Appearance";
                _cmdAppearance.Click += _cmdAppearance_Click;

                _cmdShowDialog = Context.AddMenuButton(MENU.Tab, MENU.GroupTools, "Measured Values");
                _cmdShowDialog.Image = new Bitmap(GetType(), "images.table2.png");
                _cmdShowDialog.ButtonImagePosition = ImagePosition.Left;
                _cmdShowDialog.Text = "Measured Values";
                _cmdShowDialog.Click += _cmdShowDialog_Click;

                _cmdExportCSV = Context.AddMenuButton(MENU.Tab, MENU.GroupTools, "Export .CSV");
                _cmdExportCSV.Image = new Bitmap(GetType(), "images.csv.png");
                _cmdExportCSV.ButtonImagePosition = ImagePosition.Left;
                _cmdExportCSV.Text = "Export .CSV";
                _cmdExportCSV.Click += _cmdExportCSV_Click;
                settingsContainer.AddItem(_cmdAppearance);
                settingsContainer.AddItem(_cmdShowDialog);
                settingsContainer.AddItem(_cmdExportCSV);

                _chkOverlay = Context.AddMenuCheckBox(MENU.Tab, MENU.GroupView, "Overlay");
                _chkOverlay.Checked = true;
                _chkOverlay.CheckedChanged += _chkOverlay_CheckedChanged;

                _chkScale = Context.AddMenuCheckBox(MENU.Tab, MENU.GroupView, "Scaling");
                _chkScale.Checked = false;
                _chkScale.CheckedChanged += chkScale_CheckedChanged;

                _chkText = Context.AddMenuCheckBox(MENU.Tab, MENU.GroupView, "Text Annotations");
                _chkText.Checked = true;
                _chkText.CheckedChanged += _chkText_CheckedChanged;

                
                viewContainer.AddItem(_chkOverlay);
                viewContainer.AddItem(_chkScale);
                viewContainer.AddItem(_chkText);

                _cboConfigurations = Context.AddMenuComboBox(configTab, MENU.GroupConfig, "Configurations");
                _cboConfigurations.SelectedIndexChanged += _cboConfigurations_SelectedIndexChanged;


                _cboZoom = Context.AddMenuComboBox(configTab, MENU.GroupConfig, "Zoom");
                _cboZoom.SelectedIndexChanged += _cboZoom_SelectedIndexChanged;

                _cboMeasurementUnit = Context.AddMenuComboBox(configTab, MENU.GroupConfig, "Unit of Measurement");
                _cboMeasurementUnit.Items.AddRange(Enum.GetValues(typeof(LengthUnit)).OfType<Object>().ToArray());
                _cboMeasurementUnit.SelectedIndexChanged += _cboMeasurementUnito_SelectedIndexChanged;

                _cmdConfigurations = Context.AddMenuButton(configTab, "test", "Configuration");
                _cmdConfigurations.Image = new Bitmap(GetType(), "images.config.png");
                _cmdConfigurations.ButtonImagePosition = ImagePosition.Top;
                _cmdConfigurations.Text = "Configuration";
                _cmdConfigurations.Click += _cmdConfigurations_Click;

                _cmdCalibration = Context.AddMenuButton(configTab, "test", "Calibration");
                _cmdCalibration.Image = new Bitmap(GetType(), "images.calib.png");
                _cmdCalibration.ButtonImagePosition = ImagePosition.Top;
                _cmdCalibration.Text = "Calibration";
                _cmdCalibration.AutoCheckOnClick = true;
                _cmdCalibration.Tag = ToolType.CalibTool;
                _toolButtons.Add(_cmdCalibration);

                configContainer.AddItem(_cboConfigurations);
                configContainer.AddItem(_cboZoom);
                configContainer.AddItem(_cboMeasurementUnit);

                _cmdSelect = CreateToolButton("Select", "images.select.png", ToolType.Select);
                _cmdLine = CreateToolButton("Line", "images.ruler1.png", ToolType.Line);
                _cmdMultiline = CreateToolButton("Multiline", "images.kruler.png", ToolType.Multiline);
                _cmdPolygon = CreateToolButton("Polygon", "images.polygon.png", ToolType.Polygon);
                _cmdCircle = CreateToolButton("Circle", "images.circle.png", ToolType.Circle);
                _cmdAngle = CreateToolButton("Angle", "images.angle.png", ToolType.Angle);
                if (HardnessAvailable)
                {
                    _cmdHardness = CreateToolButton("Hardness", "images.hardness.png", ToolType.Hardness);
                }
                _cmdArrow = CreateToolButton("Arrow", "images.arrow.png", ToolType.Arrow);
                _cmdAnnotation = CreateToolButton("Annotation", "images.annotation.png", ToolType.Annotation);
                _cmdEraser = CreateToolButton("Eraser", "images.eraser.png", ToolType.ToolEraser);


                foreach (var button in _toolButtons)
                {
                    if (button != _cmdCalibration)
                    {
                        toolsContainer.AddItem(button);
                    }
                    button.Click += (s, e) =>
                    {
                        foreach (var item in _toolButtons)
                        {
                            item.Checked = false;
                        }
                        button.Checked = true;
                        SelectedToolType = (ToolType)button.Tag;
                    };
                }

                toolsContainer.CenterAlignmentEnabled = true;

                if (InitUndoRedoButtons)
                {
                    _cmdUndo = Context.AddMenuButton(MENU.Tab, MENU.GroupEdit, "Undo");
                    _cmdUndo.Image = new Bitmap(GetType(), "images.undo.png");
                    _cmdUndo.Click += _cmdUndo_Click;
                    _cmdUndo.Enabled = false;

                    _cmdRedo = Context.AddMenuButton(MENU.Tab, MENU.GroupEdit, "Redo");
                    _cmdRedo.Image = new Bitmap(GetType(), "images.redo.png");
                    _cmdRedo.Click += _cmdRedo_Click;
                    _cmdRedo.Enabled = false;

                    editContainer.AddItem(_cmdUndo);
                    editContainer.AddItem(_cmdRedo);
                }



            }
            catch (Exception e)
            {
                Log.WriteException(e);
            }
        }
        #endregion

        #region IViewTransform methods
        public Size DataSize
        {
            get
            {
                if (Context.Device != null && Context.Device.DeviceValid)
                {
                    Size vidFmt = Context.Device.VideoFormatCurrrent;
                    int viewAngle = (int)Context.LiveViewAngle;
                    // At 90 or 270 degrees the displayed data is the video format with width and
                    // height swapped.
                    if (viewAngle == 0 || viewAngle == 180)
                    {
                        return new Size(vidFmt.Width, vidFmt.Height);
                    }
                    else
                    {
                        return new Size(vidFmt.Height, vidFmt.Width);
                    }

                }
                // Fallback size used when there is no valid device, so transforms never divide by
                // a zero size.
                return new Size(256, 256);
            }
        }
        /// <summary>
        /// Uses the same centring transform as WindowPointFromDataPoint. MousePointFromDataPoint
        /// instead uses the context's conversion.
        /// </summary>
        public PointF RenderPointFromDataPoint(PointF p)
        {
            return WindowPointFromDataPoint(p);
        }
        public PointF MousePointFromDataPoint(PointF p)
        {
            return Context.WindowPointFromDataPoint(p);
        }
        public PointF DataPointFromWindowPoint(PointF p)
        {
            return Context.DataPointFromWindowPoint(p);
        }
        /// <summary>
        /// Example: corners mapping to (100, 50), (740, 50) and (740, 530) give the rectangle (100,
        /// 50, 640, 480).
        /// </summary>
        public Rectangle ViewRectangle()
        {
            if (Context.Device == null)
                return Rectangle.Empty;

            Size viewDataSize = DataSize;
            PointF topLeft = Measurement.MousePointFromDataPoint(new PointF(0, 0));
            PointF topRight = Measurement.MousePointFromDataPoint(new PointF(viewDataSize.Width, 0));
            PointF bottomRight = Measurement.MousePointFromDataPoint(new PointF(viewDataSize.Width, viewDataSize.Height));
            // Window rectangle covered by the image, from its top-left, top-right and bottom-right
            // corners in window coordinates.
            return new Rectangle(topLeft.Round(), new Size((int)(topRight.X - topLeft.X), (int)(bottomRight.Y - topRight.Y)));
        }

        private PointF WindowPointFromDataPoint(PointF p)
        {
            float zoomfactor = Context.LiveViewZoomfactor;
            Size fullDataSize = DataSize;
            int imgWidth = fullDataSize.Width;
            int imgHeight = fullDataSize.Height;

            RectangleF viewportRect = new RectangleF(0, 0, (float)Context.LiveViewSize.Width, (float)Context.LiveViewSize.Height);

            // Centres the zoomed image in the viewport. With zoom 2, viewport width 800 and image
            // width 640, data x = 0 maps to 2*0 + 400 - 640 = -240. This ignores rotation, flips
            // and LiveViewOrigin.
            float x = (float)zoomfactor * (float)p.X + viewportRect.Width / 2 - (float)imgWidth * zoomfactor / 2;
            float y = (float)zoomfactor * (float)p.Y + viewportRect.Height / 2 - (float)imgHeight * zoomfactor / 2;

            return new PointF(x, y);

        }
        #endregion

        #region SCALING
        /// <summary>
        /// Must run after the live view exists, because the hint is centred on
        /// Context.LiveView.Width.
        /// </summary>
        private void InitializeOverlay()
        {
            _infoPanel = new MyPanel();
            _infoPanel.Location = new Point(0, 0);
            _infoPanel.Size = new Size(5000, 5000);
            _infoPanel.Layer = 0;
            _infoPanel.Visible = true;
            _infoPanel.Alpha = 1.0f;
            _scalingLabel = new MyLabel(string.Empty);
            _scalingLabel.Dragable = false;
            _scalingLabel.MouseEventsEnabled = false;
            _scalingLabel.Visible = true;
            _scalingLabel.Enabled = true;
            _scalingLabel.BorderEnabled = false;
            _scalingLabel.BackColor = Color.FromArgb(0, 0, 0, 0);
            _scalingLabel.Color = Color.Black;
            _scalingLabel.TextAlign = ContentAlignment.TopCenter;
            _scalingLabel.AutoSize = false;
            _scalingLabel.Font = new System.Drawing.Font("arial", 12.0f);
            _scalingLabel.Parent = _infoPanel;

            _calibrationInfotext = new MyLabel(Localization.PluginMeasurement_Calib);
            _calibrationInfotext.Visible = false;
            _calibrationInfotext.BackColor = Color.FromArgb(150, 50, 50, 50);
            _calibrationInfotext.Color = Color.White;
            _calibrationInfotext.BorderEnabled = true;
            _calibrationInfotext.BorderColor = Color.FromArgb(150, 225, 225, 225);
            _calibrationInfotext.BorderWidth = 1.0f;
            _calibrationInfotext.AutoSize = true;
            // Font and size are multiplied by the display scaling factor, so at a factor of 1.5
            // the hint box is 646 by 121.
            _calibrationInfotext.Font = new Font("Arial", 14.0f * BRARERIX.ScrollZoomWindow.DPI.ScalingFactor, FontStyle.Bold);
            _calibrationInfotext.TextAlign = ContentAlignment.MiddleCenter;
            _calibrationInfotext.Alpha = 1.0f;
            _calibrationInfotext.Padding = new Padding(3);
            _calibrationInfotext.Size = new Size((int)(431 * BRARERIX.ScrollZoomWindow.DPI.ScalingFactor), (int)(81 * BRARERIX.ScrollZoomWindow.DPI.ScalingFactor));
            _calibrationInfotext.Location = new Point(Context.LiveView.Width / 2 - (int)_calibrationInfotext.Size.Width / 2, 16);
            _calibrationInfotext.Parent = _infoPanel;
        }

        private void DrawScaling(IRenderer renderer)
        {
            renderer.LineWidth = 1.0f;
            if (_showOverlay && _scalingVisible)
            {
                float centimeterDotsNormal = 1;
                // Pixels per configured unit on screen: calibration dots per unit times the live
                // view zoom.
                float centimeterDots = (float)Measurement.Dpi * Context.LiveViewZoomfactor * centimeterDotsNormal;

                float[] steps = new float[] { 1, 2, 5 };
                float mult = 1;
                int SELECT_MULT = 0;
                float normalScale = centimeterDotsNormal;
                float value = centimeterDots; // in pixels

                // Picks a bar length between 100 and 250 pixels for a round value from the 1-2-5
                // series. With 1000 pixels per unit, dividing by 1, 2 and 5 gives 1000, 500 and
                // 200, so the bar shows 0.2 units in 200 px. The first pass uses a divisor of 1
                // and changes nothing.
                while (value > 250)
                {
                    float multi = centimeterDotsNormal * steps[SELECT_MULT] * mult;
                    normalScale = centimeterDotsNormal / multi;
                    value = centimeterDots / multi;
                    SELECT_MULT++;
                    if (SELECT_MULT > 2)
                    {
                        SELECT_MULT = 0;
                        mult *= 10;
                    }
                }

                // Both counters are reset, so the enlarging series starts again at 1 whatever the
                // reducing loop left behind.
                mult = 1;
                SELECT_MULT = 0;
                // Enlarges the bar in 1-2-5 steps while it is shorter than 100 pixels. With 40 px
                // per unit, multipliers 1, 2 and 5 give 40, 80 and 200, so the bar shows 5 units.
                // The counters are reset first so this series also starts at 1.
                while (value < 100)
                {
                    float multi = centimeterDotsNormal * steps[SELECT_MULT] * mult;
                    normalScale = centimeterDotsNormal * multi;
                    value = centimeterDots * multi;
                    SELECT_MULT++;
                    if (SELECT_MULT > 2)
                    {
                        SELECT_MULT = 0;
                        mult *= 10;
                    }
                }

                int width = Context.LiveViewSize.Width;
                int height = Context.LiveViewSize.Height;
                float gx, gy;
                switch (ScalingAlignment)
                {
                    case ContentAlignment.BottomLeft:
                        {
                            // The bar box sits 11 pixels from the left and 50 pixels above the
                            // bottom edge of the live view.
                            gx = 11;
                            gy = height - 1 - 50;
                        }
                        break;
                    case ContentAlignment.BottomRight:
                    default:
                        {
                            // Right alignment (and every alignment other than BottomLeft) places
                            // the box so its right edge sits 11 pixels from the view edge.
                            gx = width - 11 - (value + 5);
                            gy = height - 1 - 50;
                        }
                        break;
                }

                renderer.Scaling = new SizeF(1.0f, 1.0f);
                renderer.Origin = new PointF(0, 0);
                renderer.Rotation = 0;
                renderer.Color = Color.Black;
                renderer.Alpha = 0.65f;
                // A 41-pixel-high outline is drawn around a 40-pixel white fill that is value + 10
                // wide, leaving 5 pixels of margin on each side of the bar.
                renderer.DrawRectangle(new RectangleF(gx, gy, value + 10 + 2 - 1, 41));
                renderer.Color = Color.White;
                renderer.Alpha = 0.65f;
                renderer.DrawFilledRectangle(gx + 1, gy + 1, value + 10, 40);
                renderer.Color = Color.Black;
                renderer.Alpha = 1f;
                // Two 10-pixel ticks at the bar ends and a 2-pixel bar 4 pixels below their top.
                // Their height is fixed relative to the view bottom.
                renderer.DrawFilledRectangle(gx + 5, height - 10 - 15, 2, 10);
                renderer.DrawFilledRectangle(gx + 5 + value, height - 10 - 15, 2, 10);
                renderer.DrawFilledRectangle(gx + 5, height - 10 - 15 + 4, value, 2);
                // The label sits 10 pixels below the box top and spans the bar width plus margins.
                _scalingLabel.Location = new Point((int)gx, (int)(gy + 10));
                _scalingLabel.Size = new Size((int)(value + 10) + 2, 52);
                // The label shows the scale value followed by the abbreviation of the configured
                // unit.
                _scalingLabel.Text = normalScale.ToString() + " " + UnitsNet.Length.GetAbbreviation(Measurement.Config.SelectedConfiguration.Unit, (System.Globalization.CultureInfo)null);
            }
            // Runs on every call, so the label hides as soon as either the overlay or the scale
            // toggle is off.
            _scalingLabel.Visible = _showOverlay && _scalingVisible;
        }
        #endregion SCALING
        #region Other
        /// <summary>
        /// Example: with the image at (100, 50, 640, 480), x = 739 is valid and x = 740 is not.
        /// </summary>
        private bool PointIsValid(Point p)
        {
            // Half-open test: the right and bottom edges of the image rectangle count as outside.
            Rectangle viewRect = Measurement.ViewRectangle();
            return p.X >= viewRect.Left && p.X < viewRect.Right && p.Y >= viewRect.Top && p.Y < viewRect.Bottom;
        }
        #endregion
        #region public Methods
        /// <summary>
        /// Only the undo button is updated here, from Undo's return value.
        /// </summary>
        public bool Undo()
        {
            bool ret = Measurement.Undo();
            if (InitUndoRedoButtons)
            {
                _cmdUndo.Enabled = ret;
            }
            return ret;
        }
        /// <summary>
        /// Only the redo button is updated here, from Redo's return value.
        /// </summary>
        public bool Redo()
        {
            bool ret = Measurement.Redo();
            if (InitUndoRedoButtons)
            {
                _cmdRedo.Enabled = ret;
            }
            return ret;
        }

        public void ShowDataViewDialog()
        {
            // The current selection is captured first and applied again after the dialog is shown.
            List<BaseMeasurementObject> objs = Measurement.SelectedObjects.ToList();
            CreateDataViewDialog();
            if (_dataView.Visible == false)
            {
                _dataView.UpdateData();
                _dataView.Show(Context.MainForm);
                _dataView.Activate();
                Measurement.SelectedObjects = objs;
                _dataView.UpdateSelection();
            }
            else
            {
                _dataView.Focus();
            }
        }
        /// <summary>
        /// Wires the new dialog once: its selection drives Measurement's selection, closing clears
        /// the selection, and its remove and save requests reuse DeleteSelectedObject and SaveCSV.
        /// </summary>
        private void CreateDataViewDialog()
        {
            if (_dataView == null || _dataView.IsDisposed)
            {
                _dataView = new DataView();

                _dataView.SelectedObjectChanged += (s, a) =>
                {
                    // Stops Measurement_SelectedObjectsChanged from pushing this selection back
                    // into the data view that caused it. That handler clears the flag again.
                    skipByDataDialog = true;
                    // Selects every object whose ID equals the dialog's selected ID, normally one
                    // object or none.
                    Measurement.SelectedObjects = Measurement.Objects.Where(obj => obj.ID == _dataView.SelectedObjectID).ToList();
                };
                _dataView.FormClosed += (s, a) =>
                {
                    Measurement.SelectedObjects = new List<BaseMeasurementObject>();
                };
                _dataView.SelectedObjectRemoved += (s, a) =>
                {
                    DeleteSelectedObject();
                };
                _dataView.SaveObjects += (s, a) =>
                {
                    SaveCSV();
                };

            }
        }
        private void UpdateConfigurationComboBox()
        {
            _cboConfigurations.Items.Clear();
            _cboConfigurations.Items.AddRange(Measurement.Config.Configurations.Select(cm => cm.Name).ToArray());
            // FindIndex compares references and gives -1 when the selected configuration is not in
            // the list. Setting the index runs the configuration handler, which selects that
            // configuration by name again.
            _cboConfigurations.SelectedIndex = Measurement.Config.Configurations.FindIndex(m => { return m == Measurement.Config.SelectedConfiguration; });
            var available = Measurement.Config.Configurations.Count > 0;
            _cboConfigurations.Enabled = available;
            _cboZoom.Enabled = available;
            // The configuration, zoom and unit controls are disabled when no configuration exists.
            _cboMeasurementUnit.Enabled = available;
        }
        private void UpdateZoomComboBox()
        {
            _cboZoom.Items.Clear();
            // The items are the ZoomValues objects themselves, so their ToString decides the
            // displayed text.
            _cboZoom.Items.AddRange(Measurement.Config.SelectedConfiguration.ZoomValues.ToArray());
            // The zoom combo box lists the selected configuration's zoom values and selects its
            // current zoom factor.
            _cboZoom.SelectedIndex = Measurement.Config.SelectedConfiguration.ZoomValues.FindIndex(m => { return m == Measurement.Config.SelectedConfiguration.SelectedZoomFactor; });
        }

        /// <summary>
        /// Show a filedialog to load objects from xml file
        /// </summary>
        public void LoadObjects()
        {
            // Starts in the user's documents folder. RestoreDirectory puts the working directory
            // back after the dialog, and a cancel does nothing.
            var dlg = new OpenFileDialog();
            dlg.DefaultExt = "xml";
            dlg.Filter = "XML (*.xml)|*.xml";
            dlg.AddExtension = true;
            dlg.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            dlg.RestoreDirectory = true;
            dlg.Title = "Load Objects";
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                // Reading and parsing the file are left entirely to Measurement.LoadObjects.
                Measurement.LoadObjects(dlg.FileName);
            }
        }
        /// <summary>
        /// Show a filedialog to save objects to xml file
        /// </summary>
        public void SaveObjects()
        {
            // Same dialog setup as LoadObjects, for saving. A cancel writes nothing.
            var dlg = new SaveFileDialog();
            dlg.DefaultExt = "xml";
            dlg.Filter = "XML (*.xml)|*.xml";
            dlg.AddExtension = true;
            dlg.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            dlg.RestoreDirectory = true;
            dlg.Title = "Save Objects";
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                Measurement.SaveObjects(dlg.FileName);
            }
        }

        /// <summary>
        /// Show a filedialog to save objects to csv file
        /// </summary>
        public void SaveCSV()
        {
            var dlg = new SaveFileDialog();
            dlg.DefaultExt = "csv";
            dlg.Filter = "Text CSV (*.csv)|*.csv";
            dlg.AddExtension = true;
            dlg.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            dlg.RestoreDirectory = true;
            dlg.Title = "Export To CSV ";
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                var sFileName = dlg.FileName;
                // Exports through a hidden DataView filled with all objects, so the CSV follows
                // that grid's columns. Every header and cell is wrapped in double quotes.
                using (DataView tempDlg = new DataView())
                {
                    tempDlg.UpdateData();

                    var sb = new StringBuilder();
                    IEnumerable<DataGridViewColumn> columns = tempDlg.DataGrid.Columns.Cast<DataGridViewColumn>();
                    // Cell values are turned into text with the current culture. A decimal comma
                    // therefore stays inside its quotes, and a row of 1 and 2.5 becomes "1","2.5".
                    sb.AppendLine(string.Join(",", columns.Select(column => "\"" + column.HeaderText + "\"").ToArray()));
                    foreach (DataGridViewRow row in tempDlg.DataGrid.Rows)
                    {
                        IEnumerable<DataGridViewCell> cells = row.Cells.Cast<DataGridViewCell>();
                        sb.AppendLine(string.Join(",", cells.Select(cell => "\"" + cell.Value + "\"").ToArray()));
                    }
                    try
                    {
                        // StreamWriter replaces any existing file with the new content.
                        using (StreamWriter sw = new StreamWriter(sFileName))
                        {
                            sw.Write(sb.ToString());
                        }
                        // Returns on success; a write failure only shows a message.
                        return;
                    }
                    catch (Exception)
                    {
                        MessageBox.Show(Localization.PluginMeasurement_FailedToSave);
                    }
                }
            }
        }

        /// <summary>
        /// Modal dialog. Cancelling leaves both the defaults and the existing objects unchanged.
        /// </summary>
        public void ShowAppearanceDialog()
        {
            AppearanceDialog dlg = new AppearanceDialog();
            dlg.StartPosition = FormStartPosition.CenterParent;
            if (dlg.ShowDialog(Context.MainForm) == DialogResult.OK)
            {
                Measurement.Appearance.LineColor = dlg.LineColor;
                Measurement.Appearance.EdgeColor = dlg.EdgeColor;
                Measurement.Appearance.LineWidth = dlg.LineWidth;
                Measurement.Appearance.AnnotationFont = dlg.SelectedFont;
                Measurement.Appearance.AnnotationBackColor = dlg.BackgroundColor;
                Measurement.Appearance.AnnotationBorderColor = dlg.BorderColor;
                Measurement.Appearance.AnnotationTextColor = dlg.TextColor;
                // The new appearance is applied to every existing object as well as stored as the
                // default for new ones.
                foreach (var obj in Measurement.Objects)
                {

                    obj.LineColor = dlg.LineColor;
                    obj.EdgeColor = dlg.EdgeColor;
                    obj.LineWidth = dlg.LineWidth;
                    obj.Annotation.Font = dlg.SelectedFont;
                    obj.Annotation.BackColor = dlg.BackgroundColor;
                    // The border colour is set on both the object and its annotation label.
                    obj.AnnotationBorder = dlg.BorderColor;
                    obj.Annotation.BorderColor = dlg.BorderColor;
                    obj.Annotation.Color = dlg.TextColor;
                }

            }
        }
        /// <summary>
        /// The combo boxes are refreshed after the dialog whatever its result, since the
        /// configuration list or the zoom values may have changed.
        /// </summary>
        public void ShowConfigurationsDialog()
        {
            var dlg = new ConfigurationDialog(true, ShowMagnificationConfigControls, Measurement.Config.SelectedConfiguration);
            dlg.StartPosition = FormStartPosition.CenterParent;
            dlg.ShowDialog(Context.MainForm);
            UpdateConfigurationComboBox();
            UpdateZoomComboBox();
        }

        private void SetMeasurementUnit(LengthUnit unit)
        {
            LengthUnit oldUnit = Measurement.Config.SelectedConfiguration.Unit;
            float oldDpu = Measurement.Config.SelectedConfiguration.DotsPerUnit;
            // Factor = 1 / (one old unit expressed in the new unit), so DotsPerUnit keeps the same
            // physical scale. For millimetres to centimetres, 1 mm = 0.1 cm, so the factor is 10
            // and 10 dots/mm becomes 100 dots/cm. The unit is written only after the conversion
            // reads the old one.
            float factor = 1.0f / (float)((Length)UnitsNet.Length.From(1, oldUnit)).As(unit);
            Measurement.Config.SelectedConfiguration.DotsPerUnit = oldDpu * factor;
            Measurement.Config.SelectedConfiguration.Unit = unit;
            UpdateDataViewWindow();
        }
        private void UpdateDataViewWindow()
        {
            if (_dataView != null && _dataView.Created)
            {
                // Refreshes the data view through BeginInvoke so the update runs on the dialog's
                // UI thread, after the current event.
                _dataView.BeginInvoke(new MethodInvoker(() => { _dataView.UpdateData(); }));
            }
        }

        /// <summary>
        /// With a selection, all selected objects are removed. Without one, a focused annotation
        /// that is not being edited is removed instead.
        /// </summary>
        public void DeleteSelectedObject()
        {
            // Nothing can be deleted while calibration is running.
            if (_calibrationIsRunning == false)
            {
                if (Measurement.SelectedObjects.Count > 0)
                {
                    // Removes from Measurement's object list while looping over the selection
                    // list, which only changes afterwards.
                    foreach (var item in Measurement.SelectedObjects)
                    {
                        Measurement.RemoveObject(item);
                    }
                    Measurement.SelectedObjects = new List<BaseMeasurementObject>();
                    UpdateDataViewWindow();
                }
                else if (Measurement.Objects.Any(obj => obj.Annotation.Focus))
                {
                    BaseMeasurementObject o = Measurement.Objects.FirstOrDefault(obj => obj.Annotation.Focus);
                    if (o != null && o is AnnotationObject)
                    {
                        if (((AnnotationObject)o).IsEdit == false)
                        {
                            Measurement.SelectedObjects = new List<BaseMeasurementObject>();
                            Measurement.RemoveObject(o);
                        }
                    }
                }

            }
        }
        /// <summary>
        /// Removes every object regardless of selection, then refreshes an open data view.
        /// </summary>
        public void ClearAllObjects()
        {
            Measurement.ClearAll();
            UpdateDataViewWindow();
        }
        private void ClearObjects(List<BaseMeasurementObject> objects)
        {
            // A null list raises ArgumentNullException. An empty list only refreshes the data
            // view.
            if (objects == null)
            {
                throw new ArgumentNullException();
            }
            foreach (var item in objects)
            {
                if (Measurement.SelectedObjects.Contains(item))
                {
                    Measurement.RemoveObject(item);
                }
                // The selection is cleared once per listed object, so only the first removal sees
                // the original selection.
                Measurement.SelectedObjects = new List<BaseMeasurementObject>();
            }
            UpdateDataViewWindow();
        }
        #endregion
    }
}
