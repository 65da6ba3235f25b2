using System.IO;
using TorreNex.Helper;

namespace TorreNex.Droid.Interface
{
    /// <summary>
    /// Android implementation of IDeleteImage. A relative path is taken from the app's Personal
    /// folder, where the photos are stored.
    /// </summary>
    public class DeleteImageInterface : IDeleteImage
    {
        public void Delete(string file)
        {
            string folderPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
            File.Delete(Path.Combine(folderPath, file));
        }
    }
}
