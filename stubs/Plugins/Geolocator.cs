// Stand-in for Xam.Plugin.Geolocator: the fix is set on the screen (SetPosition) or by TORRENEX_POSITION.
using System;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using Plugin.Geolocator.Abstractions;

namespace Plugin.Geolocator.Abstractions
{
    public class Position
    {
        public Position(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }

    public interface IGeolocator
    {
        double DesiredAccuracy { get; set; }
        bool IsGeolocationAvailable { get; }
        bool IsGeolocationEnabled { get; }
        Task<Position> GetPositionAsync(TimeSpan? timeout = null, CancellationToken? token = null, bool includeHeading = false);
    }
}

namespace Plugin.Geolocator
{
    public static class CrossGeolocator
    {
        static Position position = Parse(Environment.GetEnvironmentVariable("TORRENEX_POSITION"));

        public static IGeolocator Current { get; } = new GeolocatorImplementation();

        /// <summary>
        /// Sets the device's fix.
        /// </summary>
        public static void SetPosition(double latitude, double longitude)
        {
            position = new Position(latitude, longitude);
        }

        static Position Parse(string text)
        {
            string[] parts = (text ?? "").Split(',');
            if (parts.Length != 2)
                return null;
            return new Position(double.Parse(parts[0], CultureInfo.InvariantCulture), double.Parse(parts[1], CultureInfo.InvariantCulture));
        }

        class GeolocatorImplementation : IGeolocator
        {
            public double DesiredAccuracy { get; set; } = 100;

            /// <summary>
            /// This is fixed true here, like IsGeolocationEnabled, while the real plugin reports
            /// whether the device has location and whether it is switched on.
            /// </summary>
            public bool IsGeolocationAvailable => true;

            public bool IsGeolocationEnabled => true;

            /// <summary>
            /// The timeout and token are ignored and the answer is immediate, while the real plugin
            /// waits for a fix and honours both.
            /// </summary>
            public Task<Position> GetPositionAsync(TimeSpan? timeout = null, CancellationToken? token = null, bool includeHeading = false)
            {
                Position fix = position;
                return Task.FromResult(fix == null ? null : new Position(fix.Latitude, fix.Longitude));
            }
        }
    }
}
