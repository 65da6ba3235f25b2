/*
 * Shows a popup list of one kind of record passed in by the caller, filters it by the typed search
 * text, and reports the tapped record back through MessagingCenter. The constructor hands the
 * collection to SetItems, which picks a backing field by the runtime type name of the first
 * element and binds it to dynamicList. TextChanged then filters whichever backing field is
 * non-empty. ItemsTapped sends a type-specific message and closes the popup. The backing fields
 * start as empty collections so that only the one filled by SetItems passes the Count checks.
 */
using Rg.Plugins.Popup.Pages;
using System;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Services;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup;
using System.Collections.ObjectModel;
using TorreNex.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorreNex.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SearchPage : PopupPage
    {
        private ObservableCollection<Object> dynamicObjects = new ObservableCollection<object>();

        /// <summary>
        /// Each of these holds the full, unfiltered list for one record type. Only the one matching
        /// the constructor's argument is replaced; the rest stay empty.
        /// </summary>
        private ObservableCollection<CampaignElement> campaignElements = new ObservableCollection<CampaignElement>();
        private ObservableCollection<SKUElement> skuelements = new ObservableCollection<SKUElement>();
        private ObservableCollection<AssetElement> assetElements = new ObservableCollection<AssetElement>();
        private ObservableCollection<ElementReconElement> reconElements = new ObservableCollection<ElementReconElement>();
        private ObservableCollection<Retailers> retailers = new ObservableCollection<Retailers>();
        private ObservableCollection<Regions> regions = new ObservableCollection<Regions>();
       private ObservableCollection<Stores> stores = new ObservableCollection<Stores>();

        public SearchPage(object _objectList)
        {

            InitializeComponent();

            // The dynamic cast defers binding to run time, so T in SetItems becomes the
            // collection's actual element type. An argument that is not an ObservableCollection
            // fails at run time here.
            SetItems((dynamic)_objectList);
        }

        /// <summary>
        /// Dispatches on the class name of the selected row and sends it under a matching message
        /// key with this page as sender. Subscribers must therefore register for SearchPage, the
        /// same key and the same argument type. The popup closes without animation after each send;
        /// a row of any other type sends nothing and leaves the popup open.
        /// </summary>
        private async void ItemsTapped(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem.GetType().Name == "CampaignElement")
            {
                MessagingCenter.Send(this, "NewSelectedCampaignElement", (CampaignElement)e.SelectedItem);
                await Navigation.PopPopupAsync(false);

            }
            else if (e.SelectedItem.GetType().Name == "SKUElement")
            {
                MessagingCenter.Send(this, "NewSelectedSKUElement", (SKUElement)e.SelectedItem);
                await Navigation.PopPopupAsync(false);
            }
            else if (e.SelectedItem.GetType().Name == "AssetElement")
            {
                MessagingCenter.Send(this, "NewSelectedAssetElement", (AssetElement)e.SelectedItem);
                await Navigation.PopPopupAsync(false);
            }
            else if (e.SelectedItem.GetType().Name == "ElementReconElement")
            {
                MessagingCenter.Send(this, "NewSelectedReconElement", (ElementReconElement)e.SelectedItem);
                await Navigation.PopPopupAsync(false);
            }
            else if (e.SelectedItem.GetType().Name == "Retailers")
            {
                MessagingCenter.Send(this, "NewSelectedRetailer", (Retailers)e.SelectedItem);
                await Navigation.PopPopupAsync(false);
            }
            else if (e.SelectedItem.GetType().Name == "Regions")
            {
                MessagingCenter.Send(this, "NewSelectedRegion", (Regions)e.SelectedItem);
                await Navigation.PopPopupAsync(false);
            }
            else if (e.SelectedItem.GetType().Name == "Stores")
            {
                MessagingCenter.Send(this, "NewSelectedStore", (Stores)e.SelectedItem);
                await Navigation.PopPopupAsync(false);
            }
        }

        /// <summary>
        /// Reads items[0], so an empty collection throws before anything is bound. Only the simple
        /// type name is compared, and the as-cast yields the collection only when T is exactly that
        /// type. If no name matches, no field is set and the list stays unbound.
        /// </summary>
        public void SetItems<T>(ObservableCollection<T> items)
        {

            if (items[0].GetType().Name == "Retailers")
            {
                retailers = items as ObservableCollection<Retailers>;
                dynamicList.ItemsSource = retailers;
            }
            else if (items[0].GetType().Name == "Regions")
            {
                regions = items as ObservableCollection<Regions>;
                dynamicList.ItemsSource = regions;
            }
            else if (items[0].GetType().Name == "Stores")
            {
                stores = (items as ObservableCollection<Stores>);
                dynamicList.ItemsSource = items as ObservableCollection<Stores>;
            }
            else if (items[0].GetType().Name == "CampaignElement")
            {
                campaignElements = (items as ObservableCollection<CampaignElement>);
                dynamicList.ItemsSource = items as ObservableCollection<CampaignElement>;
            }
            else if (items[0].GetType().Name == "ElementReconElement")
            {
                reconElements = (items as ObservableCollection<ElementReconElement>);
                dynamicList.ItemsSource = items as ObservableCollection<ElementReconElement>;
            }
            else if (items[0].GetType().Name == "AssetElement")
            {
                assetElements = (items as ObservableCollection<AssetElement>);
                dynamicList.ItemsSource = items as ObservableCollection<AssetElement>;
            }
            else if (items[0].GetType().Name == "SKUElement")
            {
                skuelements = (items as ObservableCollection<SKUElement>);
                dynamicList.ItemsSource = items as ObservableCollection<SKUElement>;
            }
        }

        private void CloseList(object sender, EventArgs e)
        {
            // Not awaited, so the handler returns before the popup has finished closing.
            Navigation.PopPopupAsync(false);
        }

        /// <summary>
        /// Filters case-insensitively by substring of name, always over the full stored list rather
        /// than the last result, so deleting characters widens the match again. For example, typing
        /// "NOR" becomes "nor" and keeps a store named "North Plaza". Clearing the box gives an
        /// empty string, which every name contains, so the whole list comes back.
        /// </summary>
        private void TextChanged(object sender, TextChangedEventArgs e)
        {
            // A null new text is treated as empty, so the list shows everything instead of
            // throwing.
            var searchText = (e.NewTextValue ?? string.Empty).ToLower();

            // The checks run in a fixed order and the first non-empty list wins. SetItems fills
            // one list, so only that branch runs.
            if (retailers.Count > 0)
            {
                var tempList = new ObservableCollection<Retailers>();
                foreach (var item in retailers)
                {
                    if (item.name.ToLower().Contains(searchText))
                    {
                        tempList.Add(item);
                    }
                }
                // A fresh collection is bound on each keystroke, and the stored list itself is
                // never modified.
                dynamicList.ItemsSource = tempList;
                return;
            }

            if (regions.Count > 0)
            {
                var tempList = new ObservableCollection<Regions>();
                foreach (var item in regions)
                {
                    if (item.name.ToLower().Contains(searchText))
                    {
                        tempList.Add(item);
                    }
                }
                dynamicList.ItemsSource = tempList;
                return;
            }

            if (stores.Count > 0)
            {
                var tempList = new ObservableCollection<Stores>();
                foreach (var item in stores)
                {
                    if (item.name.ToLower().Contains(searchText))
                    {
                        tempList.Add(item);
                    }
                }
                dynamicList.ItemsSource = tempList;
                return;
            }

            // This branch and those after it repeat the same filter for their own type. Each
            // item's name must be non-null or ToLower throws.
            if (campaignElements.Count > 0)
            {
                var tempList = new ObservableCollection<CampaignElement>();

                foreach (var item in campaignElements)
                {
                    if (item.name.ToLower().Contains(searchText))
                    {
                        tempList.Add(item);
                    }
                }

                dynamicList.ItemsSource = tempList;
                return;
            }

            if (reconElements.Count > 0)
            {
                var tempList = new ObservableCollection<ElementReconElement>();

                foreach (var item in reconElements)
                {
                    if (item.name.ToLower().Contains(searchText))
                    {
                        tempList.Add(item);
                    }
                }

                dynamicList.ItemsSource = tempList;
                return;
            }

            if (skuelements.Count > 0)
            {
                var tempList = new ObservableCollection<SKUElement>();
                foreach (var item in skuelements)
                {
                    if (item.name.ToLower().Contains(searchText))
                    {
                        tempList.Add(item);
                    }
                }
                dynamicList.ItemsSource = tempList;
                return;
            }

            if (assetElements.Count > 0)
            {
                var tempList = new ObservableCollection<AssetElement>();
                foreach (var item in assetElements)
                {
                    if (item.name.ToLower().Contains(searchText))
                    {
                        tempList.Add(item);
                    }
                }
                dynamicList.ItemsSource = tempList;
                return;
            }

        }
    }
}
