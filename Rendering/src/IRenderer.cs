/*
 * Declares the renderer the program draws through. It is bound to a window handle and keeps
 * drawing state in properties instead of taking it on each draw call: colour, alpha, blending,
 * filtering, line width and the origin, handle, rotation and scaling transform. It creates and
 * loads textures, effects and fonts, and draws shapes, text and textures. Resize notices, device
 * reset and the clear-and-present pair Cls and Flip manage the frame and the device.
 */
namespace Rendering {
	using System;
	using System.Drawing;
	using System.Windows.Forms;

	/// <summary>
	/// Represents a renderer that draws shapes, text and textures into a window.
	/// Library values of BlendMode and FilterMode are the Rendering values plus one.
	/// </summary>
	public interface IRenderer : IDisposable {
		float Alpha { get; set; }
		/// <summary>
		/// A renderer library's own value is one higher, so Rendering's PreMultAlphaBlend (2) is
		/// the library's 3.
		/// </summary>
		BlendMode Blending { get; set; }
		Color ClearColor { get; set; }
		Color Color { get; set; }
		IEffect Effect { get; set; }
		/// <summary>
		/// Library filter values are one higher too: Linear (1) is the library's 2.
		/// </summary>
		FilterMode Filter { get; set; }
		PointF Handle { get; set; }
		float LineWidth { get; set; }
		PointF Origin { get; set; }
		float Rotation { get; set; }
		SizeF Scaling { get; set; }
		bool DeviceValid { get; }

		void Init(IntPtr window);
		void NotifyResize(Size size);
		bool Reset();
		void Cls();
		void Flip(PaintEventArgs pe);
		Bitmap BackBufferBitmap(int x, int y, int width, int height);

		ITexture CreateTexture(Bitmap bmp, bool automidhandle);
		ITexture CreateTexture(int width, int height, bool automidhandle);
		ITexture CreateTexture(int width, int height, eTextureFlags flags);
		ITexture3D CreateTexture3D(int width, int height, int depth);
		ITexture LoadTexture(Type type, string filename, bool automidhandle);
		ITexture LoadTexture(string filename, bool automidhandle);
		IEffect LoadEffect(string filename);
		IFont LoadFont(string fontfamily, float size, FontStyle style);
		SizeF MeasureString(string text, IFont font);

		void DrawLine(float x0, float y0, float x1, float y1);
		void DrawLine(PointF p1, PointF p2);
		void DrawRectangle(RectangleF rect);
		void DrawFilledRectangle(float x, float y, float width, float height);
		void DrawOval(float x, float y, float width, float height);
		void DrawPolygon(PointF[] points);
		void DrawFilledPolygon(PointF[] points);
		void DrawText(string text, float x, float y, IFont font);
		void DrawTexture(ITexture tex, float x, float y);
		void DrawTexture(ITexture tex, float x, float y, float rotation, float sx, float sy);
		void DrawTexture(ITexture tex, float x, float y, float width, float height);
		void DrawTexture(ITexture tex, float x, float y, float rotation, float sx, float sy, PointF[] coords);
		void DrawTextureExt(ITexture tex, float x, float y, float width, float height, PointF[] coords);
	}
}
