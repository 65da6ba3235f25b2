using System.IO;
using TorreNex.Helper;

namespace TorreNex.Droid.Interface
{
    /// <summary>
    /// Android implementation of IDeleteImage: removes the picture file at that path.
    /// </summary>
    public class DeleteImageInterface : IDeleteImage
    {
        public void Delete(string file)
        {
            File.Delete(file);
        }
    }
}
