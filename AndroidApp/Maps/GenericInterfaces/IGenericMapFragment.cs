/*
 * Exposes a support-library Fragment and passes its map to a ready callback.
 */
using Android.Support.V4.App;

namespace AndroidApp.Maps.GenericInterfaces
{
    public interface IGenericMapFragment
    {
        Fragment MapFragment { get; }
        void GetMap(IOnGenericMapReadyCallback onGenericMapReadyCallback);
    }
}
