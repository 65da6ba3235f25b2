/*
 * A popup that asks, after a capture, whether to go back to the menu or keep capturing. Each
 * button handler broadcasts a PopContext carrying the choice under the "CaptureConfirmImageResult"
 * message, then closes the popup without animation.
 */
using System;
using TorreNex.Helper;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace TorreNex.Views.PopUpPage
{
    public partial class CaptureConfirmImage : PopupPage
    {
        public CaptureConfirmImage()
        {
            InitializeComponent();
        }


        /// <summary>
        /// Close this Confirm Image Page and Return to the Menu
        /// </summary>
        public void CloseConfirm(object sender, EventArgs e) {
            MessagingCenter.Send(new NavigationHelper.PopContext()
            {
                PopResult = NavigationHelper.PopResult.Menu
            }, "CaptureConfirmImageResult");
            // The pop is not awaited, so the handler returns before the popup is gone.
            Navigation.PopPopupAsync(false);
        }

        /// <summary>
        /// Same as CloseConfirm, except the result sent is Continue.
        /// </summary>
        public void ContinueCapture(object sender, EventArgs e) {
            MessagingCenter.Send(new NavigationHelper.PopContext
            {
                PopResult = NavigationHelper.PopResult.Continue
            }, "CaptureConfirmImageResult");
            Navigation.PopPopupAsync(false);
        }
    }
}
