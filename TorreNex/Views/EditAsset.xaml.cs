using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using TorreNex.Models;

namespace TorreNex.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EditAsset : ContentPage
    {
        /// <summary>
        /// Static, so the asset cells can read it when they are built.
        /// </summary>
        public static new INavigation Navigation;
        private AssetProject _project;

        public EditAsset(AssetProject project)
        {
            InitializeComponent();
            Navigation = base.Navigation;
            _project = project;
        }

        /// <summary>
        /// The captures are read again each time the page shows, so an edit shows on return.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // The Filter view model joins every capture of the project to its store, retailer
            // and region.
            lvAssets.ItemsSource = new ViewModels.Filter(_project).Wrapper;
        }
    }
}
