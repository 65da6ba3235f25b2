/*
 * Code-behind page that creates a TorreNex.ViewModels.ResetPassword, makes it the binding source
 * for the XAML, and gives it this page's Navigation.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using TorreNex.Models;
using TorreNex.Services;
using Acr.UserDialogs;

using TorreNex.ViewModels;
using Newtonsoft.Json;
using System.Net.Http;


namespace TorreNex.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ResetPassword : ContentPage
    {
        public ResetPassword()
        {
            InitializeComponent();

            TorreNex.ViewModels.ResetPassword VM = new TorreNex.ViewModels.ResetPassword();
            BindingContext = VM;
            // Set after construction, so the view model has no Navigation during its own
            // constructor.
            VM.Navigation = Navigation;

        }
    }
}
