/*
 * Popup that shows the given title and lists either the stores or the retailers passed in,
 * choosing which by that title.
 */
using System;
using System.Collections.Generic;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using TorreNex.Models;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Extensions;


namespace TorreNex.Views.PopUpPage
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ViewStoresAndRegions : Rg.Plugins.Popup.Pages.PopupPage
    {
        public ViewStoresAndRegions (string _title,List<Retailers> retailers, List<Stores> stores)
		{
			InitializeComponent ();
            

            TitleName.Text = _title;
            // Any title other than these two leaves the list without an ItemsSource, so nothing is
            // shown.
            if(_title == "Associated Stores")
            {
                lstAssociation.ItemsSource = stores;
            }
            else if(_title == "Associated Retailers")
            {
                lstAssociation.ItemsSource = retailers;
            }
        }

        private void ClosePopup(Object sender, EventArgs e)
        {
            Navigation.PopPopupAsync(true);
        }

        private void ItemSelectionEvent(Object sender,ItemTappedEventArgs e)
        {
            ListView list = sender as ListView;
            // Clearing the selection after each tap keeps a tapped row from staying highlighted.
            list.SelectedItem = null;
        }

    }
}
