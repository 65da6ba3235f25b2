/*
 * A list cell that shows one project row (name, start date, category) with "Capture" and "View"
 * text buttons, serving three project kinds: campaigns, new products and assets. Which page a tap
 * opens depends on the static Views.ListItems._selectedItem string, while the row data comes from
 * BindingContext. The two must agree: if they don't, the "as" cast yields null, and the null
 * dereference that follows is caught and shown as an alert. OnBindingContextChanged looks up the
 * category name through DBMethods each time a row is bound. Both tap handlers reload the project
 * from DBMethods by its id before pushing a page.
 */
using System;
using System.Threading.Tasks;
using Acr.UserDialogs;
using TorreNex.Models;
using TorreNex.Services;
using TorreNex.ViewModels;
using TorreNex.Views;
using Xamarin.Forms;

namespace TorreNex.ViewCellTemplates
{
	public class ItemTemplate : ViewCell
	{
		#region CONSTRUCTOR

		//CONSTRUCTOR
		public ItemTemplate()
		{
            // The cell keeps whatever navigation object the static held at construction time;
            // later changes to ViewModels.ListItems.Navigation do not reach cells already built.
            Navigation = ViewModels.ListItems.Navigation;
            // Starts as an empty Categories and is replaced by the database lookup on each
            // successful binding.
            _projectCategory = new Categories();
            // Runs no action, so tapping the row background does nothing; only the View and
            // Capture labels carry commands that navigate.
            var bufferLayoutTap = new TapGestureRecognizer { Command = new Command(() => {})};
			// Opens the read-only page for the bound project. The record is fetched again by id,
			// so the page receives the stored row rather than the list's bound object.
			var viewTap = new TapGestureRecognizer { Command = new Command(async () => 
                {
                    try
                    {
                     // The match is an exact, case-sensitive string comparison; any other value of
                     // _selectedItem makes the tap do nothing.
                     if (Views.ListItems._selectedItem == "Campaigns")
                        {
                             campaign_project = BindingContext as CampaignProject;
                             // The second argument turns off the push animation; every navigation
                             // in this cell does the same.
                             await Navigation.PushAsync(new Views.ViewCampaign(DBMethods.GetCampaignProjectByPk(campaign_project.id)),false);
                        }
                        else if (Views.ListItems._selectedItem == "New Products")
                        {
                            npd_project = BindingContext as NPDProject;
                            await Navigation.PushAsync(new ViewNPD(DBMethods.GetNPDProjectByPk(npd_project.id)), false);
                        }
                    
                        else if (Views.ListItems._selectedItem == "Assets")
                        {
                            asset_project = BindingContext as AssetProject;
                            await Navigation.PushAsync(new Views.ViewAsset(DBMethods.GetAssetProjectByPk(asset_project.id)), false);
                        }
                    }
                    catch (Exception x)
                    {
                        // Catches any failure, including a null project when BindingContext is not
                        // the type the selected tab expects, and shows it as an alert instead of
                        // letting it escape the command.
                        UserDialogs.Instance.Alert(x.Message, "Alert");
                    }
                    
                }) };

            // For each project kind: show a loading overlay, wait up to 15 seconds for a location
            // refresh, refresh that kind's universe cache for the project id, then open the
            // capture page.
            var captureTap = new TapGestureRecognizer
            {
                Command = new Command(async () =>
                {
                    try
                    {
                        if (Views.ListItems._selectedItem == "Campaigns")
                        {
                            campaign_project = BindingContext as CampaignProject;
                            // The overlay is disposed when the using block ends, so it stays up
                            // through the location wait, the cache refresh and the push.
                            using (UserDialogs.Instance.Loading("Detecting Location...", null, null, true, MaskType.None))
                            {
                                // Task.WhenAny below does not cancel this task, so when the
                                // timeout wins, the location refresh keeps running in the
                                // background.
                                var location = GPSLocation.Instance.RefreshCurrentLocation();
                                // WhenAny returns whichever task finishes first. If GPS takes 20
                                // s, the 15000 ms delay wins and the else branch runs. Both
                                // branches do the same work, so the timeout only caps the wait and
                                // never blocks capture. A faulted location task also counts as
                                // finished here, because WhenAny does not rethrow its exception.
                                if (await Task.WhenAny(location, Task.Delay(15000)) == location)
                                {
                                    try
                                    {
                                        // The refresh is awaited before the push, so the capture
                                        // page is only created after the refresh has finished or
                                        // failed.
                                        await DBMethods.RefreshCache(typeof(CampaignUniverse), campaign_project.id);
                                        await Navigation.PushAsync(new CaptureCampaign(DBMethods.GetCampaignProjectByPk(campaign_project.id)), false);
                                    }
                                    catch (Exception x)
                                    {
                                        // The error is matched by its exact message text. For this
                                        // one error the capture page still opens; any other
                                        // message only shows an alert, and no page opens.
                                        if (x.Message == "Store could not be found.")
                                        {
                                            await Navigation.PushAsync(new CaptureCampaign(DBMethods.GetCampaignProjectByPk(campaign_project.id)), false);
                                        }
                                        else
                                        {
                                            UserDialogs.Instance.Alert(x.Message, "Alert");
                                        }
                                    }
                                }
                                else
                                {
                                    // The timeout path repeats the same cache refresh, fallback
                                    // and navigation as the path where location arrived in time.
                                    try
                                    {
                                        await DBMethods.RefreshCache(typeof(CampaignUniverse), campaign_project.id);
                                        await Navigation.PushAsync(new CaptureCampaign(DBMethods.GetCampaignProjectByPk(campaign_project.id)), false);
                                    }
                                    catch (Exception x)
                                    {
                                        if (x.Message == "Store could not be found.")
                                        {
                                            await Navigation.PushAsync(new CaptureCampaign(DBMethods.GetCampaignProjectByPk(campaign_project.id)), false);
                                        }
                                        else
                                        {
                                            UserDialogs.Instance.Alert(x.Message, "Alert");
                                        }
                                    }
                                }
                            }
                        }
                        else if (Views.ListItems._selectedItem == "New Products")
                        {
                            // Same flow as the campaign branch, using NPDProject, the NPDUniverse
                            // cache and the CaptureNPD page.
                            npd_project = BindingContext as NPDProject;
                            using (UserDialogs.Instance.Loading("Detecting Location...", null, null, true, MaskType.None))
                            {
                                var location = GPSLocation.Instance.RefreshCurrentLocation();
                                if (await Task.WhenAny(location, Task.Delay(15000)) == location)
                                {
                                    try
                                    {
                                        await DBMethods.RefreshCache(typeof(NPDUniverse), npd_project.id);
                                        await Navigation.PushAsync(new CaptureNPD(DBMethods.GetNPDProjectByPk(npd_project.id)), false);
                                    }
                                    catch (Exception x)
                                    {
                                        if (x.Message == "Store could not be found.")
                                        {
                                            await Navigation.PushAsync(new CaptureNPD(DBMethods.GetNPDProjectByPk(npd_project.id)), false);
                                        }
                                        else
                                        {
                                            UserDialogs.Instance.Alert(x.Message, "Alert");
                                        }
                                    }
                                    
                                }
                                else
                                {
                                    try
                                    {
                                        await DBMethods.RefreshCache(typeof(NPDUniverse), npd_project.id);
                                        await Navigation.PushAsync(new CaptureNPD(DBMethods.GetNPDProjectByPk(npd_project.id)), false);
                                    }
                                    catch (Exception x)
                                    {
                                        if (x.Message == "Store could not be found.")
                                        {
                                            await Navigation.PushAsync(new CaptureNPD(DBMethods.GetNPDProjectByPk(npd_project.id)), false);
                                        }
                                        else
                                        {
                                            UserDialogs.Instance.Alert(x.Message, "Alert");
                                        }
                                    }
                                }
                            }
                        }
                        else if (Views.ListItems._selectedItem == "Assets")
                        {
                            // Same flow as the campaign branch, using AssetProject, the
                            // AssetUniverse cache and the CaptureAsset page.
                            asset_project = BindingContext as AssetProject;
                            using (UserDialogs.Instance.Loading("Detecting Location...", null, null, true, MaskType.None))
                            {
                                var location = GPSLocation.Instance.RefreshCurrentLocation();
                                if (await Task.WhenAny(location, Task.Delay(15000)) == location)
                                {
                                    try
                                    {
                                        await DBMethods.RefreshCache(typeof(AssetUniverse), asset_project.id);
                                        await Navigation.PushAsync(new CaptureAsset(DBMethods.GetAssetProjectByPk(asset_project.id)), false);
                                    }
                                    catch (Exception x)
                                    {
                                        if (x.Message == "Store could not be found.")
                                        {
                                            await Navigation.PushAsync(new CaptureAsset(DBMethods.GetAssetProjectByPk(asset_project.id)), false);
                                        }
                                        else
                                        {
                                            UserDialogs.Instance.Alert(x.Message, "Alert");
                                        }
                                    }
                                }
                                else
                                {
                                    try
                                    {
                                        await DBMethods.RefreshCache(typeof(AssetUniverse), asset_project.id);
                                        await Navigation.PushAsync(new CaptureAsset(DBMethods.GetAssetProjectByPk(asset_project.id)), false);
                                    }
                                    catch (Exception x)
                                    {
                                        if (x.Message == "Store could not be found.")
                                        {
                                            await Navigation.PushAsync(new CaptureAsset(DBMethods.GetAssetProjectByPk(asset_project.id)), false);
                                        }
                                        else
                                        {
                                            UserDialogs.Instance.Alert(x.Message, "Alert");
                                        }
                                    }
                                }
                            }   
                        }   
                    }
                    catch (Exception x)
                    {
                        // Catches failures outside the inner try blocks, such as from the loading
                        // dialog or the location call. The command runs an async lambda that no
                        // caller awaits, so an exception escaping here would reach no one.
                        UserDialogs.Instance.Alert(x.Message, "Alert");
                    }                                                       
                })
            		
            };

			// CREATION OF UI ELEMENTS
			bufferLayout = new StackLayout { Style = Application.Current.Resources["bufferLayout"] as Style };
			// Each style is looked up by key in the application resources. "as Style" gives null
			// when a key is missing or holds another type, and the layout then falls back to
			// default looks.
			mainLayout = new StackLayout { Style = Application.Current.Resources["mainLayout"] as Style };
            headingLayout = new StackLayout { Style = Application.Current.Resources["headingLayout"] as Style };
            infoLayout = new StackLayout { Style = Application.Current.Resources["infoLayout"] as Style };
            detailLayout = new StackLayout { Style = Application.Current.Resources["detailLayout"] as Style };
            buttonLayout = new StackLayout { Style = Application.Current.Resources["buttonLayout"] as Style };
            name = new Label { Style = Application.Current.Resources["campaignListHeading"] as Style };
            // The fixed width request keeps the category label starting at the same offset
            // whatever the date text's length.
            date = new Label { Style = Application.Current.Resources["campaignListDetail"] as Style,
							HorizontalOptions = LayoutOptions.Start,
								WidthRequest = 80
						};
			category = new Label { Style = Application.Current.Resources["campaignListDetail"] as Style };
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
            type = new Label
            {
                
            };

            // GESTURE RECOGNIZERS
            bufferLayout.GestureRecognizers.Add(bufferLayoutTap);  
			// Only the View and Capture labels carry navigation taps; the recognizer on
			// bufferLayout is the empty one.
			view.GestureRecognizers.Add(viewTap);
            capture.GestureRecognizers.Add(captureTap);

            // ADDING CHILDREN
            detailLayout.Children.Add(date);
            detailLayout.Children.Add(category);
            headingLayout.Children.Add(name);
            infoLayout.Children.Add(headingLayout);
            infoLayout.Children.Add(detailLayout);
            // Capture is added before View, so it comes first in buttonLayout.
            buttonLayout.Children.Add(capture);
            buttonLayout.Children.Add(view);
            
            mainLayout.Children.Add(infoLayout);
            mainLayout.Children.Add(buttonLayout);
            // Resulting tree: bufferLayout holds mainLayout, which holds infoLayout (headingLayout
            // with name, detailLayout with date and category) and buttonLayout (capture, view).
            bufferLayout.Children.Add(mainLayout);

            // DATABINDING
            name.SetBinding(Label.TextProperty, "name");
            // The format string renders startdate as a two-digit day, abbreviated month name and
            // four-digit year. Category is not bound here; it is set in OnBindingContextChanged.
            date.SetBinding(Label.TextProperty, "startdate", BindingMode.Default, null, "{0:dd MMM yyyy}");
            // The outer buffer layout is the cell's root view.
            View = bufferLayout;
        }
        #endregion

        #region CUSTOM

        //declare any custom properties here
        public INavigation Navigation;
        public StackLayout bufferLayout;
        public StackLayout mainLayout;
        public StackLayout buttonLayout;
        public StackLayout infoLayout;
        public StackLayout detailLayout;
        public StackLayout headingLayout;
        public Label name;
        public Label date;
        public Label category;
        public Label view;
        public Label capture;
        public Label type;
        /// <summary>
        /// These backing fields are written by the tap handlers (straight from BindingContext) and,
        /// through the properties, by OnBindingContextChanged.
        /// </summary>
        private CampaignProject campaign_project;
        private NPDProject npd_project;
        private AssetProject asset_project;
        public Categories _projectCategory;
            
		// grabbing the data from the list and storing it locally
		public CampaignProject CampaignProject {
			// The getter creates an empty project on first read, so the property never returns
			// null. The tap handlers read the field directly, though, and can still see null.
			get
			{
                if (campaign_project == null)
                {
                    campaign_project = new CampaignProject();
                }
                return campaign_project;
            }
			set
			{
                campaign_project = value;
			}
		}

        public NPDProject NPDProject
        {
            get
            {
                if (npd_project == null)
                {
                    npd_project = new NPDProject();
                }
                return npd_project;
            }
            set
            {
                npd_project = value;
            }
        }

        public AssetProject AssetProject
        {
            get
            {
                if (asset_project == null)
                {
                    asset_project = new AssetProject();
                }
                return asset_project;
            }
            set
            {
                asset_project = value;
            }
        }
        #endregion
        #region BINDING
        // CALLED WHEN BINDINGCONTEXT CHANGED
        protected override void OnBindingContextChanged()
		{
            try
            {
                // Returning here also skips the base.OnBindingContextChanged call below.
                if (BindingContext == null)
                    return;

                // The GetType comparison is exact, so a subclass of a project type matches no
                // branch. In that case category.Text keeps whatever it held before.
                if (BindingContext.GetType() == typeof(CampaignProject))
                {
                    CampaignProject = BindingContext as CampaignProject;
                    // If the lookup returns null, reading .name throws and the catch below shows "
                    // - ".
                    _projectCategory = DBMethods.GetProjectCategoryById(CampaignProject.categoryid);
                    category.Text = _projectCategory.name;
                   
                }
                else if (BindingContext.GetType() == typeof(NPDProject))
                {
                    NPDProject = BindingContext as NPDProject;
                    _projectCategory = DBMethods.GetProjectCategoryById(NPDProject.categoryid);
                    category.Text = _projectCategory.name;
                }
                else if (BindingContext.GetType() == typeof(AssetProject))
                {
                    AssetProject = BindingContext as AssetProject;
                    _projectCategory = DBMethods.GetProjectCategoryById(AssetProject.categoryid);
                    category.Text = _projectCategory.name;
                }
            }
            catch (Exception)
            {
                // Any failure during the type check or category lookup leaves the row showing " -
                // " as its category.
                category.Text = " - ";
            }         

			//And call the base method
			base.OnBindingContextChanged ();
		}
		#endregion
	}
}
