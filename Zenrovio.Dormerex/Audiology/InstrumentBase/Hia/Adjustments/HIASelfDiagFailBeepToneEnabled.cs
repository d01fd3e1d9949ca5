/*
 * Switches the self-diagnostics fail beep tone on or off, linked by name to its frequency and
 * level adjustments. It cannot be switched on while the self-diagnostics enable adjustment is at
 * position 0. After its own change, it copies its position onto the pass beep-tone enable
 * adjustment, so the pass and fail tones follow each other.
 */
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Engineering.Firmware;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
    public sealed class HIASelfDiagFailBeepToneEnabled : HIABeepTonesEnabledAdjustmentBase
    {
        public HIASelfDiagFailBeepToneEnabled()
        {
            m_name = AdjustmentNames.SelfDiagFailBeepTonesEnabled;
            m_enabledFirmwareParameter = ParamIdentifier.SelfDiagFailBeepToneEnable;
            m_frequencyAdjustmentName = "SelfDiagFailBeepTonesFrequency";
            m_levelAdjustmentName = "SelfDiagFailBeepToneLevel";
            m_ToolTipTextBase = AudiologyTranslator.GetString(AudiologyStringKeys.IntToolTipMenuSelfDiagFailBeepToneEnabled);
        }

        protected override void OnParentSet()
        {
            m_taper = ((HIAInstrument)m_parentInstrument).TaperLookup.GetAdjustmentTaper(m_name);
            CalculateAndSetPerformanceString(m_position);
        }

        protected override void ChangeThingsThatAffectMyself(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            var selfDiagEnabledAdjustment = ParentInstrument.Adjustments[AdjustmentNames.SelfDiagEnable];
            // When SelfDiagEnable exists and is at 0, any requested position becomes 0 before the
            // base class applies it. When that adjustment is absent, the request passes through
            // unchanged.
            if(selfDiagEnabledAdjustment != null && selfDiagEnabledAdjustment.Position == 0  /* remove selfDiagEnable grouping link as per e2ewp 7.3 spreadsheet*/)
            {
                e.NewPosition = 0;
            }

            base.ChangeThingsThatAffectMyself(e);
        }

        protected override void ChangeThingsThatAffectOtherAdjustments(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            HIAAdjustmentBase passBeepTonesEnabledBase = ParentInstrument.Adjustments[AdjustmentNames.SelfDiagPassBeepTonesEnabled] as HIAAdjustmentBase;
            if(passBeepTonesEnabledBase != null)
            {
                // This copies this adjustment's Position onto the pass beep-tone enable adjustment
                // through its internal set path, before the base class handles any other
                // adjustments.
                passBeepTonesEnabledBase.SetPositionInternally(Position);
            }
            base.ChangeThingsThatAffectOtherAdjustments(e);
        }
    }
}
