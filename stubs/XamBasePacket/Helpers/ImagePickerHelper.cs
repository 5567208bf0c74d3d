// Stand-in for XamBasePacket (not served here): lets the user pick a photo file (through Xamarin.Essentials' FilePicker); this host has no camera.
using System;
using System.IO;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace XamBasePacket.Helpers
{
    public static class ImagePickerHelper
    {
        public class FileItem
        {
            /// <summary>Full path of the picked image.</summary>
            public string Url { get; set; }

            /// <summary>Open stream on the image; the caller disposes it.</summary>
            public Stream Data { get; set; }
        }

        /// <summary>Options of the picked image (JPEG quality 0-100, longest side in pixels); the stand-in keeps the file as it is.</summary>
        public class PickerOptions
        {
            public int CompressionQuality { get; set; } = 100;
            public int MaxWidthHeight { get; set; }
        }

        /// <summary>Throws InvalidOperationException: this host has no camera.</summary>
        public static Task<FileItem> TakePhoto(bool saveToAlbum, PickerOptions options = null)
        {
            throw new InvalidOperationException("No camera is available on this device.");
        }

        /// <summary>The picked file, or null when the user cancels.</summary>
        public static async Task<FileItem> PickPhoto(bool saveToAlbum, PickerOptions options = null)
        {
            var result = await FilePicker.PickAsync();
            if (result == null)
                return null;

            return new FileItem
            {
                Url = result.FullPath,
                Data = await result.OpenReadAsync()
            };
        }
    }
}
