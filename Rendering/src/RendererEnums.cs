namespace Rendering {
	/// <summary>
	/// Specifies how a texture is used.
	/// </summary>
	public enum eTextureUsage {
		/// <summary>The texture is not modified later.</summary>
		Static = 0,
		/// <summary>The texture is frequently modified.</summary>
		Dynamic = 1,
		/// <summary>The texture is used as a rendertarget.</summary>
		Rendertarget = 2,
	}

	/// <summary>
	/// Specifies a texture flags when calling <see>Rendering.IRenderer.CreateTexture</see>.
	/// </summary>
	public enum eTextureFlags {
		/// <summary>Create a rendertarget texture. See <see>Rendering.eTextureUsage</see>.</summary>
		Rendertarget = 0,
		/// <summary>Create a dynamic texture. See <see>Rendering.eTextureUsage</see>.</summary>
		Dynamic = 1,
		/// <summary>Create a static texture. See <see>Rendering.eTextureUsage</see>.</summary>
		Static = 2,
	}
	
	/// <summary>
	/// An internal memory pool for textures.
	/// </summary>
	public enum eTexturePool {
		/// <summary>
		/// Default is 0, so an unassigned field or default(eTexturePool) selects this pool.
		/// </summary>
		Default = 0,
		/// <summary>
		/// The numbers of eTextureUsage and eTextureFlags do not line up: Static is 0 in one and 2
		/// in the other. Convert between those enums by name rather than by casting, and do the
		/// same if this enum is ever mapped to either of them.
		/// </summary>
		Managed = 1,
		SystemMem = 2,
	}
	
	/// <summary>
	/// Specifies the pixel format of a texture.
	/// </summary>
	public enum eTextureFormat {
		/// <summary>No alpha, normal 32bpp</summary>
		RGB32 = 0,
		/// <summary>No alpha, normal 24bpp</summary>
		RGB24 = 1,
		/// <summary>16bpp</summary>
		RGB16 = 2,
		/// <summary>Black&amp;white texture 8 bpp</summary>
		I8 = 3,
		/// <summary>Packed YUV format</summary>
		YUV2 = 4,
		/// <summary>Packed UYVY format</summary>
		UYVY = 5,
	}
}
