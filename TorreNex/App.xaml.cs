using TorreNex.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorreNex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class App : Application
    {
        // Navigation of the main NavigationPage, for cells that open pages themselves.
        public static INavigation nav;
        // How many times the user has put off a new campaign download (see SyncData.SyncCheck).
        public static int delayCount = 0;

        public App()
        {
            InitializeComponent();

            MainPage = new NavigationPage(new Views.Login());
            nav = MainPage.Navigation;
        }

        protected override void OnStart()
        {
            LocationTimer.Instance.StartTimer();
            SyncTimer.Instance.StartTimer();
            // A stored active user goes straight through sync to the main page.
            MessagingCenter.Send(DBMethods.GetUser(), "TRYLOGIN");
        }
    }
}
