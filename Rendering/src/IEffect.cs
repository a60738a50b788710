namespace Rendering {
	using System.Collections.Generic;

	/// <summary>
	/// Represents a shader effect with named parameters.
	/// </summary>
	public interface IEffect {
		IDictionary<string, IEffectParameter> Parameters { get; }
	}

	public interface IEffectParameter {
		void SetValue(ITexture texture);
	}
}
