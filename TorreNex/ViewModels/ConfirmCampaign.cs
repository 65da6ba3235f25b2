/*
 * Backs a page where the user reviews a captured campaign entry before saving it. The constructor
 * takes the campaign element and the capture, then looks up the related project, category, store,
 * retailer and region through DBMethods so the view can bind to them. The page must assign
 * Navigation before any command runs, because all three commands navigate through it. Confirming
 * stamps the capture time, stores the capture and shows a confirmation popup. Cancelling pops the
 * page, and opening the image pushes a picture viewer.
 */
using TorreNex.Models;
using Rg.Plugins.Popup.Pages;
using System;
using System.ComponentModel;
using Xamarin.Forms;
using Rg.Plugins.Popup.Extensions;
using TorreNex.Services;
using System.Threading;

namespace TorreNex.ViewModels
{
    public class ConfirmCampaign : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        public INavigation Navigation;

        private CampaignCapture _capturedCampaign;
        private CampaignElement _campaignElement;
        private static SemaphoreSlim semaphore;

        public ConfirmCampaign(CampaignElement element, CampaignCapture captured, Stores _store = null, Retailers _retailer = null)
        {
   
            CampaignElement = element;
            CapturedCampaign = captured;
            project = DBMethods.GetCampaignProjectByPk(element.campaignid);
            projectCategory = DBMethods.GetProjectCategoryById(project.categoryid);
            // The passed store is used only when no stored record matches the capture's storeid.
            store = DBMethods.GetStoresByPk(captured.storeid) ?? _store;
            // This needs the store resolved on the line above, so the two lines must stay in this
            // order. The passed retailer is used only when the lookup by the store's retailerid
            // returns null.
            retailer = DBMethods.GetRetailerByPk(store.retailerid) ?? _retailer;
            // The region comes from the regionid held in the cache, not from the store or the
            // capture.
            region = DBMethods.GetRegionByPk(DBMethods.GetCache().regionid);

            if (semaphore == null)
            {
                semaphore = new SemaphoreSlim(1, 1);
            }
        }
        ///////////// properties
        public CampaignProject project { get; set; }
        public Categories projectCategory { get; set; }
        public Retailers retailer { get; set; }
        public Regions region { get; set; }
        public Stores store { get; set; }


        /////////////   properties with events
        public CampaignCapture CapturedCampaign
        {
            get { return _capturedCampaign; }
            set
            {
                _capturedCampaign = value;
                // Raising the event with the literal property name lets bound controls re-read the
                // new capture.
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("CapturedCampaign"));
            }
        }
        public CampaignElement CampaignElement
        {
            get { return _campaignElement; }
            set
            {
                _campaignElement = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("CampaignElement"));
            }      
        }
        //////   Commands
        public Command OpenImage
        {
            get
            {
                // Each read of the property builds a new Command, and the path is read only when
                // the command runs, so it reflects the current capture.
                return new Command(() =>
                {
                    string picturepath = CapturedCampaign.picturepath;

                    // Passing false turns off the push animation.
                    Navigation.PushAsync(new Views.ShowPicture(picturepath), false); 
                });
            }
        }
        public Command TapConfirm
        {
            get
            {
                return new Command(async() =>
                {
                    // The timestamp uses the device's local clock in 24-hour form, so 2:05:09 PM
                    // is written as 14:05:09.
                    try
                    {
                        ///storing data
                        CapturedCampaign.captured_at = string.Format("{0:yyyy-MM-dd HH:mm:ss}", DateTime.Now);
                        DBMethods.InsertCapture(CapturedCampaign, false);

                        // The popup opens only if the insert returns without throwing.
                        Views.PopUpPage.CaptureConfirmImage popUp = new Views.PopUpPage.CaptureConfirmImage();
                        await Navigation.PushPopupAsync(popUp, false);
                    }
                    catch (Exception x)
                    {
                        // Any failure while stamping, inserting or opening the popup is shown as
                        // an alert with the exception message instead of propagating.
                        Acr.UserDialogs.UserDialogs.Instance.Alert(x.Message, "Alert");
                    }



                });
            }
        }
        public Command TapCancel
        {
            get
            {
                return new Command(() =>
                {
                    // The pop is not awaited, so the command returns before navigation finishes.
                    Navigation.PopAsync();
                });
            }

        }
    }
}
