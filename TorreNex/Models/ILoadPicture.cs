/*
 * Callbacks marking when an image load starts and when it ends.
 */
using TorreNex.ViewModels;
using Xamarin.Forms;

namespace TorreNex.Models
{
    public interface ILoadPicture
    {
        void startLoadingImage();
        void endLoadingImage();
    }

}
