/*
 * Describes a map that callers drive only through generic wrapper types. Callers add circles and
 * markers, move the camera, turn gestures and on-screen controls on or off, and register one
 * listener per event kind. None of the members name a concrete map library.
 */
using Android.Content;
using Android.Graphics;
using System.Collections.Generic;

namespace AndroidApp.Maps.GenericInterfaces
{
    /// <summary>
    /// These are the two values available for the MapType property.
    /// </summary>
    public enum GenericMapType
    {
        Hybrid,
        Normal
    }

    public interface IGenericMap
    {
        void AddCircle(IGenericLatLng coordinate, int radius, Color fillColor, Color strokeColor, int strokeWidth);
        /// <summary>
        /// The descriptor is nullable and defaults to null, so callers may leave it out.
        /// </summary>
        IGenericMarker AddMarker(IGenericLatLng coordinate, int? descriptor = null);
        void Clear();
        void AnimateCamera (IGenericLatLng coordinate, float zoom);
        /// <summary>
        /// This overload takes a collection of markers, not a single coordinate and zoom level.
        /// </summary>
        void AnimateCamera(ICollection<IGenericMarker> _markerList);
        void SetAllGesturesEnabled(bool isEnabled);

        void SetInfoWindowAdapter(IGenericInfoWindowAdapter genericInfoWindowAdapter);
        void SetOnMapLongClickListener(IOnGenericMapLongClickListener onGenericMapLongClickListener);
        void SetOnMarkerDragListener(IOnGenericMarkerDragListener onGenericMarkerDragListener);
        void SetOnCameraChangeListener(IOnGenericCameraChangeListener onGenericCameraChangeListener);
        /// <summary>
        /// Unlike the other listener setters, this one also needs an Android Context.
        /// </summary>
        void SetOnMyLocationChangeListener(IOnGenericMyLocationChangeListener onGenericMyLocationChangeListener, Context context);
        void SetOnInfoWindowClickListener(IOnGenericInfoWindowClickListener onGenericInfoWindowClickListener);
        void SetOnMarkerClickListener(IOnGenericMarkerClickListener onGenericMarkerClickListener);
        void Dispose();

        GenericMapType MapType { get; set; }


        bool MyLocationEnabled { get; set; }
        bool MyLocationButtonEnabled { get; set; }
        bool MapToolbarEnabled { get; set; }
        bool ZoomGesturesEnabled { get; set; }
        bool ScrollGesturesEnabled { get; set; }
        /// <summary>
        /// The camera target has both get and set, so it can be read back as well as assigned.
        /// </summary>
        IGenericLatLng CameraPositionTarget { get; set; }
    }
}
