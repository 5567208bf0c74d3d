// Stand-in for Plugin.ShareFile (not served here): the share-service interface the app's ICustomShareFile extends; the app calls none of its members.
namespace Plugin.ShareFile.Abstractions
{
    public interface IShareFile
    {
    }
}
