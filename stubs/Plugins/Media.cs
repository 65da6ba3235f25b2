// Stand-in for Xam.Plugin.Media's camera: the photo is an image file the user names on the screen.
using System;
using System.IO;
using System.Threading.Tasks;
using Plugin.Media.Abstractions;
using Xamarin.Forms;

namespace Plugin.Media.Abstractions
{
    public enum PhotoSize
    {
        Small,
        Medium,
        Large,
        Full
    }

    public class StoreCameraMediaOptions
    {
        public string Directory { get; set; }
        public string Name { get; set; }
        public PhotoSize PhotoSize { get; set; } = PhotoSize.Full;
        public int CompressionQuality { get; set; } = 100;
    }

    public class MediaFile : IDisposable
    {
        bool isDisposed;

        public MediaFile(string path)
        {
            Path = path;
        }

        public string Path { get; }

        public Stream GetStream()
        {
            if (isDisposed)
                throw new ObjectDisposedException(null);
            return File.OpenRead(Path);
        }

        public void Dispose()
        {
            isDisposed = true;
        }
    }

    public interface IMedia
    {
        bool IsCameraAvailable { get; }
        bool IsTakePhotoSupported { get; }
        Task<bool> Initialize();
        Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options);
    }
}

namespace Plugin.Media
{
    public static class CrossMedia
    {
        public static IMedia Current { get; } = new MediaImplementation();
    }

    class MediaImplementation : IMedia
    {
        /// <summary>
        /// This is fixed true here, while the real plugin reports whether the device has a camera.
        /// </summary>
        public bool IsCameraAvailable => true;

        public bool IsTakePhotoSupported => true;

        public Task<bool> Initialize() => Task.FromResult(true);

        /// <summary>
        /// Asks for the image file to photograph and copies it to Personal/Directory/Name.jpg;
        /// null when cancelled or the file does not exist.
        /// </summary>
        public async Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options)
        {
            // PhotoSize and CompressionQuality are ignored and the chosen file is copied
            // unchanged, unlike the real plugin, which opens the camera and resizes and compresses
            // the photo it takes.
            string source = await Device.InvokeOnMainThreadAsync(() => Application.Current.MainPage.DisplayPromptAsync("Camera", "Image file to photograph"));
            if (string.IsNullOrWhiteSpace(source) || !File.Exists(source.Trim()))
                return null;

            string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), options.Directory ?? "");
            Directory.CreateDirectory(folder);
            string name = options.Name ?? "IMG_" + DateTime.Now.ToString("yyyyMMdd_HHmmss");
            string path = Path.Combine(folder, name + ".jpg");
            File.Copy(source.Trim(), path, true);
            return new MediaFile(path);
        }
    }
}
