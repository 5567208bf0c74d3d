// Stand-in for FFImageLoading.Transformations (not served here): the rounded-corner transformation a CachedImage is given, with its radius.
using FFImageLoading.Work;

namespace FFImageLoading.Transformations
{
    public class RoundedTransformation : ITransformation
    {
        public double Radius { get; set; }
    }
}
