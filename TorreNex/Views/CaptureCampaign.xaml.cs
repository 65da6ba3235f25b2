/*
 * Runs the first step of a campaign placement capture. Store, element, optional QR code and photo
 * are gathered as on the other capture pages, but Next does not insert. Next builds a
 * CampaignCapture and refuses a duplicate. It then writes the chosen store, retailer and region to
 * the cache and pushes ConfirmCampaign with the capture. The capture field stays set across that
 * push, and OnAppearing inspects it when this page shows again.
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
    public partial class CaptureCampaign : CapturePage<CampaignUniverse>
    {
        private CampaignProject project;
        private CampaignElement element;
        /// <summary>
        /// Kept as a field, not a local, because ConfirmCampaign receives this object and
        /// OnAppearing later reads its sqliteid.
        /// </summary>
        private CampaignCapture capture;
        private string qrcode;
        private ObservableCollection<CampaignElement> elements = new ObservableCollection<CampaignElement>();

        public CaptureCampaign(CampaignProject _project)
        {
            InitializeComponent();
            project = _project;
            lblProject.Text = project.name;
            SetPickers(project.id, pkrRetailer, pkrRegion, pkrStore, imgPhoto);

            MessagingCenter.Subscribe<SearchPage, CampaignElement>(this, "NewSelectedCampaignElement", (sender, selected) =>
            {
                element = selected;
                btnElement.Text = element.name;
                // A new element drops any earlier scan, and the code row shows only when this
                // element needs a QR code.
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
                // Every capture input is reset, including the base page's picturepath, so Next
                // demands a new element and photo; the store pickers keep their selection for the
                // next placement.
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

        private async void SelectElement(object sender, EventArgs e)
        {
            // Filled for the project on each tap; an empty result alerts instead of opening an
            // empty search.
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
            await Scan("Scan QR Code", async code =>
            {
                qrcode = code;
                lblCode.Text = "QR Code: " + qrcode;
                await Navigation.PopAsync(false);
            });
        }

        private async void Next(object sender, EventArgs e)
        {
            var store = pkrStore.SelectedItem as Stores;
            // Missing returns true after alerting, so the chain stops at the first failure, and
            // element is never dereferenced while null.
            if (Missing(store == null || store.id <= 0, "Please select a store.")
                || Missing(element == null, "Please select an element.")
                || Missing(element.hasqrcode && string.IsNullOrEmpty(qrcode), "Please scan the element's QR code.")
                || Missing(picturepath == null, "Please take a photo."))
                return;

            // The field is replaced before the duplicate check, so a rejected placement leaves an
            // unsaved capture here, and OnAppearing will not clear the form for it.
            capture = new CampaignCapture
            {
                campaignid = project.id,
                campaignelementid = element.id,
                storeid = store.id,
                qrcode = element.hasqrcode ? qrcode : "N/A",
                picture = Path.GetFileName(picturepath),
                picturepath = picturepath
            };
            // Any count above zero stops with the Duplicate alert, and the confirm page is not
            // opened.
            if (DBMethods.CountDuplicateCampaignCapture(element, capture) > 0)
            {
                UserDialogs.Instance.Alert("This placement has already been captured.", "Duplicate");
                return;
            }

            // The confirm page reads the region from the cache, so the cache holds the store chosen here.
            DBMethods.SetCache(new CacheModel { regionid = store.regionid, retailerid = store.retailerid, storeid = store.id });
            // The retailer is whatever the retailer picker shows, cast with as, so it is null when
            // none is selected.
            var confirm = new ConfirmCampaign(element, capture, store, pkrRetailer.SelectedItem as Retailers);
            await Navigation.PushAsync(confirm, false);
        }
    }
}
