/*
 * Builds a 35-entry parameter table from the reserve-output position and the step size currently
 * chosen on the linked step-size adjustment. SetParametersBasedOnPosition reads that adjustment's
 * taper at its current position, so the step size must hold a valid position first. UpdateTaper
 * fetches a new taper, clamps the position, rebuilds the performance string and raises
 * TaperChanged. Starting or stopping DRUC-like behaviour both run UpdateTaper and then set the new
 * position.
 */
using System;
using Zenrovio.Dormerex.Audiology.Feature.Providers.Tatra.TinnitusUserControl.Adjustments;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;

namespace Zenrovio.Dormerex.Audiology.Feature.Providers.Tesla.TinnitusUserControl.Adjustments
{
    public class TeslaTinnitusLevelControlReserveOutput : TinnitusLevelControlReserveOutput, IFunctionLikeDRUC
    {
        protected const int TinnitusParamCount = 35;
        protected override int ParameterCount { get { return TinnitusParamCount; } }

        public TeslaTinnitusLevelControlReserveOutput(TinnitusLevelControlStepSize stepSizeAdjustment) : base(stepSizeAdjustment)
        {
        }

        protected override void SetParametersBasedOnPosition(int position)
        {
            var parentInstrument = (HIAInstrument)ParentInstrument;
            int stepSizeValue = (int)_stepSizeAdjustment.Taper[_stepSizeAdjustment.Position];
            int val = stepSizeValue * position;

            // Instrument12 is written with 18 and read back; the value read is the index that
            // holds 0, and only entries from it upward are written here.
            parentInstrument.SetParamValue(MemoryTypeID.ActiveMemory, ParamIdentifier.Instrument12, 18);

            int paramPosition = (int)parentInstrument.GetParamValue(MemoryTypeID.ActiveMemory, ParamIdentifier.Instrument12);
            
            int val2 = 0;
            parentInstrument.SetParamValue(MemoryTypeID.ActiveMemory, ParamIdentifier.Instrument2, paramPosition, val2, false);
            // Example: step value 2 and position 3 give val 6, so with anchor 18 the table reads 0
            // at 18, then 2, 4, 6 at 19 to 21, and 6 through index 34, because val2 stops growing
            // once it equals val.
            for (int i = paramPosition + 1; i < ParameterCount; i++)
            {
                if (val2 == val)
                    val2 = val;
                else
                    val2 += stepSizeValue;

                parentInstrument.SetParamValue(MemoryTypeID.ActiveMemory, ParamIdentifier.Instrument2, i, val2, false);
            }
        }

        public override void UpdateTaper()
        {
            m_taper = ((HIAInstrument)this.m_parentInstrument).TaperLookup.GetAdjustmentTaper(AdjustmentTaperNameForStepSizeLevel);
            // Clamping comes before the performance string is rebuilt, so the string describes the
            // stored position; it applies only when the step-size value is 4.
            CheckAndSetToValidReserveOutputPositionOnStepChange(m_position);

            m_performanceListFilled = false;
            CalculateAndSetPerformanceString(m_position);
            OnTaperChanged(EventArgs.Empty);
        }

        private void CheckAndSetToValidReserveOutputPositionOnStepChange(int reserveOutputPosition)
        {
            if (_stepSizeAdjustment.Taper[_stepSizeAdjustment.Position] == 4 && reserveOutputPosition > MaxPosition)
                m_position = MaxPosition;
        }

        public void StartFunctioningLikeDRUC(int newPosition)
        {
            UpdateTaper();
            SetPositionInternally(newPosition);
        }

        /// <summary>
        /// Stopping does exactly the same reload and position set as starting.
        /// </summary>
        public void StopFunctioningLikeDRUC(int newPosition)
        {
            StartFunctioningLikeDRUC(newPosition);
        }
    }
}
