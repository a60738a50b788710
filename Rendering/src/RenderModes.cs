namespace Rendering {
	/// <summary>
	/// Specifies how drawn pixels are combined with the target. Renderer libraries number theirs one higher.
	/// </summary>
	public enum BlendMode {
		Add = 0,
		Alpha = 1,
		AlphaBlend = Alpha,
		PreMultAlphaBlend = 2,
	}

	/// <summary>
	/// Specifies how textures are sampled. Renderer libraries number theirs one higher.
	/// </summary>
	public enum FilterMode {
		Point = 0,
		Linear = 1,
		BILINEAR = Linear,
	}
}
