/*
 * Draws a loading spinner: a ring of twelve dots that shrink and fade behind a leading dot, with
 * the gadget's text centered over it. UpdateInternal loads the texture and font only while the
 * dirty flag is set, and Reset sets it again to force a reload. Each OnPaint advances the
 * animation by a fifth of a step, so the leading dot moves one position every five paints. All
 * drawing is placed around the origin.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Design;
using GraphicsGui;
using Rendering;
using Util;

namespace BRARERIX.ScrollZoomWindow
{
	public class LoadingInfo : MyGadget
	{
		private IFont _internalFont;
		private SizeF _textSize;
		private ITexture _img;
		private float LoadingCount = 0f;
		public LoadingInfo()
			: base("Loading")
		{
			this.Size = new Size((int)(100 * DPI.ScalingFactor), (int)(100 * DPI.ScalingFactor));
			this.Font = new Font("Arial", 12 * DPI.ScalingFactor, FontStyle.Regular);
		}

		public virtual ContentAlignment TextAlign { get; set; }
		public virtual bool AutoSize { get; set; }

		private bool _dirty = true;
		public void UpdateInternal(IRenderer renderer)
		{
			if (_dirty)
			{
				if(_img != null)
				{
					_img.Free();
					_img = null;
				}
				// Any earlier texture is freed before the reload replaces it.
				_img = renderer.LoadTexture(this.GetType(), "img.circle.png", true);
				_internalFont = renderer.LoadFont(this.Font.Name, this.Font.Size, this.Font.Style);
				_textSize = renderer.MeasureString(this.Text, _internalFont);
				_dirty = false;
			}
		}

		public override void Reset(IRenderer renderer)
		{
			this._dirty = true;
			UpdateInternal(renderer);
		}

		public SizeF TextSize { get { return _textSize; } private set { _textSize = value; } }

		public override void OnPaint(IRenderer renderer)
		{
			base.OnPaint(renderer);

			UpdateInternal(renderer);
			// Text size is measured again on each paint, so text changes show without a reset,
			// while the font reloads only when dirty.
			this.TextSize = renderer.MeasureString(this.Text, _internalFont);

			renderer.Blending = BlendMode.AlphaBlend;
			#region render background
			{
				renderer.Scaling = new SizeF(1, 1);
				renderer.Rotation = 0;
				renderer.Alpha = (((float)this.Color.A) / 255f) * this.Alpha;
				renderer.Color = this.Color;
			}
			#endregion

			#region render image
			float x = 0;
			float y = 0;

			var StepCount = 12;
			var step = 360 / StepCount;

			// The integer position changes every fifth paint and wraps to 0 on reaching 12.
			LoadingCount += 0.2f;
			if (LoadingCount >= StepCount)
				LoadingCount = 0f;

			// i = 0 is the leading dot at full size and brightness, and each later dot sits one
			// position back, wrapping from 0 to 11. For example, i = 6 gives factor 0.5, size 12 ×
			// scale and gray level 177.
			int current = (int)LoadingCount;
			for (int i = 0; i < StepCount; i++)
			{
				// current * step runs from 0 to 330 in steps of 30, on a radius of 60 scaled
				// pixels.
				float cx = -Math2.Sin(current * step) * 60 * DPI.ScalingFactor;
				float cy = Math2.Cos(current * step) * 60 * DPI.ScalingFactor;
				float factor = 1f - ((float)i / (float)StepCount);
				float size = (16 * (0.5f + 0.5f * factor)) * DPI.ScalingFactor;

				int c = 100 + (int)(factor * 155);
				renderer.Color = Color.FromArgb(c, c, c);
				renderer.DrawTexture(_img, x + cx, y + cy, size, size);

				--current;
				if (current < 0)
					current = StepCount - 1;
			}

			#endregion

			#region render text
			renderer.Color = Color.FromArgb(64, 64, 64);
			// Text is centered on the origin, which is also the ring's center.
			renderer.DrawText(this.Text, (-_textSize.Width / 2f), (-_textSize.Height / 2f), _internalFont);
			#endregion
		}
	}
}
