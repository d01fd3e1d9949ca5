using Zenrovio.Dormerex.Audiology.InternalProviders;

namespace Zenrovio.Dormerex.Audiology.Instrument.ProviderInterfaces
{
    /// <summary>
    /// A provider written for instruments of type I; a provider factory prefers it to providers
    /// written for a more general instrument type.
    /// </summary>
    public interface IAudiologyInstrumentProvider<out I> : IAudiologyProvider
    {
    }
}
