/*
 * A list cell that shows a region on the left and its quantity on the right, taken by binding from
 * the cell's BindingContext.
 */
using Xamarin.Forms;

namespace TorreNex.ViewCellTemplates
{
	public class RegionDetailsTemplate : ViewCell
	{
		public StackLayout ListViewStack;
		public Label Region, Quantity;

		public RegionDetailsTemplate ()
		{
			ListViewStack = new StackLayout { Orientation = StackOrientation.Horizontal, Margin = new Thickness(5), VerticalOptions = LayoutOptions.FillAndExpand, HorizontalOptions = LayoutOptions.FillAndExpand};
			Region = new Label { HorizontalOptions = LayoutOptions.StartAndExpand, VerticalOptions = LayoutOptions.FillAndExpand, Margin = new Thickness (5), Style = Application.Current.Resources ["detailBodyLeft"] as Style };
			Quantity = new Label { HorizontalOptions = LayoutOptions.EndAndExpand, VerticalOptions = LayoutOptions.FillAndExpand, Margin = new Thickness (5), Style = Application.Current.Resources ["detailBodyLeft"] as Style };
			ListViewStack.Children.Add (Region);
            ListViewStack.Children.Add(Quantity);
            // The path names "region" and "quantity" are matched against the bound item's
            // properties, so renaming those properties leaves these labels empty.
            Region.SetBinding(Label.TextProperty, "region");
            Quantity.SetBinding(Label.TextProperty, "quantity");
			View = ListViewStack;
		}
	}
}
