using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorreNex.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ShowPicture : ContentPage
    {
        /// <summary>
        /// Shows a captured photo from its file path or address.
        /// </summary>
        public ShowPicture(string path) : this((ImageSource)path, true)
        {
        }

        /// <summary>
        /// Shows a picture already loaded elsewhere; isCapture tells a captured photo from an
        /// element's own picture.
        /// </summary>
        public ShowPicture(ImageSource source, bool isCapture)
        {
            InitializeComponent();
            Title = isCapture ? "Captured Picture" : "Element Picture";
            imgPicture.Source = source;
        }
    }
}
