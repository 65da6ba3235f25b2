/*
 * Home page after login that shows how many projects of each kind are open and handles logging
 * out. When a user object is passed in, the constructor binds a counter label inside each of four
 * tile buttons to a count property of the Main view model. OnAppearing asks the view model to
 * recompute those counts each time the page is shown. The hardware back button and the LogOut
 * handler both run CleanUp, which asks the user to confirm and pops the page only once no captured
 * data is left unsynced.
 */
using System;
using Xamarin.Forms;

using TorreNex.LocalDB;
using TorreNex.Services;
using TorreNex.Models;
using TorreNex.Helper;
using Acr.UserDialogs;

using Plugin.Connectivity;
using TorreNex.Controls;
using TorreNex.Services.RestResponse;
using Xamarin.Forms.Xaml;

namespace TorreNex.Views
{
    public partial class Main : ContentPage
    {
        public Main(Users _newUser = null)
        {
            InitializeComponent();
            NavigationPage.SetBackButtonTitle(this, "");
            ViewModels.Main mainVM = new ViewModels.Main();
            BindingContext = mainVM;
            mainVM.Navigation = this.Navigation;
            // Without a user the tile counters are left unbound.
            if (_newUser != null)
            {
                using (LocalDB.SqliteDB.UserDBConnection)
                {
                    btnTradeCampaign.BindingContext = BindingContext;

                    // Each tile's content is searched by name for its mainGrid, then for the count
                    // and circle labels inside it; if a name is missing, FindByName returns null
                    // and the next member access throws. The same lookup repeats for all four
                    // tiles, with only the bound property name changing.
                    Grid mainGrid = (Grid)btnTradeCampaign.Content.FindByName("mainGrid");
                    Label counter = (Label)mainGrid.FindByName("lblNotificationCount");
                    ((Label)mainGrid.FindByName("lblNotificationCircle")).TextColor = Color.White;
                    counter.SetBinding(Label.TextProperty, "CampaignCount");

                    btnElementRecon.BindingContext = BindingContext;

                    mainGrid = (Grid)btnElementRecon.Content.FindByName("mainGrid");
                    counter = (Label)mainGrid.FindByName("lblNotificationCount");
                    ((Label)mainGrid.FindByName("lblNotificationCircle")).TextColor = Color.White;
                    counter.SetBinding(Label.TextProperty, "ReconCount");

                    btnNDPTracking.BindingContext = BindingContext;

                    mainGrid = (Grid)btnNDPTracking.Content.FindByName("mainGrid");
                    counter = (Label)mainGrid.FindByName("lblNotificationCount");
                    ((Label)mainGrid.FindByName("lblNotificationCircle")).TextColor = Color.White;
                    counter.SetBinding(Label.TextProperty, "ProductCount");

                    btnAssetTracking.BindingContext = BindingContext;

                    mainGrid = (Grid)btnAssetTracking.Content.FindByName("mainGrid");
                    counter = (Label)mainGrid.FindByName("lblNotificationCount");
                    ((Label)mainGrid.FindByName("lblNotificationCircle")).TextColor = Color.White;
                    counter.SetBinding(Label.TextProperty, "AssetCount");
                }
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            var viewModel = (BindingContext as TorreNex.ViewModels.Main);
            // Runs on every appearance, so the counts refresh when the user comes back from a
            // project list.
            viewModel.UpdateProjectCounts();
        }
        
        protected override bool OnBackButtonPressed()
        {
            base.OnBackButtonPressed();

            CleanUp();

            // Returning true keeps the system from popping the page; CleanUp pops it itself only
            // after the logout checks pass.
            return true;
        }

        public async void CleanUp()
        {
            try
            {
                bool answer = await UserDialogs.Instance.ConfirmAsync("Are you sure that you want to log out?", "Logout", "Yes", "No");
                if (answer)
                {
                    if (CrossConnectivity.Current.IsConnected == true)
                    {
                        Runtime.SyncLog = "";
                        using (UserDialogs.Instance.Loading("Logging Out...", null, null, true, MaskType.Black))
                        {
                            // The page pops only when the upload returns true and no unsynced data
                            // is left; otherwise it stays, with no message.
                            if (await SyncData.SyncUp() && !SyncData.UnScyncedUpData())
                            {
                                await Navigation.PopAsync(false);
                            }
                        }
                    }
                    else if (CrossConnectivity.Current.IsConnected == false)
                    {
                        // Offline, the NotSynced rows of five capture tables are summed; e.g. two
                        // asset captures and one picture give 3, which blocks logout with an
                        // alert, while 0 pops the page.
                        int count = DBMethods.GetElementsWithStatus<AssetCapture>(SyncResultCode.NotSynced).Count;
                        count += DBMethods.GetElementsWithStatus<CampaignCapture>(SyncResultCode.NotSynced).Count;
                        count += DBMethods.GetElementsWithStatus<SKUCapture>(SyncResultCode.NotSynced).Count;
                        count += DBMethods.GetElementsWithStatus<ElementReconCapture>(SyncResultCode.NotSynced).Count;
                        count += DBMethods.GetElementsWithStatus<PictureCaptures>(SyncResultCode.NotSynced).Count;
                        if (count > 0)
                        {
                            UserDialogs.Instance.Alert("User can not be logged out because not all captures have synced. Please check connectivity and try again", "Alert", "OK");
                        }
                        else if (count <= 0)
                        {
                            await Navigation.PopAsync(false);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Any failure in the dialogs, the sync or the database reads is shown, and the
                // page stays.
                await UserDialogs.Instance.AlertAsync(e.Message, "Alert", "Ok");
            }
        }

        void LogOut(object sender, EventArgs e)
        {
            CleanUp();
        }
    }
}
