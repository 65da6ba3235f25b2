using System.Collections.Generic;
using System.ComponentModel;
using TorreNex.Models;
using Xamarin.Forms;

namespace TorreNex.ViewModels
{
    /// <summary>
    /// The captured assets of one asset project, each joined to its store, retailer and region,
    /// narrowed by the Filter page's "UpdateWrapper" message.
    /// </summary>
    public class ViewAsset : INotifyPropertyChanged
    {
        /// <summary>
        /// Static, so the asset cells can read it when they are built; the page sets it.
        /// </summary>
        public static INavigation Navigation;
        private AssetProject _project;
        private List<AssetWrapper> _wrapper;

        public event PropertyChangedEventHandler PropertyChanged;

        public ViewAsset(AssetProject project)
        {
            Project = project;
            // The Filter view model makes the same join of every capture, unfiltered.
            Wrapper = new Filter(project).Wrapper;
            MessagingCenter.Subscribe<Filter, List<AssetWrapper>>(this, "UpdateWrapper", (sender, wrapper) =>
            {
                Wrapper = wrapper;
            });
        }

        public AssetProject Project { get { return _project; } set { _project = value; this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Project")); } }
        public List<AssetWrapper> Wrapper { get { return _wrapper; } set { _wrapper = value; this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Wrapper")); } }

        public Command TapFilter
        {
            get
            {
                return new Command(async () =>
                {
                    await Navigation.PushAsync(new Views.Filter(Project), false);
                });
            }
        }
    }
}
