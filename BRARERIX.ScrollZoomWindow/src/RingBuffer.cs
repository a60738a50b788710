/*
 * Passes images from a producer to a display consumer through three preallocated buffers. The
 * producer takes a buffer with GetFreeBuffer, fills it and hands it back with PushBuffer. The
 * consumer calls GetDisplayBuffer for the newest filled image. Buffers move between the free list,
 * the filled slot and the displayed slot under a lock on the list.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using BRARERIX.Image;

namespace BRARERIX.ScrollZoomWindow
{
	public class RingBuffer : IDisposable
	{
		private bool disposed = false;
		private List<ImageDescriptor> _buffers;
		private ImageDescriptor _filled;
		private ImageDescriptor _toBeDisplayed;
		public int Width { get; private set; }
		public int Height { get; private set; }
		public ImageType Format { get; private set; }

		public RingBuffer(Size s, ImageType pixelformat)
		{
			Format = pixelformat;
			Width = s.Width;
			Height = s.Height;
			_buffers = new List<ImageDescriptor>()
				{
					ImageDescriptor.Create(s.Width, s.Height, pixelformat),
					ImageDescriptor.Create(s.Width, s.Height, pixelformat),
					ImageDescriptor.Create(s.Width, s.Height, pixelformat)
				};
		}

		~RingBuffer()
		{
			Dispose(false);
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Only a call from Dispose() frees the images; a finalizer call just marks the object
		/// disposed.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (!this.disposed)
			{
				if (disposing)
				{
					lock (_buffers)
					{
						if (_filled != null)
						{
							_filled.Dispose();
							_filled = null;
						}
						if (_toBeDisplayed != null)
						{
							_toBeDisplayed.Dispose();
							_toBeDisplayed = null;
						}
						foreach(var b in _buffers)
							b.Dispose();
						_buffers.Clear();
					}
				}
				this.disposed = true;
			}
		}

		public ImageDescriptor GetFreeBuffer()
		{
			lock (_buffers)
			{
				if (_buffers.Count > 0)
				{
					var free = _buffers[0];
					_buffers.RemoveAt(0);
					return free;
				}
				// The caller must handle null when the free list is empty.
				return null;
			}
		}

		public void PushBuffer(ImageDescriptor buffer)
		{
			lock (_buffers)
			{
				// A filled frame that was never displayed goes back to the free list, so only the
				// newest push reaches the display.
				if (_filled != null)
				{
					_buffers.Add(_filled);
				}
				_filled = buffer;
			}
		}

		public ImageDescriptor GetDisplayBuffer()
		{
			lock (_buffers)
			{
				// Without a new push, the same display buffer is returned again; before the first
				// push this is null.
				if (_filled != null)
				{
					if(_toBeDisplayed != null)
						_buffers.Add(_toBeDisplayed);
					_toBeDisplayed = _filled;
					_filled = null;
				}
				return _toBeDisplayed;
			}
		}
	}

}
