/*
 * A popup that shows a list built by a view model created from the selected type. Tapping a row
 * opens a ListItems page for that type and the row's company, then closes the popup.
 */
using System;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorreNex.Views.PopUpPage {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ShowCompanies : PopupPage {
        /// <summary>
        /// Kept so the tap handler can pass the same type on to ListItems.
        /// </summary>
        private string selection;
        
        public ShowCompanies(string selectedType) {
            InitializeComponent();
            selection = selectedType;
            var vm = new TorreNex.ViewModels.ShowCompanies(selectedType);
            this.BindingContext = vm;
            // Gives the view model this page's navigation so it can navigate too.
            vm.Navigation = Navigation;
        }
        
        private async void OpenSelection(object sender, ItemTappedEventArgs e)
        {
            var list = sender as ListView;
            var campWrapper = e.Item as TorreNex.Models.CampaignCountWrapper;
            var compChosen = campWrapper.Company;
            // Clears the highlight so the tapped row does not stay selected.
            list.SelectedItem = null;
                await Navigation.PushAsync(new ListItems(selection, compChosen), false);
                    // Runs only after the unanimated push has finished.
                    await Navigation.PopPopupAsync();
        }
        
        private void ClosePopUp(object sender, EventArgs e)
		{
			Navigation.PopPopupAsync();
		}
    }
}
