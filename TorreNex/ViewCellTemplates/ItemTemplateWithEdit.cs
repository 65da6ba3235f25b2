/*
 * Builds one reusable list row: the constructor nests styled StackLayouts, wires tap commands and
 * binds the name and start date, while OnBindingContextChanged stores the bound project and fills
 * the category label from a database lookup. Each tap handler reads _project at tap time, so it
 * acts on whichever project the row is bound to at that moment. Pages are pushed onto the
 * navigation taken from ViewModels.ListItems when the cell is built.
 */
using System;
using Xamarin.Forms;
using TorreNex.Models;
using TorreNex.Services;
using TorreNex.ViewModels;
using TorreNex.Views;
namespace TorreNex.ViewCellTemplates
{
    /// <summary>
    /// List cell for an asset project: shows name, start date and category, with Capture, View and
    /// Edit taps that act only while ListItems._selectedItem is "Assets".
    /// </summary>
    public class ItemTemplateWithEdit : ViewCell
    {
        /// <summary>
        /// Copied once in the constructor, so a cell keeps the navigation object that was set when
        /// it was created.
        /// </summary>
        public INavigation Navigation;
        public StackLayout bufferLayout,mainLayout,buttonLayout,infoLayout,detailLayout,headingLayout;
        public Label name, date, category, view, capture, edit,type;
        /// <summary>
        /// Typed dynamic, so id and categoryid are resolved at runtime against the AssetProject
        /// stored in OnBindingContextChanged.
        /// </summary>
        public dynamic _project;
        public Categories _projectCategory;

        public ItemTemplateWithEdit()
		{
            Navigation = ViewModels.ListItems.Navigation;
            _projectCategory = new Categories();
            var emptyCommand = new TapGestureRecognizer();
			emptyCommand.Command = new Command(() =>
			{
			});

			var viewCommand = new TapGestureRecognizer();
			viewCommand.Command = new Command(async () =>
			{
                // The static selection is checked on every tap, so the same cell ignores taps
                // whenever a list other than "Assets" is selected.
                if (Views.ListItems._selectedItem == "Assets")
                {
                    // The project is read again from the database by its id rather than passing
                    // the bound object, so the page gets the stored record.
                    await Navigation.PushAsync(new Views.ViewAsset(DBMethods.GetAssetProjectByPk(_project.id)), false);
                }
              
			});

			var captureCommand = new TapGestureRecognizer();
			captureCommand.Command = new Command(async () =>
			{
                if (Views.ListItems._selectedItem == "Assets")
                {
                    // Awaited before the page is created, so CaptureAsset is built only after the
                    // cache refresh for this project's AssetUniverse data finishes.
                    await DBMethods.RefreshCache(typeof(Models.AssetUniverse), _project.id);
                    await Navigation.PushAsync(new CaptureAsset(DBMethods.GetAssetProjectByPk(_project.id)), false);
                }
		
			});

            var editCommand = new TapGestureRecognizer();
            editCommand.Command = new Command(() =>
            {
                    if (Views.ListItems._selectedItem == "Assets")
                    {
                        Navigation.PushAsync(new EditAsset(DBMethods.GetAssetProjectByPk(_project.id)), false);
                    }
            });

            bufferLayout = new StackLayout
            {
                Style = Application.Current.Resources["bufferLayout"] as Style
            };

            mainLayout = new StackLayout
            {
                Style = Application.Current.Resources["mainLayout"] as Style
            };
                
            headingLayout = new StackLayout
            {
                Style = Application.Current.Resources["headingLayout"] as Style
            };

            infoLayout = new StackLayout
            {
                Style = Application.Current.Resources["infoLayout"] as Style
            };

            detailLayout = new StackLayout
            {
                Style = Application.Current.Resources["detailLayout"] as Style
            };

            buttonLayout = new StackLayout
            {
                Style = Application.Current.Resources["buttonLayout"] as Style
            };

            name = new Label
            {
				Style = Application.Current.Resources["campaignListHeading"] as Style
            };

            // The fixed width of 80 keeps the date column the same size from row to row.
            date = new Label
			{
				Style = Application.Current.Resources["campaignListDetail"] as Style,
				HorizontalOptions = LayoutOptions.Start,
				WidthRequest = 80
            };

            category = new Label
            {
                Style = Application.Current.Resources["campaignListDetail"] as Style,
              
            };
                
            view = new Label
			{
				Style = Application.Current.Resources["campaignListButton"] as Style,
				Text = "View"
			};

            capture = new Label
            {
                Style = Application.Current.Resources["campaignListButton"] as Style,
                Text = "Capture"
            };

            edit = new Label
            {
                Style = Application.Current.Resources["campaignListButton"] as Style,
                Text = "Edit"
            };

            type = new Label();


            bufferLayout.GestureRecognizers.Add(emptyCommand);
            view.GestureRecognizers.Add(viewCommand);
            capture.GestureRecognizers.Add(captureCommand);
            edit.GestureRecognizers.Add(editCommand);

            detailLayout.Children.Add(date);
            detailLayout.Children.Add(category);
            headingLayout.Children.Add(name);

            infoLayout.Children.Add(headingLayout);
            infoLayout.Children.Add(detailLayout);

            // The order in which the labels are added sets their order on screen: Capture, then
            // View, then Edit.
            buttonLayout.Children.Add(capture);
            buttonLayout.Children.Add(view);
            buttonLayout.Children.Add(edit);

            mainLayout.Children.Add(infoLayout);
            mainLayout.Children.Add(buttonLayout);

            bufferLayout.Children.Add(mainLayout);

			// Both bindings resolve against the cell's BindingContext. The date is formatted as a
			// two-digit day, an abbreviated month name and a four-digit year.
			name.SetBinding(Label.TextProperty, "name");
			date.SetBinding(Label.TextProperty, "startdate", BindingMode.Default, null, "{0:dd MMM yyyy}");

			View = bufferLayout;

        }
	    protected override void OnBindingContextChanged()
		{
            // The cast requires the context to be an AssetProject. _project must be set here
            // before the tap handlers can use its id.
            _project = (AssetProject)BindingContext;
            _projectCategory = DBMethods.GetProjectCategoryById(_project.categoryid);
            // If the category lookup gives no object, reading its name throws, and the label falls
            // back to " - ".
            try
            {
                category.Text = _projectCategory.name;
            }
            catch (Exception)
            {
                category.Text = " - ";
            }
            // The base call comes after the fields are set, so the labels already show the new
            // project's values when bindings refresh.
            base.OnBindingContextChanged();
		}
    }
}
