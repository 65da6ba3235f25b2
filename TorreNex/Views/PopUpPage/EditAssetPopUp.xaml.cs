using System;
using Acr.UserDialogs;
using TorreNex.Models;
using TorreNex.Services;
using TorreNex.Services.RestResponse;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorreNex.Views.PopUpPage
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EditAssetPopUp : Rg.Plugins.Popup.Pages.PopupPage
    {
        private AssetWrapper _asset;

        /// <summary>
        /// The entries edit the wrapper's capture in place; Save stores it.
        /// </summary>
        public EditAssetPopUp(AssetWrapper asset)
        {
            InitializeComponent();
            _asset = asset;
            BindingContext = asset;
        }

        private async void SaveAsset(object sender, EventArgs e)
        {
            try
            {
                // Marked not synced, as every saved capture is, so SyncUp uploads the change.
                _asset.capturedAsset.status = SyncResultCode.NotSynced;
                DBMethods.UpdateSingle(_asset.capturedAsset);
                await Navigation.PopAsync(false);
            }
            catch (Exception ex)
            {
                UserDialogs.Instance.Alert(ex.Message, "Alert");
            }
        }

        private void ClosePopUp(object sender, EventArgs e)
        {
            Navigation.PopAsync(false);
        }
    }
}
