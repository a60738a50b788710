using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using PluginInterface;

/// <summary>The host's side of the plugin contract, with menu items a test can click.</summary>
class TestHost : IPluginContext
{
    public readonly Dictionary<string, object> Items = new Dictionary<string, object>();

    public ImageSource.VideoCaptureDevice Device { get; set; }
    public string ProgramPath { get; set; } = System.IO.Path.GetTempPath();
    public void ChangeDevice(ImageSource.VideoCaptureDevice device)
    {
        DeviceChange?.Invoke(this, EventArgs.Empty);
        Device = device;
        DeviceChanged?.Invoke(this, EventArgs.Empty);
    }

    public event EventHandler LiveViewTransformChanged;
    public event EventHandler<RenderOverlayEventArgs> LiveViewRenderOverlay;
    public event EventHandler<KeyEventArgs> LiveViewKeyDown;
    public event EventHandler<KeyEventArgs> LiveViewKeyUp;
    public event EventHandler DeviceChanged;
    public event EventHandler DeviceChange;

    public List<IPlugin> EnabledPlugins => PluginManager.EnabledPlugins;
    public IPlugin CapturedPlugin => null;
    public IPlugin SetCapture(IPlugin plugin) => null;
    public DialogResult ShowSaveImageDialog(ref string filename) => DialogResult.Cancel;
    public void SaveImage(Bitmap img, string filename) { }
    public Bitmap SnapImage() => null;
    public BRARERIX.Image.ImageDescriptor GetTransformedImage() => null;
    public float LiveViewAngle => 0;
    public float LiveViewZoomfactor => 1;
    public bool LiveViewHFlip => false;
    public bool LiveViewVFlip => false;
    public PointF LiveViewOrigin => PointF.Empty;
    public Size LiveViewSize => Size.Empty;
    public PointF DataPointFromWindowPoint(PointF p) => p;
    public PointF WindowPointFromDataPoint(PointF p) => p;
    public void SetMenuEnabled(string tabName, bool enabled) { }
    public void SetMenuItemEnabled(string itemName, bool enabled) { }
    public void RemoveMenuItem(string itemName) { }
    public void ClearMenu(string tabName, string groupName) { }
    public IMenuTextBox AddMenuTextBox(string tabName, string groupName, string controlName) => null;
    public IMenuLabel AddMenuLabel(string tabName, string groupName, string controlName) => Add(controlName, new Label());
    public IMenuButton AddMenuButton(string tabName, string groupName, string controlName) => Add(controlName, new Button());
    public IMenuAbsSliderButton AddMenuButtonAbsoluteSlider(string tabName, string groupName, string controlName) => null;
    public IMenuSliderButton AddMenuButtonSlider(string tabName, string groupName, string controlName) => null;
    public IMenuListButton AddMenuButtonList(string tabName, string groupName, string controlName) => Add(controlName, new ListButton());
    public IMenuCheckBox AddMenuCheckBox(string tabName, string groupName, string controlName) => null;
    public IMenuComboBox AddMenuComboBox(string tabName, string groupName, string controlName) => null;
    public IMenuContainer AddMenuContainer(string tabName, string groupName, string controlName) => null;
    public Panel AddMenuPanel(string tabName, string groupName, string controlName) => null;
    public string CommonApplicationData => ProgramPath;
    public string ProgramName => "Test";
    public Control MainForm => null;
    public Control LiveView => null;
    public void SetExternalValue(string name, PropertyInfo info, object ctx) { }
    public void SetExternalValue(string name, object value) { }
    public object GetExternalValue(string name) => null;

    T Add<T>(string name, T item) { Items[name] = item; return item; }

    public class Label : IMenuLabel { public string Text { get; set; } }

    public class Button : IMenuButton
    {
        public event EventHandler Click;
        public void PerformClick() => Click?.Invoke(this, EventArgs.Empty);
        public Image Image { get; set; }
        public ImagePosition ButtonImagePosition { get; set; }
        public string Text { get; set; }
        public object Tag { get; set; }
        public bool Enabled { get; set; } = true;
        public bool Checked { get; set; }
        public bool AutoCheckOnClick { get; set; }
    }

    public class ListButton : Button, IMenuListButton
    {
        int _index = -1;
        public event EventHandler SelectedIndexChanged;
        public event EventHandler ItemClick;
        public IItemCollection Items { get; } = new ItemList();
        public object SelectedItem
        {
            get => _index >= 0 && _index < Items.Count ? Items[_index] : null;
            set => SelectedIndex = Items.IndexOf(value);
        }
        public int SelectedIndex
        {
            get => _index;
            set { _index = value; SelectedIndexChanged?.Invoke(this, EventArgs.Empty); }
        }
        public bool MultiSelectEnabled { get; set; }
        public void SetItemChecked(int index, bool _checked) { }
        public void UpdateCollection() { }
    }

    class ItemList : ArrayList, IItemCollection
    {
        public void AddRange(object[] value) => base.AddRange(value);
    }
}
