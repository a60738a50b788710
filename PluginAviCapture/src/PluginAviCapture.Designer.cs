namespace PluginAviCapture
{
    using PluginInterface;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Drawing;
    using FilterLibNet;
    using BRARERIX.Image;
    using System.IO;
    using ImageSource;
    ///
    /// Codec
    ///  - Uncompressed,RLE ...
    ///  
    /// Device
    ///  - VideoFormat
    ///  - Framerate
    /// 

#pragma warning disable 1591

    [PluginInterface.PluginExport((int)PluginInterface.PluginCategory.Capture)]
    public class PluginAviCaptureFactory : PluginFactory<PluginAviCapture>
    {
        public PluginAviCaptureFactory() : base("Avi Capture") { }
    }

    public partial class PluginAviCapture : Plugin
    {
        volatile bool _isRunning = false;
        volatile bool _isPaused = false;

        IAviWriter _aviFile;
        IAviCodec _currentCodec;

        AviThread _thread;

        private void _cmdRecordingSettings_Click(object sender, EventArgs e)
        {
            var dlg = new RecordingSettingsDialog(this, new RecordingSettings());
            dlg.ShowDialog();
        }

        struct MENU
        {
            public static string Tab = "Avi Capture";
            public static string Group = "Control";
            public static string Codec = "Codec";
            public static string Dialog = "Dialog";
            public static string Info = "Info";
        }


        IMenuButton _cmdStart;
        IMenuButton _cmdPause;
        IMenuButton _cmdStop;

        IMenuButton _cmdCodecProperties;
        IMenuListButton _lstCodecs;

        IMenuButton _cmdFilename;

        IMenuLabel _lblFilename;
        IMenuLabel _lblCodecName;

        string _filename = System.Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\video0.avi";

        /// 
        /// コンストラクタ
        ///
        public PluginAviCapture(IPluginContext ctx) : base(ctx)
        {
            InitializeComponent();
        }

        /// 
        /// ロード時に呼び出されます
        ///
        public override void OnLoad()
        {
            Context.DeviceChange += Context_DeviceChange;
            Context.DeviceChanged += Context_DeviceChanged;
            this.RibbonUiEnabled = false;
            UpdateInfo();
        }

        private unsafe void Device_ImageReady(object sender, ImageReadyEventArgs e)
        {
            BRARERIX.Helper.InStackProfiler.StartSection("AviPlugin::Device_ImageReady");
            if (_isRunning && !_isPaused)
            {
                try
                {
                    BRARERIX.Helper.InStackProfiler.StartSection("AviPlugin - AddFrame");
                    if (_currentCodec != null)
                    {
                        _thread.AddFrame(e.Buffer.Width, e.Buffer.Height, bmp =>
                        {
                            try
                            {

                                BRARERIX.Helper.InStackProfiler.StartSection("AviPlugin - DownloadImageData");
                                using (var rawdata = e.Buffer.GetBufferData(AccesType.DIRECT))
                                {
                                    var data = bmp.LockBits(new System.Drawing.Rectangle(0, 0, bmp.Width, bmp.Height), System.Drawing.Imaging.ImageLockMode.WriteOnly, bmp.PixelFormat);
                                    BRARERIX.Image.ColorConversion.CopyByLines(data.Scan0.ToPointer(), data.Stride, (void*)(rawdata.Ptr + (long)(rawdata.Height - 1) * rawdata.Stride), -rawdata.Stride, rawdata.Height, data.Width * 4);
                                    bmp.UnlockBits(data);
                                }
                            }
                            catch (Exception ex)
                            {
                                global::Util.Log.WriteException(ex);
                            }
                            finally
                            {
                                BRARERIX.Helper.InStackProfiler.EndSection();
                            }
                        });
                    }
                    else
                    {
                        BRARERIX.Helper.InStackProfiler.StartSection("AviPlugin - SaveUncompressedFrame");
                        _aviFile.AddFrame(e.ImageDescriptor);
                        BRARERIX.Helper.InStackProfiler.EndSection();
                    }

                }
                catch (Exception ex)
                {
                    global::Util.Log.WriteException(ex);
                }
                finally
                {
                    BRARERIX.Helper.InStackProfiler.EndSection();
                }
            }
            BRARERIX.Helper.InStackProfiler.EndSection();
        }

        public override bool HasOverlay
        {
            get
            {
                return false;
            }
        }

        /// 
        /// オーバーレイを描写する
        ///
        public override void RenderOverlay(System.Drawing.Bitmap image)
        {
        }


        /// 
        /// プラグインが解放される時に呼び出される
        ///
        public override void OnClose()
        {
            try
            {
                StopAvi();
                CleanUp();
            }
            catch (Exception ex)
            {
                global::Util.Log.WriteException(ex);
            }
        }

        /// 
        /// 言語の設定
        ///
        public override void SetLanguage(string lang)
        {
            global::Util.LocalizationManager.Resource = Localization.ResourceManager;
            global::Util.LocalizationManager.UpdateFields(this.GetType().Name, this);
            UpdateInfo();
        }

        void Context_DeviceChange(object sender, EventArgs e)
        {
            if (_isRunning)
            {
                System.Windows.Forms.MessageBox.Show(Context.MainForm, Localization.Strings_CaptureIsRunning, "IC Measure", System.Windows.Forms.MessageBoxButtons.OK);
                StopAvi();
            }
        }

        void Context_DeviceChanged(object sender, EventArgs e)
        {
            if (Context.Device != null && Context.Device.DeviceValid)
            {
                this.RibbonUiEnabled = true;
                Context.Device.PropertyBeforeChange += Device_PropertyBeforeChange;
                Context.Device.LiveStarted += (s, ee) =>
                {
                    this.RibbonUiEnabled = true;
                };

                Context.Device.DeviceLost += (s, ee) =>
                {
                    StopAvi();
                    this.RibbonUiEnabled = false;
                };
                Context.Device.ImageReady += Device_ImageReady;

                UpdateCodecList();
            }
            else
            {
                this.RibbonUiEnabled = false;
            }
        }

        void UpdateCodecList()
        {
            try
            {
                var prevValue = _lstCodecs.SelectedItem;
                var availCodecs = AviWriterService.AvailableCodecs.Skip(3).ToList();

                bool isCCSourceUsbConverter = false;
                if (Context.Device.Source is ICImageSource)
                {
                    isCCSourceUsbConverter = (Context.Device.Source as ICImageSource).IsUSBConverter;
                }


                if (isCCSourceUsbConverter ||
                    (!Context.Device.VideoFormats.Any(fmt => fmt.Contains("Y16")) && !Context.Device.VideoFormats.Any(fmt => fmt.Contains("Y800"))))
                {
                    availCodecs.RemoveAt(availCodecs.Count - 1);
                }

                _lstCodecs.Items.Clear();
                _lstCodecs.Items.AddRange(availCodecs.ToArray());
                if (prevValue != null && _lstCodecs.Items.Contains(prevValue))
                {
                    _lstCodecs.SelectedItem = prevValue;
                }
            }
            catch
            { }
        }

        private void _cmdStop_Click(object sender, EventArgs e)
        {
            StopAvi();
        }

        private void _cmdPause_Click(object sender, EventArgs e)
        {
            PauseAvi();
        }

        private void _cmdStart_Click(object sender, EventArgs e)
        {
            StartAvi();
        }

        private void c_SelectedIndexChanged(object sender, EventArgs e)
        {
            SetCodec(_lstCodecs.SelectedItem.ToString());
        }

        public IAviCodec SetCodec(string name)
        {
            try
            {
                if (name == "Uncompressed")
                {
                    _currentCodec = null;
                    _cmdCodecProperties.Enabled = false;
                }
                else
                {
                    _currentCodec = new DeafultAviCodec(name);
                    _cmdCodecProperties.Enabled = _currentCodec.HasDialog;
                    LoadCodec();
                    UpdateInfo();
                }
            }
            catch
            { }
            return _currentCodec;
        }

        /// <summary>
        /// GUIを更新
        /// </summary>
        private void UpdateGui()
        {
            _cmdStart.Enabled = !_isRunning;
            _cmdStop.Enabled = _isRunning;
            _cmdPause.Enabled = _isRunning;
            _cmdCodecProperties.Enabled = !_isRunning && _currentCodec != null && _currentCodec.HasDialog;
            _cmdFilename.Enabled = !_isRunning;
            _lstCodecs.Enabled = !_isRunning;
        }

        private void _cmdCodecProperties_Click(object sender, EventArgs e)
        {
            if (_currentCodec != null)
                ShowCodecDialog(_currentCodec as AviWriter.AviCodec);
        }

        public void ShowCodecDialog(AviWriter.AviCodec codec)
        {
            if (codec != null)
            {
                var hWnd = this.Context.MainForm.Handle;
                this.Context.MainForm.Invoke(new System.Windows.Forms.MethodInvoker(() =>
                {
                    new System.Threading.Thread(() =>
                    {
                        if (codec.ShowDialog(hWnd))
                        {
                            SaveCodec();
                        }
                    }).Start();
                }));
            }
        }

        private void _cmdFilename_Click(object sender, EventArgs e)
        {
            OnSelectFilename(ref _filename);
            UpdateInfo();

        }

        private void Device_PropertyBeforeChange(object sender, PropertyUpdateEventArgs e)
        {
            if (_isRunning)
            {
                switch (e.PropertyID)
                {
                    case PropertyID.VideoFormat:
                    case PropertyID.Framerate:
                        {
                            var prop = Context.Device.Properties.FirstOrDefault(p => p.ID == e.PropertyID);
                            if(System.Windows.Forms.MessageBox.Show(Context.MainForm, 
                                string.Format(Localization.Strings_CaptureIsRunning2, prop.Name), "IC Measure", 
                                System.Windows.Forms.MessageBoxButtons.YesNo) == System.Windows.Forms.DialogResult.Yes)
                            {
                                StopAvi();
                            }
                            else
                            {
                                e.Cancel = true;
                            }
                        }
                        break;
                }
            }
        }
        /// 
        /// コーデックの設定内容をファイルに保存する
        ///
        public void SaveCodec()
        {
            try
            {
                if (_currentCodec != null)
                {
                    var settingsFile = _currentCodec.Name.Replace('/', '_');
                    var path = System.IO.Path.Combine(Context.ProgramPath, settingsFile + ".dat");
                    _currentCodec.Save(path);
                }
            }
            catch
            {
                ShowError(Localization.Strings_FailedToStoreCodec);
            }
        }

        public void LoadCodec()
        {
            try
            {
                if (_currentCodec != null)
                {
                    var settingsFile = _currentCodec.Name.Replace('/', '_');
                    var path = System.IO.Path.Combine(Context.ProgramPath, settingsFile + ".dat");
                    if (System.IO.File.Exists(path))
                    {
                        _currentCodec.Load(path);
                    }
                }
            }
            catch
            {
                ShowError(Localization.Strings_FailedToLoadCodec);
            }
        }

        private void ShowError(string str)
        {
            System.Windows.Forms.MessageBox.Show(Context.MainForm, str, "IC Measure", System.Windows.Forms.MessageBoxButtons.OK);
        }

        private void UpdateInfo()
        {
            _lblFilename.Text = Localization.Strings_Filename + "\n" + _filename;
            if (_lstCodecs.SelectedIndex >= 0)
            {
                _lblCodecName.Text = Localization.Strings_Codec + ":\n" + _lstCodecs.SelectedItem.ToString();
            }
            else
            {
                _lblCodecName.Text = Localization.Strings_Codec + ":\n" + "No codec selected";
            }
        }
#pragma warning restore 1591
    }

    partial class PluginAviCapture
    {
#pragma warning disable 1591
        private bool RibbonUiEnabled
        {
            set
            {
                Context.SetMenuEnabled(MENU.Tab, value);
            }
        }

        public class Settings
        {
            public string Filename { get; set; }
            public string Codec { get; set; }
        }

        private void StartAvi()
        {
            if (_isRunning)
                return;

            if (System.IO.File.Exists(_filename))
            {
                var str = string.Format(Localization.Strings_FileExist, _filename);
                if (System.Windows.Forms.MessageBox.Show(Context.MainForm, str, "IC Measure", System.Windows.Forms.MessageBoxButtons.YesNo) == System.Windows.Forms.DialogResult.No)
                    return;
            }

            try
            {
                int width = Context.Device.VideoFormatCurrrent.Width;
                int height = Context.Device.VideoFormatCurrrent.Height;
                float framerate = System.Convert.ToSingle(Context.Device.Framerate);
                var framerateStr = Context.Device.Framerate.Replace(",", ".");
                var fps = float.Parse(framerateStr, System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
                if (_aviFile != null)
                {
                    _aviFile.Dispose();
                    _aviFile = null;
                }
                _aviFile = AviWriterService.CreateAvi(_filename, _currentCodec ?? (object)Context.Device, width, height, fps);
                _thread = new AviThread();
                _thread.Start(_aviFile);
                _isPaused = false;
                _cmdPause.Checked = false;
                _isRunning = true;
                UpdateGui();
            }
            catch
            {
                ShowError(Localization.Strings_FailedToStart);
            }
        }

        private void StopAvi()
        {
            if (!_isRunning)
                return;

            _isRunning = false;
            if (_thread != null)
            {
                _thread.Stop();
            }
            if (_aviFile != null)
            {
                _aviFile.Dispose();
                _aviFile = null;
            }
            UpdateGui();
        }

        private void PauseAvi()
        {
            if (!_isRunning)
                return;

            _isPaused = !_isPaused;
            UpdateGui();
        }

        public System.Windows.Forms.DialogResult OnSelectFilename(ref string filename)
        {
            var dlg = new System.Windows.Forms.SaveFileDialog();
            dlg.DefaultExt = "avi";
            dlg.Filter = "AVI (*.avi)|*.avi";
            dlg.AddExtension = true;
            dlg.InitialDirectory = System.Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            dlg.RestoreDirectory = true;
            dlg.Title = Localization.Strings_SelectFile;
            var result = dlg.ShowDialog();
            if (result == System.Windows.Forms.DialogResult.OK)
            {
                filename = dlg.FileName;
            }
            return result;
        }

        private void CleanUp()
        {
            if (_aviFile != null)
            {
                _aviFile.Dispose();
                _aviFile = null;
            }

            if (_currentCodec != null)
            {
                _currentCodec.Dispose();
                _currentCodec = null;
            }
        }

        void InitializeComponent()
        {
            MENU.Tab = Localization.Strings_Tab;
            MENU.Group = Localization.Strings_Group;
            MENU.Codec = Localization.Strings_Codec;
            MENU.Dialog = Localization.Strings_Dialog;
            MENU.Info = Localization.Strings_Info;

            try
            {
                _cmdStart = Context.AddMenuButton(MENU.Tab, MENU.Group, "Start");
                _cmdStart.Image = new Bitmap(this.GetType(), "images.start.png");
                _cmdStart.Click += _cmdStart_Click;

                _cmdPause = Context.AddMenuButton(MENU.Tab, MENU.Group, "Pause");
                _cmdPause.Image = new Bitmap(this.GetType(), "images.pause.png");
                _cmdPause.Click += _cmdPause_Click;
                _cmdPause.AutoCheckOnClick = true;

                _cmdStop = Context.AddMenuButton(MENU.Tab, MENU.Group, "Stop");
                _cmdStop.Image = new Bitmap(this.GetType(), "images.stop.png");
                _cmdStop.Click += _cmdStop_Click;
                _cmdStop.Enabled = false;
                _cmdPause.Enabled = false;

                _cmdStart.Enabled = true;

                _cmdCodecProperties = Context.AddMenuButton(MENU.Tab, MENU.Codec, "Properties");
                _cmdCodecProperties.Image = new Bitmap(this.GetType(), "images.Settings.png");
                _cmdCodecProperties.Click += _cmdCodecProperties_Click;

                _cmdFilename = Context.AddMenuButton(MENU.Tab, MENU.Codec, "Filename");
                _cmdFilename.Image = new Bitmap(this.GetType(), "images.filename.png");
                _cmdFilename.Click += _cmdFilename_Click;

                _lblFilename = Context.AddMenuLabel(MENU.Tab, MENU.Info, "lblFilename");
                _lblCodecName = Context.AddMenuLabel(MENU.Tab, MENU.Info, "lblCodecName");

                _lstCodecs = Context.AddMenuButtonList(MENU.Tab, MENU.Codec, "Codec");
                _lstCodecs.Image = new Bitmap(this.GetType(), "images.codec.png");


                IMenuContainer container = Context.AddMenuContainer(MENU.Tab, MENU.Info, "infoContainer");
                if (container != null)
                {
                    container.VerticalLayout = true;
                    container.CenterAlignmentEnabled = true;
                    container.AddItem(_lblFilename);
                    container.AddItem(_lblCodecName);
                }

                _lstCodecs.Items.AddRange(AviWriterService.AvailableCodecs.Skip(3).ToArray());
                _lstCodecs.SelectedIndexChanged += c_SelectedIndexChanged;
                if (_lstCodecs.Items.Count > 0)
                {
                    _lstCodecs.SelectedIndex = 0;
                }
                else
                {
                    _lstCodecs.Enabled = false;
                }
            }
            catch (Exception ex)
            {
                global::Util.Log.WriteException(ex);
            }
        }
    }
#pragma warning restore 1591
#pragma warning restore 1591
}
