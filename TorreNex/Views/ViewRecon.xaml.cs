/*
 * Builds the recon page once, in the constructor: the page binds to the project for its header,
 * and each element row from the database query gets its own binding context, so the element list
 * is read only when the page is made.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using TorreNex.Models;
using TorreNex.Services;
using TorreNex.ViewCellTemplates;

namespace TorreNex.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ViewRecon : ContentPage
    {
        /// <summary>
        /// The recon's header and one ReconTemplate per element of the recon.
        /// </summary>
        public ViewRecon(ElementReconProject project)
        {
            InitializeComponent();
            BindingContext = project;

            foreach (var element in DBMethods.GetCampaignElementRecon(project.id))
            {
                ReconTemplate nextReconInfo = new ReconTemplate();
                nextReconInfo.BindingContext = element;
                // The label is bound to the element's name, taken from the row's own
                // BindingContext and not from the page's project.
                nextReconInfo._elementName.SetBinding(Label.TextProperty, "name");
                reconInfoContainer.Children.Add(nextReconInfo);
            }
        }
    }
}
