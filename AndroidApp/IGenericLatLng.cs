namespace AndroidApp
{
	/// <summary>
	/// A map coordinate, whatever map implementation is behind it.
	/// </summary>
	public interface IGenericLatLng
	{
		double Latitude { get; set; }

		double Longitude { get; set; }
	}
}
