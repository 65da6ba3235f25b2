// Stand-in for the Android framework members the app calls: Context, Activity, Intent, Bundle, LocationManager, Settings, views and units.
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Locations;

namespace Android.OS
{
    public class Bundle
    {
    }
}

namespace Android.Content
{
    public abstract class Context
    {
        public const string LocationService = "location";

        readonly LocationManager locationManager = new LocationManager();

        /// <summary>
        /// The service of that name, null when the device has none.
        /// </summary>
        public virtual object GetSystemService(string name)
        {
            // Only "location" gives a service here, one LocationManager kept per context; Android
            // also serves other names, such as connectivity, which give null here.
            return name == LocationService ? locationManager : null;
        }
    }

    public class Intent
    {
        public Intent(string action)
        {
            Action = action;
        }

        public string Action { get; }
    }
}

namespace Android.App
{
    public class Activity : Android.Content.Context
    {
        protected internal virtual void OnCreate(Android.OS.Bundle savedInstanceState)
        {
        }

        protected internal virtual void OnStart()
        {
        }

        /// <summary>
        /// This device has no other activities (its location is always on), so nothing opens.
        /// </summary>
        public virtual void StartActivityForResult(Android.Content.Intent intent, int requestCode)
        {
        }
    }
}

namespace Android.Locations
{
    public class LocationManager
    {
        public const string GpsProvider = "gps";
        public const string NetworkProvider = "network";

        /// <summary>
        /// The device's GPS and network location are switched on.
        /// </summary>
        public bool IsProviderEnabled(string provider)
        {
            return provider == GpsProvider || provider == NetworkProvider;
        }
    }
}

namespace Android.Provider
{
    public static class Settings
    {
        public const string ActionLocationSourceSettings = "android.settings.LOCATION_SOURCE_SETTINGS";
    }
}

namespace Android.Util
{
    public enum ComplexUnitType
    {
        Px = 0,
        Dip = 1,
        Sp = 2,
        Pt = 3,
        In = 4,
        Mm = 5
    }
}

namespace Android.Views
{
    public class View
    {
        public View(Android.Content.Context context)
        {
        }

        public Drawable Background { get; private set; }

        public void SetBackground(Drawable background)
        {
            Background = background;
        }
    }
}

namespace Android.Widget
{
    public class TextView : Android.Views.View
    {
        public TextView(Android.Content.Context context) : base(context)
        {
        }

        public Color HintTextColor { get; private set; }

        public float TextSize { get; private set; }

        public Android.Util.ComplexUnitType TextSizeUnit { get; private set; }

        public void SetHintTextColor(Color color)
        {
            HintTextColor = color;
        }

        public void SetTextSize(Android.Util.ComplexUnitType unit, float size)
        {
            // Keeps the size in the unit given, where Android converts it and reports TextSize in
            // pixels: SetTextSize(Dip, 16) on a density-3 screen reads back 48 there but 16 here.
            TextSizeUnit = unit;
            TextSize = size;
        }
    }

    public class EditText : TextView
    {
        public EditText(Android.Content.Context context) : base(context)
        {
        }
    }
}
