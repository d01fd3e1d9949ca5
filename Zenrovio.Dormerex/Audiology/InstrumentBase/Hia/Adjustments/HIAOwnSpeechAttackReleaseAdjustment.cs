/*
 * Represents the own-speech attack and release times as one position over two parallel tapers, one
 * of attack times and one of release times, both loaded when the parent is set. Sync reads both
 * times from the current memory and picks the first position whose attack entry and release entry
 * both match.
 */
using System;
using System.Text;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;
using Zenrovio.Dormerex.Engineering.Instrument;
namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
    public class HIAOwnSpeechAttackReleaseAdjustment : HIAAttackReleaseBase
    {
        public HIAOwnSpeechAttackReleaseAdjustment()
        {
            m_name = "OwnSpeechAttackRelease";
            m_ToolTipTextBase = AudiologyTranslator.GetString(AudiologyStringKeys.TTOWNSPEECHATTACKRELEASE);
            m_undoText = AudiologyTranslator.GetString(AudiologyStringKeys.ATCHNGOWNSPEECHATTACKRELEASE);
            m_undoTextType = UndoTextType.UNDOCHANGE;
            m_attackParameters = new ParamIdentifier[] { ParamIdentifier.MEMORYATTACKTIMESEC };
            m_releaseParameters = new ParamIdentifier[] { ParamIdentifier.MEMORYRELEASETIMESEC };
            m_memoryType = MemoryTypeID.CURRENTMEMORY;
        }

        protected override void OnSyncPositionWithParameters(bool trusted)
        {
            var instrument = (HIAInstrument)ParentInstrument;
            var currentValue = Value;
            var newValue = instrument.GetParamValue(m_memoryType, m_releaseParameters[0]);
            var newValueAttack = instrument.GetParamValue(m_memoryType, m_attackParameters[0]);
            var oldPosition = Position;
            // Position 0 is used when no taper entry matches both times.
            var newPosition = 0;

            for (int i = 0; i < Taper.Count; i++)
            {
                // Both values must lie within 0.1 of their entries. For example, release 0.55 and
                // attack 0.02 match an entry with release 0.5 and attack 0.05. The attack taper
                // must have at least Taper.Count entries.
                if (Math.Abs(Taper[i] - newValue) < 0.1 && Math.Abs(m_AttackTaper[i] - newValueAttack) < 0.1)
                {
                    newPosition = i;
                    break;
                }
            }

            if (oldPosition == newPosition)
            {
                // An untrusted value that maps to the current position but differs from Value is
                // rewritten from the tapers through OnSetPositionInternally.
                if (!trusted && (currentValue != newValue))
                {
                    OnSetPositionInternally(new AdjustmentPositionChangeAttemptedEventArgs(oldPosition, newPosition, newPosition));
                }
            }
            else
            {
                // Trusted values only move the position and the text. Untrusted values go through
                // SetPositionInternally.
                if (trusted)
                {
                    SetPositionInternallyWithoutParameterChanges(newPosition);
                    CalculateAndSetPerformanceString(newPosition);
                }
                else
                {
                    SetPositionInternally(newPosition);
                }
            }
        }

        protected override void OnParentSet()
        {
            // The two tapers are looked up under separate attack and release names rather than
            // under m_name.
            m_AttackTaper = ((HIAInstrument)m_parentInstrument).TaperLookup.GetAdjustmentTaper("OwnSpeechAttack");
            m_taper = ((HIAInstrument)m_parentInstrument).TaperLookup.GetAdjustmentTaper("OwnSpeechRelease");
        }
    }
}
