/*
 * Draws an image as a renderer texture at its size times Scaling, tinted with Color and Alpha.
 * Setting Image or Scaling resizes the gadget at once, while the texture is built lazily in
 * OnPaint whenever the dirty flag is set. Reset drops the texture so the next paint creates a new
 * one through the renderer passed to it.
 */
using System.Drawing;
using Rendering;

namespace GraphicsGui
{
    /// <summary>
    /// Shows an image, tinted by Color, at its size times Scaling.
    /// </summary>
    public class MyPictureBox : MyGadget
    {
        private Image _image;
        private float _scaling = 1.0f;
        private ITexture _texture;
        private volatile bool _dirty;

        public MyPictureBox()
            : base(string.Empty)
        {
            Color = Color.White;
        }

        public Image Image
        {
            get => _image;
            set
            {
                _image = value;
                _dirty = true;
                UpdateSize();
            }
        }

        public float Scaling
        {
            get => _scaling;
            set
            {
                _scaling = value;
                UpdateSize();
            }
        }

        private void UpdateSize()
        {
            // A null image leaves Size unchanged; a 200x100 image at scaling 1.5 gives 300x150,
            // with fractions truncated.
            if (_image != null)
                Size = new Size((int)(_image.Width * _scaling), (int)(_image.Height * _scaling));
        }

        public override void Reset(IRenderer renderer)
        {
            _texture = null;
            _dirty = true;
        }

        public override void OnPaint(IRenderer renderer)
        {
            base.OnPaint(renderer);
            if (_dirty)
            {
                _texture?.Free();
                // Builds the texture from a new Bitmap made from the image; a null image leaves no
                // texture, and painting returns early.
                _texture = _image == null ? null : renderer.CreateTexture(new Bitmap(_image), false);
                _dirty = false;
            }
            if (_texture == null)
                return;
            renderer.Color = Color;
            renderer.Alpha = Alpha;
            renderer.DrawTexture(_texture, 0, 0, Size.Width, Size.Height);
        }

        public override void Dispose()
        {
            base.Dispose();
            // Clearing the field after Free means the texture is not freed again by a later paint
            // or Dispose.
            _texture?.Free();
            _texture = null;
        }
    }
}
