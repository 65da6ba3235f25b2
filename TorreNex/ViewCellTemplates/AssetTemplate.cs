/*
 * Builds a list row for a captured asset, with labels bound to the row's BindingContext through
 * paths such as capturedAsset.name and retailer.name. Tapping anywhere on the row first checks
 * connectivity. It then asks the client for a picture path, using the asset element id and QR code
 * held in two zero-sized labels, and opens a picture page when a path comes back. The row reads
 * its navigation object from the ViewAsset view model once, when the cell is constructed.
 */
using System;
using Acr.UserDialogs;
using Newtonsoft.Json;
using Plugin.Connectivity;
using TorreNex.Models;
using TorreNex.Services.Client;
using TorreNex.ViewCellTemplates;
using TorreNex.Views;
using Xamarin.Forms;

namespace TorreNex.ViewCellTemplates
{
    public class AssetTemplate : ViewCell
    {



        /// <summary>
        /// Copied from the static ViewAsset.Navigation when the cell is built, so a later change to
        /// that static does not reach cells that already exist.
        /// </summary>
        public INavigation Navigation;

        StackLayout bufferLayout, mainLayout, infoLayout, infoLayoutBottom, infoLayoutBottomLeft, infoLayoutBottomRight;
        Label description, barcode, retailer, region, store, elementId, qrCode ;
        /// <summary>
        /// Asset handed to the CaptureAsset page when btnTap's command runs.
        /// </summary>
        AssetProject _currentAsset;




        public AssetTemplate()
        {
            Navigation = TorreNex.ViewModels.ViewAsset.Navigation;
            // Its command returns at once, so this recognizer performs no action when the row is
            // tapped.
            var emptyCommand = new TapGestureRecognizer();
            emptyCommand.Command = new Command(() =>
            {
                return;

            });
            var imageTap = new TapGestureRecognizer();
            imageTap.Tapped += async (s, e) =>
            {

                
                // Without a connection the client call is skipped and an alert is shown instead.
                if (CrossConnectivity.Current.IsConnected)
                {
                   
                    // The loading dialog stays up until the using block ends. That happens after
                    // the picture lookup and page push finish, or after the not-found alert has
                    // been raised.
                    using (UserDialogs.Instance.Loading("Loading Picture..."))
                    {

                        // Reads the id and code from the hidden labels' Text, so the values come
                        // from the row's current binding rather than from _currentAsset.
                        string picturePath = await GetClient.Get_Asset_Picture(this.elementId.Text, this.qrCode.Text);
                     
                        // A null, empty or whitespace path counts as no picture.
                        if(!String.IsNullOrWhiteSpace(picturePath))
                        {
                            // Pushes on App.nav, not on the Navigation field that btnTap uses.
                            await App.nav.PushAsync(new ShowPicture(picturePath));
                        }
                        else
                        {
                            UserDialogs.Instance.Alert("No picture could be found for this element. ", "No Picture Found");
                        }

                    }

                    
                }
                else 
                {

                   UserDialogs.Instance.Alert("Please connect to the internet to view the picture.", "No Connectivity");

                }


             

            };

            var btnTap = new TapGestureRecognizer();
            btnTap.Command = new Command(() =>
            {
               Navigation.PushAsync(new CaptureAsset(_currentAsset), false);

            });

            bufferLayout = new StackLayout { Style = (Style)Application.Current.Resources["bufferLayout"]    };

            mainLayout = new StackLayout { Style = (Style)Application.Current.Resources["mainLayout"], HeightRequest = 100 };
            infoLayout = new StackLayout { Orientation = StackOrientation.Vertical, HorizontalOptions = LayoutOptions.FillAndExpand, Spacing = 1 };
            infoLayoutBottom = new StackLayout { Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.FillAndExpand, Spacing = 1 };
            infoLayoutBottomLeft = new StackLayout { Orientation = StackOrientation.Vertical, HorizontalOptions = LayoutOptions.FillAndExpand, Spacing = 1 };
            infoLayoutBottomRight = new StackLayout { Orientation = StackOrientation.Vertical, HorizontalOptions = LayoutOptions.FillAndExpand, Spacing = 1 };

            description = new Label { Style = (Style)Application.Current.Resources["campaignListHeading"], VerticalOptions = LayoutOptions.FillAndExpand  };
            barcode = new Label { Style = (Style)Application.Current.Resources["campaignListDetail"], VerticalOptions = LayoutOptions.FillAndExpand, HorizontalTextAlignment = TextAlignment.Start };
          
            retailer = new Label { Style = (Style)Application.Current.Resources["campaignListDetail"], VerticalOptions = LayoutOptions.FillAndExpand, HorizontalTextAlignment = TextAlignment.Start };

            region = new Label { Style = (Style)Application.Current.Resources["campaignListDetail"], VerticalOptions = LayoutOptions.FillAndExpand, HorizontalTextAlignment = TextAlignment.Start };
            store = new Label { Style = (Style)Application.Current.Resources["campaignListDetail"], VerticalOptions = LayoutOptions.FillAndExpand, HorizontalTextAlignment = TextAlignment.Start };

            // The zero height and width requests keep this label from taking visible space while
            // it carries the bound element id to the tap handler; qrCode below works the same way.
            elementId = new Label { Style = (Style)Application.Current.Resources["campaignListDetail"], VerticalOptions = LayoutOptions.FillAndExpand, HorizontalTextAlignment = TextAlignment.Start ,HeightRequest = 0,WidthRequest = 0};

            qrCode = new Label { Style = (Style)Application.Current.Resources["campaignListDetail"], VerticalOptions = LayoutOptions.FillAndExpand, HorizontalTextAlignment = TextAlignment.Start, HeightRequest = 0, WidthRequest = 0 };

            bufferLayout.GestureRecognizers.Add(emptyCommand);
            description.SetBinding(Label.TextProperty, "capturedAsset.name");
            // Paths resolve against the cell's BindingContext and the string format wraps the
            // value, so a text qrcode of ABC123 shows as QRCode : ABC123.
            barcode.SetBinding(Label.TextProperty, "capturedAsset.qrcode", BindingMode.Default, null, "QRCode : {0:N}");
            retailer.SetBinding(Label.TextProperty, "retailer.name", BindingMode.Default, null, "Retailer : {0:N}");
            region.SetBinding(Label.TextProperty, "region.name", BindingMode.Default, null, "Region : {0:N}");
            store.SetBinding(Label.TextProperty, "store.name", BindingMode.Default, null, "Store : {0:N}");


            elementId.SetBinding(Label.TextProperty, "capturedAsset.assetelementid");
            qrCode.SetBinding(Label.TextProperty, "capturedAsset.qrcode");

            infoLayout.Children.Add(description);
         
            infoLayout.Children.Add(barcode);
            infoLayout.Children.Add(retailer);
            infoLayout.Children.Add(region);
            infoLayout.Children.Add(store);

            infoLayout.Children.Add(elementId);
            infoLayout.Children.Add(qrCode);





            mainLayout.Children.Add(infoLayout);

            bufferLayout.Children.Add(mainLayout);
            // Attached to the outer layout rather than to an image, so a tap anywhere in the row
            // starts the picture lookup.
            bufferLayout.GestureRecognizers.Add(imageTap);
           
  
            View = bufferLayout;
        }
    }
}
