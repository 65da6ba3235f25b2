using TorreNex.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorreNex.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class Login : ContentPage
	{
		// The view model reads the page and its entries through these.
		public static Login _login;
		public static Entry _usernameEntry;
		public static Entry _passwordEntry;

		public Login()
		{
			InitializeComponent();
			_login = this;
			_usernameEntry = usernameEntry;
			_passwordEntry = passwordEntry;

			var vm = new ViewModels.Login();
			this.BindingContext = vm;
			vm.Navigation = this.Navigation;

			// The app sends "TRYLOGIN" at start; the view model's finalizer unsubscribes it.
			MessagingCenter.Subscribe<Users>(vm, "TRYLOGIN", vm.TryLogin);
		}
	}
}
