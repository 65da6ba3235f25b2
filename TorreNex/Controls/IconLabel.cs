/*
 * Label whose constructor sets FontAwesome, using the bare family name on iOS and the
 * file-qualified form elsewhere.
 */
using Xamarin.Forms;

namespace TorreNex.Controls
{
    public class IconLabel : Label
    {
        public IconLabel()
        {
            FontFamily = Device.RuntimePlatform == "iOS" ? "FontAwesome" : "FontAwesome.ttf#FontAwesome";
        }
    }
}
