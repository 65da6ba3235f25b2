/*
 * Hosts registration with its view model as binding context, then waits for the "New User Login"
 * message, which swaps this page for Main by inserting Main beneath it and popping without
 * animation, leaving registration off the back stack.
 */
using System.Linq;
using TorreNex.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorreNex.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class NewRegistration : ContentPage
	{
		public NewRegistration()
		{
			InitializeComponent();
			var vm = new ViewModels.NewRegistration();
			this.BindingContext = vm;

			vm.Navigation = this.Navigation;
			MessagingCenter.Subscribe<ViewModels.NewRegistration>(this, "New User Login", async (sender) =>
			{
				Navigation.InsertPageBefore(new Main(null), this);
				await Navigation.PopAsync(false);
			});
		}

		/// <summary>
		/// A popped page stops taking the message, so it can't insert a page before itself.
		/// </summary>
		protected override void OnDisappearing()
		{
			base.OnDisappearing();
			// Disappearing also fires when another page is pushed on top, so the subscription is
			// dropped only once this page has left the stack.
			if (!Navigation.NavigationStack.Contains(this))
				MessagingCenter.Unsubscribe<ViewModels.NewRegistration>(this, "New User Login");
		}

		~NewRegistration()
		{
			MessagingCenter.Unsubscribe<ViewModels.NewRegistration>(this, "New User Login");
		}
	}
}
