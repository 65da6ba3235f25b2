using System;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorreNex.Views.PopUpPage {
    [global::Xamarin.Forms.Xaml.XamlCompilationAttribute(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class ShowCompanies : global::Rg.Plugins.Popup.Pages.PopupPage {
        private string selection;
        
        public ShowCompanies(string selectedType) {
            this.InitializeComponent ();
            selection = selectedType;
            // The view model gets this page's Navigation so it can navigate from within the popup.
            var vm = new TorreNex.ViewModels.ShowCompanies(selectedType);
            this.BindingContext = vm;
            vm.Navigation = Navigation;
        }
        
        private async void OpenSelection(object sender, ItemTappedEventArgs e)
        {
            var temp = sender as ListView;
            var campWrapper = e.Item as TorreNex.Models.CampaignCountWrapper;
            var compChosen = campWrapper.Company;
            // Clearing the selection means the row doesn't stay highlighted, and the same company
            // can be tapped again later.
            temp.SelectedItem = null;
                await Navigation.PushAsync(new ListItems(selection, compChosen), false);
                    // The popup is dismissed only after the item list has been pushed, so the list
                    // page is already in place beneath it when it closes.
                    await Navigation.PopPopupAsync();
        }
        
        private void ClosePopUp(object sender, EventArgs e)
		{
			Navigation.PopPopupAsync();
		}
    }
}
