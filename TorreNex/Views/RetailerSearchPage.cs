/*
 * Popup page that lists the retailers it is given, narrows the list as the user types, and reports
 * the choice through MessagingCenter before closing itself. Tapping a row sends
 * "NewSelectedRetailer" with that item. Turning on the Other switch sends "OtherSelected" with a
 * newly built Retailers named Other and a random id. The list shows the caller's collection until
 * the first text change and a fresh filtered collection after that. Subscribers must use
 * RetailerSearchPage as the sender type and these exact message names.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using TorreNex.Models;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace TorreNex.Views
{
    public class RetailerSearchPage : PopupPage
    {

        #region controls declaration


        public Switch _swOther;
        public Label _lblOther;
        public Entry _manualRetailer;
        public Entry _searchText;
        public ListView _valueList;

        public StackLayout _mainStack;
        public StackLayout _topStack;
        public StackLayout _bottomStack;
        /// <summary>
        /// Holds the caller's collection by reference. Each search scans this full list, not the
        /// previous filtered result, so deleting characters widens the matches again.
        /// </summary>
        public ObservableCollection<Retailers> _retailer;

        #endregion controls declaration

        public RetailerSearchPage(ObservableCollection<Retailers> RetailersCollection)
        {
            _retailer = RetailersCollection;

            // An eight-digit hex value is read as ARGB, so the first byte sets the alpha and
            // leaves the page behind slightly visible.
            this.BackgroundColor = Color.FromHex("#E6000000");

            _swOther = new Switch()
            {
                HorizontalOptions = LayoutOptions.Start,
                Margin = new Thickness(5, 0, 0, 0),
                IsToggled = false
            };

            _swOther.Toggled += (sender, e) =>
            {
                // Only switching on does anything; switching off has no handler path.
                if(e.Value == true)
                {
                    Retailers retailer = new Retailers();
                    // Next(1111, 2222) excludes the upper bound, so the id falls between 1111 and
                    // 2221. It is not checked against the ids of the listed retailers.
                    retailer.id = new Random().Next(1111,2222);
                    retailer.name = "Other";

                    MessagingCenter.Send<RetailerSearchPage, Retailers>(this, "OtherSelected", retailer);
                    Navigation.PopPopupAsync(false);
                }
                
            };

             _lblOther = new Label()
            {
                 Text = "Other",
                 HorizontalOptions = LayoutOptions.Start,
                 TextColor = Color.White,
                 VerticalTextAlignment = TextAlignment.Center,
                 Margin = new Thickness(5,0,0,0)
            };

            _searchText = new Entry()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Placeholder = "Enter Search Text",
                PlaceholderColor = Color.White,
                TextColor = Color.White,
                HorizontalTextAlignment = TextAlignment.Center,
            };

            _searchText.TextChanged += _searchText_TextChanged;

            var _retailerCell = new DataTemplate(() => {

                Label nameLabel = new Label
                {
                    TextColor = Color.White,
                    Margin = 12,
                    VerticalTextAlignment= TextAlignment.Center
                };

                // Binds each row to the item's name property, the same property the search filter
                // matches.
                nameLabel.SetBinding(Label.TextProperty, new Binding("name"));

                return new ViewCell { View = nameLabel };
            });

            _valueList = new ListView
            {
                ItemsSource = _retailer,

                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,

                ItemTemplate = new DataTemplate(),
                Margin = new Thickness(5,10,0,0)
            };

            _valueList.ItemTemplate = _retailerCell;

            // The sent item is cast with as, so anything that is not a Retailers arrives as null.
            // The popup then closes without animation.
            _valueList.ItemSelected += async (sender, e) =>
            {

                MessagingCenter.Send<RetailerSearchPage, Retailers>(this, "NewSelectedRetailer", e.SelectedItem as Retailers);         

                await Navigation.PopPopupAsync(false);
            };

            _topStack = new StackLayout()
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Vertical,
                BackgroundColor = Color.FromHex("#575757")
            };

            _bottomStack = new StackLayout()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal,
                BackgroundColor = Color.FromHex("#575757")
            };

            _mainStack = new StackLayout()
            {
                Margin = 30,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Vertical,
                BackgroundColor = Color.FromHex("#575757"),
            };

            // The search box sits above the list in the vertical top stack. The switch and its
            // label sit side by side in the horizontal bottom stack.
            _topStack.Children.Add(_searchText);
            _topStack.Children.Add(_valueList);
            _bottomStack.Children.Add(_swOther);
            _bottomStack.Children.Add(_lblOther);

            _mainStack.Children.Add(_topStack);
            _mainStack.Children.Add(_bottomStack);

            this.Content = _mainStack;
        }

        /// <summary>
        /// Runs on every text change and builds a new collection each time.
        /// </summary>
        private void _searchText_TextChanged(object sender, TextChangedEventArgs e)
        {

            ObservableCollection<Retailers> filteredRetailers = new ObservableCollection<Retailers>();

            foreach (Retailers retailer in _retailer)
            {
                // The match ignores case because both sides are lowercased. Null text counts as
                // empty, and an empty string is contained in every name. For example, "MART"
                // matches "Corner Mart", and clearing the box shows every retailer again.
                if (retailer.name.ToLower().Contains((e.NewTextValue ?? string.Empty).ToLower()))
                {
                    filteredRetailers.Add(retailer);
                }
            }

            // The list's source is replaced, so the caller's collection is never altered by
            // filtering.
            _valueList.ItemsSource = filteredRetailers;
        }
    }
}
