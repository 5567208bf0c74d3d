// Stand-in for FFImageLoading (not served here): the transformation type that CachedImage.Transformations holds.
namespace FFImageLoading.Work
{
    public interface ITransformation
    {
    }
}
