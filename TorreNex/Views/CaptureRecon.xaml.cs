/*
 * Reconciles a campaign placement. The page opens on the placement found by a scanned code. The
 * user confirms or changes the placement, store and photo, and Capture inserts an
 * ElementReconCapture tied to the recon project and its campaign. The pickers are seeded with the
 * campaign id rather than the recon project id. Unlike the other capture pages, there is no
 * duplicate check, and a ReconCaptured popup shows instead of leaving the page.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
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
    public partial class CaptureRecon : CapturePage<ElementReconUniverse>
    {
        private ElementReconProject project;
        /// <summary>
        /// Holds captured placements (CampaignCapture), not elements; the element picker binds to
        /// it.
        /// </summary>
        private ObservableCollection<CampaignCapture> elements = new ObservableCollection<CampaignCapture>();

        /// <summary>
        /// element is the campaign placement whose code was scanned; the element picker lists the
        /// placements of the project's campaign.
        /// </summary>
        public CaptureRecon(CampaignCapture element, ElementReconProject _project)
        {
            InitializeComponent();
            project = _project;
            lblProject.Text = project.name;
            pkrElement.ItemsSource = elements;

            SetPickers(project.campaignid, pkrRetailer, pkrRegion, pkrStore, imgPhoto);
            var selected = SetPickerData.ElementReconElements(elements, project.campaignid, element.campaignelementid);
            // The scanned placement is matched by sqliteid; if it is absent, the item
            // SetPickerData returned for its element id is selected instead.
            pkrElement.SelectedItem = elements.FirstOrDefault(c => c.sqliteid == element.sqliteid) ?? selected;
        }

        private async void Capture(object sender, EventArgs e)
        {
            var store = pkrStore.SelectedItem as Stores;
            var element = pkrElement.SelectedItem as CampaignCapture;
            if (Missing(store == null || store.id <= 0, "Please select a store.")
                || Missing(element == null, "Please select an element.")
                || Missing(picturepath == null, "Please take a photo."))
                return;

            // The element and code come from the selected placement, not from a new scan.
            var capture = new ElementReconCapture
            {
                elementreconid = project.id,
                campaignid = project.campaignid,
                elementid = element.campaignelementid,
                storeid = store.id,
                qrcode = element.qrcode,
                picture = Path.GetFileName(picturepath),
                picturepath = picturepath
            };
            if (!Inserted(capture))
                return;
            // The page stays open under the popup rather than being popped.
            await Navigation.PushPopupAsync(new ReconCaptured(), false);
        }
    }
}
