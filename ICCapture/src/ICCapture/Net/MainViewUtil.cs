/*
 * Wraps a WinForms main window with helpers that open and refresh its dialogs, draw a snapshot
 * notice overlay, and convert between zoom factors and slider positions. Work that may come from
 * other threads is sent to the window's UI thread: most dialog helpers use a blocking Invoke,
 * while the property dialog helpers use InvokeIntoUiThreadIfValid, which queues with BeginInvoke
 * and drops the call if the window has no live handle. The property dialog keeps state across
 * calls in two static fields, the device name it was bound to and a queue of interface updates
 * that arrived while it was hidden; the queue is replayed when the dialog is shown again.
 * StartSnap only sets a flag under a lock, and RenderAwesomeSnapAnimation, called once per
 * rendered frame, picks up that flag and animates the MySnapInfoCtrl overlay.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.Drawing.Imaging;
using System.Reflection;
using System.Xml.Linq;
using System.Linq;
using DevComponents.DotNetBar;
using Util;
using BRARERIX.Image;
using System.IO;

namespace ICCapture.Net
{
    /// <summary>
    /// Holds the main form and its controller and owns the modeless dialogs it opens, so later
    /// calls can reuse, refresh or close the same instances.
    /// </summary>
    public class MainViewUtil
    {

        Form _view;
        IMainViewController _controller;
        PropertyDialogDesign.PropertyDialog2 _propertyDialog;
        PropertyDialogDesign.PropertyDialogController _propertyDlgController;


        /// <summary>
        /// The resource manager is assigned before UpdateControl and GetString, so both the form's
        /// control texts and the two restart strings are read from it.
        /// </summary>
        public MainViewUtil(Form view, IMainViewController controller)
        {
            _view = view;
            _controller = controller;

            Util.LocalizationManager.Resource = Localization.ResourceManager;
            LocalizationManager.UpdateControl(_view);
            Message_Restart = LocalizationManager.GetString("Message_Restart");
            Message_Restart_Caption = LocalizationManager.GetString("Message_Restart_Caption");
        }


        #region Dialog
        /// <summary>
        /// Shows the dialog modally, owned by the view. The four ref values are overwritten only
        /// when the user confirms with OK; on any other result the caller's values are left
        /// unchanged.
        /// </summary>
        public DialogResult ShowDeviceDialog(ImageSource.VideoCaptureDevice device, ref string fmt, ref string fps, ref string videoNorm, ref string inputChannel)
        {
            DeviceDialog dlg = new DeviceDialog(device);
            dlg.StartPosition = FormStartPosition.CenterParent;
 
            DialogResult res = dlg.ShowDialog(_view);
            if (res == DialogResult.OK)
            {
                fmt = dlg.VideoFormat;
                fps = dlg.Framerate;
                videoNorm = dlg.VideoNorm;
                inputChannel = dlg.InputChannel; 
            }
            return res;
        }

        public void SelectDevice()
        {
            // Size and location are read before the Invoke, so the chooser is placed 32 pixels
            // below the window's position at call time. Invoke blocks the caller until the dialog
            // closes.
            Size sz = _view.Size;
            Point pt = new Point(_view.Location.X, _view.Location.Y + 32);
            _view.Invoke((System.Windows.Forms.MethodInvoker)(() =>
            {
                SelectDeviceDialog dlg = new SelectDeviceDialog(sz, pt);
                // Only a confirmed choice reaches the controller; cancelling leaves the current
                // device in place.
                if (dlg.ShowDialog(_view) == DialogResult.OK)
                {
                    this._controller.OnDeviceChange(dlg.SelectedDevice);
                }
            }));
        }

        /// <summary>
        /// Device name the property dialog was last opened or reset for. UpdatePropertyDialog(itf)
        /// compares it with the current device and ignores updates that belong to another device.
        /// </summary>
        static string propertyDialogDeviceName = string.Empty;
        /// <summary>
        /// Interfaces whose changes arrived while the dialog was hidden. They are applied and
        /// cleared the next time ShowpropertyDialog makes the dialog visible.
        /// </summary>
        static List<ImageSource.PropertyInterface> interfacesToUpdate = new List<ImageSource.PropertyInterface>(); 
        
        /// <summary>
        /// Runs asynchronously on the UI thread. When no live dialog exists, it builds a new one;
        /// an existing controller is rebound with Reset instead of being recreated. When a hidden
        /// dialog exists, it first replays the queued updates and then shows and focuses that
        /// dialog.
        /// </summary>
        public void ShowpropertyDialog(ImageSource.VideoCaptureDevice device)
        {
            InvokeIntoUiThreadIfValid(delegate ()
            {
                if (_propertyDialog == null || _propertyDialog.IsDisposed)
                {
                    _propertyDialog = new PropertyDialogDesign.PropertyDialog2();
                    if (_propertyDlgController == null)
                    {
                        _propertyDlgController = new PropertyDialogDesign.PropertyDialogController(_propertyDialog, device);
                    }
                    else
                    {
                        _propertyDlgController.Reset(_propertyDialog, device);
                    }
        
                    _propertyDialog.Text = Localization.ResourceManager.GetString("PropertyDialog_PropertyDialog") + " " + device.Name;
                    _propertyDialog.StartPosition = FormStartPosition.CenterParent;

                    // Shown modeless with the main form as owner, so the caller is not blocked and
                    // the dialog stays above the main window.
                    _propertyDlgController.View.Show(_view);
                }
                else
                {
                    if (interfacesToUpdate.Count > 0)
                    {
                        foreach (var itf in interfacesToUpdate)
                        {
                            _propertyDlgController.UpdateItemExternal(itf, new Type[0]);
                        }
                    }

                    _propertyDialog.Visible = true;
                    _propertyDialog.Focus();
                }
                // The remembered name comes from MainViewModel.Instance.Device rather than the
                // device argument. The queue is cleared on both paths, because a new dialog starts
                // with fresh values.
                propertyDialogDeviceName = MainViewModel.Instance.Device.Name;
                interfacesToUpdate.Clear();
            });
        }


        /// <summary>
        /// Asks a live dialog to refresh all shown values through its own update handler; the call
        /// does nothing when no dialog exists.
        /// </summary>
        public void UpdatePropertyDialog()
        {
            InvokeIntoUiThreadIfValid(delegate ()
            {
                if (_propertyDialog != null && !_propertyDialog.IsDisposed)
                {
                    _propertyDialog.OnUpdateClicked();
                }
            });
        }

        public void UpdatePropertyDialog(ImageSource.PropertyID id)
        {
            InvokeIntoUiThreadIfValid(delegate ()
            {
            });
        }

        public void UpdatePropertyDialog(ImageSource.PropertyInterface itf)
        {
            InvokeIntoUiThreadIfValid(delegate ()
            {
                // All Dialog need a Update
                bool differentDevice = propertyDialogDeviceName != MainViewModel.Instance.Device.Name; 

                // An update is used only while a live dialog is bound to the current device. A
                // visible dialog applies it at once, a hidden one queues it for
                // ShowpropertyDialog, and in every other case the update is discarded.
                if (_propertyDialog != null &&
                        !_propertyDialog.IsDisposed && 
                        !differentDevice)
                {
                    if (_propertyDialog.Visible)
                        _propertyDlgController.UpdateItemExternal(itf, new Type[0]);
                    else
                        interfacesToUpdate.Add(itf);
                }
            });
        }

        /// <summary>
        /// If the view is created and not disposed, the action is invoked asynchronously in the ui thread. Otherwise it is dropped.
        /// </summary>
        /// <param name="invoker"></param>
        private void InvokeIntoUiThreadIfValid( MethodInvoker invoker )
        {
            // BeginInvoke needs a window handle, so the check skips the call before the form is
            // created or after it is disposed. The caller never waits for the action to run.
            if (_view.Created && !_view.IsDisposed)
            {
                _view.BeginInvoke(invoker);
            }
        }

        /// <summary>
        /// A hidden dialog is destroyed, so the next ShowpropertyDialog builds a fresh one for the
        /// current device. A visible dialog is instead rebound in place: its remembered name, title
        /// and controller switch to MainViewModel's current device, and pending updates for the old
        /// device are discarded.
        /// </summary>
        public void ResetPropertyDialog()
        {
            InvokeIntoUiThreadIfValid(delegate ()
            {
                if (_propertyDialog != null && !_propertyDialog.IsDisposed)
                {
                    if (_propertyDialog.Visible == false)
                    {
                        _propertyDialog.Close();
                        _propertyDialog.Dispose();
                        _propertyDialog = null;
                    }
                    else
                    {
                        propertyDialogDeviceName = MainViewModel.Instance.Device.Name;
                        interfacesToUpdate.Clear();
                        _propertyDialog.Text = Localization.ResourceManager.GetString("PropertyDialog_PropertyDialog") + " " + MainViewModel.Instance.Device.Name;
                        _propertyDlgController.Reset(MainViewModel.Instance.Device);
                    }
                }
            });
        }

        /// <summary>
        /// Closes and disposes the dialog and clears the field, so a later ShowpropertyDialog
        /// creates a new one.
        /// </summary>
        public void ClosePropertyDialog()
        {
            InvokeIntoUiThreadIfValid(delegate ()
            {
                if (_propertyDialog != null && !_propertyDialog.IsDisposed)
                {
                    _propertyDialog.Close();
                    _propertyDialog.Dispose();
                    _propertyDialog = null;
                }
            });
        }



        /// <summary>
        /// Modeless histogram window, created on demand by ShowHistogramDialog.
        /// </summary>
        HistogramDialog _histogramDlg;
        volatile int _histUpdateTimer = (int)((DateTime.Now.Ticks) / 10000);

        /// <summary>
        /// Unlike the property dialog helpers, this runs directly on the calling thread. A live
        /// dialog is only focused and not recreated; the Closed handler keeps
        /// HistogramDialogVisible in step when the user closes the window.
        /// </summary>
        public void ShowHistogramDialog()
        {
            if ((_histogramDlg == null) || _histogramDlg.IsDisposed)
            {
                _histogramDlg = new HistogramDialog();
                _histogramDlg.Closed += (s, e) => { _HistogramDialogVisible = false; };
                _histogramDlg.Show(_view);
                _HistogramDialogVisible = true;
            }
            _histogramDlg.Focus();
        }

        public bool HistogramDialogVisible { get { return _HistogramDialogVisible; } }

        /// <summary>
        /// Image data is passed on only while the dialog exists and is visible; at any other time
        /// the image is ignored.
        /// </summary>
        public void UpdateHistogram(BRARERIX.Image.ImageDescriptor img)
        {
            if (_histogramDlg != null && !_histogramDlg.IsDisposed && _histogramDlg.Visible)
            {
                _histogramDlg.UpdateData(img);
            }
        }
  

        /// <summary>
        /// Invoke blocks until the box closes, so result holds the user's choice when it is
        /// returned; OK is only the initial value.
        /// </summary>
        public DialogResult ShowErrorMessage(string message, string caption, MessageBoxButtons buttons = MessageBoxButtons.OK)
        {
            DialogResult result = DialogResult.OK;
            _view.Invoke((MethodInvoker)(() => { result = MessageBoxEx.Show(_view, message, caption, buttons);}));
            return result;
        }



      

        /// <summary>
        /// Builds the file type filter from the installed GDI+ encoders, then DNG and All Files,
        /// and runs the dialog on the UI thread.
        /// </summary>
        public DialogResult ShowSaveImageDialog(ref string filename)
        {
            var tmpFilename = String.Empty;
            var result = DialogResult.Cancel;
            _view.Invoke((MethodInvoker)(() =>
               {
                   SaveFileDialog dlg = new SaveFileDialog();
                   var encoders = ImageCodecInfo.GetImageEncoders();
                   var ext = String.Empty;
                   foreach (var encoder in encoders)
                   {
                       // Built-in GDI+ codec names start with an eight-character prefix, so
                       // "Built-in BMP Codec" becomes "BMP Codec" and then "BMP Files".
                       var codecName = encoder.CodecName.Substring(8).Replace("Codec", "Files").Trim();
                       var extName = encoder.FilenameExtension;
                       // The BMP encoder lists several patterns, such as *.BMP;*.DIB;*.RLE; they
                       // are reduced to a single *.BMP.
                       if (extName.Contains("DIB") || extName.Contains("RLE"))
                       {
                           // Bmp uses wildcards, so add one ...
                           extName = "*.BMP";
                       }
                       // ext is empty for the first entry and "|" after that, so entries are
                       // joined as pairs like "BMP Files (*.BMP)|*.BMP|JPEG Files (...)|...".
                       dlg.Filter = String.Format("{0}{1}{2} ({3})|{3}", dlg.Filter, ext, codecName, extName);
                       ext = "|";
                   }
                   // ext already holds "|" here, provided at least one encoder was listed, so the
                   // DNG and All Files entries are appended to the list.
                   dlg.Filter = String.Format("{0}{1}{2} ({3})|{3}", dlg.Filter, ext, "DNG Files", "*.DNG");
                   dlg.Filter = String.Format("{0}{1}{2} ({3})|{3}", dlg.Filter, ext, "All Files", "*.*");
                   dlg.DefaultExt = ".bmp";
                   result = dlg.ShowDialog();
                   if (result == DialogResult.OK) 
                   {
                       tmpFilename = dlg.FileName;
                   }
               }));
            // Assigned outside the lambda because a ref parameter cannot be captured; it stays
            // empty when the dialog is cancelled.
            filename = tmpFilename;

            return result;
        }

        SequenceTimerDialog _sequenceTimerDialog;

        public void CloseSequenceTimerDialog()
        {
            _view.Invoke((MethodInvoker)(() =>
            {
                if (_sequenceTimerDialog != null && !_sequenceTimerDialog.IsDisposed)
                {
                    _sequenceTimerDialog.Close();
                    _sequenceTimerDialog.Dispose();
                    _sequenceTimerDialog = null;
                }
            }));
        }

        /// <summary>
        /// A timer dialog is created only when none is alive, so repeated calls do not stack
        /// windows; while one is open, the process argument of later calls is ignored.
        /// </summary>
        public void ShowSequenceTimerDialog(ImageSequenceProces process)
        {
            _view.Invoke((MethodInvoker)(() =>
            {
                if (_sequenceTimerDialog == null || _sequenceTimerDialog.IsDisposed)
                {
                    _sequenceTimerDialog = new SequenceTimerDialog(process);
                    _sequenceTimerDialog.Show(_view);
                }
            }));
        }
        /// <summary>
        /// Modal and blocking; the settings object is handed to the dialog, and the result is not
        /// inspected.
        /// </summary>
        public void ShowImageSequenceSettings(SequenceSettings settings)
        {
            _view.Invoke((MethodInvoker)(() =>
            {
                SequenceSettingsDialog dlg = new SequenceSettingsDialog(settings);
                dlg.StartPosition = FormStartPosition.CenterParent;
                dlg.ShowDialog(_view);
            }));
        }
        #endregion

        #region Internals
        /// <summary>
        /// Filled from localization in the constructor and shown by ShowLangRestartDialog.
        /// </summary>
        string Message_Restart = string.Empty;
        string Message_Restart_Caption = string.Empty;
        #endregion

        #region Snapshot
        private MySnapInfoCtrl _snapInfo;

        // flag and state variable that starts the snapshot animation shown after "snapping" an image
        private volatile bool _startSnap = false;
        /// <summary>
        /// Stays true from the first frame after a snap until the fade has finished.
        /// </summary>
        private volatile bool _snapAnimIsRunning = false;
        /// <summary>
        /// Millisecs value taken when the current animation started.
        /// </summary>
        private long _snapStartTime = 0;
        /// <summary>
        /// Guards _snapFilenme, which StartSnap writes and the render loop reads on another thread.
        /// </summary>
        private object _filenameLock = new object();
        private string _snapFilenme = string.Empty;

        string lastSaveImgFileExt = string.Empty;

        //duration of first animation step
        private int _snapAnimTime = 1000;
        //duration of second animation step (alpha fadeout)
        private int _spanepAnimFadeTime = 2000;
        // initial/maximum alpha value of the fadeout overlay
        private int _fadeOverlayStartAplha = 200;
        private volatile bool _HistogramDialogVisible = false;

        /// <summary>
        /// Only records the name and raises the flag; the next rendered frame starts the animation.
        /// A new call while an animation is running restarts it from full opacity with the new
        /// name.
        /// </summary>
        public void StartSnap(string name)
        {
            lock (_filenameLock)
            {
                _snapFilenme = name;
                _startSnap = true;
            }
        }

        // Renders the snapshot animation and lets it fadeout
        public void RenderAwesomeSnapAnimation(Rendering.IRenderer renderer, Control ctrl)
        {
            // The flag is consumed here, so each StartSnap restarts the timing exactly once.
            if (_startSnap)
            {
                _startSnap = false;
                _snapAnimIsRunning = true;
                _snapStartTime = Millisecs;
            }

            // The overlay gadget is created and registered with the GUI on the first frame, then
            // reused.
            if (_snapInfo == null)
            {
                _snapInfo = new MySnapInfoCtrl();
                GraphicsGui.MyGui.AddGadget(_snapInfo);
            }

            if (_snapAnimIsRunning)  // render the snapshot animation 
            {
                _snapInfo.Visible = true;
                lock (_filenameLock)
                {
                    _snapInfo.Text = Localization.String_SaveImage + ":\n" + System.IO.Path.GetFileName (this._snapFilenme); 
                }
                // Worked timing: for the first 1000 ms, transition is 0 and alpha stays at 200. At
                // 2000 ms elapsed, transition is 1000, so alpha is 200 - 0.5*200 = 100. From 3000
                // ms on, transition is clamped to 2000, alpha reaches 0, and the animation stops,
                // so the next frame hides the overlay.
                int realAnimTime = (int)(Millisecs - _snapStartTime);
                int transition = realAnimTime > _snapAnimTime ? realAnimTime - _snapAnimTime : 0;

                if (transition >= _spanepAnimFadeTime)
                {
                    transition = _spanepAnimFadeTime;
                    this._snapAnimIsRunning = false;
                }

                int fadeoutAlpha = _fadeOverlayStartAplha - (int)((float)(transition / (float)_spanepAnimFadeTime) * (float)_fadeOverlayStartAplha);
                _snapInfo.Visible = true;
                _snapInfo.BackColor = Color.FromArgb(fadeoutAlpha, 250, 250, 250);
                // Keeps the overlay 8 pixels from the top and right edges of the render control,
                // even if that control is resized.
                _snapInfo.Location = new Point(ctrl.Width - _snapInfo.Size.Width - 8, 8);

            }
            else  // after animation: hide
            {
                _snapInfo.Visible = false;
            }
        }

        #endregion

        #region Util

        /// <summary>
        /// Bitmap(Type, string) reads an embedded resource named after the view type's namespace
        /// plus "img.&lt;name&gt;.png". A lowercase name is tried next, and null is returned if
        /// both fail.
        /// </summary>
        private static Bitmap LoadImage(Control view, string name)
        {
            try
            {
                return new Bitmap(view.GetType(), "img." + name + ".png");
            }
            catch
            {
                try
                {
                    return new Bitmap(view.GetType(), "img." + name.ToLower() + ".png");
                }
                catch
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Setting 96 dpi makes the image draw at its pixel size whatever dpi the file stores; a
        /// null from LoadImage is passed through.
        /// </summary>
        public static System.Drawing.Image TryGetImage(Control view, string name)
        {
            Bitmap bmp = LoadImage(view, name);
            if (bmp != null)
                bmp.SetResolution(96, 96);
            return bmp;
        }
        /// <summary>
        /// Makes dark pixels partly transparent: any pixel with a weighted brightness L below 64
        /// gets alpha L/64*255, so L = 32 gives alpha 127, and brighter pixels keep their alpha.
        /// </summary>
        static void FixAlpha(Bitmap bmp)
        {
            for (int r = 0; r < bmp.Height; ++r)
                for (int c = 0; c < bmp.Width; ++c)
                {
                    Color cc = bmp.GetPixel(c, r);

                    float L = 0.299F * cc.R + 0.587F * cc.G + 0.144F * cc.B;
                    const float BT = 64;
                    if (L < BT)
                    {
                        float f = (L / BT);
                        bmp.SetPixel(c, r, Color.FromArgb((byte)(f * 255), cc.R, cc.G, cc.B));
                    }
                }
        }

        /// <summary>
        /// Disposes the source and replaces the caller's reference with the scaled copy, which is
        /// also returned; the old bitmap must not be used afterwards.
        /// </summary>
        public static Bitmap ScaleBitmap(ref Bitmap bmp, int newWidth, int newHeight)
        {
            Bitmap b2 = new Bitmap(newWidth, newHeight, bmp.PixelFormat);
            using (var graphics = Graphics.FromImage(b2))
            {
                graphics.DrawImage(bmp, new Rectangle(0, 0, newWidth, newHeight));
            }
            bmp.Dispose();
            bmp = b2;
            return bmp;
        }

        /// <summary>
        /// Piecewise linear mapping: zoom 0..1 maps to 0..100, 1..5 maps to 100..175, and above 5
        /// each zoom unit adds 3.75. For example, zoom 3 gives 18.75*3 + 81.25 = 137.5, which
        /// truncates to 137, and zoom 10 gives 193.
        /// </summary>
        public int zoomToSlider(float v)
        {

            if (v <= 1)
            {
                float a, b;
                a = 100;
                b = 0 - (a * 0.0f);
                return (int)(a * (float)v + b);
            }
            else if (v <= 5)
            {
                float a, b;
                a = 18.75f;  // 75 / (5-1)
                b = 100 - (a * 1.0f);
                return (int)(a * (float)v + b);
            }
            else
            {
                float a, b;
                a = 3.75f;
                b = 175 - (a * 5.0f);
                return (int)(a * (float)v + b);
            }
        }

        /// <summary>
        /// Inverse of zoomToSlider on the same breakpoints. Slider 137 gives about 0.0533*137 -
        /// 4.333 = 2.97, so a round trip loses a little to truncation; slider 193 gives about 9.8.
        /// </summary>
        public float SliderToZoom(int v)
        {
            if (v <= 100)
            {
                float a, b;
                a = 0.010f;
                b = 0 - (a * 0.0f);
                return a * (float)v + b;
            }
            else if (v <= 175)
            {
                float a, b;
                a = 0.053333335f;
                b = 1 - (a * 100);
                return a * (float)v + b;
            }
            else
            {
                float a, b;
                a = 0.26666668f;
                b = 5.0f - (a * 175);
                return a * (float)v + b;
            }
        }

        /// <summary>
        /// DateTime ticks are 100 ns, so dividing by 10000 gives milliseconds.
        /// </summary>
        public static long Millisecs { get { return (DateTime.Now.Ticks) / 10000; } }
        #endregion


        /// <summary>
        /// Blocking Yes/No box with no owner window, run on the calling thread.
        /// </summary>
        public DialogResult ShowLangRestartDialog()
        {
            DialogResult result = System.Windows.Forms.MessageBox.Show(Message_Restart,
                                                         Message_Restart_Caption, MessageBoxButtons.YesNo);
            return result;
        }

    }


    /// <summary>
    /// Overlay gadget made of an icon and a label. Text changes mark it for re-measuring, and the
    /// alpha of BackColor is passed on to both children so the whole overlay fades together.
    /// </summary>
    class MySnapInfoCtrl : GraphicsGui.MyGadget
    {
        GraphicsGui.MyPictureBox _picturebox;
        GraphicsGui.MyLabel _label;
        /// <summary>
        /// Padding in unscaled pixels; it is multiplied by DPI.ScalingFactor when used.
        /// </summary>
        const int topPadding = 14;
        /// <summary>
        /// Places the icon at the padded corner and the label to its right. The sizes set here are
        /// provisional, because OnPaint recomputes the gadget size from the real text on the first
        /// paint.
        /// </summary>
        private void InitializeComponent()
        {
            int pad = (int)(topPadding * DPI.ScalingFactor);
            // picturebox with symbol 
            _picturebox = new GraphicsGui.MyPictureBox();
            _picturebox.Scaling = DPI.ScalingFactor;
            _picturebox.Image = new Bitmap(this.GetType(), "img.snap_sequence.png");
            _picturebox.Parent = this;
            _picturebox.Location = new Point(pad, pad);
            _picturebox.Color = Color.FromArgb(200, 255, 255, 255);


            // Label with text
            _label = new GraphicsGui.MyLabel("");
            _label.Location = new Point(pad * 2 + _picturebox.Size.Width, pad);
            _label.Visible = true;
            _label.Padding = new Padding(3);
            _label.BackColor = Color.FromArgb(0, 64, 64, 64);
            _label.Color = Color.FromArgb(255, 64, 64, 64);
            _label.BorderEnabled = false;
            _label.BorderWidth = 1.0f;
            _label.AutoSize = true;

            _label.Font = new Font("Arial", 12 * DPI.ScalingFactor, FontStyle.Bold);
            _label.TextAlign = ContentAlignment.TopLeft;
            _label.Alpha = 1.0f;
            _label.Size = new Size((int)((331 + 24) * DPI.ScalingFactor), (int)(27 * DPI.ScalingFactor));
            _label.Parent = this;
            _label.Text = "Saved Image:\\nImage0001_14-16-52.jpg";

            Size = new Size(5000, _picturebox.Size.Height);
            BackColor = Color.FromArgb(200, 250, 250, 250);
            BorderEnabled = false;
            BorderWidth = 2.0f;
            BorderColor = Color.FromArgb(255, 64, 64, 64);
        }

        /// <summary>
        /// Starts true so the first OnPaint measures the text and sizes the gadget.
        /// </summary>
        volatile bool _textChanged = true;
        public MySnapInfoCtrl()
            : base(string.Empty)
        {

            InitializeComponent();
        }

        /// <summary>
        /// Until InitializeComponent has created the label, the getter falls back to the base text
        /// and the setter does nothing.
        /// </summary>
        public override string Text
        {
            get
            {
                if (_label != null)
                {
                    return _label.Text;
                }
                else
                {
                    return base.Text;
                }
            }
            set
            {
                if (_label != null)
                {
                    _label.Text = value;
                    _textChanged = true;
                }
            }
        }

        /// <summary>
        /// The alpha is reused for the white icon tint and the gray label colour, so the fade in
        /// RenderAwesomeSnapAnimation dims everything; for example, alpha 100 gives icon
        /// (100,255,255,255). The null checks cover calls made before the children exist.
        /// </summary>
        public override Color BackColor
        {
            get
            {
                return base.BackColor;
            }
            set
            {
                base.BackColor = value;
                if (_picturebox != null)
                {
                    _picturebox.Color = Color.FromArgb((int)value.A, 255, 255, 255);
                }
                if (_label != null)
                {
                    _label.Color = Color.FromArgb((int)value.A, 64, 64, 64);
                }
            }
        }

        /// <summary>
        /// Re-measures only after a text change. Each line is measured with the label's font, the
        /// widest line sets the width, and the line heights are summed, with LineSpacing applied
        /// only when there are at least two lines. For example, two 20-pixel lines with spacing 1.2
        /// give h = 48.
        /// </summary>
        public override void OnPaint(Rendering.IRenderer renderer)
        {
            if (_textChanged)
            {
                _textChanged = false;
                _label.UpdateInternal(renderer);


                var lines = Text.Split('\n').Select(line => new{ line, Width= renderer.MeasureString(line, _label.InternalFont).Width, Height = renderer.MeasureString(line, _label.InternalFont).Height});

                var linespacing = lines.Count() > 1 ? _label.LineSpacing : 1.0f;


                float w = lines.Max(li => li.Width);
                float h = lines.Sum(li => li.Height * linespacing);
                SizeF sz = new SizeF(w, h);
                Size szL = new Size((int)(sz.Width) + Padding.Left + Padding.Right, (int)sz.Height);
                // Width is the icon plus 42 scaled pixels plus the padded text width; height is
                // the larger of the icon and text plus 28 scaled pixels.
                Size = new Size(_picturebox.Size.Width + (int)(42 * DPI.ScalingFactor) + szL.Width, (int)((Math.Max(_picturebox.Size.Height, h)) + 28 * DPI.ScalingFactor));
                // Centres the label vertically within the new height, keeping its horizontal
                // position.
                _label.Location = new Point(_label.Location.X, Size.Height / 2 - szL.Height / 2);
            }
            base.OnPaint(renderer);
        }
    }
}
