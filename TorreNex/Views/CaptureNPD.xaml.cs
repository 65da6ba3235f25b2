/*
 * Captures a new product (SKU) in a store. The product comes from a SearchPage pick of the
 * project's SKU elements or from a barcode matched against them. SetProduct copies its barcode,
 * name and recommended price into the shared ScanResult, which Capture reads. ChangePricePopUp can
 * override the price, and RetailerSearchPage can pick a retailer or add an "Other" one. Capture
 * checks store, product and photo, refuses a product already captured, inserts an SKUCapture and
 * leaves.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using Acr.UserDialogs;
using Rg.Plugins.Popup.Extensions;
using TorreNex.Models;
using TorreNex.Services;
using TorreNex.Views.PopUpPage;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorreNex.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CaptureNPD : CapturePage<NPDUniverse>
    {
        private NPDProject project;
        private SKUElement element;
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
            ScanResult.Instance.Barcode = null;
            ScanResult.Instance.Name = null;
            ScanResult.Instance.recsellingprice = 0;

            SetPickers(project.id, pkrRetailer, pkrRegion, pkrStore, imgPhoto);

            MessagingCenter.Subscribe<SearchPage, SKUElement>(this, "NewSelectedSKUElement", (sender, selected) =>
            {
                SetProduct(selected);
            });
            MessagingCenter.Subscribe<RetailerSearchPage, Retailers>(this, "NewSelectedRetailer", (sender, selected) =>
            {
                // A null selection leaves the retailer picker as it was.
                if (selected != null)
                    pkrRetailer.SelectedItem = selected;
            });
            // "Other" is a retailer outside the project's list, so region and store are chosen
            // from the whole project.
            MessagingCenter.Subscribe<RetailerSearchPage, Retailers>(this, "OtherSelected", (sender, other) =>
            {
                // updating makes the base page's picker handlers return early, so the changes
                // below are not overwritten by the usual retailer cascade.
                updating = true;
                // The Other retailer is appended to the picker's list so it can be shown as
                // selected.
                retailers.Add(other);
                pkrRetailer.SelectedItem = other;
                regions.Clear();
                SetPickerData.Regions<NPDUniverse>(regions, 0, project.id);
                SetPickerData.Stores<NPDUniverse>(stores, 0, 0, 0, project.id);
                updating = false;
            });
            // A price set here holds only until another product is chosen, since SetProduct
            // overwrites it with that product's recommended price.
            MessagingCenter.Subscribe<ChangePricePopUp, float>(this, "ChangePrice", (sender, price) =>
            {
                ScanResult.Instance.recsellingprice = price;
                // The invariant culture keeps a dot as decimal separator on every device locale: a
                // price of 12.5 shows as "Price: R12.50".
                lblPrice.Text = string.Format(CultureInfo.InvariantCulture, "Price: R{0:0.00}", price);
            });
        }

        private void SetProduct(SKUElement selected)
        {
            element = selected;
            // Capture takes barcode and price from ScanResult rather than from element, so these
            // fields must be set together with element.
            ScanResult.Instance.Barcode = element.barcode;
            ScanResult.Instance.Name = element.name;
            ScanResult.Instance.recsellingprice = element.recsellingprice;
            btnElement.Text = ScanResult.Instance.Name;
            lblCode.Text = "Barcode: " + ScanResult.Instance.Barcode;
            lblPrice.Text = string.Format(CultureInfo.InvariantCulture, "Price: R{0:0.00}", ScanResult.Instance.recsellingprice);
        }

        private async void SearchRetailer(object sender, EventArgs e)
        {
            await Navigation.PushPopupAsync(new RetailerSearchPage(retailers), false);
        }

        private async void SelectElement(object sender, EventArgs e)
        {
            // Cleared and refilled from the database on every tap, so the search sees the
            // project's current products.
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
            await Scan("Scan Barcode", async code =>
            {
                // The scanner page is popped first, so the product or the alert below shows once
                // the user is back on this page.
                await Navigation.PopAsync(false);
                // Exact string match against each product barcode; if two products share a code,
                // Find returns the first.
                var scanned = DBMethods.GetSKUElements(project.id).Find(s => s.barcode == code);
                if (scanned != null)
                    SetProduct(scanned);
                else
                    UserDialogs.Instance.Alert("The barcode you scanned does not exist for the current project", "Alert");
            });
        }

        private async void ChangePrice(object sender, EventArgs e)
        {
            await Navigation.PushPopupAsync(new ChangePricePopUp(), false);
        }

        private async void Capture(object sender, EventArgs e)
        {
            var store = pkrStore.SelectedItem as Stores;
            // There is no code check: the barcode and price are whatever SetProduct or the price
            // popup last put in ScanResult.
            if (Missing(store == null || store.id <= 0, "Please select a store.")
                || Missing(element == null, "Please select or scan a product.")
                || Missing(picturepath == null, "Please take a photo."))
                return;

            // productid takes the project's id, and the qrcode field holds the product's barcode.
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
            // Any count above zero stops the save with the Duplicate alert.
            if (DBMethods.CountSKUCapture(element, capture) > 0)
            {
                UserDialogs.Instance.Alert("This product has already been captured in this store.", "Duplicate");
                return;
            }
            if (!Inserted(capture))
                return;
            await UserDialogs.Instance.AlertAsync("The product has been captured.", "Captured", "OK");
            await Navigation.PopAsync(false);
        }
    }
}
