using System;
using System.Collections.ObjectModel;
using System.IO;
using Acr.UserDialogs;
using Plugin.Media;
using Rg.Plugins.Popup.Extensions;
using TorreNex.Helper;
using TorreNex.Models;
using TorreNex.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorreNex.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CaptureCampaign : ContentPage
    {
        private CampaignProject project;
        private CampaignElement element;
        private CampaignCapture capture;
        private string qrcode;
        private string picturepath;
        private bool updating;
        private ObservableCollection<Retailers> retailers = new ObservableCollection<Retailers>();
        private ObservableCollection<Regions> regions = new ObservableCollection<Regions>();
        private ObservableCollection<Stores> stores = new ObservableCollection<Stores>();
        private ObservableCollection<CampaignElement> elements = new ObservableCollection<CampaignElement>();

        /// <summary>
        /// The store, its retailer and region start from the cache RefreshCache set from the
        /// position.
        /// </summary>
        public CaptureCampaign(CampaignProject _project)
        {
            InitializeComponent();
            project = _project;
            lblProject.Text = project.name;
            pkrRetailer.ItemsSource = retailers;
            pkrRegion.ItemsSource = regions;
            pkrStore.ItemsSource = stores;

            var cache = DBMethods.GetCache();
            updating = true;
            pkrRetailer.SelectedItem = SetPickerData.Retailers<CampaignUniverse>(retailers, cache.retailerid, project.id);
            pkrRegion.SelectedItem = SetPickerData.Regions<CampaignUniverse>(regions, cache.regionid, project.id, cache.retailerid);
            pkrStore.SelectedItem = SetPickerData.Stores<CampaignUniverse>(stores, cache.retailerid, cache.regionid, cache.storeid, project.id);
            updating = false;

            MessagingCenter.Subscribe<SearchPage, CampaignElement>(this, "NewSelectedCampaignElement", (sender, selected) =>
            {
                element = selected;
                btnElement.Text = element.name;
                qrcode = null;
                lblCode.Text = "QR Code: ";
                codeLayout.IsVisible = element.hasqrcode;
            });
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // A capture the confirm page saved is done; Continue starts the next one afresh.
            if (capture != null && capture.sqliteid != null)
            {
                capture = null;
                element = null;
                qrcode = null;
                picturepath = null;
                btnElement.Text = "Select Element";
                lblCode.Text = "QR Code: ";
                codeLayout.IsVisible = false;
                imgPhoto.Source = null;
            }
        }

        private void RetailerChanged(object sender, EventArgs e)
        {
            var retailer = pkrRetailer.SelectedItem as Retailers;
            if (updating || retailer == null)
                return;
            updating = true;
            SetPickerData.PopulateRegions<CampaignUniverse>(regions, retailer.id, project.id);
            SetPickerData.PopulateStores<CampaignUniverse>(stores, retailer.id);
            updating = false;
        }

        private void RegionChanged(object sender, EventArgs e)
        {
            var retailer = pkrRetailer.SelectedItem as Retailers;
            var region = pkrRegion.SelectedItem as Regions;
            if (updating || region == null)
                return;
            updating = true;
            SetPickerData.Stores<CampaignUniverse>(stores, retailer == null ? 0 : retailer.id, region.id, 0, project.id);
            updating = false;
        }

        private async void SelectElement(object sender, EventArgs e)
        {
            SetPickerData.CampaignElements(elements, project.id, 0);
            if (elements.Count == 0)
            {
                UserDialogs.Instance.Alert("This campaign has no elements.", "Alert");
                return;
            }
            await Navigation.PushPopupAsync(new SearchPage(elements), false);
        }

        private async void ScanCode(object sender, EventArgs e)
        {
            var scanner = Constants.ZXingScannerPage;
            bool hasScanned = false;
            scanner.Title = "Scan QR Code";
            scanner.OnScanResult += (result) =>
            {
                if (hasScanned)
                    return;
                scanner.IsScanning = false;
                Device.BeginInvokeOnMainThread(async () =>
                {
                    hasScanned = true;
                    qrcode = result.Text;
                    lblCode.Text = "QR Code: " + qrcode;
                    await Navigation.PopAsync(false);
                });
            };
            await Navigation.PushAsync(scanner, false);
        }

        private async void TakePhoto(object sender, EventArgs e)
        {
            await CrossMedia.Current.Initialize();
            var photo = await CrossMedia.Current.TakePhotoAsync(Constants.StoreCameraMediaOptions);
            if (photo == null)
                return;
            picturepath = await UIHelper.ResizeAndSave(photo);
            photo.Dispose();
            if (picturepath == null)
            {
                UserDialogs.Instance.Alert("The photo could not be saved.", "Alert");
                return;
            }
            imgPhoto.Source = picturepath;
        }

        private async void Next(object sender, EventArgs e)
        {
            var store = pkrStore.SelectedItem as Stores;
            if (store == null || store.id <= 0)
            {
                UserDialogs.Instance.Alert("Please select a store.", "Alert");
                return;
            }
            if (element == null)
            {
                UserDialogs.Instance.Alert("Please select an element.", "Alert");
                return;
            }
            if (element.hasqrcode && string.IsNullOrEmpty(qrcode))
            {
                UserDialogs.Instance.Alert("Please scan the element's QR code.", "Alert");
                return;
            }
            if (picturepath == null)
            {
                UserDialogs.Instance.Alert("Please take a photo.", "Alert");
                return;
            }

            capture = new CampaignCapture
            {
                campaignid = project.id,
                campaignelementid = element.id,
                storeid = store.id,
                qrcode = element.hasqrcode ? qrcode : "N/A",
                picture = Path.GetFileName(picturepath),
                picturepath = picturepath
            };
            if (DBMethods.CountDuplicateCampaignCapture(element, capture) > 0)
            {
                UserDialogs.Instance.Alert("This placement has already been captured.", "Duplicate");
                return;
            }

            var confirm = new ConfirmCampaign(element, capture, store, pkrRetailer.SelectedItem as Retailers);
            await Navigation.PushAsync(confirm, false);
        }
    }
}
