using System.IO;

namespace BRARERIX.ScrollZoomWindow.Properties
{
    /// <summary>
    /// The embedded resources of this assembly. The shader source "blend" is not in the repo and
    /// ships as a blank placeholder.
    /// </summary>
    internal class Resources
    {
        internal static byte[] blend
        {
            get
            {
                using (var stream = typeof(Resources).Assembly.GetManifestResourceStream("BRARERIX.ScrollZoomWindow.Properties.blend"))
                using (var memory = new MemoryStream())
                {
                    stream.CopyTo(memory);
                    return memory.ToArray();
                }
            }
        }
    }
}
