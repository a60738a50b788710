/*
 * Reads the screen DPI once, in the static constructor, from a Graphics made for a null window
 * handle, and exposes a scaling factor measured against 96 DPI.
 */
using System.Drawing;
using System.Runtime.InteropServices;

namespace BRARERIX.ScrollZoomWindow
{
	public class DPI
	{
		private enum DeviceCap : int
		{
			LOGPIXELSX = 88,
			LOGPIXELSY = 90
		}

		static DPI()
		{
			using(System.Drawing.Graphics g = System.Drawing.Graphics.FromHwnd(System.IntPtr.Zero))
			{
				int dpiX = (int)g.DpiX;
				int dpiY = (int)g.DpiY;
				DpiX = dpiX;
				DpiY = dpiY;
				// Only the horizontal DPI sets the factor; 144 DPI gives 1.5.
				ScalingFactor = (float)dpiX / 96f;
			}
		}

		public static float ScalingFactor { get; private set; }
		public static int DpiX { get; private set; }
		public static int DpiY { get; private set; }

		private static class NativeMethods
		{
			[DllImport("gdi32.dll")]
			public static extern int GetDeviceCaps(System.IntPtr hDC, int nIndex);
		}
	}
}
