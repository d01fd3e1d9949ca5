/*
 * Gives Opal 12 its own taper lookup type with all Topaz12NX behavior.
 */
namespace Zenrovio.Dormerex.Audiology.Instrument.Opal
{
    using Topaz;

    public class Opal12TaperLookup : Topaz12NXTaperLookup
    {
    }
}
