/*
 * Hosts the asset filter: it builds the Filter view model for the asset project, binds it, and
 * stores this page's Navigation in the view model's static field.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using TorreNex.Models;

namespace TorreNex.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Filter : ContentPage
    {
        public Filter(AssetProject asset)
        {
            InitializeComponent();
            BindingContext = new ViewModels.Filter(asset);
            // FilterList pops through this static navigation.
            ViewModels.Filter.Navigation = this.Navigation;
        }
    }
}
