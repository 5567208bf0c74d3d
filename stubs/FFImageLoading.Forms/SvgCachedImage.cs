// Stand-in for FFImageLoading.Svg.Forms (not served here): a CachedImage whose Source is an SVG.
using FFImageLoading.Forms;

namespace FFImageLoading.Svg.Forms
{
    public class SvgCachedImage : CachedImage
    {
    }
}
