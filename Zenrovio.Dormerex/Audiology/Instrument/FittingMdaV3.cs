/*
 * Declares a class deriving from FittingMdaV1 that adds one int field, initialized to 1.
 */
using Zenrovio.Dormerex.Engineering.Firmware;
using System.Reflection;
namespace Zenrovio.Dormerex.Audiology.Instrument
{
    [ObfuscationAttribute(Exclude = true, ApplyToMembers = false)]
    class FittingMdaV3 : FittingMdaV1
    {
        int i = 1;
    }
}
