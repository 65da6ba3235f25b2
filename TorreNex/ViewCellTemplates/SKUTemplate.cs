/*
 * A product list row showing name, barcode and recommended selling price, plus a zero-size image
 * bound to the row's picture. Tapping anywhere on the row opens that picture full-screen through
 * App.nav. When there is no picture, an alert is shown instead, worded by whether the device is
 * online. Both tap recognizers sit on bufferLayout: an empty command and the picture handler.
 */
using Acr.UserDialogs;
using Plugin.Connectivity;
using TorreNex.Services;
using TorreNex.Views;
using Xamarin.Forms;

namespace TorreNex.ViewCellTemplates
{
    public class SKUTemplate : ViewCell
    {
		#region CUSTOM PROPERTIES
		private StackLayout bufferLayout;
		private StackLayout mainLayout;
        private StackLayout infoLayout;
		private Label name;
		private Label barcode;
        private Label recsellingprice;
		private Image elementImage;
        #endregion

        #region CONSTRUCTOR
        // CONSTRUCTOR
        public SKUTemplate()
		{
			// GESTURE RECOGNIZERS
			var bufferLayoutTap = new TapGestureRecognizer { Command = new Command(() => {}) };
			var imageGesture = new TapGestureRecognizer();
			// Source is read when the tap happens, so it reflects the current binding of the
			// reused cell.
			imageGesture.Tapped += (s, e) => {

				var img = elementImage.Source;

                if (elementImage.Source != null)
				{
					// PushAsync is not awaited, so the handler returns before the page appears.
					App.nav.PushAsync(new ShowPicture(img, false));
                }
				else
                {
                    // A missing picture while offline is reported as a connection problem; while
                    // online, it is reported as no picture existing.
                    if (CrossConnectivity.Current.IsConnected)
                    {
                        UserDialogs.Instance.Alert("There is no picture for this element. ", "No Picture");
                    }
                    else
                    {
						UserDialogs.Instance.Alert("Please connect to the internet to view the picture.", "No Internet");
                    }
                }
			};


			// CREATION OF UI ELEMENTS
            bufferLayout = new StackLayout { Style = (Style)Application.Current.Resources["bufferLayout"] };
            mainLayout = new StackLayout { Style = (Style)Application.Current.Resources["mainLayout"],HeightRequest = 60 };
            infoLayout = new StackLayout { HorizontalOptions = LayoutOptions.FillAndExpand, Orientation = StackOrientation.Vertical, Spacing = 1 };
			name = new Label { Style = (Style)Application.Current.Resources["campaignListHeading"], VerticalOptions = LayoutOptions.FillAndExpand };
			barcode = new Label { Style = (Style)Application.Current.Resources["campaignListDetail"], VerticalOptions = LayoutOptions.FillAndExpand };
            recsellingprice = new Label { Style = (Style)Application.Current.Resources["campaignListDetail"], VerticalOptions = LayoutOptions.FillAndExpand };
            // At zero width and height the image never shows in the row. It only holds the bound
            // picture source for the tap handler.
            elementImage = new Image { HeightRequest = 0, WidthRequest = 0 };



			// GESTURE RECOGNIZERS
			bufferLayout.GestureRecognizers.Add(bufferLayoutTap);


            // DATABINDING
            name.SetBinding(Label.TextProperty, "name");
            // {0:N} formats only numeric values, adding group separators and two decimals. Under
            // an en-US culture, 6001234 becomes "Barcode : 6,001,234.00". A string value is
            // inserted unchanged.
            barcode.SetBinding(Label.TextProperty, "barcode", BindingMode.Default, null, "Barcode : {0:N}");
            // With a culture using "." for decimals, a price of 12.5 renders as "R12.50".
            recsellingprice.SetBinding(Label.TextProperty, "recsellingprice", BindingMode.Default, null, "R{0:N}");
            elementImage.SetBinding(Image.SourceProperty, "picture");


            // ADDING CHILDERN OF HEADINGLAYOUT
            infoLayout.Children.Add(name);
            infoLayout.Children.Add(barcode);
            infoLayout.Children.Add(recsellingprice);
            infoLayout.Children.Add(elementImage);
            mainLayout.Children.Add(infoLayout);

			// ADDING MAIN, BUTTON AND INFO LAYOUTS TO THE BUFFERLAYOUT
			bufferLayout.Children.Add(mainLayout);
            
			// ADD GESTURES TO THE BUFFER LAYOUT
			bufferLayout.GestureRecognizers.Add(imageGesture);

			// SETTING VIEW
          
			View = bufferLayout;
        }
        #endregion
    }
}
