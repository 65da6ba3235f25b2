/*
 * Declares a single operation that deletes an image named by a string.
 */
namespace TorreNex.Helper
{
    public interface IDeleteImage
    {
        void Delete(string file);
    }
}
