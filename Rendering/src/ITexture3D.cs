namespace Rendering {
 	using System;
	using Size = System.Drawing.Size;
	
	/// <summary>
	/// Represents a 3D texture.
	/// </summary>
	public interface ITexture3D {
		/// <summary>
		/// Updates the content of this texture directly.
		/// </summary>
		/// <param name="ptr">The pointer to the pixels. Should to point to a 32bpp image of sizes gigen in the Size property.</param>
		void UpdateContent(IntPtr ptr);

		/// <summary>
		/// Releases the managed resources of this texture.
		/// </summary>
		void Free();
		
		/// <summary>
		/// Gets the size of the texture slices.
		/// </summary>
		Size Size { get; }
		
		/// <summary>
		/// Gets the number of texture slices.
		/// </summary>
		int Depth { get; }
	}
}
