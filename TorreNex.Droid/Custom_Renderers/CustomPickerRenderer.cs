/*
 * Restyles the native Android picker once its Forms picker is attached. It swaps the default
 * background for a borderless drawable, makes the hint text white and sets the text to 20 dip.
 */
using Android.Content;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using TorreNex.Helper;
using Android.Graphics.Drawables;
using Android.Graphics;

namespace FormsApp.Droid.Custom_Renderers
{
    class CustomPickerRenderer : PickerRenderer
    {
        protected override void OnElementChanged(ElementChangedEventArgs<Picker> e)
        {
            base.OnElementChanged(e);

            // Control is the native view and may not exist yet, so styling runs only once it is
            // present.
            if (Control != null)
            {
                // Remove border
                var gdNoBorderStyle = new GradientDrawable();
                // A zero-width transparent stroke draws no outline around the picker.
                gdNoBorderStyle.SetStroke(0, Android.Graphics.Color.Transparent);
                Control.SetBackground(gdNoBorderStyle);

                Control.SetHintTextColor(Android.Graphics.Color.White);

                Control.SetTextSize(Android.Util.ComplexUnitType.Dip, 20);
            }
        }
    }
}
