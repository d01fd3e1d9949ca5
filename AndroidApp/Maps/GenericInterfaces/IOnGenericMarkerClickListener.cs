/*
 * Callback interface that receives the IGenericMarker the user clicked.
 */
namespace AndroidApp.Maps.GenericInterfaces
{
    public interface IOnGenericMarkerClickListener
    {
        void OnMarkerClick(IGenericMarker marker);
    }
}
