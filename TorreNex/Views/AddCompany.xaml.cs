/*
 * Page code-behind that creates its view model, binds it as the page's data, and gives it this
 * page's navigation.
 */
using TorreNex.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace TorreNex.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class AddCompany : ContentPage	
	{
		public AddCompany ()
		{
			InitializeComponent();
			// Fully qualified because this page class is also named AddCompany.
			var viewModel = new ViewModels.AddCompany();
			BindingContext = viewModel;
	        viewModel.Navigation = Navigation;

		}
	}
}
