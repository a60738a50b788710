/*
 * Declares the host side of the plugin contract: events a plugin can subscribe to, the list of
 * enabled plugins and the mouse-capture slot, image saving and snapshots, the live-view transform,
 * ribbon-menu builders and a named store of values shared between plugins. Plugin receives an
 * implementation in its constructor and can swap it through UpdateContext. PluginManager.OnLoad
 * passes the same context to every factory and publishes each plugin's [ExternalValue] properties
 * through the PropertyInfo overload of SetExternalValue, under names of the form
 * TypeName.Property.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace PluginInterface
{
    /// <summary>
    /// What the host offers a plugin: the device, the main window and live view, the ribbon menu,
    /// coordinate conversion, mouse capture, values shared between plugins and snapshots.
    /// </summary>
    public interface IPluginContext
    {
        event EventHandler LiveViewTransformChanged;
        /// <summary>
        /// Subscribers receive a RenderOverlayEventArgs whose Renderer is what they draw with.
        /// </summary>
        event EventHandler<RenderOverlayEventArgs> LiveViewRenderOverlay;
        event EventHandler<KeyEventArgs> LiveViewKeyDown;
        event EventHandler<KeyEventArgs> LiveViewKeyUp;
        event EventHandler DeviceChanged;
        event EventHandler DeviceChange;

        List<IPlugin> EnabledPlugins { get; }
        IPlugin CapturedPlugin { get; }
        IPlugin SetCapture(IPlugin plugin);

        /// <summary>
        /// The file name is passed by ref, so the caller's variable can come back changed; the
        /// DialogResult is returned separately.
        /// </summary>
        DialogResult ShowSaveImageDialog(ref string filename);
        void SaveImage(Bitmap img, string filename);
        Bitmap SnapImage();
        BRARERIX.Image.ImageDescriptor GetTransformedImage();

        float LiveViewAngle { get; }
        float LiveViewZoomfactor { get; }
        bool LiveViewHFlip { get; }
        bool LiveViewVFlip { get; }
        PointF LiveViewOrigin { get; }
        Size LiveViewSize { get; }
        /// <summary>
        /// These two conversions run in opposite directions between window and data coordinates.
        /// </summary>
        PointF DataPointFromWindowPoint(PointF p);
        PointF WindowPointFromDataPoint(PointF p);

        void SetMenuEnabled(string tabName, bool enabled);
        void SetMenuItemEnabled(string itemName, bool enabled);
        void RemoveMenuItem(string itemName);
        void ClearMenu(string tabName, string groupName);
        /// <summary>
        /// Each AddMenu* method takes the same tab, group and control names and returns a typed
        /// handle to the new control; only AddMenuPanel returns a plain WinForms Panel.
        /// </summary>
        IMenuTextBox AddMenuTextBox(string tabName, string groupName, string controlName);
        IMenuLabel AddMenuLabel(string tabName, string groupName, string controlName);
        IMenuButton AddMenuButton(string tabName, string groupName, string controlName);
        IMenuAbsSliderButton AddMenuButtonAbsoluteSlider(string tabName, string groupName, string controlName);
        IMenuSliderButton AddMenuButtonSlider(string tabName, string groupName, string controlName);
        IMenuListButton AddMenuButtonList(string tabName, string groupName, string controlName);
        IMenuCheckBox AddMenuCheckBox(string tabName, string groupName, string controlName);
        IMenuComboBox AddMenuComboBox(string tabName, string groupName, string controlName);
        IMenuContainer AddMenuContainer(string tabName, string groupName, string controlName);
        Panel AddMenuPanel(string tabName, string groupName, string controlName);

        ImageSource.VideoCaptureDevice Device { get; }
        string CommonApplicationData { get; }
        string ProgramName { get; }
        string ProgramPath { get; }
        Control MainForm { get; }
        Control LiveView { get; }

        /// <summary>
        /// Publishes the property <paramref name="info"/> of <paramref name="ctx"/> under <paramref name="name"/>;
        /// it is read each time the value is asked for.
        /// </summary>
        void SetExternalValue(string name, PropertyInfo info, object ctx);
        /// <summary>
        /// This overload publishes a value object itself instead of a property together with its
        /// owner.
        /// </summary>
        void SetExternalValue(string name, object value);
        /// <summary>
        /// Looks values up under the names used by either SetExternalValue overload, so plugin
        /// properties published by PluginManager are read as TypeName.Property.
        /// </summary>
        object GetExternalValue(string name);
    }
}
