/*
 * Computes great-circle distance with the haversine formula on a sphere of radius 3960 for miles
 * or 6371 for kilometers. The ToRadian extension converts each degree difference and each latitude
 * to radians.
 */
using System;

namespace TorreNex.Helper
{
    public static class DistanceCalculator
    {
        public enum DistanceUnit { Miles, Kilometers };

        public static double ToRadian(this double value)
        {
            return (System.Math.PI / 180) * value;
        }

        public static double DistanceFromSource(LatLng coord1, LatLng coord2, DistanceUnit unit)
        {
            double R = (unit == DistanceUnit.Miles) ? 3960 : 6371;
            double dLat = (coord2.Latitude - coord1.Latitude).ToRadian();
            double dLon = (coord2.Longitude - coord1.Longitude).ToRadian();
            double a = System.Math.Sin(dLat / 2) * System.Math.Sin(dLat / 2) + System.Math.Cos(
                           coord1.Latitude.ToRadian()) * System.Math.Cos(coord2.Latitude.ToRadian()) *
                       System.Math.Sin(dLon / 2) * System.Math.Sin(dLon / 2);
            // Min caps sqrt(a) at 1, so rounding error cannot push Asin outside its domain and
            // return NaN.
            double c = 2 * System.Math.Asin(System.Math.Min(1, System.Math.Sqrt(a)));
            return R * c;
        }
    }
}
