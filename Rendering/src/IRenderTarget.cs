namespace Rendering {
	using Size = System.Drawing.Size;

 	/// <summary>
	/// Represents a Direct3D render target.
	/// </summary>
	public interface IRendertarget {
		/// <summary>
		/// Gets the size of this rendertarget.
		/// </summary>
		Size Size { get; }

		/// <summary>
		/// Gets the format of this rendertarget.
		/// </summary>
		eTextureFormat Format { get; }

		/// <summary>
		/// Gets the texture of this rendertarget.
		/// </summary>
		ITexture Texture { get; }
	}
}
