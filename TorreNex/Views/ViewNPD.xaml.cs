using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using TorreNex.Models;
using TorreNex.Services;

namespace TorreNex.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ViewNPD : ContentPage
    {
        /// <summary>
        /// The product's header and its SKU elements, one SKUTemplate row each.
        /// </summary>
        public ViewNPD(NPDProject project)
        {
            InitializeComponent();
            BindingContext = project;
            lvSKU.ItemsSource = DBMethods.GetSKUElements(project.id);
        }
    }
}
