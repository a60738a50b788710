/*
 * Gives plugins one object through which they reach the main view and the view model: menu
 * building, live-view transform values, coordinate conversion, device access and image saving are
 * all forwarded to View or Model. The host calls the On... methods to raise plugin-facing events.
 * Mouse input goes to the enabled plugins in list order unless one has taken capture through
 * SetCapture, in which case only that plugin receives it. SnapImage and GetTransformedImage fetch
 * a frame from the device and let each enabled plugin that has an overlay draw on it before it is
 * returned. Plugins can share named values either as stored objects or as a property that is read
 * on demand.
 */
using ImageSource;
using PluginInterface;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;
using System.Reflection;
using System.Threading.Tasks;
using System.Drawing;

namespace ICCapture.Net
{
    class PluginContext : IPluginContext
    {
		/// <summary>
		/// Created on first use in SnapImage. A base SynchronizationContext posts work to the
		/// thread pool, so the snap continuation never needs the thread that is blocked in Wait.
		/// Under a WinForms context it would be posted to that same blocked thread.
		/// </summary>
		private SynchronizationContext _syncCtx = null;
		/// <summary>
		/// Holds the most recent move event, set by OnMouseMove before plugins see it.
		/// </summary>
		private MouseEventArgs _lastMouseMove;

        public IMainView View { get; private set; }
		public MainViewModel Model { get; private set; }

		public DialogResult ShowSaveImageDialog(ref string filename) 
        {
			return this.View.ShowSaveImageDialog(ref filename);
        }

        public void SaveImage(System.Drawing.Bitmap img, string filename)
        {
			Model.SaveImage(img, filename, true);
        }

        public event EventHandler LiveViewTransformChanged;
        public event EventHandler<RenderOverlayEventArgs> LiveViewRenderOverlay;
        public event EventHandler<KeyEventArgs> LiveViewKeyDown;
        public event EventHandler<KeyEventArgs> LiveViewKeyUp;
        public event EventHandler DeviceChanged;
        public event EventHandler DeviceChange;

		public List<IPlugin> EnabledPlugins
		{
			get { return PluginManager.EnabledPlugins; }
		}

		/// <summary>
		/// Blocks until the device's async snap and the overlay pass have both finished, then
		/// returns the bitmap. resultImg is written inside the continuation and is safe to read
		/// only because Wait follows. If the snap task faulted, reading t.Result throws inside the
		/// continuation, and Wait rethrows it as an AggregateException. An exception from a plugin
		/// ends the overlay loop for the remaining plugins, but the image is still returned.
		/// </summary>
		public System.Drawing.Bitmap SnapImage()
        {
			if (_syncCtx == null)
				_syncCtx = new SynchronizationContext();

			var previousCtx = SynchronizationContext.Current;
			if (SynchronizationContext.Current != _syncCtx)
			{
				SynchronizationContext.SetSynchronizationContext(_syncCtx);
			}

			System.Drawing.Bitmap resultImg = null;


			// The scheduler is taken from _syncCtx, which was installed just above, so the
			// continuation runs on the thread pool.
			var continuation = Model.Device.SnapImageAsync().ContinueWith(t =>
			{
				if (t.IsCompleted)
				{
					Bitmap image = t.Result;
					resultImg = image;

					try
					{
						foreach (var plugin in PluginManager.EnabledPlugins)
						{

							if (!plugin.HasOverlay)
								continue;

							plugin.RenderOverlay(resultImg);
						}
					}
					catch
					{
					}
				}
			}, TaskScheduler.FromCurrentSynchronizationContext());
			// The scheduler holds the context it was made from, so the caller's own context is
			// put back before this thread waits.
			SynchronizationContext.SetSynchronizationContext(previousCtx);
			continuation.Wait();

            return resultImg;
        }

		/// <summary>
		/// The Bitmap is built over the descriptor's own buffer through Scan0, so plugin overlays
		/// draw straight into the returned image data. Any failure is logged and the descriptor is
		/// returned as it stands, which is null if the device call itself threw.
		/// </summary>
		public BRARERIX.Image.ImageDescriptor GetTransformedImage()
		{
			BRARERIX.Image.ImageDescriptor image = null;
			try
			{
				image = Model.Device.GetTransformedImage();
				using (var imagedata = image.GetImageData(System.Drawing.Imaging.ImageLockMode.ReadOnly, false))
				{
					var bitmap = new Bitmap(imagedata.Width, imagedata.Height, imagedata.Stride, System.Drawing.Imaging.PixelFormat.Format32bppArgb, imagedata.Scan0);
					foreach (var plugin in PluginManager.EnabledPlugins)
					{

						if (!plugin.HasOverlay)
							continue;

						plugin.RenderOverlay(bitmap);
					}
				}
			}
			catch (Exception ex)
			{
				Util.Log.WriteException(ex);
			}

			return image;
		}

		/// <summary>
		/// DeviceChanged and DeviceChange both pass this object as the sender, while the live-view
		/// events pass View.
		/// </summary>
		public void OnDeviceChanged()
		{
			if (DeviceChanged != null)
				DeviceChanged(this, EventArgs.Empty);
		}

		public void OnDeviceChange()
		{
			if (DeviceChange != null)
				DeviceChange(this, EventArgs.Empty);
		}

        public void OnTransformChanged()
        {
			if (LiveViewTransformChanged != null)
				LiveViewTransformChanged(View, EventArgs.Empty);
        }


		public void OnMouseMove(MouseEventArgs e)
		{
			_lastMouseMove = e;
			InvokePluginMouseEvent(p => p.OnMouseMove(e));
		}

		public void OnMouseClick(MouseEventArgs e)
		{
			InvokePluginMouseEvent(p => p.OnMouseClick(e));
		}

		public void OnMouseDoubleClick(MouseEventArgs e)
		{
			InvokePluginMouseEvent(p => p.OnMouseDoubleClick(e));
		}

		public void OnMouseDown(MouseEventArgs e)
		{
			InvokePluginMouseEvent(p => p.OnMouseDown(e));
		}

		public void OnMouseUp(MouseEventArgs e)
		{
			InvokePluginMouseEvent(p => p.OnMouseUp(e));
		}

		/// <summary>
		/// While a plugin holds capture, only that plugin gets the event, whether or not it is in
		/// the enabled list. Otherwise each enabled plugin gets it in list order, and the loop
		/// stops at the first one that takes capture inside its handler. For example, with plugins
		/// A, B and C, if B calls SetCapture(B) in OnMouseDown, then A and B see that down event
		/// and C does not. Every later event goes only to B until capture is released.
		/// </summary>
		private void InvokePluginMouseEvent(Action<IPlugin> method)
        {
			if (CapturedPlugin != null)
			{
				method(CapturedPlugin);
				return;
			}

			foreach (var plugin in PluginManager.EnabledPlugins)
			{

				method(plugin);
				
				// stop invokation if plugin captured the mouse.
				if (CapturedPlugin == plugin)
				{
					break;
				}
			}
        }
		
		public IPlugin CapturedPlugin { get; private set; }

		/// <summary>
		/// Returns the previous holder so the caller can restore it afterwards. Passing null
		/// releases capture, and dispatch goes back to all enabled plugins.
		/// </summary>
		public IPlugin SetCapture(IPlugin plugin)
		{
			IPlugin result = CapturedPlugin;

			CapturedPlugin = plugin;

			return result;
		}

		public void OnRenderOverlay(RenderOverlayEventArgs e)
		{
			if (LiveViewRenderOverlay != null)
				LiveViewRenderOverlay(View, e);
		}

		public void OnKeyDown(KeyEventArgs e)
		{
			if (LiveViewKeyDown != null)
				LiveViewKeyDown(View, e);
		}

		public void OnKeyUp(KeyEventArgs e)
		{
			if (LiveViewKeyUp != null)
				LiveViewKeyUp(View, e);
		}

		/// <summary>
		/// Two lookup tables for shared values. GetExternalValue checks the property registrations
		/// first, so a name registered both ways always yields the live property value.
		/// </summary>
		Dictionary<string, ExternalValueDelegateConatiner> _externalValueDelegates = new Dictionary<string, ExternalValueDelegateConatiner>();
		Dictionary<string, ExternalValueContainer> _externalValues = new Dictionary<string, ExternalValueContainer>();

		private class ExternalValueDelegateConatiner
		{
			public PropertyInfo PorpertyInfo { get; set; }
			public object Context { get; set; }
		}

		/// <summary>
		/// Serialises the object-value overload of SetExternalValue and GetExternalValue.
		/// </summary>
		object _externalValueLock = new object();

		
		public PluginContext(IMainView view, MainViewModel model)
        {
            View = view;
			Model = model;
        }

        public float LiveViewAngle
        {
            get { return View.Transform.Angle; }
        }

		public float LiveViewZoomfactor
		{
			get { return View.Transform.Zoomfactor; }
		}

		public bool LiveViewHFlip
		{
			get { return View.Transform.HFlip; }
		}

		public bool LiveViewVFlip
		{
			get { return View.Transform.VFlip; }
		}
		
		public PointF LiveViewOrigin
        {
			get { return View.Transform.Origin; }
        }

        public PointF DataPointFromWindowPoint(PointF p)
        {
			return View.DataPointFromWindowPoint(p);
        }

        public PointF WindowPointFromDataPoint(PointF p)
        {
			return View.WindowPointFromDataPoint(p);
        }

        public void SetMenuEnabled(string tabName, bool enabled)
        {
			View.SetMenuEnabled(tabName, enabled);
        }

		public void SetMenuItemEnabled(string itemName, bool enabled)
		{
			View.SetMenuItemEnabled(itemName, enabled);
		}

        public void RemoveMenuItem(string itemName)
        {
			View.RemoveMenuItem(itemName);
        }

        public void ClearMenu(string tabName, string groupName)
        {
			View.ClearMenu(tabName, groupName);
        }

        public IMenuTextBox AddMenuTextBox(string tabName, string groupName, string controlName)
        {

			return View.AddMenuTextBox(tabName, groupName, controlName);
        }

        public IMenuLabel AddMenuLabel(string tabName, string groupName, string controlName)
        {
			return View.AddMenuLabel(tabName, groupName, controlName);
        }

        public IMenuButton AddMenuButton(string tabName, string groupName, string controlName)
        {

			return View.AddMenuButton(tabName, groupName, controlName);
        }

        public IMenuAbsSliderButton AddMenuButtonAbsoluteSlider(string tabName, string groupName, string controlName)
        {
			return View.AddMenuButtonAbsoluteSlider(tabName, groupName, controlName);
        }

		public IMenuSliderButton AddMenuButtonSlider(string tabName, string groupName, string controlName)
		{
			return View.AddMenuButtonSlider(tabName, groupName, controlName);
		}

        public IMenuListButton AddMenuButtonList(string tabName, string groupName, string controlName)
        {
			return View.AddMenuButtonList(tabName, groupName, controlName);
        }

        public IMenuCheckBox AddMenuCheckBox(string tabName, string groupName, string controlName)
        {
			return View.AddMenuCheckBox(tabName, groupName, controlName);
        }

		public IMenuComboBox AddMenuComboBox(string tabName, string groupName, string controlName)
		{
			return View.AddMenuComboBox(tabName, groupName, controlName);
		}

		public IMenuContainer AddMenuContainer(string tabName, string groupName, string controlName)
		{
			return View.AddMenuContainer(tabName, groupName, controlName);
		}

        public Panel AddMenuPanel(string tabName, string groupName, string controlName)
        {
			return View.AddMenuPanel(tabName, groupName, controlName);
        }

        public ImageSource.VideoCaptureDevice Device
        {
			get { return this.Model.Device; }
		}

		public string CommonApplicationData
		{
			get { return Model.CommonApplicationData; }
		}

        public string ProgramName
        {
			get { return Model.ProgramName; }
        }

		public string ProgramPath
		{
			get { return this.Model.ProgramPath; }
		}

        public Size LiveViewSize
        {
			get { return View.LiveViewSize; }
        }

        /// <summary>
        /// View must be a Control; otherwise the cast throws InvalidCastException.
        /// </summary>
        public Control MainForm
        {
			get { return (Control)View; }
        }

		public Control LiveView
		{
			get { return View.LiveView; }
		}


		/// <summary>
		/// The first registration for a name wins, and later calls with the same name are ignored.
		/// The property is read from ctx each time GetExternalValue is called, so readers see its
		/// current value.
		/// </summary>
		public void SetExternalValue(string name, PropertyInfo info, object ctx)
		{
			if (!_externalValueDelegates.ContainsKey(name))
			{
				var delegateContainer = new ExternalValueDelegateConatiner();
				delegateContainer.PorpertyInfo = info;
				delegateContainer.Context = ctx;
				_externalValueDelegates[name] = delegateContainer;
			}
		}

		/// <summary>
		/// For an existing name, the value is replaced in place and the container keeps the type of
		/// the first value. For a new name, a null value throws at GetType.
		/// </summary>
		public void SetExternalValue(string name, object value)
		{
			lock (_externalValueLock)
			{
				if (_externalValues.ContainsKey(name))
				{
					_externalValues[name].Value = value;
				}
				else
				{
					var c = new ExternalValueContainer(value.GetType(), value);
					_externalValues[name] = c;
				}
			}
		}

		/// <summary>
		/// Lookup order is property registration, then stored value, then null for an unknown name.
		/// </summary>
		public object GetExternalValue(string name)
		{
			lock (_externalValueLock)
			{
				if (_externalValueDelegates.ContainsKey(name))
				{
					var delegateContainer = _externalValueDelegates[name];
					return delegateContainer.PorpertyInfo.GetValue(delegateContainer.Context, null);
				}
				else if (_externalValues.ContainsKey(name))
				{
					return _externalValues[name].Value;
				}
				else
				{
					return null;
				}
			}

		}

	}

}
