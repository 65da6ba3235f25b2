/*
 * Keeps one shared geolocator and the last position it returned; callers await
 * RefreshCurrentLocation, then read Lat and Lng, which report -1 until a fix is stored.
 */
using Plugin.Geolocator.Abstractions;
using Acr.UserDialogs;
using Plugin.Geolocator;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using TorreNex.Helper;

namespace TorreNex.Services
{
    public class GPSLocation
    {
        static GPSLocation _instance;

        IGeolocator _locator;
        /// <summary>
        /// Static, so the last fix outlives each refresh call and is what Lat and Lng report.
        /// </summary>
        static Position _position;

        GPSLocation()
        {
            _locator = CrossGeolocator.Current;
            _locator.DesiredAccuracy = 100;
        }
     
        /// <summary>
        /// Created on first access; the constructor is private, so this is the only way to get an
        /// instance.
        /// </summary>
        public static GPSLocation Instance => _instance ?? (_instance = new GPSLocation());

        #region Public Implimentation

        public double Lat => _position != null ? _position.Latitude : -1;

        public double Lng => _position != null ? _position.Longitude : -1;

        public bool IsLocationAvailable() => CrossGeolocator.Current.IsGeolocationAvailable;

        public async Task<bool> RefreshCurrentLocation()
        {
            Position position = null;
            try
            {
                if(!_locator.IsGeolocationAvailable || !_locator.IsGeolocationEnabled)
                {
                    await DependencyService.Get<IHelper>().CheckForGPS();
                    await DependencyService.Get<IHelper>().RequestPermissions();
                    // Returns true without a new fix, so Lat and Lng keep earlier values.
                    return true;
                }

                // Waits up to 120 seconds; a null result leaves the stored position unchanged.
                position = await _locator.GetPositionAsync(TimeSpan.FromSeconds(120), null, true);

                if (position != null)
                    _position = position;
                return true;
            }
            catch (Exception ex)
            {
                // Any exception shows this alert and returns false.
                await UserDialogs.Instance.AlertAsync("Location could not be aquired.", "Alert", "OK");
                return false;
            }
        }

        #endregion
    }
}
