/*
 * Platform contract fetched through DependencyService, covering file access, location permission
 * and GPS checks, and image resizing. UIHelper calls ResizeImage with the Runtime photo size.
 */
using System.Threading.Tasks;

namespace TorreNex.Helper
{
    public interface IHelper
    {
        string FilePath(string filename);

        bool FileExists(string filename);

        void WriteFile(string filename, string contents);

        string ReadFile(string filename);

        Task<bool> RequestPermissions();

        Task<bool> CheckForGPS();

        bool IsLocationEnabled();

		byte[] ResizeImage(byte[] imageData, float width, float height);
    }
}
