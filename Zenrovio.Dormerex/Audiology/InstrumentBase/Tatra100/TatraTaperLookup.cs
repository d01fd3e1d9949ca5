/*
 * Supplies Taper objects for named adjustments, overriding a set of beep-tone, time-constant and
 * gesture names and passing every other name to HIATaperLookup. The fixed numeric tapers are built
 * from literal arrays. The gesture tapers map UserControlFunction members to small integer codes,
 * which are defined as constants at the top of the class. The two capacitive gestures instead take
 * the numeric value of every UserControlFunction member. Each call builds a new Taper, so nothing
 * is cached or shared between calls.
 */
using System;
using System.Linq;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.Instrument.Services;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100
{
    /// <summary>
    /// Derives from HIATaperLookup and changes only GetAdjustmentTaper; the constants below exist
    /// just to fill its gesture maps.
    /// </summary>
    public class TatraTaperLookup : HIATaperLookup
    {

        #region Constants

        /// <summary>
        /// Gesture short press
        /// </summary>

        private const int _MemoryChange_ShortPress = 0;
        private const int _VolumeSprinkler_ShortPress = 1;
        private const int _VolumeFixed_ShortPress = 2;
        /// <summary>
        /// _RockerSwitchMemoryChange_ShortPress (3) is a different code from
        /// _MemoryChange_ShortPress (0). GestureShortPressRocker uses 3 and GestureShortPress uses
        /// 0 for the same RockerSwitchMemoryChange function.
        /// </summary>
        private const int _RockerSwitchMemoryChange_ShortPress = 3;
        private const int _RockerSwitchVolumeChange_ShortPress = 4;
        private const int _TinnitusSprinkler_ShortPress = 5;
        private const int _TinnitusFixed_ShortPress = 6;
        /// <summary>
        /// _Disabled_ShortPress is 7, not 0, so a short-press code of zero means memory change
        /// rather than disabled. The extended-press and on/off sets below use 0 for disabled
        /// instead.
        /// </summary>
        private const int _Disabled_ShortPress = 7;

        /// <summary>
        /// Gesture extended press
        /// </summary>
        private const int _Disabled_ExtendedPress = 0;
        /// <summary>
        /// Extended-press codes run from 0 to 4 and are numbered separately from the short-press
        /// codes, so one integer means different things in the two sets. For example, 3 is
        /// _RockerSwitchMemoryChange_ShortPress but _TinnitusSprinkler_ExtendedPress.
        /// </summary>
        private const int _RockerSwitchMemoryIncrementBoth_ExtendedPress = 1;
        private const int _RockerSwitchMemoryChange_ExtendedPress = 2;
        private const int _TinnitusSprinkler_ExtendedPress = 3;
        private const int _TinnitusFixed_ExtendedPress = 4;

        /// <summary>
        /// Naming Convention Constants
        /// </summary>
        private const int _Disabled = 0;
        /// <summary>
        /// _Disabled and _Enabled are the only two codes used by the on/off gesture maps,
        /// GestureRotate and GestureLongPress.
        /// </summary>
        private const int _Enabled = 1;

        #endregion

        /// <summary>
        /// Matching uses the exact, case-sensitive string. A null or unmatched name falls through
        /// to default and reaches the base lookup. Every matching case allocates a new Taper, so
        /// the result one caller holds is never the instance another call returns.
        /// </summary>
        public override Taper GetAdjustmentTaper(string adjustmentName)
        {
            // We are over writing taper for some Gesture and ActiveFeature Gesture. Passing the control to base class if taper is used by any other Custom Driver.
            switch (adjustmentName)
            {
                // All sixteen beep and tone level names share one taper.
                case "LowBatteryBeepTonesLevelCustom":
                case "ShutdownToneLevelCustom":
                case "MemoryChangeBeepTonesLevelCustom":
                case "StandbyBeepTonesLevelCustom":
                case "TelephoneBeepTonesLevelCustom":
                case "VCMaxBeepTonesLevelCustom":
                case "VCMinBeepTonesLevelCustom":
                case "VCIncreaseBeepTonesLevelCustom":
                case "VCDecreaseBeepTonesLevelCustom":
                case "VolumeControlBeepTonesLevelCustom":
                case "SelfDiagFailBeepToneLevelCustom":
                case "SelfDiagPassBeepToneLevelCustom":
                case "ReminderBeepTonesLevelCustom":
                case "PowerOnBeepTonesLevelCustom":
                case "DTMFUnlockBeepToneLevelCustom":
                case "SpecialFeatureBeepToneLevelCustom":
                    // Eleven values falling in steps of 5 from 110 to 60, the same for every name
                    // listed above.
                    return new Taper(new[] { 110.0, 105, 100, 95, 90, 85, 80, 75, 70, 65, 60 });

                // Each time-constant taper below holds three values. The two MachineNoise tapers
                // differ only in their last entry: 0.2 for attack against 1.0 for release.
                case "MachineNoiseAttack":
                    return new Taper(new[] { 5.0, 3.0, .2 });

                case "MachineNoiseRelease":
                    return new Taper(new[] { 5.0, 3.0, 1.0 });

                // CompressionAttack drops from 5.0 to 0.02 and then to 0.015, so its last two
                // entries are close together while the first is far above them.
                case "CompressionAttack":
                    return new Taper(new[] { 5.0, 0.02, 0.015 });

                // CompressionRelease runs 5.0, 2.0, then 0.05. The first entry, 5.0, is shared by
                // every MachineNoise and Compression taper.
                case "CompressionRelease":
                    return new Taper(new[] { 5.0, 2.0, 0.05 });

                // The transition to compression halves at each step: 2.0, 1.0, 0.5.
                case "TransToCompressionTC":
                    return new Taper(new[] { 2.0, 1.0, 0.5 });

                // Each of the other three-value tapers falls from first to last, but this one
                // rises from 1.0 to 3.0 and then drops to 2.0.
                case "TransToExpansionTC":
                    return new Taper(new[] { 1.0, 3.0, 2.0 });

                // Each gesture map below assigns a code to the same 21 UserControlFunction
                // members, and Disabled always receives that gesture's disabled code. For the
                // rocker short press, only the two rocker functions get active codes:
                // RockerSwitchMemoryChange gives 3 and RockerSwitchVolumeChange gives 4. Every
                // other member gets 7.
                case "GestureShortPressRocker":
                    return new UserControlTaper()
                    {
                        [UserControlFunction.Disabled]                          = _Disabled_ShortPress,
                        [UserControlFunction.RockerSwitchMemoryChange]          = _RockerSwitchMemoryChange_ShortPress,
                        [UserControlFunction.RockerSwitchVolumeChange]          = _RockerSwitchVolumeChange_ShortPress,
                        [UserControlFunction.TapPhoneD3]                        = _Disabled_ShortPress,
                        [UserControlFunction.TapPhoneD4]                        = _Disabled_ShortPress,
                        [UserControlFunction.TapPhoneD5]                        = _Disabled_ShortPress,
                        [UserControlFunction.TapPhoneD6]                        = _Disabled_ShortPress,
                        [UserControlFunction.PushPhoneD4]                       = _Disabled_ShortPress,
                        [UserControlFunction.PushPhoneD5]                       = _Disabled_ShortPress,
                        [UserControlFunction.PushPhoneD6]                       = _Disabled_ShortPress,
                        [UserControlFunction.TapPhoneCP900]                     = _Disabled_ShortPress,
                        [UserControlFunction.MotionSensorLowSensitivity]        = _Disabled_ShortPress,
                        [UserControlFunction.MotionSensorMediumSensitivity]     = _Disabled_ShortPress,
                        [UserControlFunction.MotionSensorHighSensitivity]       = _Disabled_ShortPress,
                        [UserControlFunction.TinnitusSprinklerDecrement]        = _Disabled_ShortPress,
                        [UserControlFunction.TinnitusSprinklerIncrement]        = _Disabled_ShortPress,
                        [UserControlFunction.TinnitusFixedDecrement]            = _Disabled_ShortPress,
                        [UserControlFunction.TinnitusFixedIncrement]            = _Disabled_ShortPress,
                        [UserControlFunction.RockerSwitchMemoryDecrementBoth]   = _Disabled_ShortPress,
                        [UserControlFunction.RockerSwitchMemoryIncrementBoth]   = _Disabled_ShortPress,
                        [UserControlFunction.TapLeftPhoneD3]                    = _Disabled_ShortPress
                    };

                // For the rocker extended press, only RockerSwitchMemoryChange is active, with
                // code 2. Every other member, including RockerSwitchMemoryIncrementBoth, gets 0.
                case "GestureExtendedPressRocker":
                    return new UserControlTaper()
                    {
                        [UserControlFunction.Disabled]                          = _Disabled_ExtendedPress,
                        [UserControlFunction.RockerSwitchMemoryChange]          = _RockerSwitchMemoryChange_ExtendedPress,
                        [UserControlFunction.RockerSwitchVolumeChange]          = _Disabled_ExtendedPress,
                        [UserControlFunction.TapPhoneD3]                        = _Disabled_ExtendedPress,
                        [UserControlFunction.TapPhoneD4]                        = _Disabled_ExtendedPress,
                        [UserControlFunction.TapPhoneD5]                        = _Disabled_ExtendedPress,
                        [UserControlFunction.TapPhoneD6]                        = _Disabled_ExtendedPress,
                        [UserControlFunction.PushPhoneD4]                       = _Disabled_ExtendedPress,
                        [UserControlFunction.PushPhoneD5]                       = _Disabled_ExtendedPress,
                        [UserControlFunction.PushPhoneD6]                       = _Disabled_ExtendedPress,
                        [UserControlFunction.TapPhoneCP900]                     = _Disabled_ExtendedPress,
                        [UserControlFunction.MotionSensorLowSensitivity]        = _Disabled_ExtendedPress,
                        [UserControlFunction.MotionSensorMediumSensitivity]     = _Disabled_ExtendedPress,
                        [UserControlFunction.MotionSensorHighSensitivity]       = _Disabled_ExtendedPress,
                        [UserControlFunction.TinnitusSprinklerDecrement]        = _Disabled_ExtendedPress,
                        [UserControlFunction.TinnitusSprinklerIncrement]        = _Disabled_ExtendedPress,
                        [UserControlFunction.TinnitusFixedDecrement]            = _Disabled_ExtendedPress,
                        [UserControlFunction.TinnitusFixedIncrement]            = _Disabled_ExtendedPress,
                        [UserControlFunction.RockerSwitchMemoryDecrementBoth]   = _Disabled_ExtendedPress,
                        [UserControlFunction.RockerSwitchMemoryIncrementBoth]   = _Disabled_ExtendedPress,
                        [UserControlFunction.TapLeftPhoneD3]                    = _Disabled_ExtendedPress
                    };

                // Rotation is on/off: only RockerSwitchVolumeChange maps to 1, and all other
                // members map to 0.
                case "GestureRotate":
                    return new UserControlTaper()
                    {
                        [UserControlFunction.Disabled]                        = _Disabled,
                        [UserControlFunction.RockerSwitchMemoryChange]        = _Disabled,
                        [UserControlFunction.RockerSwitchVolumeChange]        = _Enabled,
                        [UserControlFunction.TapPhoneD3]                      = _Disabled,
                        [UserControlFunction.TapPhoneD4]                      = _Disabled,
                        [UserControlFunction.TapPhoneD5]                      = _Disabled,
                        [UserControlFunction.TapPhoneD6]                      = _Disabled,
                        [UserControlFunction.PushPhoneD4]                     = _Disabled,
                        [UserControlFunction.PushPhoneD5]                     = _Disabled,
                        [UserControlFunction.PushPhoneD6]                     = _Disabled,
                        [UserControlFunction.TapPhoneCP900]                   = _Disabled,
                        [UserControlFunction.MotionSensorLowSensitivity]      = _Disabled,
                        [UserControlFunction.MotionSensorMediumSensitivity]   = _Disabled,
                        [UserControlFunction.MotionSensorHighSensitivity]     = _Disabled,
                        [UserControlFunction.TinnitusSprinklerDecrement]      = _Disabled,
                        [UserControlFunction.TinnitusSprinklerIncrement]      = _Disabled,
                        [UserControlFunction.TinnitusFixedDecrement]          = _Disabled,
                        [UserControlFunction.TinnitusFixedIncrement]          = _Disabled,
                        [UserControlFunction.RockerSwitchMemoryDecrementBoth] = _Disabled,
                        [UserControlFunction.RockerSwitchMemoryIncrementBoth] = _Disabled,
                        [UserControlFunction.TapLeftPhoneD3]                  = _Disabled
                    };

                // Codes here come in pairs. For example, TapPhoneD5 and TapPhoneD6 both give
                // _VolumeFixed_ShortPress (2), and MotionSensorMediumSensitivity and
                // MotionSensorHighSensitivity both give _TinnitusFixed_ShortPress (6).
                // RockerSwitchMemoryChange gives 0, TapPhoneD3 and TapPhoneD4 give 1, and
                // TapPhoneCP900 and MotionSensorLowSensitivity give 5. The rest,
                // RockerSwitchVolumeChange included, give 7.
                case "GestureShortPress":
                    return new UserControlTaper
                    {
                        [UserControlFunction.Disabled]                        = _Disabled_ShortPress,
                        [UserControlFunction.RockerSwitchMemoryChange]        = _MemoryChange_ShortPress,
                        [UserControlFunction.RockerSwitchVolumeChange]        = _Disabled_ShortPress,
                        [UserControlFunction.TapPhoneD3]                      = _VolumeSprinkler_ShortPress,
                        [UserControlFunction.TapPhoneD4]                      = _VolumeSprinkler_ShortPress,
                        [UserControlFunction.TapPhoneD5]                      = _VolumeFixed_ShortPress,
                        [UserControlFunction.TapPhoneD6]                      = _VolumeFixed_ShortPress,
                        [UserControlFunction.PushPhoneD4]                     = _Disabled_ShortPress,
                        [UserControlFunction.PushPhoneD5]                     = _Disabled_ShortPress,
                        [UserControlFunction.PushPhoneD6]                     = _Disabled_ShortPress,
                        [UserControlFunction.TapPhoneCP900]                   = _TinnitusSprinkler_ShortPress,
                        [UserControlFunction.MotionSensorLowSensitivity]      = _TinnitusSprinkler_ShortPress,
                        [UserControlFunction.MotionSensorMediumSensitivity]   = _TinnitusFixed_ShortPress,
                        [UserControlFunction.MotionSensorHighSensitivity]     = _TinnitusFixed_ShortPress,
                        [UserControlFunction.TinnitusSprinklerDecrement]      = _Disabled_ShortPress,
                        [UserControlFunction.TinnitusSprinklerIncrement]      = _Disabled_ShortPress,
                        [UserControlFunction.TinnitusFixedDecrement]          = _Disabled_ShortPress,
                        [UserControlFunction.TinnitusFixedIncrement]          = _Disabled_ShortPress,
                        [UserControlFunction.RockerSwitchMemoryDecrementBoth] = _Disabled_ShortPress,
                        [UserControlFunction.RockerSwitchMemoryIncrementBoth] = _Disabled_ShortPress,
                        [UserControlFunction.TapLeftPhoneD3]                  = _Disabled_ShortPress
                    };

                // Only four members are active for an extended press. TapPhoneCP900 and
                // MotionSensorLowSensitivity give 3, and MotionSensorMediumSensitivity and
                // MotionSensorHighSensitivity give 4. All others give 0, so
                // RockerSwitchMemoryChange, which is active in GestureShortPress, has no
                // extended-press function here.
                case "GestureExtendedPress":
                    return new UserControlTaper()
                    {
                        [UserControlFunction.Disabled]                        = _Disabled_ExtendedPress,
                        [UserControlFunction.RockerSwitchMemoryChange]        = _Disabled_ExtendedPress,
                        [UserControlFunction.RockerSwitchVolumeChange]        = _Disabled_ExtendedPress,
                        [UserControlFunction.TapPhoneD3]                      = _Disabled_ExtendedPress,
                        [UserControlFunction.TapPhoneD4]                      = _Disabled_ExtendedPress,
                        [UserControlFunction.TapPhoneD5]                      = _Disabled_ExtendedPress,
                        [UserControlFunction.TapPhoneD6]                      = _Disabled_ExtendedPress,
                        [UserControlFunction.PushPhoneD4]                     = _Disabled_ExtendedPress,
                        [UserControlFunction.PushPhoneD5]                     = _Disabled_ExtendedPress,
                        [UserControlFunction.PushPhoneD6]                     = _Disabled_ExtendedPress,
                        [UserControlFunction.TapPhoneCP900]                   = _TinnitusSprinkler_ExtendedPress,
                        [UserControlFunction.MotionSensorLowSensitivity]      = _TinnitusSprinkler_ExtendedPress,
                        [UserControlFunction.MotionSensorMediumSensitivity]   = _TinnitusFixed_ExtendedPress,
                        [UserControlFunction.MotionSensorHighSensitivity]     = _TinnitusFixed_ExtendedPress,
                        [UserControlFunction.TinnitusSprinklerDecrement]      = _Disabled_ExtendedPress,
                        [UserControlFunction.TinnitusSprinklerIncrement]      = _Disabled_ExtendedPress,
                        [UserControlFunction.TinnitusFixedDecrement]          = _Disabled_ExtendedPress,
                        [UserControlFunction.TinnitusFixedIncrement]          = _Disabled_ExtendedPress,
                        [UserControlFunction.RockerSwitchMemoryDecrementBoth] = _Disabled_ExtendedPress,
                        [UserControlFunction.RockerSwitchMemoryIncrementBoth] = _Disabled_ExtendedPress,
                        [UserControlFunction.TapLeftPhoneD3]                  = _Disabled_ExtendedPress
                    };

                // Long press is on/off like rotation, but it enables only TapLeftPhoneD3; every
                // other member, Disabled included, is 0.
                case "GestureLongPress":
                    return new UserControlTaper()
                    {
                        [UserControlFunction.Disabled]                        = _Disabled,
                        [UserControlFunction.RockerSwitchMemoryChange]        = _Disabled,
                        [UserControlFunction.RockerSwitchVolumeChange]        = _Disabled,
                        [UserControlFunction.TapPhoneD3]                      = _Disabled,
                        [UserControlFunction.TapPhoneD4]                      = _Disabled,
                        [UserControlFunction.TapPhoneD5]                      = _Disabled,
                        [UserControlFunction.TapPhoneD6]                      = _Disabled,
                        [UserControlFunction.PushPhoneD4]                     = _Disabled,
                        [UserControlFunction.PushPhoneD5]                     = _Disabled,
                        [UserControlFunction.PushPhoneD6]                     = _Disabled,
                        [UserControlFunction.TapPhoneCP900]                   = _Disabled,
                        [UserControlFunction.MotionSensorLowSensitivity]      = _Disabled,
                        [UserControlFunction.MotionSensorMediumSensitivity]   = _Disabled,
                        [UserControlFunction.MotionSensorHighSensitivity]     = _Disabled,
                        [UserControlFunction.TinnitusSprinklerDecrement]      = _Disabled,
                        [UserControlFunction.TinnitusSprinklerIncrement]      = _Disabled,
                        [UserControlFunction.TinnitusFixedDecrement]          = _Disabled,
                        [UserControlFunction.TinnitusFixedIncrement]          = _Disabled,
                        [UserControlFunction.RockerSwitchMemoryDecrementBoth] = _Disabled,
                        [UserControlFunction.RockerSwitchMemoryIncrementBoth] = _Disabled,
                        [UserControlFunction.TapLeftPhoneD3]                  = _Enabled
                    };

                // Both capacitive gesture names share one taper and do not use the per-function
                // codes above.
                case "GestureCapacativeTouch":
                case "GestureCapacativeSweep":
                    // The taper holds the numeric value of every UserControlFunction member,
                    // converted to double. The values come in the order Enum.GetValues returns
                    // them, which is sorted by unsigned value rather than by declaration order.
                    // Every element of the array is already a UserControlFunction, so OfType only
                    // unboxes here. Adding a member to the enum adds an entry to this taper.
                    return new Taper((Enum.GetValues(typeof(UserControlFunction)).OfType<UserControlFunction>().Select(userControlFunction => (double)userControlFunction)));

                // This is the only fallback, so a name removed from the cases above is then looked
                // up in the base class instead of here.
                default:
                    return base.GetAdjustmentTaper(adjustmentName);
            }
        }
    }
}
