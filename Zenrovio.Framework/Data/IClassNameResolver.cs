/*
 * Contract for turning an interface name string into a resolved name string through one Resolve
 * call.
 */
namespace Zenrovio.Framework.Data
{
    public interface IClassNameResolver
    {
        string Resolve(string interfaceName);
    }
}
