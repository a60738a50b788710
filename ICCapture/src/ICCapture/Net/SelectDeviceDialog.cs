/*
 * Lets the user pick a video capture device by name from a list that follows changes to the device
 * list. The constructor subscribes to the static DeviceListChanged event, and both that event and
 * Load call UpdateDevices. UpdateDevices marshals onto the dialog's thread and merges added and
 * removed names into the list box. The selection handler mirrors the chosen item into
 * SelectedDevice, which the caller reads after OK or a double-click closes the dialog.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Reflection;

namespace ICCapture.Net
{
	public partial class SelectDeviceDialog : Form
	{
		/// <summary>
		/// The size and top-left point of the area the dialog is centred over in Load.
		/// </summary>
		private Size _size;
		private Point _p;
		

		public string SelectedDevice { get; private set; }

		public SelectDeviceDialog(Size size, Point p)
		{
			InitializeComponent();
			Util.LocalizationManager.Resource = Localization.ResourceManager;
			Util.LocalizationManager.UpdateControl(this);
			ImageSource.VideoCaptureDevice.DeviceListChanged += VideoCaptureDevice_DeviceListChanged;
			_size = size;
			_p = p;

		}

		private void VideoCaptureDevice_DeviceListChanged(object sender, ImageSource.DeviceListChangedEventArgs e)
		{
			this.UpdateDevices();
		}

		/// <summary>
		/// Example: with _p = (100, 50), _size = 800x600 and a 400x180 dialog, X = 100 + 400 - 200
		/// = 300 and Y = 50 + 300 - 90 = 260.
		/// </summary>
		private void SelectDeviceDialog_Load(object sender, EventArgs e)
		{
			// open the dialog at the center
			this.Location = new Point(_p.X + _size.Width / 2 - this.Size.Width / 2, _p.Y + _size.Height / 2 - this.Size.Height / 2);

			// With an empty name, the first fill finds no match and falls back to index 0.
			SelectedDevice = string.Empty;

			UpdateDevices();
			
		}

		private void UpdateDevices()
		{
			// The list event can arrive before the handle exists or after disposal, and Invoke
			// needs a live handle.
			if (this.IsDisposed || !this.Created)
			{
				return;
			}

			this.Invoke(new MethodInvoker(() =>
				{
					var devices = ImageSource.VideoCaptureDevice.UniqueDeviceList;
					var inList = listBox1.Items.OfType<string>().ToList();
					var newDevs = devices.Where(d => !inList.Contains(d));
					var remDevs = inList.Where(d => !devices.Contains(d));

					// remove the removed devices
					foreach (var r in remDevs)
					{
						listBox1.Items.Remove(r);
					}

					// add new ones
					foreach (var d in newDevs)
					{
						listBox1.Items.Add(d);
					}
               
					// Restores the previous device by name; FindIndex gives -1 if it is gone. Each
					// SelectedIndex change runs the selection handler, so SelectedDevice ends up
					// as the first item, or empty when the list is empty.
					listBox1.SelectedIndex = listBox1.Items.OfType<string>().ToList().FindIndex(i => i == SelectedDevice);
					if (listBox1.SelectedIndex < 0 && listBox1.Items.Count > 0)
					{
						listBox1.SelectedIndex = 0;
					}
				}
				));
		}

		private void cmdOK_Click(object sender, EventArgs e)
		{
			this.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.Close();
		}

		private void cmdCancel_Click(object sender, EventArgs e)
		{
			this.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.Close();
		}

		private void listBox1_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (listBox1.SelectedItem != null)
			{
				SelectedDevice = listBox1.SelectedItem.ToString();
			}
			else
			{
				SelectedDevice = string.Empty;
			}
		}

		private void cmdUpdate_Click(object sender, EventArgs e)
		{
			this.UpdateDevices();
		} 

		/// <summary>
		/// A double-click on an empty list leaves SelectedDevice empty and keeps the dialog open.
		/// </summary>
		private void listBox1_MouseDoubleClick(object sender, MouseEventArgs e)
		{
			if (!string.IsNullOrEmpty(SelectedDevice))
			{
				DialogResult = System.Windows.Forms.DialogResult.OK;
				this.Close();
			}
		}


	}
}
