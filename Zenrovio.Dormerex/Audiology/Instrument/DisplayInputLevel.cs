/*
 * Three display input levels: Soft = 0, Average = 1, Loud = 2.
 */
using System.Reflection;

namespace Zenrovio.Dormerex.Audiology.Instrument
{
    [Obfuscation(Exclude = true)]
    public enum DisplayInputLevel
    {
        Soft,

        Average,

        Loud
    }
}
