/*
 * Backs the campaign page header. It holds the campaign project and its category, looked up in the
 * local database. Two commands read the stores or retailers of the project's campaign universe and
 * show them in a ViewStoresAndRegions popup.
 */
using System.Collections.Generic;
using System.ComponentModel;
using TorreNex.Models;
using TorreNex.Services;
using TorreNex.Views.PopUpPage;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;

namespace TorreNex.ViewModels
{
    /// <summary>
    /// Header of the campaign page: the project, its category, and the stores and retailers of
    /// its universe, each list opened in a popup.
    /// </summary>
    public class ViewCampaign : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        private CampaignProject _project;
        private Categories _category;

        public ViewCampaign(CampaignProject project)
        {
            Project = project;
            // The category is looked up once, here, from project.categoryid; setting Project later
            // does not refresh it.
            Category = DBMethods.GetProjectCategoryById(project.categoryid);
        }

        public CampaignProject Project { get { return _project; } set { _project = value; this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Project")); } }
        public Categories Category { get { return _category; } set { _category = value; this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Category")); } }

        public Command TapStores
        {
            get
            {
                return new Command(async () =>
                {
                    // The list is read from the database on each tap, keyed by the project id, so
                    // it reflects the current universe.
                    List<Stores> stores = DBMethods.GetStores<CampaignUniverse>(Project.id);
                    // The popup takes retailers first, then stores; only the stores list is passed
                    // here, and the title names which list is shown.
                    await App.nav.PushPopupAsync(new ViewStoresAndRegions("Associated Stores", null, stores));
                });
            }
        }

        public Command TapRetailers
        {
            get
            {
                return new Command(async () =>
                {
                    List<Retailers> retailers = DBMethods.GetRetailers<CampaignUniverse>(Project.id);
                    // The mirror of TapStores: only the retailers list is passed, with null for
                    // stores.
                    await App.nav.PushPopupAsync(new ViewStoresAndRegions("Associated Retailers", retailers, null));
                });
            }
        }
    }
}
