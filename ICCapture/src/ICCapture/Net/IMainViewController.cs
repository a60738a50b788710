/*
 * Callbacks the main window invokes on its controller for the form lifecycle, snapping, device and
 * language changes, mouse and key input, transform changes and overlay rendering, and for the
 * sequence dialogs.
 */
using System.Windows.Forms;
using System.Globalization;
using BRARERIX.Image;
using PluginInterface;

namespace ICCapture.Net
{
    public interface IMainViewController
    {
        void OnFormLoad();
        void OnFormClose();

        void OnSnapImage();

        void OnDeviceChange(string name);

        void OnSetLanguage(string lang);

        void OnShowHelp();

        /// <summary>
        /// An overload of the string form that takes the culture directly.
        /// </summary>
        void OnSetLanguage(CultureInfo cultureInfo);

        void OnLocationChanged();

        void OnSizeChanged();

        ImageDescriptor HistogramImage { get; }

        void OnMouseMove(MouseEventArgs e);
        void OnMouseClick(MouseEventArgs e);
        void OnMouseDoubleClick(MouseEventArgs e);
        void OnMouseDown(MouseEventArgs e);
        void OnMouseUp(MouseEventArgs e);
        void OnTransformChanged();
        /// <summary>
        /// Receives the render arguments used to draw the overlay.
        /// </summary>
        void OnRenderOverlay(RenderOverlayEventArgs renderer);

        void OnKeyDown(KeyEventArgs e);
        void OnKeyUp(KeyEventArgs e);

        void SaveToSequence();
        void ShowSequenceTimerDialog();
        void ShowSequenceSettingsDialog();
     }
}
