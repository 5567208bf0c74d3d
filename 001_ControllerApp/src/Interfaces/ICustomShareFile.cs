/*
 * Extends IShareFile with sharing a file by its local path, with optional title and MIME type.
 */
using Plugin.ShareFile.Abstractions;

namespace ControllerApp.Interfaces
{
    public interface ICustomShareFile : IShareFile
    {
        void ShareLocalFile(string localFilePath, string title = "", string mimeType = "");
    }
}
