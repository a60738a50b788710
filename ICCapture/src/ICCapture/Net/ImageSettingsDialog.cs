/*
 * Builds the dialog's designer controls, then sets the localization manager's resource source and
 * passes this dialog to it for updating.
 */
using System.Windows.Forms;

namespace ICCapture.Net {
	public partial class ImageSettingsDialog : Form {
		public ImageSettingsDialog() {
			InitializeComponent();
			// Localization
			Util.LocalizationManager.Resource = Localization.ResourceManager;
			Util.LocalizationManager.UpdateControl(this);
		}
	}
}
