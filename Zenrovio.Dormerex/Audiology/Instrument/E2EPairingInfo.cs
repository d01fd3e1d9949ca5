/*
 * Ear-to-ear pairing states for a binaural pair or a single instrument; values count up from
 * NeitherPaired, which is zero.
 */
namespace Zenrovio.Dormerex.Audiology.Instrument
{
    public enum E2EPairingInfo
    {
        NeitherPaired=0,
        LeftPairedRightNotPaired,
        LeftNotPairedRightPaired,
        LeftAndRightPairedTogether,
        LeftAndRightPairedNotTogether,
        MonaurallyPaired,
        MonaurallyNotPaired
    }
}
