/*
 * Turns a picked media file into a resized file in local storage and returns its path. The stream
 * is copied to memory and resized by the platform IHelper to the Runtime photo size. The result is
 * written into an FFPro folder and its path is appended to Runtime.SyncLog. On any exception the
 * message is logged instead and null is returned.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using PCLStorage;
using Plugin.Media.Abstractions;
using Acr.UserDialogs;
using Xamarin.Forms;

namespace TorreNex.Helper
{
    public static class UIHelper
    {
        public static async Task<string> ResizeAndSave(MediaFile SelectedFile)
        {
            try
            {
                string FileName = "";
                ImageSource.FromStream(SelectedFile.GetStream);

                // The whole file is buffered in memory because ResizeImage takes a byte array.
                MemoryStream ms = new MemoryStream();
                using (Stream stream = SelectedFile.GetStream())
                    await stream.CopyToAsync(ms);

                var ImageAsByteArray = ms.ToArray();

                // The 24-hour clock to the millisecond, so each photo gets its own name.
                var imageFilename = "photo_" + string.Format("{0:yyyyMMddHHmmssfff}", DateTime.Now) + ".jpg";
                var ImageArr = DependencyService.Get<IHelper>().ResizeImage(ImageAsByteArray, Runtime.PHOTO_ASPECT_WIDTH, Runtime.PHOTO_ASPECT_HEIGHT);

                IFolder folder = FileSystem.Current.LocalStorage.CreateFolderAsync("FFPro", CreationCollisionOption.OpenIfExists).Result;
                // ReplaceExisting means a second photo taken within the same millisecond
                // overwrites the earlier file.
                IFile file = folder.CreateFileAsync(imageFilename, CreationCollisionOption.ReplaceExisting).Result;
                using (Stream st = file.OpenAsync(PCLStorage.FileAccess.ReadAndWrite).Result)
                {
                    st.Write(ImageArr, 0, ImageArr.Length);
                }
                FileName = file.Path;

                Runtime.SyncLog += "Image Resized To: " + FileName + Environment.NewLine;

                return FileName;
            }
            catch (Exception ex)
            {
                Runtime.SyncLog += "Image Resize Exception: " + ex.Message + Environment.NewLine;

                return null;
            }
        }
    }
}
