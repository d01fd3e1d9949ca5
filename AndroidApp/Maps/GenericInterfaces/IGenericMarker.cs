using System;

namespace AndroidApp.Maps.GenericInterfaces
{
	/// <summary>
	/// A marker on the map, whatever map implementation is behind it.
	/// </summary>
	public interface IGenericMarker : IDisposable
	{
		string Id { get; }

		IGenericLatLng Position { get; set; }

		bool Draggable { get; set; }

		string Title { get; set; }

		string Snippet { get; set; }

		bool IsInfoWindowShown { get; }

		void ShowInfoWindow();

		void HideInfoWindow();
	}
}
