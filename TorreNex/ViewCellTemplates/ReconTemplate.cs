/*
 * Builds a list-row view for a recon element, with a heading and name on the left, a 100x100 image
 * on the right, a table of region quantities below and a gray separator line last. The constructor
 * only builds and nests the controls: it sets no name text, no image source and no list items, and
 * those public fields are left for other code to fill. Tapping the image opens it in a ShowPicture
 * page, but only once a source has been set.
 */
using Xamarin.Forms;
using TorreNex.Models;
using TorreNex.Views;

using TorreNex.Services;

using Plugin.Media;
using Plugin.Media.Abstractions;

namespace TorreNex.ViewCellTemplates
{
	public class ReconTemplate : ContentView
	{
		public ListView _regionslistView;
		public StackLayout _textContainer, _pictureContainer, _topContainer, _mainContainer;
		public BoxView _separatorLine;

		public Image _elementImage;
		public Label _elementName, _elementNameHeading;

		public ReconTemplate ()
		{
			// Both styles come from Application.Current.Resources, so the application and its
			// resources must exist before this view is constructed.
			_elementNameHeading = new Label { Text = "ELEMENT NAME", Style = Application.Current.Resources ["detailHeadingLeft"] as Style, VerticalOptions = LayoutOptions.Start, HorizontalOptions = LayoutOptions.Start };
			_elementName = new Label { HorizontalOptions = LayoutOptions.StartAndExpand, VerticalOptions = LayoutOptions.FillAndExpand, Style = Application.Current.Resources ["detailBodyLeft"] as Style };
			_separatorLine = new BoxView { HeightRequest = 1, Color = Color.Gray, HorizontalOptions = LayoutOptions.FillAndExpand, Margin = new Thickness(0, 10) };
			_textContainer = new StackLayout { Orientation = StackOrientation.Vertical, HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.FillAndExpand };
			_pictureContainer = new StackLayout { HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.FillAndExpand };
			_topContainer = new StackLayout { Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.FillAndExpand };
			_mainContainer = new StackLayout { Orientation = StackOrientation.Vertical, HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.FillAndExpand };
			// The height is fixed at 200, so extra rows scroll inside the list rather than
			// stretching the row; uneven rows let each RegionQuantityListItem cell set its own
			// height.
			_regionslistView = new ListView {
				BackgroundColor = Color.Transparent,
				HasUnevenRows = true,
				HeightRequest = 200,
				SeparatorVisibility = SeparatorVisibility.None,
				Header = new StackLayout {
					Orientation = StackOrientation.Horizontal,
					Children =
					{
						new Label { Text = "REGION", Style = Application.Current.Resources ["detailHeadingLeft"] as Style, HorizontalOptions = LayoutOptions.StartAndExpand, Margin = new Thickness (10, 5, 0, 5) },
						new Label { Text = "QTY", Style = Application.Current.Resources ["detailHeadingLeft"] as Style, HorizontalOptions = LayoutOptions.EndAndExpand, Margin = new Thickness (5, 5, 15, 5) }
					},
					VerticalOptions = LayoutOptions.FillAndExpand,
					HorizontalOptions = LayoutOptions.FillAndExpand,
				},
				ItemTemplate = new DataTemplate (() => { 
					RegionQuantityListItem reqli = new RegionQuantityListItem();
					return reqli; 
				}),
			};
			// Clearing the selection after each tap keeps a tapped region row from staying
			// highlighted.
			_regionslistView.ItemTapped += (sender, e) => {
				var lview = (sender as ListView);
				lview.SelectedItem = null;
			};
			_elementImage = new Image { VerticalOptions = LayoutOptions.StartAndExpand, HorizontalOptions = LayoutOptions.EndAndExpand, HeightRequest = 100, WidthRequest = 100 };

			var takePictureTapped = new TapGestureRecognizer();
			takePictureTapped.Tapped += (s, e) => {
				var source = _elementImage.Source;
				// Without a source the tap does nothing; the push is not awaited, so the handler
				// returns before the page is shown.
				if (_elementImage.Source != null)
					Navigation.PushAsync (new ShowPicture (source, false));
			};

			_elementImage.GestureRecognizers.Add (takePictureTapped);

			// The order of these Add calls sets the on-screen order, with the text column before
			// the picture and the list before the separator.
			_textContainer.Children.Add (_elementNameHeading);
			_textContainer.Children.Add (_elementName);
			_pictureContainer.Children.Add (_elementImage);
			_topContainer.Children.Add (_textContainer);
			_topContainer.Children.Add (_pictureContainer);
			_mainContainer.Children.Add (_topContainer);
			_mainContainer.Children.Add (_regionslistView);
			_mainContainer.Children.Add (_separatorLine);

			Content = _mainContainer;
		}
	}
}
