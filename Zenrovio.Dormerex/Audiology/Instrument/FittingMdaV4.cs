/*
 * Derives from FittingMdaV2, adding just one private integer field set to 1.
 */
using System.Reflection;
namespace Zenrovio.Dormerex.Audiology.Instrument
{
    [ObfuscationAttribute(Exclude = true, ApplyToMembers = false)]
    class FittingMdaV4 : FittingMdaV2
    {
        int i = 1;
    }
}
