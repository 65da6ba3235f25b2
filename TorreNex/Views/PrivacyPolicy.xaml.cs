/*
 * Shows a policy passed in as an HTML string on a page of its own, using a web view inside a
 * scroll view inside a white, full-size stack layout.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace TorreNex.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PrivacyPolicy : ContentPage
    {
        public StackLayout _mainstack;
        public ScrollView _mainScroller;
        public PrivacyPolicy(string policy)
        {
            InitializeComponent();
            _mainstack = new StackLayout
            {
                Margin = new Thickness(0, 5),
                BackgroundColor = Color.White,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            _mainScroller = new ScrollView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
            };

            var webView = new WebView()
            {
                Source = new HtmlWebViewSource
                {
                    Html = policy
                }
            };
            _mainScroller.Content = webView;
            _mainstack.Children.Add(_mainScroller);

            // Setting Content here replaces whatever content InitializeComponent built from the
            // XAML, so this code-built layout is all the page shows.
            Content = _mainstack;
        }
    }
}
