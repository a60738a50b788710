using System;
using System.Collections.Generic;
using System.Linq;

namespace ICCapture.Net
{
    public partial class DeviceDialog : System.Windows.Forms.Form
    {
        private ImageSource.VideoCaptureDevice _device;


        private string[] _colorFormats = new string[] { "Y16", "Y800", "MJPG", "RGB64", "RGB32", "RGB24", "YUY2", "Y411" };

        public DeviceDialog(ImageSource.VideoCaptureDevice device)
        {
            InitializeComponent();

            _device = device;
        }

        private void DeviceDialog_Load(object sender, EventArgs e)
        {
            this.Text = _device.ToString();

            Util.LocalizationManager.Resource = Localization.ResourceManager;
            Util.LocalizationManager.UpdateControl(this);

            cboVideoNorms.Enabled = false;
            cboInputChannels.Enabled = false;
            UpdateVideoformatList();
            UpdateFramerateList();
            UpdateVideoNormList();
            UpdateInputChannelList();
        }

        public string VideoFormat
        {
            get
            {
                if (cboVideoFormats.SelectedItem != null)
                {
                    return cboVideoFormats.SelectedItem.ToString();
                }

                return null;
            }
        }

        public string Framerate
        {
            get
            {
                try
                {
                    if (cboFramerates.SelectedItem != null)
                    {
                        return cboFramerates.SelectedItem.ToString();
                    }
                    return null;
                }
                catch
                {
                    return null;
                }
            }
        }

        public string InputChannel
        {
            get
            {
                try
                {
                    if (cboInputChannels.SelectedItem != null)
                    {
                        return cboInputChannels.SelectedItem.ToString();
                    }
                    return null;
                }
                catch
                {
                    return null;
                }
            }
        }

        public string VideoNorm
        {
            get
            {
                try
                {
                    if (cboVideoNorms.SelectedItem != null)
                    {
                        return cboVideoNorms.SelectedItem.ToString();
                    }
                    return null;
                }
                catch
                {
                    return null;
                }
            }
        }

        private void cmdOK_Click(object sender, EventArgs e)
        {
            DialogResult = System.Windows.Forms.DialogResult.OK;
        }

        private void cmdCancel_Click(object sender, EventArgs e)
        {
            DialogResult = System.Windows.Forms.DialogResult.Cancel;
        }

        private void cboVideoFormats_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (_device.DeviceValid)
            {
                string vfmt = cboVideoFormats.SelectedItem.ToString();
                string prefix = string.Empty;

                foreach (string pf in _colorFormats)
                {
                    if (_device.VideoFormats.Any(fmt => fmt.Contains(pf) && fmt.Contains("(" + vfmt + ")")))
                    {
                        prefix = pf;
                        break;
                    }
                }

                _device.VideoFormat = string.Format("{0} ({1})", prefix, vfmt);

                UpdateFramerateList();
            }
        }

        private void cboVideoNorms_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (_device.DeviceValid)
            {
                _device.VideoNorm = cboVideoNorms.SelectedItem.ToString();
                UpdateVideoformatList();
            }
        }

        private void cboInputChannels_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (_device.DeviceValid)
            {
                _device.InputChannel = cboInputChannels.SelectedItem.ToString();
            }
        }

        private void cboFramerates_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (_device.DeviceValid)
            {
                _device.Framerate = cboFramerates.SelectedItem.ToString();
            }
        }

        private void UpdateInputChannelList()
        {
            cboInputChannels.Items.Clear();
            if (_device.InputChannelAvailable)
            {
                cboInputChannels.Enabled = true;
                cboInputChannels.Items.AddRange(_device.InputChannels.ToArray());
                cboInputChannels.SelectedIndex = 0;
            }
            else
            {
                cboInputChannels.Enabled = false;
            }

        }

        private void UpdateVideoNormList()
        {
            cboVideoNorms.Items.Clear();
            if (_device.VideoNormAvailable)
            {
                cboVideoNorms.Enabled = true;
                cboVideoNorms.Items.AddRange(_device.VideoNorms.ToArray());
                cboVideoNorms.SelectedIndex = 0;
            }
            else
            {
                cboVideoNorms.Enabled = false;
            }
        }

        private IEnumerable<string> VideoformatSizeStrings
        {
            get
            {
                ImageSource.Property p = _device.Properties.FirstOrDefault(fmt => fmt.ID == ImageSource.PropertyID.VideoFormat);
                if (p != null && p is ImageSource.ICVideoformatProperty)
                {
                    ImageSource.ICVideoformatProperty icFmt = (ImageSource.ICVideoformatProperty)p;
                    List<System.Drawing.Size> sizes = _device.VideoFormats.Select(f => icFmt.FormatFromString(f)).Select(fmt => new System.Drawing.Size(fmt.Width, fmt.Height)).ToList();
                    sizes.Sort((a, b) => a.Width * a.Height - b.Width * b.Height);
                    List<string> sizeStrings = sizes.Select(s => (s.Width + "x" + s.Height)).ToList();

                    return sizeStrings.Distinct();
                }

                return new List<string>();
            }

        }

        private void UpdateVideoformatList()
        {
            this.cboVideoFormats.Items.Clear();

            if (_device.VideoFormatsAvailable)
            {
                this.cboVideoFormats.Enabled = true;
                this.cboVideoFormats.Items.AddRange(this.VideoformatSizeStrings.ToArray());
                if (this.cboVideoFormats.Items.Count > 0)
                {
                    this.cboVideoFormats.SelectedIndex = 0;
                }
            }
            else
            {
                this.cboVideoFormats.Enabled = false;
            }
        }

        private void UpdateFramerateList()
        {
            this.cboFramerates.Items.Clear();

            if (_device.FramerateAvailable)
            {
                this.cboFramerates.Enabled = true;
                this.cboFramerates.Items.AddRange(_device.Framerates.ToArray());
                if (this.cboFramerates.Items.Count > 0)
                {
                    this.cboFramerates.SelectedIndex = 0;
                }
            }
            else
            {
                this.cboFramerates.Enabled = false;
            }
        }
    }
}
