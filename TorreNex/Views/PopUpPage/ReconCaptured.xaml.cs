/*
 * Popup page whose close handler broadcasts a Menu result under "CaptureConfirmImageResult", then
 * dismisses itself without animation.
 */
using System;

using static TorreNex.Helper.NavigationHelper;

using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorreNex.Views.PopUpPage
{
 [XamlCompilation (XamlCompilationOptions.Compile)]
	public partial class ReconCaptured : PopupPage
	{
		public ReconCaptured ()
		{
			InitializeComponent ();
		}

		public void CloseConfirm (Object sender, EventArgs e) 
		{
            // Only subscribers registered for PopContext senders with this exact message name
            // receive it.
            MessagingCenter.Send<PopContext>(new PopContext() { PopResult = PopResult.Menu }, "CaptureConfirmImageResult");
			this.Navigation.PopPopupAsync (false);
		}
	}
}
