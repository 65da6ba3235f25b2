/*
 * Hosts the campaign confirmation step. It hands the element, the unsaved capture, the store and
 * the retailer to the ConfirmCampaign view model, binds it, and gives it this page's Navigation.
 */
using TorreNex.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorreNex.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConfirmCampaign : ContentPage
    {
        public ConfirmCampaign(CampaignElement element, CampaignCapture captured, Stores store, Retailers retailer)
        {
            InitializeComponent();
            var viewModel = new ViewModels.ConfirmCampaign(element, captured, store, retailer);
            BindingContext = viewModel;
            viewModel.Navigation = Navigation;
        }
    }
}
