/*
 * Shows histograms of an image whose pixels are 4 bytes each, ordered blue, green, red. UpdateData
 * locks the image and counts each byte value of red, green, blue and a weighted luminance into
 * 256-bin arrays. It then computes the mean, the mean absolute deviation and the lowest and
 * highest used bin for the current mode, optionally compresses the counts logarithmically, and
 * invalidates the form. OnPaint reads those arrays and the mode to draw one or three filled graphs
 * with axes, and refreshes the Info labels. The controls only set fields: the scale choice takes
 * effect on the next UpdateData, the zero checkbox on the next paint, and a mode change resizes
 * the form and repaints at once.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using System.Drawing;
using System.Windows.Forms;

using BRARERIX.Image;

namespace ICCapture.Net
{
public class HistogramDialog : Form
{
		/// <summary>
		/// These volatile flags and values are written by the event handlers and UpdateData, and
		/// read by OnPaint and DrawGraph.
		/// </summary>
		private volatile bool _useLog = false;
		private volatile bool _drawZeros = false;
		private volatile int _selectedIndex = 0;
		private volatile int _viewMax = 0;
		private volatile int _imgSize = 0;

		/// <summary>
		/// Bins are indexed by byte value 0..255 and hold pixel counts, or their base-1.1 logs
		/// after a logarithmic UpdateData; UpdateData replaces these references rather than
		/// clearing them. All start at zero, which makes OnPaint draw nothing until data arrives.
		/// </summary>
		private int[] _histogramR = new int[256];
		private int[] _histogramG = new int[256];
		private int[] _histogramB = new int[256];
		private int[] _histogramGrey = new int[256];
		/// <summary>
		/// These are unscaled sizes of one graph; OnPaint multiplies them by DPI.ScalingFactor, and
		/// cboMode_SelectedIndexChanged sets the height to 90 for the three-graph RGB mode or 220
		/// otherwise.
		/// </summary>
		private volatile int _graphHeight = 220;
		private volatile int _graphWidth = 270;

		/// <summary>
		/// The field order matches the blue, green, red byte order of each 4-byte pixel;
		/// GetHistogram casts a byte pointer to this struct and never reads the fourth byte.
		/// </summary>
		private struct Pixel
		{
			public byte b, g, r; 
		}

		private volatile int _min = 0;
		private volatile int _max = 0;
		private volatile float _mean = 0.0f;
		private volatile int _centralValue = 0;
		private volatile float _deriviation = 0.0f;

		private System.ComponentModel.IContainer components = null;
		private GroupBox grpScale;
		private RadioButton radioLog;
		private RadioButton radioLinear;
		private Button cmdClose;
		private CheckBox chkZero;
		private ComboBox cboMode;
		private GroupBox grpInfo;
		private Label lblMinTxt;
		private Label lblDeviationTxt;
		private Label lblMeanTxt;
		private Label lblMaxTxt;

		public HistogramDialog()
		{
			InitializeComponent();
			Util.LocalizationManager.Resource = Localization.ResourceManager;
			Util.LocalizationManager.UpdateControl(this);
			// The combo box starts with no selection, so setting index 0 raises
			// SelectedIndexChanged and sizes the form for RGB mode.
			cboMode.SelectedIndex = 0;
		}

		private void radioLinear_CheckedChanged(object sender, EventArgs e)
		{
			_useLog = false;
		}

		private void radioLog_CheckedChanged(object sender, EventArgs e)
		{
			_useLog = true;
		}

		private void chkZero_CheckedChanged(object sender, EventArgs e)
		{
			_drawZeros = chkZero.Checked;
		}

		/// <summary>
		/// Stores the mode for OnPaint and resizes the client area to fit. RGB mode stacks three
		/// graphs of height 90, each with 30 spacing: at scaling 1.0 that is 10 + 120 * 3 = 370
		/// pixels, while single-channel modes use 220 + 40 = 260. Statistics are not recomputed
		/// here; they still belong to the mode that was active at the last UpdateData.
		/// </summary>
		private void cboMode_SelectedIndexChanged(object sender, EventArgs e)
		{
			_selectedIndex = cboMode.SelectedIndex;
			switch(_selectedIndex)
			{
			case 0:
				_graphHeight = 90;
				this.ClientSize = new Size(this.ClientSize.Width, 10 + (int)((_graphHeight + 30) * DPI.ScalingFactor * 3));
				cmdClose.Location = new Point(cmdClose.Location.X, this.ClientSize.Height - cmdClose.Size.Height - 5);
				break;
			default:
				_graphHeight = 220;
				this.ClientSize = new Size(this.ClientSize.Width, (int)((_graphHeight + 40) * DPI.ScalingFactor));
				cmdClose.Location = new Point(cmdClose.Location.X, this.ClientSize.Height - cmdClose.Size.Height - 5);
				break;
			}
			Invalidate();
		}

		private void cmdClose_Click(object sender, EventArgs e)
		{
			Close();
		}

		private void DrawHistogram(System.Drawing.Graphics g, int[] data, int x, int y, int width, int height, int maximum, Brush b)
		{
			// Each bin becomes a vertex. x spreads the 256 bins across the width, so bin 128 at
			// width 270 lands 135 px right of x + 10. y rises from the baseline y + 9 by value /
			// maximum of the height, and the caller passes a nonzero maximum.
			var points = data.Select((value, index) => new PointF(x + 10 + (float)index / (float)256 * width, y + 10 - 1 - (float)value / (float)maximum * height)).ToList();
			// Closing the outline along the baseline at both ends makes the curve a fillable area.
			// The baseline meets the axis DrawGraph draws at its y + height - 1, because OnPaint
			// passes top + height here and top + 10 there.
			points.Add(new PointF(x + 10 + width, y + 10 - 1));
			points.Add(new PointF(x + 10, y + 10 - 1));
			var path = new System.Drawing.Drawing2D.GraphicsPath(System.Drawing.Drawing2D.FillMode.Winding);
			path.AddPolygon(points.ToArray());
			g.FillPath(b, path);
		}

		private void DrawZeros(System.Drawing.Graphics g, int[] data, int x, int y, int width, int height)
		{
			if (_drawZeros) {
				// w is one bin's width, width / 256; each empty bin gets a yellow column over the
				// full graph height.
				float w = (float)0.00390625 * width;
				for (int i = 0; i < data.Length; i++) {
					if (data[i] == 0) {
						g.FillRectangle(Brushes.Yellow, x + (float)i / (float)256 * width, y, w, height);
					}
				}
			}
		}

		private static int LogX(int val, double x)
		{
			// Returns the logarithm of val to base x, truncated toward zero: LogX(5000, 1.1) is
			// 8.517 / 0.0953, about 89.4, giving 89. A count of 1 gives 0.
			return (int)(Math.Log(val) / Math.Log(x));
		}

		private unsafe void GetHistogram(byte* srcPtr, int width, int height, int stride, int[] r, int[] g, int[] b, int[] lum)
		{
			Pixel* p; 
			byte* dest;
			int p_r, p_g, p_b, ylum; 
			
			_imgSize = width * height;
			for (int y = 0; y < height; y++) {
				dest = srcPtr + stride * y;
				for (int x = 0; x < width; x++) {
					// Each pixel is 4 bytes wide; rows advance by stride rather than width * 4,
					// since rows may be padded.
					p = (Pixel*)(dest + x * 4);
					p_r = p->r;
					p_g = p->g;
					p_b = p->b;
					b[p_b]++ ; 
					g[p_g]++ ; 
					r[p_r]++ ; 
					// The luminance is truncated to an int: r = 100, g = 50, b = 200 gives 29.9 +
					// 29.35 + 22.8 = 82.05, which lands in bin 82. The weights add up to 1, so
					// byte inputs stay within the 256 bins.
					ylum = (int)(p_r * 0.299f + p_g * 0.587f + p_b * 0.114f);
					lum[ylum]++ ; 
				}
			}
		}

		/// <summary>
		/// Fresh arrays are filled while the image data is locked read-only and only then swapped
		/// into the fields, so OnPaint never sees half-filled arrays.
		/// </summary>
		public unsafe void UpdateData(BRARERIX.Image.ImageDescriptor img)
		{
			int[] r = new int[256];
			int[] g = new int[256];
			int[] b = new int[256];
			int[] y = new int[256];

			using (ImageData data = img.GetImageData(System.Drawing.Imaging.ImageLockMode.ReadOnly, false)) {
				byte* p = (byte*)((IntPtr)data.Scan0).ToPointer();
				GetHistogram(p, img.Width, img.Height, data.Stride, r, g, b, y);
			}

			_histogramR = r;
			_histogramG = g;
			_histogramB = b;
			_histogramGrey = y;

			// The statistics use linear counts and the mode selected at this moment, which is why
			// they come before the optional log transform below.
			_mean = GetMean(_selectedIndex, _histogramR, _histogramG, _histogramB, _histogramGrey);
			_deriviation = GetDerivation(_selectedIndex, _mean, _histogramR, _histogramG, _histogramB, _histogramGrey);
			_min = GetMinimum(_selectedIndex, _histogramR, _histogramG, _histogramB, _histogramGrey);
			_max = GetMaximum(_selectedIndex, _histogramR, _histogramG, _histogramB, _histogramGrey);
			// Largest bin count. For example, 5000 pixels in the fullest bin gives
			// 5000. This is only the axis label; the plotted scale uses the unscaled maximum in
			// OnPaint.
			_viewMax = Math.Max(_histogramGrey.Max(), Math.Max(Math.Max(_histogramG.Max(), _histogramR.Max()), _histogramB.Max()));
			// Empty bins stay 0 and other bins are replaced in place by their base-1.1 log, so
			// 5000 becomes 89 and 1 becomes 0. _useLog follows the radio buttons but is applied
			// only here, so a scale change shows after the next UpdateData.
			if (_useLog)
			{
				for (int i = 0; i < _histogramR.Length; i++)
				{
					if (_histogramR[i] > 0)
					{
						_histogramR[i] = LogX(_histogramR[i], 1.1);
					}
					if (_histogramG[i] > 0)
					{
						_histogramG[i] = LogX(_histogramG[i], 1.1);
					}
					if (_histogramB[i] > 0)
					{
						_histogramB[i] = LogX(_histogramB[i], 1.1);
					}
					if (_histogramGrey[i] > 0)
					{
						_histogramGrey[i] = LogX(_histogramGrey[i], 1.1);
					}
				}
			}


			Invalidate();
		}

		/// <summary>
		/// Draws the axes, tick marks at the top and middle of the value axis, and the labels. The
		/// top label is _viewMax and the middle one is half of it, for example 2500 for 5000, or in
		/// log mode LogX(2500, 1.1) = 82. The bottom axis is labelled 0, 127 and 255 at its left,
		/// middle and right ends.
		/// </summary>
		private void DrawGraph(System.Drawing.Graphics g, int x, int y, int width, int height, int maximum)
		{		
			g.DrawLine(Pens.Black, x, y, x, y + height + 5);
			g.DrawLine(Pens.Black, x - 5, y + height - 1, x + width + 5, y + height - 1);	
			g.DrawLine(Pens.Black, x - 2, y - 1, x + 2, y - 1);
			g.DrawLine(Pens.Black, x - 2, y - 1 + height / 2, x + 2, y - 1 + height / 2);

			string axisLabel = _viewMax.ToString();
			var font = new Font("Arial", 7);
			var size = g.MeasureString(axisLabel, font);
			g.DrawString(axisLabel, font, Brushes.Black, new PointF(x - 2 - size.Width, y - 5));

			if (_useLog)
				axisLabel = LogX(_viewMax / 2, 1.1).ToString();
			else
				axisLabel = (_viewMax / 2).ToString();
				
			size = g.MeasureString(axisLabel, font);
			g.DrawString(axisLabel, font, Brushes.Black, new PointF(x - 2 - size.Width, y - 5 + height / 2));	
			
			DrawString(g, font, "0", x, y + height);
			DrawString(g, font, "127", x + width / 2, y + height);
			g.DrawLine(Pens.Black, x + width / 2, y + height, x + width / 2, y + height + 5);
			DrawString(g, font, "255", x + width, y + height);
			g.DrawLine(Pens.Black, x + width, y + height, x + width, y + height + 5);
		}

		/// <summary>
		/// Centres text horizontally on x and places it 6 px below y, for the labels under the
		/// bottom axis.
		/// </summary>
		private void DrawString( System.Drawing.Graphics g, System.Drawing.Font f, string text, float x, float y )
		{
			System.Drawing.SizeF size = g.MeasureString(text, f);

			g.DrawString(text, f, System.Drawing.Brushes.Black, new System.Drawing.PointF(x - size.Width / 2, y + 6));
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);

			// Only the red, green and blue arrays set the vertical scale. An all-zero result means
			// there is no data yet, and returning here also leaves the Info labels untouched.
			int maximum = Math.Max(Math.Max(_histogramG.Max(), _histogramR.Max()), _histogramB.Max());
			if (maximum == 0)
				return;

			int graphWidth = _graphWidth;
			int graphHeight = _graphHeight;
			int paddingLeft = 40;
			int paddingTop = 0;

			// Padding and graph size are kept in unscaled units and scaled here, just as
			// cboMode_SelectedIndexChanged scales the form height.
			paddingLeft = (int)(paddingLeft * DPI.ScalingFactor);
			paddingTop = (int)(paddingTop * DPI.ScalingFactor);
			graphWidth = (int)(graphWidth * DPI.ScalingFactor);
			graphHeight = (int)(graphHeight * DPI.ScalingFactor);
			
			switch(_selectedIndex)
			{
			// RGB mode stacks the red, green and blue graphs. Each lower graph moves down by one
			// graph height plus a further 30 scaled pixels, matching the form height set for this
			// mode.
			case 0:
				DrawHistogram(e.Graphics, _histogramR, paddingLeft, paddingTop + graphHeight, graphWidth, graphHeight, maximum, Brushes.Red);
				DrawZeros(e.Graphics, _histogramR, paddingLeft + 10, paddingTop + 10, graphWidth, graphHeight);
				DrawGraph(e.Graphics, paddingLeft + 10, paddingTop + 10, graphWidth, graphHeight, maximum);

				paddingTop += (int)(30 * DPI.ScalingFactor);
				DrawHistogram(e.Graphics, _histogramG, paddingLeft, paddingTop + graphHeight * 2, graphWidth, graphHeight, maximum, Brushes.Green);
				DrawZeros(e.Graphics, _histogramG, paddingLeft + 10, paddingTop + 10 + graphHeight, graphWidth, graphHeight);
				DrawGraph(e.Graphics, paddingLeft + 10, paddingTop + 10 + graphHeight, graphWidth, graphHeight, maximum);

				paddingTop += (int)(30 * DPI.ScalingFactor);
				DrawHistogram(e.Graphics, _histogramB, paddingLeft, paddingTop + graphHeight * 3, graphWidth, graphHeight, maximum, Brushes.Blue);
				DrawZeros(e.Graphics, _histogramB, paddingLeft + 10, paddingTop + 10 + 2 * graphHeight, graphWidth, graphHeight);
				DrawGraph(e.Graphics, paddingLeft + 10, paddingTop + 10 + graphHeight * 2, graphWidth, graphHeight, maximum);
				break;
			case 1:
				// Single-channel modes draw one graph at the top; DrawZeros gets a fixed top of
				// 10, which equals paddingTop + 10 while paddingTop is 0.
				DrawHistogram(e.Graphics, _histogramR, paddingLeft, paddingTop + graphHeight, graphWidth, graphHeight, maximum, Brushes.Red);
				DrawZeros(e.Graphics, _histogramR, paddingLeft + 10, 10, graphWidth, graphHeight);
				DrawGraph(e.Graphics, paddingLeft + 10, paddingTop + 10, graphWidth, graphHeight, maximum);
				break;
			case 2:
				DrawHistogram(e.Graphics, _histogramG, paddingLeft, paddingTop + graphHeight, graphWidth, graphHeight, maximum, Brushes.Green);
				DrawZeros(e.Graphics, _histogramG, paddingLeft + 10, 10, graphWidth, graphHeight);
				DrawGraph(e.Graphics, paddingLeft + 10, paddingTop + 10, graphWidth, graphHeight, maximum);
				break;
			case 3:
				DrawHistogram(e.Graphics, _histogramB, paddingLeft, paddingTop + graphHeight, graphWidth, graphHeight, maximum, Brushes.Blue);
				DrawZeros(e.Graphics, _histogramB, paddingLeft + 10, 10, graphWidth, graphHeight);
				DrawGraph(e.Graphics, paddingLeft + 10, paddingTop + 10, graphWidth, graphHeight, maximum);
				break;
			case 4:
				DrawHistogram(e.Graphics, _histogramGrey, paddingLeft, paddingTop + graphHeight, graphWidth, graphHeight, maximum, Brushes.Gray);
				DrawZeros(e.Graphics, _histogramGrey, paddingLeft + 10, 10, graphWidth, graphHeight);
				DrawGraph(e.Graphics, paddingLeft + 10, paddingTop + 10, graphWidth, graphHeight, maximum);
				break;
			}

			// The Info labels are refreshed on every paint from the values UpdateData stored.
			lblMeanTxt.Text = "Mean: " + _mean.ToString();
			lblDeviationTxt.Text = "Deviation: " + _deriviation.ToString();
			lblMinTxt.Text = "Minimum: " + _min.ToString();
			lblMaxTxt.Text = "Maximum: " + _max.ToString();
		}
		/// <summary>
		/// Finds the lowest bin with any pixel for the mode: mode 0 pools red, green and blue, and
		/// modes 1 to 4 pick red, green, blue or luminance. It returns 0 when bin 0 is used, when
		/// no bin is used, or when the mode is unknown.
		/// </summary>
		private int GetMinimum(int type, int[] r, int[] g, int[] b, int[] y)
		{
			switch (type)
			{
				case 0:
					for (int i = 0; i < 256; i++)
					{
						if ((r[i] + g[i] + b[i]) > 0)
					 	{
							return i;
					 	}	
				 	}
					break;
				case 1:
					for (int i = 0; i < 256; i++)
				 	{
						if (r[i] > 0)
					 	{
							return i;
						}
					}
					break;
				case 2:
					for (int i = 0; i < 256; i++)
				 	{
						if (g[i] > 0)
				 		{
							return i;
						}
					}
					break;
				case 3:
					for (int i = 0; i < 256; i++)
					{
						if (b[i] > 0)
						{
							return i;
						}
					}
					break;
				case 4:
					for (int i = 0; i < 256; i++)
				 	{
						if (y[i] > 0)
						{
							return i;
						}
				 	}
					break;
			}
			return 0;
		}

		/// <summary>
		/// Mirrors GetMinimum, scanning down from 255 for the highest used bin; it also returns 0
		/// when nothing is found.
		/// </summary>
		private int GetMaximum(int type, int[] r, int[] g, int[] b, int[] y)
		{
			switch (type)
			{
				case 0:
					for (int i = 255; i >= 0; i--)
					{
						if ((r[i] + g[i] + b[i]) > 0)
						{
							return i;
						}
					}
					break;
				case 1:
					for (int i = 255; i >= 0; i--)
					{
						if (r[i] > 0)
						{
							return i;
						}
					}
					break;
				case 2:
					for (int i = 255; i >= 0; i--)
					{
						if (g[i] > 0)
						{
							return i;
						}
					}
					break;
				case 3:
					for (int i = 255; i >= 0; i--)
					{
						if (b[i] > 0)
						{
							return i;
						}
					}
					break;
				case 4:
					for (int i = 255; i >= 0; i--)
					{
						if (y[i] > 0)
						{
							return i;
						}
					}
					break;
			}
			return 0;
		}

		/// <summary>
		/// Computes the mean absolute deviation: the sum of |mean - i| times each bin count,
		/// divided by the total count. With two pixels at 10 and one at 40 (mean 20) that is (10 *
		/// 2 + 20) / 3 = 13.33. In mode 0 each pixel counts three times, once per channel, and a
		/// total of 0 makes the float division give NaN.
		/// </summary>
		private float GetDerivation(int type, float mean, int[] r, int[] g, int[] b, int[] y)
		{
			float temp = 0.0f;
			int total = 0;
			for (int i = 0; i < 256; i++)
			{
				switch (type)
				{
					case 0:
						total += r[i] + g[i] + b[i]; 
						temp += Math.Abs(mean - i) * r[i];
						temp += Math.Abs(mean - i) * g[i];
						temp += Math.Abs(mean - i) * b[i];
						break;
					case 1:
						total += r[i]; 
						temp += Math.Abs(mean - i) * r[i];
						break;
					case 2:
						total += g[i]; 
						temp += Math.Abs(mean - i) * g[i];
						break;
					case 3:
						total += b[i]; 
						temp += Math.Abs(mean - i) * b[i];
						break;
					case 4:
						total += y[i]; 
						temp += Math.Abs(mean - i) * y[i];
						break;
				}
			}
			return temp / (float)total;
		}

		/// <summary>
		/// Computes the weighted mean of bin indices, the sum of i times count over the total
		/// count: two pixels at 10 and one at 40 give (20 + 40) / 3 = 20. Mode 0 pools all three
		/// channels, and an empty histogram yields NaN.
		/// </summary>
		private float GetMean(int type, int[] r, int[] g, int[] b, int[] y)
		{
			float temp = 0.0f;
			int total = 0;
			for (int i = 0; i < 256; i++)
			{
				switch (type)
				{
					case 0:
						total += r[i] + g[i] + b[i]; 
						temp += i * r[i];
						temp += i * g[i];
						temp += i * b[i];
						break;
					case 1:
						total += r[i]; 
						temp += i * r[i];
						break;
					case 2:
						total += g[i]; 
						temp += i * g[i];
						break;
					case 3:
						total += b[i]; 
						temp += i * b[i];
						break;
					case 4:
						total += y[i]; 
						temp += i * y[i];
						break;
				}
			}
			return temp / (float)total;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Linear scale is checked initially, matching _useLog's default of false, and the Close
		/// button is created hidden.
		/// </summary>
		private void InitializeComponent()
		{
			this.grpScale = new GroupBox();
			this.radioLog = new RadioButton();
			this.radioLinear = new RadioButton();
			this.cmdClose = new Button();
			this.chkZero = new CheckBox();
			this.cboMode = new ComboBox();
			this.grpInfo = new GroupBox();
			this.lblMinTxt = new Label();
			this.lblDeviationTxt = new Label();
			this.lblMeanTxt = new Label();
			this.lblMaxTxt = new Label();
			this.grpScale.SuspendLayout();
			this.grpInfo.SuspendLayout();
			this.SuspendLayout();
			// 
			// grpScale
			// 
			this.grpScale.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			this.grpScale.Controls.Add(this.radioLog);
			this.grpScale.Controls.Add(this.radioLinear);
			this.grpScale.Location = new Point(510, 95);
			this.grpScale.Margin = new Padding(4, 5, 4, 5);
			this.grpScale.Name = "grpScale";
			this.grpScale.Padding = new Padding(4, 5, 4, 5);
			this.grpScale.Size = new Size(234, 114);
			this.grpScale.TabIndex = 10;
			this.grpScale.TabStop = false;
			this.grpScale.Text = "Scale";
			// 
			// radioLog
			// 
			this.radioLog.AutoSize = true;
			this.radioLog.Location = new Point(9, 65);
			this.radioLog.Margin = new Padding(4, 5, 4, 5);
			this.radioLog.Name = "radioLog";
			this.radioLog.Size = new Size(116, 24);
			this.radioLog.TabIndex = 1;
			this.radioLog.Text = "Logarithmic";
			this.radioLog.UseVisualStyleBackColor = true;
			this.radioLog.CheckedChanged += new EventHandler(this.radioLog_CheckedChanged);
			// 
			// radioLinear
			// 
			this.radioLinear.AutoSize = true;
			this.radioLinear.Checked = true;
			this.radioLinear.Location = new Point(9, 29);
			this.radioLinear.Margin = new Padding(4, 5, 4, 5);
			this.radioLinear.Name = "radioLinear";
			this.radioLinear.Size = new Size(78, 24);
			this.radioLinear.TabIndex = 0;
			this.radioLinear.TabStop = true;
			this.radioLinear.Text = "Linear";
			this.radioLinear.UseVisualStyleBackColor = true;
			this.radioLinear.CheckedChanged += new EventHandler(this.radioLinear_CheckedChanged);
			// 
			// cmdClose
			// 
			this.cmdClose.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			this.cmdClose.Location = new Point(632, 385);
			this.cmdClose.Margin = new Padding(4, 5, 4, 5);
			this.cmdClose.Name = "cmdClose";
			this.cmdClose.Size = new Size(112, 35);
			this.cmdClose.TabIndex = 9;
			this.cmdClose.Text = "Close";
			this.cmdClose.UseVisualStyleBackColor = true;
			this.cmdClose.Visible = false;
			this.cmdClose.Click += new EventHandler(this.cmdClose_Click);
			// 
			// chkZero
			// 
			this.chkZero.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			this.chkZero.AutoSize = true;
			this.chkZero.Location = new Point(601, 60);
			this.chkZero.Margin = new Padding(4, 5, 4, 5);
			this.chkZero.Name = "chkZero";
			this.chkZero.Size = new Size(143, 24);
			this.chkZero.TabIndex = 8;
			this.chkZero.Text = "Visualize Zeros";
			this.chkZero.UseVisualStyleBackColor = true;
			this.chkZero.CheckedChanged += new EventHandler(this.chkZero_CheckedChanged);
			// 
			// cboMode
			// 
			this.cboMode.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			this.cboMode.DropDownStyle = ComboBoxStyle.DropDownList;
			this.cboMode.FormattingEnabled = true;
			this.cboMode.Items.AddRange(new object[] {
				"RGB",
				"Red",
				"Green",
				"Blue",
				"Grayscale"});
			this.cboMode.Location = new Point(510, 18);
			this.cboMode.Margin = new Padding(4, 5, 4, 5);
			this.cboMode.Name = "cboMode";
			this.cboMode.Size = new Size(232, 28);
			this.cboMode.TabIndex = 7;
			this.cboMode.SelectedIndexChanged += new EventHandler(this.cboMode_SelectedIndexChanged);
			// 
			// grpInfo
			// 
			this.grpInfo.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			this.grpInfo.Controls.Add(this.lblMaxTxt);
			this.grpInfo.Controls.Add(this.lblMinTxt);
			this.grpInfo.Controls.Add(this.lblDeviationTxt);
			this.grpInfo.Controls.Add(this.lblMeanTxt);
			this.grpInfo.Location = new Point(508, 218);
			this.grpInfo.Margin = new Padding(4, 5, 4, 5);
			this.grpInfo.Name = "grpInfo";
			this.grpInfo.Padding = new Padding(4, 5, 4, 5);
			this.grpInfo.Size = new Size(236, 157);
			this.grpInfo.TabIndex = 11;
			this.grpInfo.TabStop = false;
			this.grpInfo.Text = "Info";
			// 
			// lblMinTxt
			// 
			this.lblMinTxt.AutoSize = true;
			this.lblMinTxt.Location = new Point(9, 93);
			this.lblMinTxt.Margin = new Padding(4, 0, 4, 0);
			this.lblMinTxt.Name = "lblMinTxt";
			this.lblMinTxt.Size = new Size(76, 20);
			this.lblMinTxt.TabIndex = 2;
			this.lblMinTxt.Text = "Minimum:";
			// 
			// lblDeviationTxt
			// 
			this.lblDeviationTxt.AutoSize = true;
			this.lblDeviationTxt.Location = new Point(9, 62);
			this.lblDeviationTxt.Margin = new Padding(4, 0, 4, 0);
			this.lblDeviationTxt.Name = "lblDeviationTxt";
			this.lblDeviationTxt.Size = new Size(79, 20);
			this.lblDeviationTxt.TabIndex = 1;
			this.lblDeviationTxt.Text = "Deviation:";
			// 
			// lblMeanTxt
			// 
			this.lblMeanTxt.AutoSize = true;
			this.lblMeanTxt.Location = new Point(9, 32);
			this.lblMeanTxt.Margin = new Padding(4, 0, 4, 0);
			this.lblMeanTxt.Name = "lblMeanTxt";
			this.lblMeanTxt.Size = new Size(53, 20);
			this.lblMeanTxt.TabIndex = 0;
			this.lblMeanTxt.Text = "Mean:";
			// 
			// lblMaxTxt
			// 
			this.lblMaxTxt.AutoSize = true;
			this.lblMaxTxt.Location = new Point(9, 123);
			this.lblMaxTxt.Margin = new Padding(4, 0, 4, 0);
			this.lblMaxTxt.Name = "lblMaxTxt";
			this.lblMaxTxt.Size = new Size(80, 20);
			this.lblMaxTxt.TabIndex = 3;
			this.lblMaxTxt.Text = "Maximum:";
			// 
			// HistogramDialog
			// 
			this.AutoScaleDimensions = new SizeF(9F, 20F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.ClientSize = new Size(762, 435);
			this.Controls.Add(this.grpInfo);
			this.Controls.Add(this.grpScale);
			this.Controls.Add(this.cmdClose);
			this.Controls.Add(this.chkZero);
			this.Controls.Add(this.cboMode);
			this.DoubleBuffered = true;
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.Margin = new Padding(4, 5, 4, 5);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "HistogramDialog";
			this.ShowIcon = false;
			this.Text = "Histogram";
			this.grpScale.ResumeLayout(false);
			this.grpScale.PerformLayout();
			this.grpInfo.ResumeLayout(false);
			this.grpInfo.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
