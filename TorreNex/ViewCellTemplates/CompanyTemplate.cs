/*
 * Builds the cell in code as one horizontal row. The name label grows to take the free space, and
 * a fixed-width count badge sits at the end. Both labels bind to paths on the cell's
 * BindingContext, which must have a Company and a ProjectCount, as CampaignCountWrapper has.
 * Missing paths leave a label empty rather than throwing.
 */
using Xamarin.Forms;

namespace TorreNex.ViewCellTemplates
{
    /// <summary>
    /// Row of the company popup: the company's name and its count of active projects.
    /// </summary>
    public class CompanyTemplate : ViewCell
    {
        public StackLayout mainLayout;
        public Label name, count;

        public CompanyTemplate()
        {
            mainLayout = new StackLayout { Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.FillAndExpand, Padding = new Thickness(10, 15) };
            name = new Label { TextColor = Color.Black, FontSize = 16, HorizontalOptions = LayoutOptions.StartAndExpand, VerticalTextAlignment = TextAlignment.Center };
            // The count badge is 30 units wide with centred text, so the badges line up in the
            // same column on every row.
            count = new Label { TextColor = Color.White, BackgroundColor = Color.FromHex("#009A9B"), FontSize = 14, WidthRequest = 30, HorizontalTextAlignment = TextAlignment.Center, VerticalTextAlignment = TextAlignment.Center, HorizontalOptions = LayoutOptions.End };

            mainLayout.Children.Add(name);
            mainLayout.Children.Add(count);

            // "Company.name" walks two levels; while Company is null, the label shows nothing.
            name.SetBinding(Label.TextProperty, "Company.name");
            count.SetBinding(Label.TextProperty, "ProjectCount");

            View = mainLayout;
        }
    }
}
