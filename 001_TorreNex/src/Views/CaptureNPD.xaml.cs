using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using Acr.UserDialogs;
using Plugin.Media;
using Rg.Plugins.Popup.Extensions;
using TorreNex.Helper;
using TorreNex.Models;
using TorreNex.Services;
using TorreNex.Views.PopUpPage;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorreNex.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CaptureNPD : ContentPage
    {
        private NPDProject project;
        private SKUElement element;
        private string picturepath;
        private bool updating;
        private ObservableCollection<Retailers> retailers = new ObservableCollection<Retailers>();
        private ObservableCollection<Regions> regions = new ObservableCollection<Regions>();
        private ObservableCollection<Stores> stores = new ObservableCollection<Stores>();
        private ObservableCollection<SKUElement> elements = new ObservableCollection<SKUElement>();

        /// <summary>
        /// The product, its barcode and price are kept in the shared ScanResult, cleared here for
        /// this capture.
        /// </summary>
        public CaptureNPD(NPDProject _project)
        {
            InitializeComponent();
            project = _project;
            lblProject.Text = project.name;
            pkrRetailer.ItemsSource = retailers;
            pkrRegion.ItemsSource = regions;
            pkrStore.ItemsSource = stores;
            ScanResult.Instance.Barcode = null;
            ScanResult.Instance.Name = null;
            ScanResult.Instance.recsellingprice = 0;

            var cache = DBMethods.GetCache();
            updating = true;
            pkrRetailer.SelectedItem = SetPickerData.Retailers<NPDUniverse>(retailers, cache.retailerid, project.id);
            pkrRegion.SelectedItem = SetPickerData.Regions<NPDUniverse>(regions, cache.regionid, project.id, cache.retailerid);
            pkrStore.SelectedItem = SetPickerData.Stores<NPDUniverse>(stores, cache.retailerid, cache.regionid, cache.storeid, project.id);
            updating = false;

            MessagingCenter.Subscribe<SearchPage, SKUElement>(this, "NewSelectedSKUElement", (sender, selected) =>
            {
                SetProduct(selected);
            });
            MessagingCenter.Subscribe<RetailerSearchPage, Retailers>(this, "NewSelectedRetailer", (sender, selected) =>
            {
                if (selected != null)
                    pkrRetailer.SelectedItem = selected;
            });
            // "Other" is a retailer outside the project's list, so region and store are chosen
            // from the whole project.
            MessagingCenter.Subscribe<RetailerSearchPage, Retailers>(this, "OtherSelected", (sender, other) =>
            {
                updating = true;
                retailers.Add(other);
                pkrRetailer.SelectedItem = other;
                regions.Clear();
                SetPickerData.Regions<NPDUniverse>(regions, 0, project.id);
                SetPickerData.Stores<NPDUniverse>(stores, 0, 0, 0, project.id);
                updating = false;
            });
            MessagingCenter.Subscribe<ChangePricePopUp, float>(this, "ChangePrice", (sender, price) =>
            {
                ScanResult.Instance.recsellingprice = price;
                lblPrice.Text = string.Format(CultureInfo.InvariantCulture, "Price: R{0:0.00}", price);
            });
        }

        private void SetProduct(SKUElement selected)
        {
            element = selected;
            ScanResult.Instance.Barcode = element.barcode;
            ScanResult.Instance.Name = element.name;
            ScanResult.Instance.recsellingprice = (float)element.recsellingprice;
            btnElement.Text = ScanResult.Instance.Name;
            lblCode.Text = "Barcode: " + ScanResult.Instance.Barcode;
            lblPrice.Text = string.Format(CultureInfo.InvariantCulture, "Price: R{0:0.00}", ScanResult.Instance.recsellingprice);
        }

        private void RetailerChanged(object sender, EventArgs e)
        {
            var retailer = pkrRetailer.SelectedItem as Retailers;
            if (updating || retailer == null)
                return;
            updating = true;
            SetPickerData.PopulateRegions<NPDUniverse>(regions, retailer.id, project.id);
            SetPickerData.PopulateStores<NPDUniverse>(stores, retailer.id);
            updating = false;
        }

        private void RegionChanged(object sender, EventArgs e)
        {
            var retailer = pkrRetailer.SelectedItem as Retailers;
            var region = pkrRegion.SelectedItem as Regions;
            if (updating || region == null)
                return;
            updating = true;
            SetPickerData.Stores<NPDUniverse>(stores, retailer == null ? 0 : retailer.id, region.id, 0, project.id);
            updating = false;
        }

        private async void SearchRetailer(object sender, EventArgs e)
        {
            await Navigation.PushPopupAsync(new RetailerSearchPage(retailers), false);
        }

        private async void SelectElement(object sender, EventArgs e)
        {
            elements.Clear();
            foreach (var item in DBMethods.GetSKUElements(project.id))
                elements.Add(item);
            if (elements.Count == 0)
            {
                UserDialogs.Instance.Alert("This project has no products.", "Alert");
                return;
            }
            await Navigation.PushPopupAsync(new SearchPage(elements), false);
        }

        private async void ScanCode(object sender, EventArgs e)
        {
            var scanner = Constants.ZXingScannerPage;
            bool hasScanned = false;
            scanner.Title = "Scan Barcode";
            scanner.OnScanResult += (result) =>
            {
                if (hasScanned)
                    return;
                scanner.IsScanning = false;
                Device.BeginInvokeOnMainThread(async () =>
                {
                    hasScanned = true;
                    await Navigation.PopAsync(false);
                    var scanned = DBMethods.GetSKUElements(project.id).Find(s => s.barcode == result.Text);
                    if (scanned != null)
                        SetProduct(scanned);
                    else
                        UserDialogs.Instance.Alert("The barcode you scanned does not exist for the current project", "Alert");
                });
            };
            await Navigation.PushAsync(scanner, false);
        }

        private async void ChangePrice(object sender, EventArgs e)
        {
            await Navigation.PushPopupAsync(new ChangePricePopUp(), false);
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

        private async void Capture(object sender, EventArgs e)
        {
            var store = pkrStore.SelectedItem as Stores;
            if (store == null || store.id <= 0)
            {
                UserDialogs.Instance.Alert("Please select a store.", "Alert");
                return;
            }
            if (element == null)
            {
                UserDialogs.Instance.Alert("Please select or scan a product.", "Alert");
                return;
            }
            if (picturepath == null)
            {
                UserDialogs.Instance.Alert("Please take a photo.", "Alert");
                return;
            }

            var capture = new SKUCapture
            {
                productid = project.id,
                productelementid = element.id,
                storeid = store.id,
                qrcode = ScanResult.Instance.Barcode,
                price = ScanResult.Instance.recsellingprice,
                picture = Path.GetFileName(picturepath),
                picturepath = picturepath
            };
            if (DBMethods.CountSKUCapture(element, capture) > 0)
            {
                UserDialogs.Instance.Alert("This product has already been captured in this store.", "Duplicate");
                return;
            }
            try
            {
                DBMethods.InsertCapture(capture, false);
            }
            catch (Exception x)
            {
                UserDialogs.Instance.Alert(x.Message, "Alert");
                return;
            }
            await UserDialogs.Instance.AlertAsync("The product has been captured.", "Captured", "OK");
            await Navigation.PopAsync(false);
        }
    }
}
