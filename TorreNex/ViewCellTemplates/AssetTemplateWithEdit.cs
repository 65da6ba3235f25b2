/*
 * Builds a list cell for one asset. The cell has a fixed-height box of labels bound to the asset's
 * name, barcode, retailer, region and store, with an Edit Asset button stacked beneath it. The
 * labels read from the cell's BindingContext through nested property paths, so the list must
 * supply an object with those properties. The button passes that same object, read as an
 * AssetWrapper, to an EditAssetPopUp pushed on the navigation taken from Views.EditAsset.
 */
using PCLStorage;
using Plugin.Media.Abstractions;
using TorreNex.Models;
using TorreNex.Services;
using TorreNex.ViewModels;
using TorreNex.Views.PopUpPage;
using Xamarin.Forms;

namespace TorreNex.ViewCellTemplates
{
    public class AssetTemplateWithEdit : ViewCell
    {
        public INavigation Navigation;
        StackLayout bufferLayout;
        StackLayout mainLayout;
        StackLayout infoLayout;
        StackLayout infoLayoutBottom;
        StackLayout infoLayoutBottomLeft;
        StackLayout infoLayoutBottomRight;
        Label description;
        Label barcode;
        Label retailer;
        Label region;
        Label store;
        Button edit;


        public AssetTemplateWithEdit()
        {

            // This is read once, when the cell is built, so the edit button pushes onto whatever
            // Views.EditAsset.Navigation held at that moment.
            Navigation = Views.EditAsset.Navigation;



            TapGestureRecognizer touchGesture = new TapGestureRecognizer();
            touchGesture.Command = new Command(() =>
            {
            });

            // Outer vertical stack; the 5-unit top margin puts a gap above every cell in the list.
            bufferLayout = new StackLayout
            {
                Style = (Style)Application.Current.Resources["bufferLayout"],
                Orientation = StackOrientation.Vertical,
                Margin = new Thickness(0, 5, 0, 0),
            };

            // Style lookups by key need Application.Current and each named style to exist in its
            // resources when a cell is built. The 110 height request sizes the label box.
            mainLayout = new StackLayout
            {
                Style = (Style)Application.Current.Resources["mainLayout"],
                HeightRequest = 110
            };

            infoLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Spacing = 1,
            };

            infoLayoutBottom = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Spacing = 1,
            };

            infoLayoutBottomLeft = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Spacing = 1,
            };
            infoLayoutBottomRight = new StackLayout()
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Spacing = 1,
            };

            description = new Label
            {
                Style = (Style)Application.Current.Resources["campaignListHeading"],
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            barcode = new Label
            {
                Style = (Style)Application.Current.Resources["campaignListDetail"],
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            retailer = new Label
            {
                Style = (Style)Application.Current.Resources["campaignListDetail"],
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            region = new Label
            {
                Style = (Style)Application.Current.Resources["campaignListDetail"],
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            store = new Label
            {
                Style = (Style)Application.Current.Resources["campaignListDetail"],
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            // The button sits below mainLayout inside bufferLayout, so each cell is taller than
            // the 110 box by the button height plus its 2-unit top margin.
            edit = new Button
            {
                Text = "Edit Asset",
                TextColor = Color.FromHex("#FFFFFF"),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(0, 2, 0, 0),
                BackgroundColor = Color.FromHex("#009a9b"),
                Command = new Command(() =>
                {
                    // The cell's View inherits the cell's BindingContext, so this is the row's
                    // item. If that item is not an AssetWrapper, the cast yields null and null is
                    // passed on.
                    AssetWrapper asset = View.BindingContext as AssetWrapper;
                    // Passing false pushes the popup without a transition; the returned task is
                    // not awaited, so the command returns before navigation finishes.
                    Navigation.PushAsync(new EditAssetPopUp(GetAsset(asset)), false);

                })
            };
            //add the gesture to layout
            mainLayout.GestureRecognizers.Add(touchGesture);

            // Paths resolve against the row's BindingContext; a null object along the path, such
            // as capturedAsset, leaves the label empty.
            description.SetBinding(Label.TextProperty, "capturedAsset.name");
            // The value follows a fixed prefix with no space; a string value ignores the N
            // specifier, so a qrcode of "A1" shows as "Barcode:A1".
            barcode.SetBinding(Label.TextProperty, new Binding("capturedAsset.qrcode", stringFormat: "Barcode:{0:N}"));
            retailer.SetBinding(Label.TextProperty, new Binding("retailer.name", stringFormat: "Retailer:{0:N}"));
            region.SetBinding(Label.TextProperty, new Binding("region.name", stringFormat: "Region:{0:N}"));
            store.SetBinding(Label.TextProperty, new Binding("store.name", stringFormat: "Store:{0:N}"));

            //stacking all the layouts
            infoLayout.Children.Add(description);
            infoLayout.Children.Add(barcode);
            infoLayout.Children.Add(retailer);
            infoLayout.Children.Add(region);
            infoLayout.Children.Add(store);

            // Only infoLayout goes inside mainLayout; the button is added to bufferLayout
            // separately, so it stays outside the fixed-height box.
            mainLayout.Children.Add(infoLayout);

            bufferLayout.Children.Add(mainLayout);
            bufferLayout.Children.Add(edit);

            // This is assigned last, after the tree is assembled, making bufferLayout the cell's
            // visual root.
            View = bufferLayout;

        }


        /// <summary>
        /// Returns its argument unchanged, so the popup receives the same AssetWrapper instance
        /// that the row is bound to.
        /// </summary>
        private static AssetWrapper GetAsset(AssetWrapper asset)
        {
 

            return asset;
            }


    }
}
