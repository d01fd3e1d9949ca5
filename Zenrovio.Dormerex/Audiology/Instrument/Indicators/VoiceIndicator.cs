using System.Runtime.CompilerServices;
using Zenrovio.Dormerex.Audiology.Instrument.InstrumentCommands;

namespace Zenrovio.Dormerex.Audiology.Instrument.Indicators
{
    /// <summary>
    /// Possible indicator choices when using a voice-based indicator playback system (as opposed
    /// to a tone-based one)
    /// </summary>
    /// <remarks>
    /// Uses same values as flash code bank progmem template file.  Do not change without coordinating these efforts with the firmware
    /// team.
    /// </remarks>
    public enum VoiceIndicator
    {
        /// <summary>
        /// Provides play by value
        /// </summary>
        Cue = 1,

        /// <summary>
        /// Precipitates an indication of a mem change in voice notification mode.  Note, this is different
        /// than in tone mode where a tone is only played if the device memory actually changes.
        /// </summary>
        MemoryChange = 2,

        /// <summary>
        /// Values match the firmware flash code bank and must not be renumbered; 0 is unused and
        /// Cue starts at 1.
        /// </summary>
        Telephone = 3,

        Standby = 4,

        /// <summary>
        /// Announced on shutdown, unlike Standby above.
        /// </summary>
        Shutdown = 5,

        SelfCheckPass = 6,

        SelfCheckFail = 7,

        /// <summary>
        /// One value covers all volume changes; tone mode has separate min, max and step
        /// indicators.
        /// </summary>
        VolumeControl = 8,
        
        LowBattery = 9,

        /// <summary>
        /// The highest value; new values need firmware coordination.
        /// </summary>
        Reminder = 10
    }
}
