/*
 * Declares a disposable frame that holds image content, can be refilled from an image descriptor,
 * and draws itself through a renderer at a position, rotation angle and x/y scale, with or without
 * an effect.
 */
using System;
using System.Drawing;
using BRARERIX.Image;
using Rendering;

namespace BRARERIX.ScrollZoomWindow
{
    // Contains a texture with image data and meta properties.
    public interface ImageFrame : IDisposable
    {
        void UpdateContent(ImageDescriptor bmp);
        void Render(IRenderer renderer, IEffect effect, float x, float y, float angle, float sx, float sy);
        void Render(IRenderer renderer, float x, float y, float angle, float sx, float sy);
        Size Size { get; }
    }
}
