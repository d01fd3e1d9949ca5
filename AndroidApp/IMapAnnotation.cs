using Android.Views;

namespace AndroidApp
{
	/// <summary>
	/// The info window of a map marker.
	/// </summary>
	public interface IMapAnnotation
	{
		View GetAnnotationView();
	}
}
