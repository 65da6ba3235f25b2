using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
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
    public partial class CaptureRecon : ContentPage
    {
        private ElementReconProject project;
        private string picturepath;
        private bool updating;
        private ObservableCollection<Retailers> retailers = new ObservableCollection<Retailers>();
        private ObservableCollection<Regions> regions = new ObservableCollection<Regions>();
        private ObservableCollection<Stores> stores = new ObservableCollection<Stores>();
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
            pkrRetailer.ItemsSource = retailers;
            pkrRegion.ItemsSource = regions;
            pkrStore.ItemsSource = stores;
            pkrElement.ItemsSource = elements;

            var cache = DBMethods.GetCache();
            updating = true;
            pkrRetailer.SelectedItem = SetPickerData.Retailers<ElementReconUniverse>(retailers, cache.retailerid, project.campaignid);
            pkrRegion.SelectedItem = SetPickerData.Regions<ElementReconUniverse>(regions, cache.regionid, project.campaignid, cache.retailerid);
            pkrStore.SelectedItem = SetPickerData.Stores<ElementReconUniverse>(stores, cache.retailerid, cache.regionid, cache.storeid, project.campaignid);
            updating = false;
            var selected = SetPickerData.ElementReconElements(elements, project.campaignid, element.campaignelementid);
            pkrElement.SelectedItem = elements.FirstOrDefault(c => c.sqliteid == element.sqliteid) ?? selected;
        }

        private void RetailerChanged(object sender, EventArgs e)
        {
            var retailer = pkrRetailer.SelectedItem as Retailers;
            if (updating || retailer == null)
                return;
            updating = true;
            SetPickerData.PopulateRegions<ElementReconUniverse>(regions, retailer.id, project.campaignid);
            SetPickerData.PopulateStores<ElementReconUniverse>(stores, retailer.id);
            updating = false;
        }

        private void RegionChanged(object sender, EventArgs e)
        {
            var retailer = pkrRetailer.SelectedItem as Retailers;
            var region = pkrRegion.SelectedItem as Regions;
            if (updating || region == null)
                return;
            updating = true;
            SetPickerData.Stores<ElementReconUniverse>(stores, retailer == null ? 0 : retailer.id, region.id, 0, project.campaignid);
            updating = false;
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
            var element = pkrElement.SelectedItem as CampaignCapture;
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
            if (picturepath == null)
            {
                UserDialogs.Instance.Alert("Please take a photo.", "Alert");
                return;
            }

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
            try
            {
                DBMethods.InsertCapture(capture, false);
            }
            catch (Exception x)
            {
                UserDialogs.Instance.Alert(x.Message, "Alert");
                return;
            }
            await Navigation.PushPopupAsync(new ReconCaptured(), false);
        }
    }
}
