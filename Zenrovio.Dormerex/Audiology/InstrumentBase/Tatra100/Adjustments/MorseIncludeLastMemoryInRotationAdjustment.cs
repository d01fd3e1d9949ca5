/*
 * Keeps a two-position setting in step with a per-memory firmware parameter that decides whether
 * the last base memory is included in rotation. That memory is kept out of rotation when its
 * environment is auto telecoil/FM. Sync reads the parameter for the last memory and maps it to a
 * position, writing 0 back for such a memory. A position change forces position 0 for such a
 * memory, writes the taper value and refreshes the performance string. Both paths call
 * BaseMemories.Last(), which throws when the instrument has no base memories.
 */
using System.Linq;
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.Data;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100.Adjustments;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;
using Zenrovio.Dormerex.Engineering.Firmware;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100.Adjustments
{
    /// <summary>
    /// Overwritten base class to determine whether the last memory should be disabled because it is a special memory
    /// </summary>
    public class MorseIncludeLastMemoryInRotationAdjustment : HIAIncludeLastMemoryInRotation
    {
        #region Overrides
        protected override void OnSyncPositionWithParameters(bool trusted)
        {
            HIAInstrument instr = (HIAInstrument)ParentInstrument;
            double oldValue = Value;
            int OldPosition = Position;
            IMemory lastMem = instr.BaseMemories.Last();
            double newValue = instr.GetParamValue(MemoryTypeID.TransientHA, ParamIdentifier.TwoMicSpecialtyMemoriesIncludeMemOneInRotate, lastMem.MemoryIndex);
            int correctedPos;

            // Only a value of exactly 1 maps to position 1, and every other value maps to 0. For
            // example, 0.5 or 2 read from the instrument both give position 0.
            if (newValue == 1)
            {
                correctedPos = 1;
                // If the value is 1 and the last memory is auto telecoil or auto FM then change the parameter to 0
                if (((IFittingMdaV1)base.ParentInstrument.FittingMDA).GetMemoryEnvironment(lastMem.MemoryIndex) == MemoryEnvironment.AutoTeleCoilFM)
                {
                    // The corrected value is written back at once, so the stored parameter agrees
                    // with position 0. This path reads the environment from the fitting MDA, while
                    // ChangeThingsThatAffectMyself reads lastMem.MemoryEnvironment.
                    correctedPos = 0;
                    newValue = 0;
                    instr.SetParamValue(MemoryTypeID.TransientHA, ParamIdentifier.TwoMicSpecialtyMemoriesIncludeMemOneInRotate, lastMem.MemoryIndex, newValue);
                }
            }
            else
            {
                correctedPos = 0;
            }

            if (OldPosition == correctedPos)
            {
                if (!trusted)
                {
                    // If the new value still differs from the old value
                    if (oldValue != newValue)
                    {
                        // The old and new positions are equal here, and the event is raised only
                        // so that the differing value still goes through the position-change
                        // handling.
                        OnSetPositionInternally(new AdjustmentPositionChangeAttemptedEventArgs(OldPosition, correctedPos, correctedPos));
                    }
                }
            }
            else
            {
                if (trusted)
                {
                    // A trusted read moves the position without writing parameters, and this
                    // branch then recalculates the performance string for the new position itself.
                    SetPositionInternallyWithoutParameterChanges(correctedPos);
                    CalculateAndSetPerformanceString(correctedPos);
                }
                else
                {
                    SetPositionInternally(correctedPos);
                }
            }
        }

        protected override void ChangeThingsThatAffectMyself(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            HIAInstrument instr = (HIAInstrument)ParentInstrument;
            IMemory lastMem = instr.BaseMemories.Last<IMemory>();
            // If you're trying to include special memories in rotation then set the value back to OFF
            if ((e.NewPosition != 0) && (lastMem.MemoryEnvironment == MemoryEnvironment.AutoTeleCoilFM))
            {
                // For example, a request for position 1 on an auto telecoil/FM last memory becomes
                // position 0, so Taper[0] is what gets written.
                e.NewPosition = 0;
            }
            
            double value = Taper[e.NewPosition];
            instr.SetParamValue
                (MemoryTypeID.TransientHA, ParamIdentifier.TwoMicSpecialtyMemoriesIncludeMemOneInRotate, lastMem.MemoryIndex, value);
            CalculateAndSetPerformanceString(e.NewPosition);
        }
        #endregion
    }
}
