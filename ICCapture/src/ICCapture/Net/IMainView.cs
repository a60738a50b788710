/*
 * Describes what a presenter can ask of the main window: resetting and transforming the live view,
 * converting points between window and data coordinates, starting and stopping preview, and
 * pushing frames and device information. It also opens the property, device, sequence and save
 * dialogs and builds the ribbon menu at run time. Menu members address an item by tab name, group
 * name and control name, and each Add method returns a handle to the item it adds.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using GraphicsGui;
using ImageSource;
using BRARERIX.Image;
using DevComponents.DotNetBar;

namespace ICCapture.Net
{
    public interface IMainView
    {
        void ResetLiveView();
        /// <summary>
        /// Write-only, so the interface offers no way to read the setting back.
        /// </summary>
        bool SmoothMotionEnabled { set; }

        void ResetProfiler();

        bool DebugOverlayEnabled { set; get; }

        Transform Transform { set; get; }
        void SetLiveViewTransform(int angle, bool vflip, bool hflip);

        /// <summary>
        /// One direction of a paired conversion; DataPointFromWindowPoint maps the other way.
        /// </summary>
        PointF WindowPointFromDataPoint(PointF p);
        PointF DataPointFromWindowPoint(PointF p);
        Size LiveViewSize { get; }

        Control LiveView { get; }

        void StopPreview();
        void StartPreview();

        void OnLiveViewError(string message);
        void UpdateOverlayParams(string param);
        void UpdateImage(ImageReadyEventArgs image, float frametime);

        bool SnapButtonEnabled { get; set; }
        bool DeviceSettingsButtonEnabled { get; set; }
        void UpdateSnapFileName(string name);
        void UpdateDevice(string name);
        void UpdateDeviceInfo(string device, string videoformat, string framerate);
        void SelectDevice();
        void UpdateDeviceList(IEnumerable<string> devices);

        void ShowpropertyDialog();
        /// <summary>
        /// The overloads refresh the whole dialog, a single property by id, or a single interface.
        /// </summary>
        void UpdatePropertyDialog();
        void UpdatePropertyDialog(ImageSource.PropertyID id);
        void UpdatePropertyDialog(ImageSource.PropertyInterface itf);
        void ResetPropertyDialog();
        void ClosePropertyDialog();
        void CloseSequenceTimerDialog();
        void ShowSequenceTimerDialog(ImageSequenceProces process);
        void ShowImageImageSequenceSettings(SequenceSettings settings);

        DialogResult ShowLangRestartDialog();

        /// <summary>
        /// The ref strings let the implementation read the current format, rate, norm and channel
        /// and replace them with the chosen values.
        /// </summary>
        DialogResult ShowDeviceDialog(VideoCaptureDevice device, ref string fmt, ref string fps, ref string videoNorm, ref string inputChannel);

        /// <summary>
        /// buttons defaults to OK, so callers may pass only the text and caption.
        /// </summary>
        DialogResult ShowErrorMessage(string message, string caption, MessageBoxButtons buttons = MessageBoxButtons.OK);

        /// <summary>
        /// filename is ref so the dialog can hand back the chosen path along with the result.
        /// </summary>
        DialogResult ShowSaveImageDialog(ref string filename);


        void RemoveMenuItem(string itemName);
        void SetMenuItemEnabled(string itemName, bool enabled);
        void SetMenuEnabled(string itemName, bool enabled);
        void ClearMenu(string tabName, string groupName);
        Panel GetMenuPanel(string tabName, string groupName, string controlName);
        Panel AddMenuPanel(string tabName, string groupName, string controlName);
        /// <summary>
        /// T must derive from the DotNetBar BaseItem, so only ribbon items can be fetched this way.
        /// </summary>
        T GetMenuControl<T>(string tabName, string groupName, string controlName) where T : DevComponents.DotNetBar.BaseItem;
        PluginInterface.IMenuTextBox AddMenuTextBox(string tabName, string groupName, string controlName);
        PluginInterface.IMenuLabel AddMenuLabel(string tabName, string groupName, string controlName);
        PluginInterface.IMenuListButton AddMenuButtonList(string tabName, string groupName, string controlName);
        MenuAbsoluteSliderButton AddMenuButtonAbsoluteSlider(string tabName, string groupName, string controlName);
        MenuSliderButton AddMenuButtonSlider(string tabName, string groupName, string controlName);
        PluginInterface.IMenuButton AddMenuButton(string tabName, string groupName, string controlName);
        PluginInterface.IMenuComboBox AddMenuComboBox(string tabName, string groupName, string controlName);
        PluginInterface.IMenuContainer AddMenuContainer(string tabName, string groupName, string controlName);
        PluginInterface.IMenuCheckBox AddMenuCheckBox(string tabName, string groupName, string controlName);
        /// <summary>
        /// Returns a panel for the given overlay layer index.
        /// </summary>
        MyPanel AddLiveViewOverlayLayer(int layer);
     }
}
