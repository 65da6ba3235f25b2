/*
 * Backs the home screen: it keeps four counts of projects active today, one per project type, and
 * exposes commands for the view to bind to. UpdateProjectCounts runs at construction and again
 * after each connected Refresh, and every count change is announced through PropertyChanged. The
 * four type commands wait for a GPS refresh and then open the ShowCompanies popup with
 * "Campaigns", "Recon", "New Products" or "Assets". The commands and the message handler all
 * navigate through the public Navigation field, so it must be assigned before any of them runs.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Rg.Plugins.Popup.Extensions;
using TorreNex.Helper;
using TorreNex.Models;
using TorreNex.Services;
using TorreNex.Views;
using TorreNex.Views.PopUpPage;
using Plugin.Connectivity;
using ZXing.Net.Mobile.Forms;
using Xamarin.Forms;

namespace TorreNex.ViewModels
{
    public class Main : NavigationPage, INotifyPropertyChanged
    {
        /// <summary>
        /// Used by all commands and by CaptureConfirmImageResult instead of the Navigation property
        /// inherited through NavigationPage; while it is null, every command throws
        /// NullReferenceException.
        /// </summary>
        public INavigation Navigation;
        /// <summary>
        /// Backing fields for the four counts, written only through their properties so that each
        /// change raises PropertyChanged.
        /// </summary>
        private int _campaignCount;
        private int _reconCount;
        private int _productCount;
        private int _assetCount;

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Handles the PopContext sent under "CaptureConfirmImageResult". A Menu result passes 2 to
        /// PopFromPopupConfirm and a Continue result passes 1. Any other result does nothing.
        /// </summary>
        private void CaptureConfirmImageResult(NavigationHelper.PopContext popContext)
        {
            if (popContext.PopResult == NavigationHelper.PopResult.Menu)
            {
                NavigationHelper.PopFromPopupConfirm(Navigation, 2);
            }
            else if (popContext.PopResult == NavigationHelper.PopResult.Continue)
            {
                NavigationHelper.PopFromPopupConfirm(Navigation, 1);
            }
        }

        public Main()
        {
            // The handler is registered before the counts load, so a message sent during
            // construction still reaches CaptureConfirmImageResult.
            MessagingCenter.Subscribe<NavigationHelper.PopContext>(this, "CaptureConfirmImageResult", CaptureConfirmImageResult);
            UpdateProjectCounts();
        }

        public void UpdateProjectCounts()
        {
            // endDate is the start of today and startDate is the last second of today. A project
            // counts if it ends on or after today's midnight and starts no later than 23:59:59
            // today. Run at 10:00 on any day, a project that ended yesterday or starts tomorrow is
            // left out, while one running from last week to next week is counted.
            DateTime endDate = DateTime.Now.Date;
            DateTime startDate = DateTime.Now.Date.AddHours(23).AddMinutes(59).AddSeconds(59);
            CampaignCount = DBMethods.SelectAll<CampaignProject>().FindAll(e => e.enddate >= endDate && e.startdate <= startDate).Count;
            ReconCount = DBMethods.SelectAll<ElementReconProject>().FindAll(e => e.enddate >= endDate && e.startdate <= startDate).Count;
            ProductCount = DBMethods.SelectAll<NPDProject>().FindAll(e => e.enddate >= endDate && e.startdate <= startDate).Count;
            AssetCount = DBMethods.SelectAll<AssetProject>().FindAll(e => e.enddate >= endDate && e.startdate <= startDate).Count;
            // Each setter above has already raised its own notification; the four names are then
            // raised once more here.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs("AssetCount"));
                PropertyChanged(this, new PropertyChangedEventArgs("ProductCount"));
                PropertyChanged(this, new PropertyChangedEventArgs("CampaignCount"));
                PropertyChanged(this, new PropertyChangedEventArgs("ReconCount"));
            }
        }

        public Command TapTradeCampaign
        {
            get
            {
                // The getter builds a new Command on every read, so each binding holds its own
                // instance.
                return new Command(async () =>
                {
                    using (UserDialogs.Instance.Loading("Loading Companies...", null, null, true))
                    {
                        // The popup opens whichever task finishes first. If the location refresh
                        // takes longer than 15000 ms, the delay wins and the popup opens without
                        // waiting further. The loading dialog stays up until the popup push
                        // completes.
                        var location = TorreNex.Services.GPSLocation.Instance.RefreshCurrentLocation();
                        if (await Task.WhenAny(location, Task.Delay(15000)) == location)
                        {
                            await Navigation.PushPopupAsync(new TorreNex.Views.PopUpPage.ShowCompanies("Campaigns"));
                        }
                        else
                        {
                            await Navigation.PushPopupAsync(new TorreNex.Views.PopUpPage.ShowCompanies("Campaigns"));
                        }
                    }
                });
            }
        }

        public int CampaignCount
        {
            get { return _campaignCount; }
            set
            {
                _campaignCount = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("CampaignCount"));
                }
            }
        }

        public Command TapElementRecon
        {
            get
            {
                return new Command(async () =>
                {
                    using (UserDialogs.Instance.Loading("Loading Companies...", null, null, true))
                    {
                        // Same 15000 ms race as TapTradeCampaign, opening the popup with "Recon".
                        var location = TorreNex.Services.GPSLocation.Instance.RefreshCurrentLocation();
                        if (await Task.WhenAny(location, Task.Delay(15000)) == location)
                        {
                            await Navigation.PushPopupAsync(new TorreNex.Views.PopUpPage.ShowCompanies("Recon"));
                        }
                        else
                        {
                            await Navigation.PushPopupAsync(new TorreNex.Views.PopUpPage.ShowCompanies("Recon"));
                        }
                    }
                });
            }
        }

        public int ReconCount
        {
            get { return _reconCount; }
            set
            {
                _reconCount = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("ReconCount"));
                }
            }
        }

        public Command TapNDPTracking
        {
            get
            {
                return new Command(async () =>
                {
                    using (UserDialogs.Instance.Loading("Loading Companies...", null, null, true))
                    {
                        // Same 15000 ms race as TapTradeCampaign, opening the popup with "New
                        // Products".
                        var location = TorreNex.Services.GPSLocation.Instance.RefreshCurrentLocation();
                        if (await Task.WhenAny(location, Task.Delay(15000)) == location)
                        {
                            await Navigation.PushPopupAsync(new TorreNex.Views.PopUpPage.ShowCompanies("New Products"));
                        }
                        else
                        {
                            await Navigation.PushPopupAsync(new TorreNex.Views.PopUpPage.ShowCompanies("New Products"));
                        }
                    }
                });
            }
        }

        public int ProductCount
        {
            get { return _productCount; }
            set
            {
                _productCount = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("ProductCount"));
                }
            }
        }

        public Command TapAssetTracking
        {
            get
            {
                return new Command(async () =>
                {
                    using (UserDialogs.Instance.Loading("Loading Companies...", null, null, true))
                    {
                        // Same 15000 ms race as TapTradeCampaign, opening the popup with "Assets".
                        var location = TorreNex.Services.GPSLocation.Instance.RefreshCurrentLocation();
                        if (await Task.WhenAny(location, Task.Delay(15000)) == location)
                        {
                            await Navigation.PushPopupAsync(new TorreNex.Views.PopUpPage.ShowCompanies("Assets"));
                        }
                        else
                        {
                            await Navigation.PushPopupAsync(new TorreNex.Views.PopUpPage.ShowCompanies("Assets"));
                        }
                    }
                });
            }
        }

        public int AssetCount
        {
            get { return _assetCount; }
            set
            {
                _assetCount = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("AssetCount"));
                }
            }
        }
        public Command TapRegCompanies
        {
            get
            {
                return new Command(() =>
                {
                    // The push is not awaited and is not animated, so the command returns before
                    // the page is shown.
                    Navigation.PushAsync(new Views.RegisteredCompanies(), false);
                });
            }
        }
        public Command Refresh
        {
            get
            {
                return new Command(async () =>
                {
                    // When there is no connection, nothing is synced and the counts are left
                    // unchanged; only the alert is shown.
                    if (CrossConnectivity.Current.IsConnected)
                    {
                        // Cleared before the sync starts, so the log holds only this run's
                        // entries.
                        Runtime.SyncLog = "";
                        using (UserDialogs.Instance.Loading("Pushing Data...", null, null, true))
                        {
                            // SyncDown runs only when SyncUp returns true, so local changes are
                            // pushed before server data is pulled.
                            if (await SyncData.SyncUp())
                            {
                                await SyncData.SyncDown();
                            }
                        }
                        // Runs after the loading dialog closes, whether or not the sync succeeded,
                        // so the counts reflect whatever is now in the local database.
                        UpdateProjectCounts();
                    }
                    else
                    {
                        UserDialogs.Instance.Alert("Please take note that there is no connectivity or data is being synced in the background. Try again in a moment");
                    }
                });
            }
        }

        public Command TapPrivacyPolicy
        {
            get
            {
                return new Command(() =>
                {
                    string content = "";
                    // The policy text is read synchronously while the loading dialog is shown; the
                    // page is pushed only after the dialog is disposed.
                    using (UserDialogs.Instance.Loading("Getting Policy...", null, null, true))
                    {
                        content = DBMethods.GetPrivacyPolicy();
                    }
                    Navigation.PushAsync(new Views.PrivacyPolicy(content), false);
                });
            }
        }
    }

}
