/*
 * A horizontal list row that shows a region name on the left and its quantity on the right, both
 * bound by property name to the row's BindingContext. An empty tap command on the row makes taps
 * do nothing.
 */
using Xamarin.Forms;

namespace TorreNex.ViewCellTemplates
{
    public class RegionQuantityListItem : ViewCell
    {
		#region CONSTRUCTOR
		// CONSTRUCTOR
		public RegionQuantityListItem()
		{        
			// GESTURE RECOGNIZERS
			var mainLayoutTap = new TapGestureRecognizer { Command = new Command(() => {})};
						
			// CREATION OF UI ELEMENTS
			mainLayout = new StackLayout { Orientation = StackOrientation.Horizontal};
			// StartAndExpand here and EndAndExpand on quantity push the two labels to opposite
			// ends of the row; the right label gets a wider 20-unit right margin.
			region = new Label { 
                                Style = Application.Current.Resources["detailBodyLeft"] as Style,
								VerticalTextAlignment = TextAlignment.Center,
								HorizontalOptions = LayoutOptions.StartAndExpand,
								Margin = new Thickness(10,0,0,0)
                               };

			quantity = new Label {
                                    Style = Application.Current.Resources["detailBodyRight"] as Style,
									VerticalTextAlignment = TextAlignment.Center,
									HorizontalOptions = LayoutOptions.EndAndExpand,
									Margin = new Thickness(10, 0, 20, 0)
                                  };

			// ADDING GESTURE RECOGNIZERS
			mainLayout.GestureRecognizers.Add(mainLayoutTap);

			// ADDING CHILDERN AND SETTING VIEW
			mainLayout.Children.Add(region);
			mainLayout.Children.Add(quantity);

			// Bindings resolve whenever a BindingContext arrives, so setting View before calling
			// SetBinding does not matter.
			View = mainLayout;

			// DATABINDING
			region.SetBinding(Label.TextProperty, "region");
			quantity.SetBinding(Label.TextProperty, "quantity");
		}

        #endregion

		#region CUSTOM PROPERTIES
		public StackLayout mainLayout;
		public Label region;
		public Label quantity;
		#endregion
    }
}
