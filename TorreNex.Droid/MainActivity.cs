/*
 * Android entry activity: it starts Xamarin.Forms, registers the platform classes that shared code
 * fetches through DependencyService, and then loads the shared App.
 */
using Android.OS;
using FormsApp.Droid.Custom_Renderers;
using TorreNex.Droid.Interface;
using TorreNex.Helper;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(Picker), typeof(CustomPickerRenderer))]

namespace TorreNex.Droid
{
    public class MainActivity : FormsAppCompatActivity
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            Forms.Init(this, bundle);
            // These are registered before LoadApplication so that shared code, such as GetClient
            // calling DependencyService.Get<IHelper>, finds the Android classes.
            DependencyService.Register<IHelper, HelperInterface>();
            DependencyService.Register<IDeleteImage, DeleteImageInterface>();
            LoadApplication(new App());
        }
    }
}
