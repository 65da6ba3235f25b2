/*
 * Mutable latitude and longitude pair in degrees, consumed by
 * DistanceCalculator.DistanceFromSource.
 */
namespace TorreNex.Helper
{
	public class LatLng
	{
		public double Latitude { get; set; }
		public double Longitude { get; set; }

		public LatLng(double lat, double lng)
		{
			Latitude = lat;
			Longitude = lng;
		}
	}
}
