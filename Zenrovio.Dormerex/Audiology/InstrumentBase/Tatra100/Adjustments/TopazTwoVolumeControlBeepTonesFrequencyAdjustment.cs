/*
 * Configures the volume-control beep-tone frequency adjustment. When the parent instrument has no
 * "CapSwitchVolumeControl" adjustment, setup is left to the base class. Otherwise a warble-only
 * taper and performance strings are loaded, frequency support is turned off, and every position is
 * marked as not using voice. On either branch, the sine generator enable is then set to 1 when the
 * instrument supports the Topaz Two frequency transposition feature. The constructor swaps in
 * different channel, tone-enable and level firmware parameters, and the hook for extra parameters
 * is left empty.
 */
using Zenrovio.Dormerex.Audiology.Definition;
using System.Collections.Generic;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100.Adjustments
{
    /// <summary>
    /// The Volume Control Beep Tones Frequency Adjustment
    /// </summary>
    public class TopazTwoVolumeControlBeepTonesFrequencyAdjustment : TatraVolumeControlBeepTonesFrequencyAdjustment
    {
        protected override void OnParentSet()
        {
            HIAInstrument parentInstrument = m_parentInstrument as HIAInstrument;

            // Whether the capsule-switch adjustment exists selects between base setup and the
            // warble-only setup below.
            if (parentInstrument.Adjustments["CapSwitchVolumeControl"] == null)
            {
                base.OnParentSet();
            }
            else
            {
                m_positionsForVoice = new List<bool>();

                // Both this taper lookup and the performance-string lookup below use the
                // adjustment name with "_WarbleOnly" appended.
                m_taper = parentInstrument.TaperLookup.GetAdjustmentTaper(base.m_name + "_WarbleOnly");

                m_adjustmentSupportsFrequencies = false;

                // The localized OFF string is passed alongside the taper, and the first list entry
                // becomes the initial performance string.
                m_performanceStringList = parentInstrument.TaperLookup.FillPerformanceStringList(base.Name + "_WarbleOnly", new[] { AudiologyTranslator.GetString(AudiologyStringKeys.Audiology_InstrumentBase_Hia_HIATaperLookup_OFF) }, Taper);
                m_performanceString = (string)m_performanceStringList.GetValue(0);
                m_performanceListFilled = true;

                // A taper with a single position leaves the adjustment disabled, for example a
                // warble-only taper with just one entry.
                SetEnabled(Taper.Count > 1);

                // For now, disable the voice for only the special VC capsule switch.
                m_positionsForVoice.Clear();
                // One false is added per taper position, so the voice list always matches the
                // taper length.
                for (int i = 0; i < Taper.Count; i++)
                {
                    m_positionsForVoice.Add(false);
                }
            }

            // Only allow the sine generator & unique tone enable if on Topaz Two
            if (parentInstrument.Definition.SupportsAudiologyFeature(AudiologyFeature.FrequencyTranspositionTopazTwo))
            {
                // This runs after both branches and overrides the 0 set in the constructor.
                m_sineGenEnable = 1;
            }
        }

        /// <summary>
        /// The empty override means no extra parameters are written beyond those handled by the
        /// base change logic.
        /// </summary>
        protected override void ChangeThingsThatAffectMyself_AdditionalParameters(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            // No additional parameters
        }

        #region Constructors
        public TopazTwoVolumeControlBeepTonesFrequencyAdjustment()
            : base()
        {
            // Overwrite the parameters that are different for this adjustment
            m_chanIndexFirmwareParameter = ParamIdentifier.UserControlPTTVCWarbleVChannel;
            m_sineGeneratorEnableFirmwareParameter = ParamIdentifier.UserControlPTTVCWarbleTone2Enable;
            m_uniqueToneEnableFirmwareParameter = ParamIdentifier.UserControlPTTVCWarbleTone1Enable;
            m_asToneParameter = ParamIdentifier.AudibilitySpectrumToneLevelVCUserPrompt;

            // The defaults are a disabled sine generator and an enabled unique tone; OnParentSet
            // may later turn the sine generator on.
            m_sineGenEnable = 0;
            m_uniqueEnable = 1;
        }
        #endregion
    }
}
