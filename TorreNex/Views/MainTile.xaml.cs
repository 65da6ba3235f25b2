using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorreNex.Views
{
    /// <summary>
    /// One tile of the main page. Each instance has its own name scope, so the main page finds
    /// "mainGrid", "lblNotificationCount" and "lblNotificationCircle" per tile.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainTile : ContentView
    {
        public MainTile()
        {
            InitializeComponent();
        }

        public string Text
        {
            get { return lblTitle.Text; }
            set { lblTitle.Text = value; }
        }
    }
}
