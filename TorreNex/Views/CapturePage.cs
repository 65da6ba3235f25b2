/*
 * Base page for the capture pages. A subclass calls SetPickers once after InitializeComponent.
 * That binds the retailer, region and store pickers to collections filled for universe T and the
 * given project, and seeds their selection from the cache. RetailerChanged and RegionChanged then
 * cascade a user's choice down the pickers. The updating flag keeps programmatic selections out of
 * that cascade. The class also runs the scanner, takes the photo into picturepath, and offers
 * Missing and Inserted, which alert on a failed check or save and return a flag.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Plugin.Media;
using TorreNex.Helper;
using TorreNex.Models;
using TorreNex.Services;
using Xamarin.Forms;

namespace TorreNex.Views
{
    /// <summary>
    /// What the capture pages share: the retailer, region and store pickers over the universe T,
    /// the scanner and the photo.
    /// </summary>
    public class CapturePage<T> : ContentPage
    {
        protected int projectid;
        protected string picturepath;
        protected bool updating;
        /// <summary>
        /// The collections stay bound to the pickers for the page's life; code fills them in place
        /// rather than replacing them.
        /// </summary>
        protected ObservableCollection<Retailers> retailers = new ObservableCollection<Retailers>();
        protected ObservableCollection<Regions> regions = new ObservableCollection<Regions>();
        protected ObservableCollection<Stores> stores = new ObservableCollection<Stores>();
        /// <summary>
        /// Stored by SetPickers; the changed handlers and TakePhoto read them, so SetPickers must
        /// run first.
        /// </summary>
        private Picker retailerPicker;
        private Picker regionPicker;
        private Image photoImage;

        /// <summary>
        /// The store, its retailer and region start from the cache RefreshCache set from the
        /// position.
        /// </summary>
        protected void SetPickers(int _projectid, Picker pkrRetailer, Picker pkrRegion, Picker pkrStore, Image imgPhoto)
        {
            projectid = _projectid;
            retailerPicker = pkrRetailer;
            regionPicker = pkrRegion;
            photoImage = imgPhoto;
            pkrRetailer.ItemsSource = retailers;
            pkrRegion.ItemsSource = regions;
            pkrStore.ItemsSource = stores;

            var cache = DBMethods.GetCache();
            // Setting SelectedItem can fire the changed handlers; with updating raised they return
            // at once, so the cached selection survives.
            updating = true;
            // Each SetPickerData call fills its collection and returns the item to select, from
            // the cached ids; regions and stores are narrowed by the cached retailer and region.
            pkrRetailer.SelectedItem = SetPickerData.Retailers<T>(retailers, cache.retailerid, projectid);
            pkrRegion.SelectedItem = SetPickerData.Regions<T>(regions, cache.regionid, projectid, cache.retailerid);
            pkrStore.SelectedItem = SetPickerData.Stores<T>(stores, cache.retailerid, cache.regionid, cache.storeid, projectid);
            updating = false;
        }

        protected void RetailerChanged(object sender, EventArgs e)
        {
            var retailer = retailerPicker.SelectedItem as Retailers;
            // Programmatic changes and a cleared picker are ignored.
            if (updating || retailer == null)
                return;
            updating = true;
            // A new retailer refills regions and stores for it; updating stops the region handler
            // from refilling stores again in between.
            SetPickerData.PopulateRegions<T>(regions, retailer.id, projectid);
            SetPickerData.PopulateStores<T>(stores, retailer.id);
            updating = false;
        }

        protected void RegionChanged(object sender, EventArgs e)
        {
            var retailer = retailerPicker.SelectedItem as Retailers;
            var region = regionPicker.SelectedItem as Regions;
            if (updating || region == null)
                return;
            updating = true;
            // Stores are refilled for the chosen region, with 0 passed as the retailer id when no
            // retailer is selected.
            SetPickerData.Stores<T>(stores, retailer == null ? 0 : retailer.id, region.id, 0, projectid);
            updating = false;
        }

        /// <summary>
        /// Shows the scanner; scanned gets the first code read and takes the scanner page off.
        /// </summary>
        protected async Task Scan(string title, Func<string, Task> scanned)
        {
            var scanner = Constants.ZXingScannerPage;
            // hasScanned lets only the first result through; later results of the same scan are
            // dropped, and scanning is switched off.
            bool hasScanned = false;
            scanner.Title = title;
            scanner.OnScanResult += (result) =>
            {
                if (hasScanned)
                    return;
                scanner.IsScanning = false;
                hasScanned = true;
                // ZXing raises OnScanResult off the UI thread, so the callback, which changes
                // labels and pops the page, is sent to the main thread.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await scanned(result.Text);
                });
            };
            // Returns once the scanner is pushed, not when a code is read; the code arrives later
            // through scanned.
            await Navigation.PushAsync(scanner, false);
        }

        protected async void TakePhoto(object sender, EventArgs e)
        {
            await CrossMedia.Current.Initialize();
            var photo = await CrossMedia.Current.TakePhotoAsync(Constants.StoreCameraMediaOptions);
            // A cancelled camera returns null and keeps any earlier photo.
            if (photo == null)
                return;
            // picturepath takes whatever path ResizeAndSave returns. On null it stays null after
            // the alert, so the capture checks ask for a photo again.
            picturepath = await UIHelper.ResizeAndSave(photo);
            photo.Dispose();
            if (picturepath == null)
            {
                UserDialogs.Instance.Alert("The photo could not be saved.", "Alert");
                return;
            }
            photoImage.Source = picturepath;
        }

        /// <summary>
        /// Alerts message when missing is true, for the checks before a capture.
        /// </summary>
        protected bool Missing(bool missing, string message)
        {
            // Returning the flag lets callers chain checks with ||, so only the first failing
            // check alerts.
            if (missing)
                UserDialogs.Instance.Alert(message, "Alert");
            return missing;
        }

        /// <summary>
        /// Saves the capture; alerts why when it can't.
        /// </summary>
        protected bool Inserted<C>(C capture) where C : class, ISync
        {
            try
            {
                // Any exception from the insert becomes an alert with its message and a false
                // result, and the caller then stays on the page.
                DBMethods.InsertCapture(capture, false);
            }
            catch (Exception x)
            {
                UserDialogs.Instance.Alert(x.Message, "Alert");
                return false;
            }
            return true;
        }
    }
}
