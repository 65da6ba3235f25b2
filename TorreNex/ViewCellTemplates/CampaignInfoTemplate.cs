/*
 * Lays out a detail panel for one campaign element. The element name and placement guideline sit
 * on the left, an image on the right, a fixed-height list of region quantities below, and a gray
 * rule at the bottom. Every control is a public field, so other code can set label Text, the image
 * Source or the list's ItemsSource. The constructor itself sets only placeholder text and no image
 * source. Tapping the image opens a picture page for whatever source it holds at that moment.
 */
using Xamarin.Forms;
using TorreNex.Views;
using TorreNex.Models;

 
namespace TorreNex.ViewCellTemplates
{
    public class CampaignInfoTemplate : ContentView
    {
        public ListView RegionInfoListView;
        public Label ElementNameHeading;
        public Label ElementPlacementGuideHeading;
        public BoxView line;
        public Image ElementImage;
        public Label ElementNameValue,ElementPlacementGuideValue;
        public StackLayout mainContainer,nameContainer,imageContainer,topContainer,bottomContainer;
        public CampaignInfoTemplate()
        {

            // One unit high with 10 units of margin above and below; it is added last, so it sits
            // under the region list.
            line = new BoxView {Color = Color.Gray,HeightRequest = 1,HorizontalOptions = LayoutOptions.FillAndExpand,Margin = new Thickness(0, 10, 0, 10)}; 
            ElementNameHeading = new Label { Text = "ELEMENT NAME",Style = Application.Current.Resources["detailHeadingLeft"] as Style, HorizontalOptions = LayoutOptions.Start, VerticalOptions = LayoutOptions.Start };
            ElementNameValue = new Label { Text = "Element Value", Style = Application.Current.Resources["detailBodyLeft"] as Style, HorizontalOptions = LayoutOptions.StartAndExpand, VerticalOptions = LayoutOptions.StartAndExpand };
            ElementPlacementGuideHeading = new Label { Text = "PLACEMENT GUIDELINE", Style = Application.Current.Resources["detailHeadingLeft"] as Style, HorizontalOptions = LayoutOptions.StartAndExpand, VerticalOptions= LayoutOptions.StartAndExpand };
            ElementPlacementGuideValue = new Label { Text = "PLACEMENT VALUE", Style = Application.Current.Resources["detailBodyLeft"] as Style, HorizontalOptions = LayoutOptions.StartAndExpand, VerticalOptions = LayoutOptions.StartAndExpand };
            ElementImage = new Image { VerticalOptions = LayoutOptions.StartAndExpand,HorizontalOptions = LayoutOptions.EndAndExpand,HeightRequest = 100,WidthRequest = 100 };

            TapGestureRecognizer tap = new TapGestureRecognizer();
            // The source is read when the tap happens, so a source set after construction is the
            // one shown. With no source the tap does nothing.
            tap.Tapped += (s, e) => 
                { 
                    ImageSource recImage = this.ElementImage.Source;
                   // Navigation here is the ContentView's own, which comes from the page hosting
                   // it.
                   if(this.ElementImage.Source != null)
                        this.Navigation.PushAsync(new ShowPicture(recImage, false));
                };
            ElementImage.GestureRecognizers.Add(tap);

            // nameContainer and imageContainer sit side by side in the horizontal topContainer,
            // and EndAndExpand on the image side pushes the image toward the right edge.
            nameContainer = new StackLayout { VerticalOptions = LayoutOptions.StartAndExpand, HorizontalOptions = LayoutOptions.StartAndExpand, Orientation = StackOrientation.Vertical};
            imageContainer = new StackLayout { VerticalOptions = LayoutOptions.StartAndExpand, HorizontalOptions = LayoutOptions.EndAndExpand };
            topContainer = new StackLayout { VerticalOptions = LayoutOptions.StartAndExpand, HorizontalOptions = LayoutOptions.FillAndExpand, Orientation = StackOrientation.Horizontal};
            bottomContainer = new StackLayout { VerticalOptions = LayoutOptions.EndAndExpand, HorizontalOptions = LayoutOptions.FillAndExpand };
            mainContainer = new StackLayout { HorizontalOptions = LayoutOptions.FillAndExpand, Orientation = StackOrientation.Vertical ,Margin = new Thickness(5)};

            // The height is fixed at 200 whatever the item count, and uneven rows let each
            // RegionQuantityListItem set its own height. The header's two labels place REGION at
            // the start and QTY at the end, with margins matching the rows.
            RegionInfoListView = new ListView
            {

                BackgroundColor = Color.Transparent,
                HasUnevenRows = true,
                HeightRequest = 200,
                SeparatorVisibility = SeparatorVisibility.None,
                Header = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Children =
                    {
                        new Label { Text = "REGION", Style = Application.Current.Resources["detailHeadingLeft"] as Style ,HorizontalOptions = LayoutOptions.StartAndExpand,Margin = new Thickness(10,5,0,5) },
                        new Label { Text  ="QTY",Style = Application.Current.Resources["detailHeadingLeft"] as Style, HorizontalOptions = LayoutOptions.EndAndExpand ,Margin = new Thickness(5,5,15,5) }
                    },
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                },
                ItemTemplate = new DataTemplate(typeof(RegionQuantityListItem))
            };

            nameContainer.Children.Add(ElementNameHeading);
            nameContainer.Children.Add(ElementNameValue);
            nameContainer.Children.Add(ElementPlacementGuideHeading);
            nameContainer.Children.Add(ElementPlacementGuideValue);

            imageContainer.Children.Add(ElementImage);

            topContainer.Children.Add(nameContainer);
            topContainer.Children.Add(imageContainer);

            bottomContainer.Children.Add(RegionInfoListView);

            // The order of adding sets the vertical order: top row, then region list, then the
            // separator line.
            mainContainer.Children.Add(topContainer);
            mainContainer.Children.Add(bottomContainer);
            mainContainer.Children.Add(line);

            Content = mainContainer;
        }
    }
}
