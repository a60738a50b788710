/*
 * Keeps the pan center, zoom scale and rotation used to show an image in a window, and converts
 * between window and data coordinates. Data coordinates are image coordinates after rotation.
 * Move, Zoom, the setters and NotifyResize all end in FixDisplayParams. FixDisplayParams clamps
 * scale and center so content stays in view, recomputes DrawingOrigin and raises
 * DisplayPramsChanged. The first ImageSize assignment places the center on the image.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Rendering;

namespace BRARERIX.ScrollZoomWindow
{
	class ScrollZoomController
	{
		public event EventHandler DisplayPramsChanged;
		private Size _dataSize = Size.Empty;
		private Size _imageSize = Size.Empty;

		PointF _center = PointF.Empty;
		PointF _drawingOrigin = PointF.Empty;
		public float _scale = 1.0f;

		Control _window;

		public ScrollZoomController(Control window)
		{
			_window = window;
		}

		public void Move(Point offset)
		{
			// The pixel offset is divided by scale to get data units; dragging 100 px at scale 2
			// moves the center 50 units.
			_center += offset.ToPointF().Divide(_scale).ToSizeF();
			FixDisplayParams();
		}

		public void Zoom(Point pos, float factor)
		{
			_center = DataPointFromWindowPoint(pos.ToPointF());
			var target = _scale * factor;

			//拡大後に2倍数をまたぐなら2倍数に調整する
			//縮小後に2倍数をまたぐなら2倍数に調整する
			var s1 = _scale;
			var s2 = target;

			// Snap points are 1/8, 1/4, 1/2 and then every integer up to 24, and a zoom that
			// crosses one stops there. For example, scale 0.9 × 1.2 = 1.08 crosses 1, so the
			// result is exactly 1.
			var f = 1 / 8f;
			while (f < 25)
			{
				if (s2 < f && s1 > f)
				{ target = f; break; }
				else if (s1 < f && s2 > f)
				{ target = f; break; }

				if (f < 1)
					f *= 2;
				else
					++f;
			}

			_scale = target;

			// Zoom caps at 25, while the ZoomFactor setter allows up to 50.
			_scale = Math.Min(_scale, 25);
			FixDisplayParams();
		}

		public PointF Center
		{
			get
			{
				return _center;
			}
			set
			{
				_center = value;
				FixDisplayParams();
			}
		}

		public float ZoomFactor
		{
			get
			{
				return _scale;
			}
			set
			{
				_scale = Math.Min(value, 50);
				FixDisplayParams();
			}
		}

		public PointF DataPointFromWindowPoint(PointF windowPoint)
		{
			// The window center maps to _center; at scale 2, a point 40 px right of it is 20 data
			// units right.
			Point center = _window.ClientRectangle.CenterPoint();
			PointF windowOffset = windowPoint - center.ToPointF().ToSizeF();
			return _center + windowOffset.Divide(_scale).ToSizeF();
		}

		public PointF WindowPointFromDataPoint(PointF dataPoint)
		{
			Point center = _window.ClientRectangle.CenterPoint();
			return (dataPoint - _center.ToSizeF()).Multiply(_scale) + center.ToPointF().ToSizeF();
		}

		public RectangleF CalcRenderRect()
		{
			// _center lands on the window center, and the size is DataSize times scale.
			return new RectangleF(
				(_window.Width / 2) - (_center.X * _scale),
				(_window.Height / 2) - (_center.Y * _scale),
				DataSize.Width * _scale,
				DataSize.Height * _scale);
		}

		public void NotifyResize(Size size)
		{
			FixDisplayParams();
		}

		public float MinScale { get; private set; }
		void FixDisplayParams()
		{
			var windowRect = _window.ClientRectangle;
			var renderRect = CalcRenderRect();

			// The minimum fits the data into the window less 15 px but is never above 0.25. A
			// 1000×800 window with 4000×4000 data gives min(0.246, 0.196) = 0.196.
			MinScale
				= Math.Min(0.25f,
					Math.Min(
						(float)(windowRect.Width - 15) / (float)DataSize.Width,
						(float)(windowRect.Height - 15) / (float)DataSize.Height)
				);
			if (_scale < MinScale)
			{
				_scale = MinScale;
			}
			renderRect = CalcRenderRect();

			// Clamp so we don't scroll away from content
			if (renderRect.Right < windowRect.Right - 10)
			{  // Too far right
				_center.X -= (windowRect.Right - renderRect.Right - 10) / _scale;
			}
			if (renderRect.Bottom < windowRect.Bottom - 10)
			{   // Too far down
				_center.Y -= (windowRect.Bottom - renderRect.Bottom - 10) / _scale;
			}

			renderRect = CalcRenderRect();
			if (renderRect.Left > 10.0f)
			{   // Too far left
				_center.X += (renderRect.Left - 10.0f) / _scale;
			}
			if (renderRect.Top > 10.0f)
			{   // Too far up
				_center.Y += (renderRect.Top - 10.0f) / _scale;
			}

			// Keep zoomed content centered
			renderRect = CalcRenderRect();
			// Content narrower than the window has its center set to half the data width, which
			// puts it in the middle.
			if (renderRect.Width < windowRect.Width)
			{
				_center.X = renderRect.Width / 2.0f / _scale;
			}

			if (renderRect.Height < windowRect.Height)
			{
				_center.Y = renderRect.Height / 2.0f / _scale;
			}


			renderRect = CalcRenderRect();
			var alignedWindowCenter = new PointF(windowRect.Width / 2.0f, windowRect.Height / 2.0f);
			var leftTop = new PointF(alignedWindowCenter.X - renderRect.Width / 2, alignedWindowCenter.Y - renderRect.Height / 2);
			// Offset of the render rect from a rect of the same size centered in the window; it is
			// zero when the content is centered.
			_drawingOrigin = new PointF(renderRect.X - leftTop.X, renderRect.Y - leftTop.Y);

			if (DisplayPramsChanged != null)
				DisplayPramsChanged(this, EventArgs.Empty);
		}

		public PointF DrawingOrigin
		{
			get
			{
				return _drawingOrigin;
			}
		}

		public Size DataSize
		{
			get { return _dataSize; }
			private set
			{
				_dataSize = value;
			}
		}

		public Size ImageSize
		{
			get
			{ return _imageSize; }
			set
			{
				// Only the first size sets the center, and later sizes keep the current pan.
				if (hasInitialData == false)
				{
					_center = new Point(value.Width / 2, value.Height / 2);
					hasInitialData = true;
				}

				_imageSize = value;
				DataSize = _imageSize;
				if (Angle == 90 || Angle == 270)
				{
					// At 90 or 270 degrees, the data width and height are the image's swapped.
					DataSize = DataSize.Swap();
				}
			}
		}
		private bool hasInitialData = false;

		private int _angle = 0;
		public int Angle
		{
			get { return _angle; }
			set
			{
				// The setter steps by 90-degree rotations, each moving the center with the data.
				// Going from 0 to 270 takes three right rotations.
				value = value % 360;
				if (_angle < value)
				{
					while (_angle < value)
					{
						RotateRight();
						_angle += 90;
					}
				}
				if (_angle > value)
				{
					while (_angle > value)
					{
						RotateLeft();
						_angle -= 90;
					}
				}
				FixDisplayParams();
			}
		}

		/// <summary>
		/// 左に90度回転する
		/// </summary>
		private void RotateLeft()
		{
			// (x, y) maps to (y, W − x), with W the width before rotation. For example, center
			// (100, 50) in 400×300 data becomes (50, 300).
			_center = new PointF(_center.Y, _dataSize.Width - _center.X);
			DataSize = DataSize.Swap();
		}

		/// <summary>
		/// 右に90度回転する
		/// </summary>
		private void RotateRight()
		{
			// (x, y) maps to (H − y, x); center (100, 50) in 400×300 data becomes (250, 100).
			_center = new PointF(_dataSize.Height - _center.Y, _center.X);
			DataSize = DataSize.Swap();
		}




	}
}
