/*
 * Wraps a map shown in an Android View, exposing the view and its parent along with camera, marker
 * and click operations.
 */
using Android.Views;

namespace AndroidApp.Maps.GenericInterfaces
{
    public interface IGenericMapView
    {
        void SetCameraPosition(IGenericLatLng location);
        /// <summary>
        /// Unlike IGenericMap.AddMarker, this takes no descriptor argument.
        /// </summary>
        IGenericMarker AddMarker(IGenericLatLng latLng);

        IViewParent Parent { get; }
        View View { get; }
        void SetOnMapClickListener(IOnGenericMapClickListener listener);
        void GetMap (IOnGenericMapReadyCallback onGenericMapReadyCallback);
    }
}
