namespace Rendering {
	using System;
	using Bitmap = System.Drawing.Bitmap;
	using Size = System.Drawing.Size;
	using PointF = System.Drawing.PointF;

	/// <summary>
	/// Represents an Direct3D texture.
	/// </summary>
	public interface ITexture {
		/// <summary>
		/// Updates the content of this texture directly.
		/// </summary>
		/// <param name="ptr">The pointer to the pixels.
		/// Depending on the transformation flag this method will need a pointer
		/// to image data in a specific format.
		/// </param>
		/// <param name="size">
		/// The size of the remote image data. The size must fit inside the physical size of the texture.
		/// </param>
		/// <param name="stride">The line width in bytes of the pictoral data that is passed in ptr.</param>
		void UpdateContent(IntPtr ptr, Size size, int stride);

		/// <summary>
		/// Updates the content of this texture.
		/// </summary>
		/// <param name="image">An System.Drawing.Bitmap preferably of Format32bppArgb instance. See Remarks for more information.</param>
		/// <remarks>The format of the passed Bitmap is assumed to be PixelFormat.Format32bppRgb (no alpha).</remarks>
		void UpdateContent(Bitmap image);

		/// <summary>
		/// Releases the managed resources of this texture.
		/// </summary>
		void Free();

		/// <summary>
		/// Gets the size of this texture.
		/// </summary>
		Size Size { get; }

		/// <summary>
		/// Gets or sets the handle of this texture.
		/// </summary>
		PointF Handle { get; set; }

		/// <summary>
		/// Determines if Handle is updated automatically.
		/// </summary>
		bool AutoMidHandle { set; }
	}
}
