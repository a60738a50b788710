/*
 * Splits a large image into a grid of 512×512 dynamic textures created up front, copies a bitmap's
 * pixels into them tile by tile, and draws every tile with the same transform. Each tile's handle
 * is set to the image center in that tile's own coordinates, so all tiles share one anchor point.
 * Rendering is skipped until the first UpdateContent finishes. Dispose frees every texture and
 * forces a garbage collection.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Collections.Generic;
using BRARERIX.Image;
using Rendering;

namespace BRARERIX.ScrollZoomWindow
{
	public class SplittedImageFrame : ImageFrame, IDisposable
	{
		private IRenderer _renderer;
		private ITexture[][] _textures;
		private static Size MaxSize = new Size(512, 512);
		private int _mapWidth;
		private int _mapHeight;
		private int bmpWidth;
		private int bmpHeight;

		private Size Size
		{
			get;
			set;
		}
		private Size FrameSize
		{
			get;
			set;
		}
		private Size InternalSize
		{
			get;
			set;
		}
		private bool _needUpdate = true;
		private object lockObj = new object();

		public SplittedImageFrame(IRenderer renderer, int width, int height)
		{
			this._renderer = renderer;
			Size = new Size(width, height);
			FrameSize = new Size(MaxSize.Width, MaxSize.Height);
			// Tile counts round up, so a 1300×600 image needs 3×2 tiles.
			_mapWidth = width / MaxSize.Width;
			_mapHeight = height / MaxSize.Height;
			_mapWidth += width % MaxSize.Width == 0 ? 0 : 1;
			_mapHeight += height % MaxSize.Height == 0 ? 0 : 1;
			_textures = new ITexture[_mapHeight][];
			for (var i = 0; i < _mapHeight; ++i)
			{
				_textures[i] = new ITexture[_mapWidth];
				for (var j = 0; j < _mapWidth; ++j)
					_textures[i][j]
						= renderer.CreateTexture(MaxSize.Width, MaxSize.Height, eTextureFlags.Dynamic);
			}
		}

		public void Dispose()
		{
			this.Dispose(true);
			GC.Collect();
			GC.SuppressFinalize(this);
		}

		private List<long> times = new List<long>();
		void ImageFrame.UpdateContent(ImageDescriptor bmp)
		{
			// Locks the bitmap object for the copy, so code locking the same object waits until it
			// ends.
			lock (bmp)
			{
				// Handles start from half the frame size given to the constructor, not the bitmap
				// size.
				int left = Size.Width / 2;
				int top = Size.Height / 2;
				this.bmpWidth = bmp.Width;
				this.bmpHeight = bmp.Height;
				using (var imageData = bmp.GetImageData(ImageLockMode.ReadOnly, false))
				{
					// A negative stride marks a bottom-up bitmap. Scan0 still points at the top row,
					// so stepping by the signed stride walks down the image.
					int stride = imageData.Stride;
					var scanline = imageData.Scan0;
					for (var i = 0; i < _mapHeight; ++i)
					{
						for (var j = 0; j < _mapWidth; ++j)
						{
							// Byte offset of the tile's first pixel, at 4 bytes a pixel: tile row
							// 1, column 2 with stride 4096 gives 4096·512 + 512·4·2 = 2,101,248.
							var p = scanline + (stride * FrameSize.Width * i) + (FrameSize.Width * 4 * j);
							var x = j * FrameSize.Width;
							var y = i * FrameSize.Height;

							var width = FrameSize.Width;
							var height = FrameSize.Height;
							// Tiles wholly outside the bitmap are not updated and keep their
							// earlier content.
							if (x >= bmpWidth || y >= bmpHeight)
								continue;

							// Edge tiles copy only the part inside the bitmap; x = 1024 in a
							// 1300-wide bitmap gives width 276.
							if ((x + FrameSize.Width) > bmpWidth)
								width = FrameSize.Width - ((x + FrameSize.Width) - bmpWidth);
							if ((y + FrameSize.Height) > bmpHeight)
								height = FrameSize.Height - ((y + FrameSize.Height) - bmpHeight);
							// The signed stride is passed on, so the texture walks source rows the
							// same way.
							_textures[i][j].UpdateContent(p, new Size(width, height), stride);
							_textures[i][j].Handle = new PointF(left, top);
							left -= FrameSize.Width;
						}
						left = Size.Width / 2;
						top -= FrameSize.Height;
					}
				}
				// Cleared only after a full copy; until then, both Render overloads draw nothing.
				_needUpdate = false;
			}

		}

		void ImageFrame.Render(IRenderer renderer, IEffect effect, float x, float y, float angle, float sx, float sy)
		{
			if (_needUpdate)
				return;
			renderer.Effect = effect;
			try
			{
				for (var i = 0; i < _mapHeight; ++i)
				{
					for (var j = 0; j < _mapWidth; ++j)
					{
						// Each tile is bound to the effect's testTexture parameter before it is
						// drawn.
						effect.Parameters["testTexture"].SetValue(_textures[i][j]);
						renderer.DrawTexture(_textures[i][j], x, y, angle, sx, sy);
					}
				}
			}
			catch
			{
			}
			// Reached even when drawing threw, because the catch swallows the exception.
			renderer.Effect = null;
		}

		void ImageFrame.Render(IRenderer renderer, float x, float y, float angle, float sx, float sy)
		{
			if (_needUpdate)
				return;
			for (var i = 0; i < _mapHeight; ++i)
				for (var j = 0; j < _mapWidth; ++j)
					renderer.DrawTexture(_textures[i][j], x, y, angle, sx, sy);
		}

		Size ImageFrame.Size { get { return Size; } }
		private bool disposed = false;
		protected virtual void Dispose(bool disposing)
		{
			if (!this.disposed)
			{
				if (disposing)
				{
					lock (lockObj)
					{
						for (int i = 0; i < _mapHeight; ++i)
							for (int j = 0; j < _mapWidth; ++j)
								if (_textures[i][j] != null)
								{
									_textures[i][j].Free();
									_textures[i][j] = null;
								}
					}
				}
				this.disposed = true;
			}
		}
	}
}
