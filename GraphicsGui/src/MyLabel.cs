/*
 * Draws multi-line text in a gadget and caches the loaded font and the measured text size, so the
 * work is redone only after a change. A Font change or a Reset sets a dirty flag. UpdateInternal
 * then reloads the font through the renderer and measures again whenever the text differs from the
 * text last measured, resizing the gadget if AutoSize is on. OnPaint calls UpdateInternal first,
 * then places the whole block vertically by TextSize and each line horizontally by its own width.
 */
using System.Drawing;
using System.Linq;
using Rendering;

namespace GraphicsGui
{
    /// <summary>
    /// A text gadget. Lines are split at '\n'; with AutoSize the gadget fits the text plus Padding.
    /// </summary>
    public class MyLabel : MyGadget
    {
        /// <summary>
        /// Starts true so the first UpdateInternal loads a font; the Font setter and Reset set it
        /// again, and loading the font clears it.
        /// </summary>
        private volatile bool _dirty = true;
        private IFont _font;
        /// <summary>
        /// Text that TextSize was last computed for; null forces the next UpdateInternal to measure
        /// again.
        /// </summary>
        private string _measured;

        public MyLabel(string text)
            : base(text)
        {
            TextAlign = ContentAlignment.TopLeft;
        }

        public bool AutoSize { get; set; }
        public ContentAlignment TextAlign { get; set; }
        public float LineSpacing { get; set; } = 1.0f;
        public SizeF TextSize { get; private set; }
        public IFont InternalFont => _font;

        public override Font Font
        {
            get => base.Font;
            set
            {
                base.Font = value;
                _dirty = true;
            }
        }

        public override void Reset(IRenderer renderer)
        {
            _dirty = true;
            UpdateInternal(renderer);
        }

        /// <summary>
        /// Loads the font after a change of font or renderer and measures the text after a change.
        /// </summary>
        public void UpdateInternal(IRenderer renderer)
        {
            if (_dirty)
            {
                _font = renderer.LoadFont(Font.Name, Font.Size, Font.Style);
                _dirty = false;
                // A new font changes glyph sizes, so clearing the cached text makes the
                // measurement below run even if Text is unchanged.
                _measured = null;
            }
            var text = Text;
            if (_measured != text)
            {
                var lines = text.Split('\n').Select(l => renderer.MeasureString(l, _font)).ToArray();
                // LineSpacing applies only when there are two or more lines; a single line keeps
                // its own height.
                float spacing = lines.Length > 1 ? LineSpacing : 1.0f;
                // Width is the widest line and height is the sum of the spaced line heights: lines
                // of 40x10 and 60x10 at spacing 1.5 give 60x30.
                TextSize = new SizeF(lines.Max(s => s.Width), lines.Sum(s => s.Height * spacing));
                _measured = text;
                if (AutoSize)
                    Size = new Size((int)TextSize.Width + Padding.Horizontal, (int)TextSize.Height + Padding.Vertical);
            }
        }

        public override void OnPaint(IRenderer renderer)
        {
            UpdateInternal(renderer);
            base.OnPaint(renderer);

            // The text area is the gadget's rectangle minus Padding on each side.
            var area = new RectangleF(Padding.Left, Padding.Top, Size.Width - Padding.Horizontal, Size.Height - Padding.Vertical);
            var lines = Text.Split('\n');
            float spacing = lines.Length > 1 ? LineSpacing : 1.0f;
            float y = area.Top;
            // The vertical offset centres the whole block by TextSize: an area 50 high with
            // TextSize height 30 starts at y = 10.
            if (TextAlign == ContentAlignment.MiddleLeft || TextAlign == ContentAlignment.MiddleCenter || TextAlign == ContentAlignment.MiddleRight)
                y += (area.Height - TextSize.Height) / 2;
            else if (TextAlign == ContentAlignment.BottomLeft || TextAlign == ContentAlignment.BottomCenter || TextAlign == ContentAlignment.BottomRight)
                y += area.Height - TextSize.Height;

            renderer.Color = Color;
            renderer.Alpha = Alpha;
            foreach (var line in lines)
            {
                // Each line is measured again so it can be aligned by its own width rather than
                // the block's width.
                var size = renderer.MeasureString(line, _font);
                float x = area.Left;
                if (TextAlign == ContentAlignment.TopCenter || TextAlign == ContentAlignment.MiddleCenter || TextAlign == ContentAlignment.BottomCenter)
                    x += (area.Width - size.Width) / 2;
                else if (TextAlign == ContentAlignment.TopRight || TextAlign == ContentAlignment.MiddleRight || TextAlign == ContentAlignment.BottomRight)
                    x += area.Width - size.Width;
                renderer.DrawText(line, x, y, _font);
                // Advances by the same spaced height that TextSize summed, so the drawn block
                // matches the measured one.
                y += size.Height * spacing;
            }
        }
    }
}
