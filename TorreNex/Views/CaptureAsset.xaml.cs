/*
 * Captures one asset in a store. The user picks a store through the CapturePage pickers and an
 * asset element from a SearchPage popup. They scan the element's QR code when it has one and take
 * a photo. The chosen element comes back through the "NewSelectedAssetElement" message. Capture
 * checks the inputs in order, refuses a duplicate, stores an AssetCapture locally and leaves the
 * page.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using Acr.UserDialogs;
using Rg.Plugins.Popup.Extensions;
using TorreNex.Models;
using TorreNex.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorreNex.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CaptureAsset : CapturePage<AssetUniverse>
    {
        private AssetProject project;
        private AssetElement element;
        private string qrcode;
        private ObservableCollection<AssetElement> elements = new ObservableCollection<AssetElement>();

        public CaptureAsset(AssetProject _project)
        {
            InitializeComponent();
            project = _project;
            lblProject.Text = project.name;
            // Must run after InitializeComponent, since it binds the pickers from the XAML and
            // seeds them from the cache.
            SetPickers(project.id, pkrRetailer, pkrRegion, pkrStore, imgPhoto);

            MessagingCenter.Subscribe<SearchPage, AssetElement>(this, "NewSelectedAssetElement", (sender, selected) =>
            {
                element = selected;
                btnElement.Text = element.name;
                // A new element drops any code scanned for the previous one, so a code can't carry
                // over; the code row shows only for elements that need one.
                qrcode = null;
                lblCode.Text = "QR Code: ";
                codeLayout.IsVisible = element.hasqrcode;
            });
        }

        private async void SelectElement(object sender, EventArgs e)
        {
            // The collection is filled for this project before the count check, so a project
            // without assets alerts instead of opening an empty search.
            SetPickerData.AssetElements(elements, project.id, 0);
            if (elements.Count == 0)
            {
                UserDialogs.Instance.Alert("This project has no assets.", "Alert");
                return;
            }
            await Navigation.PushPopupAsync(new SearchPage(elements), false);
        }

        private async void ScanCode(object sender, EventArgs e)
        {
            await Scan("Scan QR Code", async code =>
            {
                qrcode = code;
                lblCode.Text = "QR Code: " + qrcode;
                await Navigation.PopAsync(false);
            });
        }

        private async void Capture(object sender, EventArgs e)
        {
            var store = pkrStore.SelectedItem as Stores;
            // Missing returns true after alerting, so the chain stops at the first failed check;
            // that order also keeps element.hasqrcode from being read while element is null.
            if (Missing(store == null || store.id <= 0, "Please select a store.")
                || Missing(element == null, "Please select an asset.")
                || Missing(element.hasqrcode && string.IsNullOrEmpty(qrcode), "Please scan the asset's QR code.")
                || Missing(picturepath == null, "Please take a photo."))
                return;

            // assetid takes the project's id. An element without a QR code is stored with qrcode
            // "N/A". Only the file name goes in picture, with the full path beside it.
            var capture = new AssetCapture
            {
                assetid = project.id,
                assetelementid = element.id,
                name = element.name,
                storeid = store.id,
                qrcode = element.hasqrcode ? qrcode : "N/A",
                picture = Path.GetFileName(picturepath),
                picturepath = picturepath
            };
            // Any count above zero stops the save with the Duplicate alert.
            if (DBMethods.CountDuplicateAssetCapture(element, capture) > 0)
            {
                UserDialogs.Instance.Alert("This asset has already been captured.", "Duplicate");
                return;
            }
            // On a failed insert, Inserted has already shown why, and the page stays with its
            // inputs.
            if (!Inserted(capture))
                return;
            await UserDialogs.Instance.AlertAsync("The asset has been captured.", "Captured", "OK");
            // The page leaves only after the user dismisses the confirmation.
            await Navigation.PopAsync(false);
        }
    }
}
