using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using TorreNex.Models;

namespace TorreNex.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ViewAsset : ContentPage
    {
        public ViewAsset(AssetProject project)
        {
            InitializeComponent();
            // Set before the binding context, so the asset cells built from it get this page's
            // navigation.
            ViewModels.ViewAsset.Navigation = this.Navigation;
            BindingContext = new ViewModels.ViewAsset(project);
        }
    }
}
