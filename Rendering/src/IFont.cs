namespace Rendering {
	using FontStyle = System.Drawing.FontStyle;

	/// <summary>
	/// Represents a font loaded by a renderer.
	/// </summary>
	public interface IFont {
		string FontFamily { get; }
		int Height { get; }
		float Size { get; }
		FontStyle Style { get; }
	}
}
