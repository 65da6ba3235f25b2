using System;
using System.IO;
using System.Threading.Tasks;
using Plugin.Media.Abstractions;
using SkiaSharp;
using TorreNex.Helper;
using Xunit;

namespace TorreNex.Tests
{
    /// <summary>
    /// A camera photo as the capture pages save it, on a fresh phone folder.
    /// </summary>
    public class PhotoTests
    {
        readonly string home = TestPhone.NewFolder("photo");

        public PhotoTests()
        {
            Android.Screen.Phone.Start(typeof(TorreNex.Droid.MainActivity));
        }

        // A real image file of that size, as the camera would leave it.
        string Photo(string name, int width, int height)
        {
            string path = Path.Combine(home, name);
            using (var bitmap = new SKBitmap(width, height))
            {
                bitmap.Erase(SKColors.Teal);
                using (SKData data = bitmap.Encode(SKEncodedImageFormat.Png, 100))
                    File.WriteAllBytes(path, data.ToArray());
            }
            return path;
        }

        [Fact]
        public async Task ResizeAndSave_StoresAJpegResizedToThePhotoSizeKeepingOrientation()
        {
            string saved = await UIHelper.ResizeAndSave(new MediaFile(Photo("landscape.png", 1600, 1000)));

            Assert.Equal(Path.Combine(home, "FFPro"), Path.GetDirectoryName(saved));
            using (SKCodec codec = SKCodec.Create(saved))
            {
                Assert.Equal(SKEncodedImageFormat.Jpeg, codec.EncodedFormat);
                Assert.Equal(new SKSizeI(800, 600), codec.Info.Size);
            }

            // A second photo at once gets its own file.
            string second = await UIHelper.ResizeAndSave(new MediaFile(Path.Combine(home, "landscape.png")));
            Assert.NotEqual(saved, second);
            Assert.True(File.Exists(saved) && File.Exists(second));

            // A portrait photo becomes height by width.
            byte[] portrait = Xamarin.Forms.DependencyService.Get<IHelper>().ResizeImage(File.ReadAllBytes(Photo("portrait.png", 900, 1200)), Runtime.PHOTO_ASPECT_WIDTH, Runtime.PHOTO_ASPECT_HEIGHT);
            using (SKCodec codec = SKCodec.Create(new MemoryStream(portrait)))
                Assert.Equal(new SKSizeI(600, 800), codec.Info.Size);
        }
    }
}
