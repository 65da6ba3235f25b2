/*
 * Shows one company's projects that are active today, of one kind chosen by a string such as
 * "Campaigns" or "Recon". The constructor creates the view model and hands it this page's
 * navigation through a static member. It then fills the list straight from the local database. A
 * pull-to-refresh replaces the list with the view model's UpdateList result, and a binding-context
 * change on the list swaps in the collection it now carries. All three paths switch on
 * SelectedItem, whose static backing field is shared by every instance of the page.
 */
using System;
using System.Linq;
using Xamarin.Forms;

using TorreNex.Models;
using TorreNex.Services;
using TorreNex.LocalDB;
using System.Collections.ObjectModel;
using TorreNex.ViewModels;
using TorreNex.Helper;
using TorreNex.ViewCellTemplates;
using Acr.UserDialogs;
using Xamarin.Forms.Xaml;

namespace TorreNex.Views
{
    public partial class ListItems : ContentPage
    {
        /// <summary>
        /// Static, so every ListItems page reads the kind set by the most recent constructor; a
        /// kind matching no switch case leaves the list untouched.
        /// </summary>
        public static string _selectedItem = null;
        /// <summary>
        /// Static flag that limits the invalid-barcode alert to one per constructed page: the
        /// constructor resets it and the first message sets it.
        /// </summary>
        private static bool alertFlag;

        public ListItems(string selectedItem, Company company)
        {
            {
                InitializeComponent();
                alertFlag = false;
                var viewModel = new TorreNex.ViewModels.ListItems(selectedItem, company);
                BindingContext = viewModel;
                TorreNex.ViewModels.ListItems.Navigation = this.Navigation;
                SelectedItem = selectedItem;

                // endDate holds midnight at the start of today and startDate the last second of
                // today, so the filters keep projects whose range overlaps today; e.g. a project
                // running from yesterday to today 08:00 passes, since its enddate is not before
                // midnight and its startdate is not after 23:59:59.
                var endDate = DateTime.Now.Date;
                var startDate = DateTime.Now.Date.AddHours(23).AddMinutes(59).AddSeconds(59);


                switch (SelectedItem)
                {
                    case "Campaigns":
                        lvItems.ItemsSource = DBMethods.SelectAll<CampaignProject>()
                            .FindAll(e => e.enddate >= endDate && e.startdate <= startDate && e.companyid == company.id);
                        break;
                    case "New Products":
                        lvItems.ItemsSource = DBMethods.SelectAll<NPDProject>()
                            .FindAll(e => e.enddate >= endDate && e.startdate <= startDate && e.companyid == company.id);
                        break;
                    case "Assets":
                        lvItems.ItemsSource = DBMethods.SelectAll<AssetProject>()
                            .FindAll(e => e.enddate >= endDate && e.startdate <= startDate && e.companyid == company.id);
                        break;
                    case "Recon":
                        lvItems.ItemsSource = DBMethods.SelectAll<ElementReconProject>()
                            .FindAll(e => e.enddate >= endDate && e.startdate <= startDate && e.companyid == company.id);
                        break;
                }

                // Only the first message after construction raises an alert; later scans set the
                // already-true flag and stay silent, and the subscription lasts until
                // OnDisappearing finds the page gone from the stack.
                MessagingCenter.Subscribe<ReconItemTemplate>(this, "InvalidBarcode", (obj) =>
                {
                    if(!alertFlag)
                    {
                        DisplayAlert("Alert", "The barcode you scanned does not exist for the current project", "OK");
                    }
                    alertFlag = true;
                });
            }
        }

        public string SelectedItem
        {
            get { return _selectedItem; }
            set { _selectedItem = value; }
        }

        private async void lvItems_Refreshing(object sender, EventArgs e)
        {
            try
            {
                using (var loading = UserDialogs.Instance.Loading("Quick Refresh...", null, null, true, MaskType.Black))
                {
                    var viewModel = (BindingContext as TorreNex.ViewModels.ListItems);

                    // The pull-to-refresh spinner is stopped at once, so only the loading dialog
                    // shows while the view model reloads; the dialog closes when the using block
                    // ends, also on an exception.
                    lvItems.EndRefresh();

                    switch (SelectedItem)
                    {
                        case "Campaigns":
                            lvItems.ItemsSource = viewModel.UpdateList<CampaignProject>();
                            break;
                        case "New Products":
                            lvItems.ItemsSource = viewModel.UpdateList<NPDProject>();
                            break;
                        case "Assets":
                            lvItems.ItemsSource = viewModel.UpdateList<AssetProject>();
                            break;
                        case "Recon":
                            lvItems.ItemsSource = viewModel.UpdateList<ElementReconProject>();
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures are shown and the list keeps its previous items.
                UserDialogs.Instance.Alert(ex.Message, "Alert");
            }
        }

        /// <summary>
        /// A popped page stops taking the invalid-barcode message; one still on the stack keeps it.
        /// </summary>
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            if (!Navigation.NavigationStack.Contains(this))
                MessagingCenter.Unsubscribe<ReconItemTemplate>(this, "InvalidBarcode");
        }

        private void lvItems_BindingContextChanged(object sender, EventArgs e)
        {
            // as yields null when the list's binding context is not a collection of the matching
            // type, which empties the list.
            switch (SelectedItem)
            {
                case "Campaigns":
                    lvItems.ItemsSource = (sender as ListView).BindingContext as ObservableCollection<CampaignProject>;
                    break;
                case "New Products":
                    lvItems.ItemsSource = (sender as ListView).BindingContext as ObservableCollection<NPDProject>;
                    break;
                case "Recon":
                    lvItems.ItemsSource = (sender as ListView).BindingContext as ObservableCollection<ElementReconProject>;
                    break;
                case "Assets":
                    lvItems.ItemsSource = (sender as ListView).BindingContext as ObservableCollection<AssetProject>;
                    break;
            }
        }
    }
}
