// Stand-in for Xamarin.Essentials (not served here): files handed to Share, Launcher and FilePicker, by full path on this machine.
using System;
using System.IO;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public abstract class FileBase
    {
        protected FileBase(string fullPath)
        {
            if (string.IsNullOrWhiteSpace(fullPath))
                throw new ArgumentNullException(nameof(fullPath));
            FullPath = Path.GetFullPath(fullPath);
        }

        public string FullPath { get; }

        public string FileName => Path.GetFileName(FullPath);

        public Task<Stream> OpenReadAsync() => Task.FromResult<Stream>(File.OpenRead(FullPath));

        internal void EnsureExists()
        {
            if (!File.Exists(FullPath))
                throw new FileNotFoundException("File not found.", FullPath);
        }
    }

    public class FileResult : FileBase
    {
        public FileResult(string fullPath) : base(fullPath)
        {
        }
    }

    public class ShareFile : FileBase
    {
        /// <summary>
        /// ContentType stays null with this constructor, whereas Essentials guesses a type from the
        /// file's extension.
        /// </summary>
        public ShareFile(string fullPath) : base(fullPath)
        {
        }

        public ShareFile(string fullPath, string contentType) : base(fullPath)
        {
            ContentType = contentType;
        }

        public string ContentType { get; }
    }

    public class ReadOnlyFile : FileBase
    {
        public ReadOnlyFile(string fullPath) : base(fullPath)
        {
        }
    }
}
