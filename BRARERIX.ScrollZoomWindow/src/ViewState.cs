/*
 * Defines three plain view states: Live, Wait and None.
 */
using FilterLibNet;
using BRARERIX.Image;
using Rendering;

namespace BRARERIX.ScrollZoomWindow
{
    public enum ViewState
    {
        Live,
        Wait,
        None,
    }
}
