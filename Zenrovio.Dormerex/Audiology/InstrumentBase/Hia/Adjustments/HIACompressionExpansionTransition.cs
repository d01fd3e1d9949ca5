/*
 * Defines the compression-to-expansion transition adjustment, which keeps two firmware values for
 * each position: an expansion value in the attack slot and a compression value in the release
 * slot. OnParentSet picks the taper pair by shell code. OnSyncPositionWithParameters reads both
 * parameters back from the instrument and finds the position whose taper pair matches them.
 * Depending on whether the read is trusted, it then either moves the position without writing
 * parameters or re-applies it.
 */
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
    using System;
    using Zenrovio.Dormerex.Audiology.Definition;
    using Zenrovio.Dormerex.Audiology.Instrument;
    using Zenrovio.Dormerex.Audiology.TargetGeneration;

    public class HIACompressionExpansionTransition : HIAAttackReleaseBase
    {
        public HIACompressionExpansionTransition()
        {
            m_name = "CompressionExpansionTransition";

            m_ToolTipTextBase = AudiologyTranslator.GetString(AudiologyStringKeys.AudiologyStringKeys_1295794);
            m_undoText = AudiologyTranslator.GetString(AudiologyStringKeys.AudiologyStringKeys_1295849);
            m_attackParameters = new ParamIdentifier[1];
            m_attackParameters[0] = ParamIdentifier.eParamID_169;
            m_releaseParameters = new ParamIdentifier[1];
            m_releaseParameters[0] = ParamIdentifier.eParamID_170;

            m_memoryType = MemoryTypeID.eMemoryTypeIdGlobalHearingAidAudible;
        }

        protected override void OnSyncPositionWithParameters(bool trusted)
        {
            HIAInstrument hia = (HIAInstrument)ParentInstrument;
            double currentValue = Value;

            double newActualValueFromHA = hia.GetParamValue(m_memoryType, m_releaseParameters[0]);
            double newActualAttackValueFromHA = hia.GetParamValue(m_memoryType, m_attackParameters[0]);
            int oldPosition = Position;
            int newPosition = 0;
            for (int i = 0; i < this.Taper.Count; i++)
            {
                // A position matches only if both taper values at the same index lie within 0.1 of
                // the firmware values. For example, release 50.05 and attack 9.95 match an index
                // holding 50 and 10. If no index matches, newPosition stays 0. The attack taper
                // must have at least as many entries as the release taper.
                if (Math.Abs(this.Taper[i] - newActualValueFromHA) < 0.1 && Math.Abs(this.m_AttackTaper[i] - newActualAttackValueFromHA) < 0.1)
                {
                    newPosition = i;
                    break;
                }
            }

            if (oldPosition == newPosition)
            {
                // With the position unchanged, an untrusted read whose release value differs from
                // Value re-applies the same position internally.
                if (!trusted && currentValue != newActualValueFromHA)
                {
                    OnSetPositionInternally(new AdjustmentPositionChangeAttemptedEventArgs(oldPosition, newPosition, newPosition));
                }
            }
            else
            {
                // A trusted read only moves the position and refreshes the performance string,
                // while an untrusted read goes through base.SetPositionInternally.
                if (trusted)
                {
                    SetPositionInternallyWithoutParameterChanges(newPosition);
                    CalculateAndSetPerformanceString(newPosition);
                }
                else
                {
                    base.SetPositionInternally(newPosition);
                }
            }
        }

        protected override void OnParentSet()
        {
            // The RITE_HPP and RITE_RP shell codes use the TCOTE taper pair; every other shell
            // code uses the TC pair.
            if (ParentInstrument.Definition.AudiologyInstrumentConfig.ShellCode == ShellCode.ShellCode_RITE_HPP ||
                ParentInstrument.Definition.AudiologyInstrumentConfig.ShellCode == ShellCode.ShellCode_RITE_RP)
            {
                this.m_AttackTaper = ((HIAInstrument)m_parentInstrument).TaperLookup.GetAdjustmentTaper("TransToExpansionTCOTE");
                this.m_taper = ((HIAInstrument)m_parentInstrument).TaperLookup.GetAdjustmentTaper("TransToCompressionTCOTE");
            }
            else
            {
                this.m_AttackTaper = ((HIAInstrument)m_parentInstrument).TaperLookup.GetAdjustmentTaper("TransToExpansionTC");
                this.m_taper = ((HIAInstrument)m_parentInstrument).TaperLookup.GetAdjustmentTaper("TransToCompressionTC");
            }
        }
    }
}
