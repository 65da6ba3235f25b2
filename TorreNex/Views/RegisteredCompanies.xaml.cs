/*
 * Page that binds a new RegisteredCompanies view model, passes it the page's Navigation, clears
 * list selection after each tap and starts the list's refresh whenever the page appears.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using TorreNex.ViewModels;

namespace TorreNex.Views
{
    [XamlCompilation (XamlCompilationOptions.Compile)]
    public partial class RegisteredCompanies : ContentPage
    {
        public RegisteredCompanies()
        {
            InitializeComponent();
            var viewModel = new ViewModels.RegisteredCompanies();
            BindingContext = viewModel;
            // Lets the view model push or pop pages itself.
            viewModel.Navigation = this.Navigation;
        }

        private void ItemTapped(object sender, SelectedItemChangedEventArgs e)
        {
            ((ListView)sender).SelectedItem = null;
        }

        private void ContentPage_Appearing(object sender, EventArgs e)
        {
            // BeginRefresh raises the ListView's refresh, so the data reloads on every appearance.
            companyList.BeginRefresh();

        }
    }
}
