using System;
using System.Linq;
# region LEGACY - related to older style of two channel adjustments. See PW-7555 for an example

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia
{
    /// <summary>
    /// MultiAdjustmentMapping is used to allow two channel HIAAdjustmentController to synchronize channels in 
    /// HearPur as a INTERIM solution pending a converstion to HiaMultiChannelSyncronizeAdjustment. 
    /// The eventual solution should be abstracted to a valid mapping of more than two channels with respect to 
    /// the relevant indexes in the Memory definitions. It was crafted a synchronization of
    /// the hearing aid's user function adjustment in a four memory instrument with the one-touch button adjustment
    /// in a seven memory instrument. This could be amended into a more complete set of functions, including more general 
    /// mapping of the multiple channels with respect to the HW complexity.
    /// The IncludedChannelIndexes are relative to the firmware memory indexing starting from zero, unless additional channels
    /// are introduced that are to be synchronized with the accelerometer or autophone indexes. These additional channels 
    /// probable exist here in HearPur and should be named according to their client the same way the 2062 Memory indexes are named.
    ///     Index 0 => 2062 Channel One
    ///     Index 1 => 2062 Channel Two
    ///     Index 2 => 2062 Channel Three
    ///     Index 3 => 2062 Channel Four
    ///     Index 4 => 2062 Channel Five
    ///     Index 5 => 2062 Channel Six
    ///     Index 6 => 2062 Channel Seven 
    /// </summary>
    public struct MultiAdjustmentMapping
    {
        /// <summary>
        /// This is a struct, so copies share the same IncludedChannelIndexes array. A default
        /// instance has a null array.
        /// </summary>
        public string Text;
        /// <summary>
        /// Entries are zero-based firmware channel indexes, mapped to channels as listed above. For
        /// example, {0, 3} pairs Channel One with Channel Four.
        /// </summary>
        public Int32[] IncludedChannelIndexes;
    }
}
#endregion LEGACY
