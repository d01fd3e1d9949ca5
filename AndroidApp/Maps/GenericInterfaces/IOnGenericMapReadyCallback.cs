/*
 * Callback through which the GetMap methods of fragments and views hand over an IGenericMap.
 */
namespace AndroidApp.Maps.GenericInterfaces
{
    public interface IOnGenericMapReadyCallback
    {
        void OnMapReady(IGenericMap genericMap);
    }
}
