using System.Reflection;
using Zenrovio.Dormerex.Audiology.Instrument.Topaz.Adjustments;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100.Adjustments;

namespace Zenrovio.Dormerex.Audiology.Instrument.Topaz
{
    /// <summary>
    /// HIA builder for Topaz12 NX instruments.
    /// </summary>
    [ObfuscationAttribute(Exclude = true, ApplyToMembers = false)]
    public class Topaz12NXInstrumentBuilder : Topaz12InstrumentBuilder
    {

        /// <summary>
        /// Creates the volume control beep enabled.
        /// </summary>
        /// <returns>Volume Control beep enabled</returns>
        protected override HIAVolumeControlBeepTonesEnabledAdjustment CreateVCBeepToneEnabledAdjustment(IAudiologyInstrument ai)
        {
            // Topaz12NX offers the volume control beep tones that Topaz12 does not override. Each
            // one is built from a TopazTwo, Tatra or HIA class.
            return new TopazTwoVolumeControlBeepTonesEnabledAdjustment();
        }

        /// <summary>
        /// Creates the volume control beep frequency.
        /// </summary>
        /// <returns>Volume Control beep frequency</returns>
        protected override HIAVolumeControlBeepTonesFrequencyAdjustment CreateVCBeepToneFrequencyAdjustment(IAudiologyInstrument ai)
        {
            return new TopazTwoVolumeControlBeepTonesFrequencyAdjustment();
        }

        /// <summary>
        /// Creates the volume control beep level.
        /// </summary>
        /// <returns>Volume Control beep level</returns>
        protected override HIAVolumeControlBeepTonesLevelAdjustment CreateVCBeepToneLevelAdjustment(IAudiologyInstrument ai)
        {
            return new TopazTwoVolumeControlBeepTonesLevelAdjustment();
        }

        /// <summary>
        /// Creates the volume control 'at max' beep frequency.
        /// </summary>
        /// <returns>Volume Control 'at max' beep frequency</returns>
        protected override HIAVCMaxBeepTonesFrequencyAdjustment CreateVCMaxBeepToneFrequencyAdjustment(IAudiologyInstrument ai)
        {
            // The max, min, decrease and increase frequencies use the Tatra classes, while the
            // level and enabled settings use the TopazTwo classes.
            return new TatraVCMaxBeepTonesFrequencyAdjustment();
        }

        /// <summary>
        /// Creates the volume control 'at max' beep level.
        /// </summary>
        /// <returns>Volume Control 'at max' beep level</returns>
        protected override HIAVCMaxBeepTonesLevelAdjustment CreateVCMaxBeepToneLevelAdjustment(IAudiologyInstrument ai)
        {
            return new TopazTwoVCMaxBeepTonesLevelAdjustment();
        }

        /// <summary>
        /// Creates the volume control 'at max' beep enabled.
        /// </summary>
        /// <returns>Volume Control 'at max' beep enabled</returns>
        protected override HIAVCMaxBeepTonesEnabledAdjustment CreateVCMaxBeepToneEnabledAdjustment(IAudiologyInstrument ai)
        {
            return new TopazTwoVCMaxBeepTonesEnabledAdjustment();
        }

        /// <summary>
        /// Creates the volume control 'at min' beep frequency.
        /// </summary>
        /// <returns>Volume Control 'at min' beep frequency</returns>
        protected override HIAVCMinBeepTonesFrequencyAdjustment CreateVCMinBeepToneFrequencyAdjustment(IAudiologyInstrument ai)
        {
            return new TatraVCMinBeepTonesFrequencyAdjustment();
        }

        /// <summary>
        /// Creates the volume control 'at min' beep level.
        /// </summary>
        /// <returns>Volume Control 'at min' beep level</returns>
        protected override HIAVCMinBeepTonesLevelAdjustment CreateVCMinBeepToneLevelAdjustment(IAudiologyInstrument ai)
        {
            return new TopazTwoVCMinBeepTonesLevelAdjustment();
        }

        /// <summary>
        /// Creates the volume control 'at min' beep enabled.
        /// </summary>
        /// <returns>Volume Control 'at min' beep enabled</returns>
        protected override HIAVCMinBeepTonesEnabledAdjustment CreateVCMinBeepToneEnabledAdjustment(IAudiologyInstrument ai)
        {
            return new TopazTwoVCMinBeepTonesEnabledAdjustment();
        }

        /// <summary>
        /// Creates the volume control decrease beep frequency.
        /// </summary>
        /// <returns>Volume Control decrease beep frequency</returns>
        protected override HIAVCDecreaseBeepTonesFrequencyAdjustment CreateVCDecreaseBeepToneFrequencyAdjustment(IAudiologyInstrument ai)
        {
            return new TatraVCDecreaseBeepTonesFrequencyAdjustment();
        }

        /// <summary>
        /// Creates the volume control decrease beep level.
        /// </summary>
        /// <returns>Volume Control decrease beep level</returns>
        protected override HIAVCDecreaseBeepTonesLevelAdjustment CreateVCDecreaseBeepToneLevelAdjustment(IAudiologyInstrument ai)
        {
            return new TopazTwoVCDecreaseBeepTonesLevelAdjustment();
        }

        /// <summary>
        /// Creates the volume control decrease beep enabled.
        /// </summary>
        /// <returns>Volume Control decrease beep enabled</returns>
        protected override HIAVCDecreaseBeepTonesEnabledAdjustment CreateVCDecreaseBeepToneEnabledAdjustment(IAudiologyInstrument ai)
        {
            return new TopazTwoVCDecreaseBeepTonesEnabledAdjustment();
        }

        /// <summary>
        /// Creates the volume control increase beep frequency.
        /// </summary>
        /// <returns>Volume Control increase beep frequency</returns>
        protected override HIAVCIncreaseBeepTonesFrequencyAdjustment CreateVCIncreaseBeepToneFrequencyAdjustment(IAudiologyInstrument ai)
        {
            return new TatraVCIncreaseBeepTonesFrequencyAdjustment();
        }

        /// <summary>
        /// Creates the volume control increase beep level.
        /// </summary>
        /// <returns>Volume Control increase beep level</returns>
        protected override HIAVCIncreaseBeepTonesLevelAdjustment CreateVCIncreaseBeepToneLevelAdjustment(IAudiologyInstrument ai)
        {
            return new TopazTwoVCIncreaseBeepTonesLevelAdjustment();
        }

        /// <summary>
        /// Creates the volume control increase beep enabled.
        /// </summary>
        /// <returns>Volume Control increase beep enabled</returns>
        protected override HIAVCIncreaseBeepTonesEnabledAdjustment CreateVCIncreaseBeepToneEnabledAdjustment(IAudiologyInstrument ai)
        {
            return new TopazTwoVCIncreaseBeepTonesEnabledAdjustment();
        }

        /// <summary>
        /// Creates the 'power on' beep frequency.
        /// </summary>
        /// <returns>'Power on' beep frequency</returns>
        protected override HIAPowerOnBeepTonesFrequencyAdjustment CreatePowerOnBeepToneFrequencyAdjustment(IAudiologyInstrument ai)
        {
            // The power-on beep adjustments are created directly from the HIA base types.
            return new HIAPowerOnBeepTonesFrequencyAdjustment();
        }

        /// <summary>
        /// Creates the 'power on' beep level.
        /// </summary>
        /// <returns>'Power on' beep level</returns>
        protected override HIAPowerOnBeepTonesLevelAdjustment CreatePowerOnBeepToneLevelAdjustment(IAudiologyInstrument ai)
        {
            return new HIAPowerOnBeepTonesLevelAdjustment();
        }

        /// <summary>
        /// Creates the 'power on' beep enabled.
        /// </summary>
        /// <returns>'Power on' beep enabled</returns>
        protected override HIAPowerOnBeepTonesEnabledAdjustment CreatePowerOnBeepToneEnabledAdjustment(IAudiologyInstrument ai)
        {
            return new HIAPowerOnBeepTonesEnabledAdjustment();
        }

        /// <summary>
        /// Creates the self-diagnostics fail beep tone enabled.
        /// </summary>
        /// <returns>
        /// The self-diagnostics fail beep tone enabled adjustment.
        /// </returns>
        protected override HIASelfDiagFailBeepToneEnabled CreateSelfDiagFailBeepToneEnabled()
        {
            // Self-diagnostics fail and pass enabled also return null, which matches the other
            // self-diagnostics settings returning null in Topaz12.
            return null;
        }

        /// <summary>
        /// Creates the self-diagnostics pass beep tone enabled.
        /// </summary>
        /// <returns>
        /// The self-diagnostics pass beep tone enabled adjustment.
        /// </returns>
        protected override HIASelfDiagPassBeepToneEnabled CreateSelfDiagPassBeepToneEnabled()
        {
            return null;
        }

        /// <summary>
        /// Creates the DTMF unlock beeps tone frequency adjustment.
        /// </summary>
        /// <returns>
        /// DTMF unlock beeps tone frequency adjustment.
        /// </returns>
        protected override HIADTMFUnlockBeepToneFrequency CreateDTMFUnlockBeepToneFrequencyAdjustment(IAudiologyInstrument ai)
        {
            // DTMF unlock beep frequency, level and enabled are all offered.
            return new HIADTMFUnlockBeepToneFrequency();
        }

        /// <summary>
        /// Creates the DTMF unlock beeps tone level adjustment.
        /// </summary>
        /// <returns>
        /// DTMF unlock beeps tone level adjustment.
        /// </returns>
        protected override HIADTMFUnlockBeepToneLevel CreateDTMFUnlockBeepToneLevelAdjustment(IAudiologyInstrument ai)
        {
            return new HIADTMFUnlockBeepToneLevel();
        }

        /// <summary>
        /// Creates the DTMF unlock beeps tone enabled adjustment.
        /// </summary>
        /// <returns>
        /// DTMF unlock beeps tone enabled adjustment.
        /// </returns>
        protected override HIADTMFUnlockBeepToneEnabled CreateDTMFUnlockBeepToneEnabledAdjustment(IAudiologyInstrument ai)
        {
            return new HIADTMFUnlockBeepToneEnabled();
        }

        /// <summary>
        /// Creates the low battery beep tone alert.
        /// </summary>
        /// <returns>
        /// Low battery beep tone alert.
        /// </returns>
        protected override HIALowBatteryBeepTonesAlert CreateLowBatteryBeepToneAlert(IAudiologyInstrument ai)
        {
            return new HIALowBatteryBeepTonesAlert();
        }

        /// <summary>
        /// Creates the standby beep tone level adjustment.
        /// </summary>
        /// <returns>
        /// Standby beep tone level adjustment.
        /// </returns>
        protected override HIAStandbyBeepTonesLevelAdjustment CreateHIAStandbyBeepTonesLevelAdjustment(IAudiologyInstrument ai)
        {
            return new HIAStandbyBeepTonesLevelAdjustment();
        }

        /// <summary>
        /// Creates the memory change beep alert.
        /// </summary>
        /// <returns>
        /// Memory change beep alert.
        /// </returns>
        protected override HIAMemoryChangeBeepTonesAlert CreateMemoryChangeBeepToneAlert(IAudiologyInstrument ai)
        {
            return new HIAMemoryChangeBeepTonesAlert();
        }

        /// <summary>
        /// Creates the power on beep tone alert.
        /// </summary>
        /// <returns>
        /// Power on beep tone alert.
        /// </returns>
        protected override HIAPowerOnBeepTonesAlert CreatePowerOnBeepToneAlert(IAudiologyInstrument ai)
        {
            return new HIAPowerOnBeepTonesAlert();
        }

        /// <summary>
        /// Creates the shutdown tone frequency adjustment.
        /// </summary>
        /// <returns>
        /// Shutdown tone frequency adjustment.
        /// </returns>
        protected override HIAShutdownToneFrequency CreateShutdownToneFrequency(HIAInstrument instrument)
        {
            // Shutdown tone frequency, level and enabled all return null, so Topaz12NX has no
            // shutdown tone.
            return null;
        }

        /// <summary>
        /// Creates the shutdown tone level adjustment.
        /// </summary>
        /// <returns>
        /// Shutdown tone level adjustment.
        /// </returns>
        protected override HIAShutdownToneLevel CreateShutdownToneLevel()
        {
            return null;
        }

        /// <summary>
        /// Creates the shutdown tone enabled adjustment.
        /// </summary>
        /// <returns>
        /// Shutdown tone enabled adjustment.
        /// </returns>
        protected override HIAShutdownToneEnabled CreateShutdownToneEnabled()
        {
            return null;
        }

        /// <summary>
        /// Creates the quiet gain reduction.
        /// </summary>
        /// <returns>Quiet gain reduction</returns>
        protected override HIAExpansionAdjustment CreateQuietGainReduction()
        {
            // This replaces the Topaz12 quiet gain reduction with the NX type.
            return new Topaz12NXQuietGainReductionAdjustment();
        }

        /// <summary>
        /// Create the voice language selection adjustment.
        /// </summary>
        /// <returns></returns>
        protected override HIAVoiceLanguageAdjustment CreateVoiceLanguageAdjustment()
        {
            return new NXVoiceLanguageAdjustment();
        }

        #region Taper Builder
        /// <summary>
        /// Gets the taper lookup.
        /// </summary>
        /// <returns></returns>
        public override HIATaperLookup GetTaperLookup()
        {
            // Topaz12NXTaperLookup derives from Topaz12TaperLookup, so any name not handled there
            // still resolves through the Topaz12 lookup.
            return new Topaz12NXTaperLookup();
        }
        #endregion
    }
}
