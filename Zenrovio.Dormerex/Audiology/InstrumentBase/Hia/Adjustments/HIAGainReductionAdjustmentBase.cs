/*
 * Drives a gain-reduction setting through two firmware parameters in the memory: an on/off flag
 * and a level, both at index 0. Position 0 means off. Positions 1 to 4 turn the flag on and write
 * the level taper value. Syncing reads the flag first, and only when it is on does it match the
 * level against the taper entries above position 0. After each write, the memory's common
 * environment flags are recalculated, and tooltips are built from the taper when the parent is
 * set.
 */
using System.Collections.Generic;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;
using Zenrovio.Dormerex.Engineering.Firmware;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
    public class HIAGainReductionAdjustmentBase : HIAMemoryAdjustmentBase
    {
        #region Members

        /// <summary>
        /// m_firmwareFlagParameter holds the on/off flag and m_firmwareParameter holds the level.
        /// Subclasses must assign both.
        /// </summary>
        protected ParamIdentifier m_firmwareFlagParameter;
        protected ParamIdentifier m_firmwareParameter;

        /// <summary>
        /// These lists hold names of sibling adjustments in the parent memory. A non-zero position
        /// in any of them turns the matching environment flag on.
        /// </summary>
        protected List<string> participatingEnvAdaptationEnabledFlagAdjustments = new List<string>(3);
        protected List<string> participatingEnvDetectionEnabledFlagAdjustments = new List<string>(3);
        protected List<string> participatingEnvDetWindMachNoiseEnabledFlagAdjustments = new List<string>(3);

        #endregion

        #region IAdjustment Members

        public override AdjustmentType AdjustmentType
        {
            get { return AdjustmentType.ReadWrite; }
        }

        #endregion

        #region Adjustment Members

        protected override void OnSyncPositionWithParameters(bool trusted)
        {
            HIAInstrument hiaInstrument = (HIAInstrument)this.ParentMemory.ParentInstrument;
            MemoryTypeID currentHIAMemory = CommonAdjustmentFunctions.GetFirmwareMemory(this.ParentMemory.MemoryIndex);
            int currentPosition = Position;
            double currentValue = Value;
            // Defaults to position 0, which the flag check below can keep.
            int newPosition = 0;

            double instrumentParameter = hiaInstrument.GetParamValue(currentHIAMemory, m_firmwareParameter, 0);

            // A flag of 0 means off and maps to position 0, whatever the level parameter holds.
            if (hiaInstrument.GetParamValue(currentHIAMemory, m_firmwareFlagParameter, 0) == 0)
            {
                newPosition = 0;
            }
            else
            {
                // The sub-taper drops entry 0 so an enabled state never maps back to the off
                // position. For example, taper {0, 2, 4, 6} becomes {2, 4, 6}, and a level of 4
                // finds index 1, giving position 2.
                double[] newTaperOfKeyValues = new double[this.Taper.Count - 1];
                for (int i = newTaperOfKeyValues.Length - 1; i >= 0; i--)
                {
                    newTaperOfKeyValues[i] = this.Taper[i + 1];
                }
                Taper newTaper = new Taper(newTaperOfKeyValues);
                newPosition = newTaper.FindNearestPositionForValue(instrumentParameter) + 1;
            }

            if (currentPosition != newPosition)
            {
                // The untrusted path writes parameters through SetPositionInternally. The trusted
                // path only moves the position and updates the string.
                if (!trusted)
                {
                    base.SetPositionInternally(newPosition);
                }
                else
                {
                    SetPositionInternallyWithoutParameterChanges(newPosition);
                    CalculateAndSetPerformanceString(newPosition);
                }
            }
            else if (!trusted && currentValue != instrumentParameter)
            {
                // The position is unchanged but the level differs from Value, so the taper value
                // is rewritten at the same position.
                OnSetPositionInternally(new AdjustmentPositionChangeAttemptedEventArgs(currentPosition, newPosition, newPosition));
            }
        }

        protected override void OnSetPositionInternally(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            ChangeThingsThatAffectMyself(e);
        }

        protected override void OnSetPositionExternally(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            ChangeThingsThatAffectMyself(e);
            ChangeThingsThatAffectOtherAdjustments(e);
        }

        /// <summary>
        /// Tooltips depend on the taper length, so they are built once the parent is known.
        /// </summary>
        protected override void OnParentSet()
        {
            LoadGainAdaptationToolTips();
        }
        #endregion

        #region Adjustment Members - Helper methods

        private void ChangeThingsThatAffectMyself(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            HIAInstrument hiaInstrument = (HIAInstrument)this.ParentMemory.ParentInstrument;
            MemoryTypeID hiaMemory = CommonAdjustmentFunctions.GetFirmwareMemory(this.ParentMemory.MemoryIndex);
            double param1Value = double.NaN;

            // Position 0 sets the flag to 0, and positions 1 to 4 set it to 1.
            switch (e.NewPosition)
            {
                case 0:
                    param1Value = 0;
                    break;
                case 1:
                case 2:
                case 3:
                case 4:
                    param1Value = 1;
                    break;
                default:
                    break;
            }

            // The flag is written before the level, and both are written before the environment
            // flags are recalculated from them.
            hiaInstrument.SetParamValue(hiaMemory, m_firmwareFlagParameter, 0, param1Value, false);

            hiaInstrument.SetParamValue(hiaMemory, m_firmwareParameter, 0, this.m_taper[e.NewPosition], false);
            CalculateAndSetPerformanceString(e.NewPosition);
            CommonAdjustmentFunctions.SetCommonEnvironmentFlags(hiaInstrument, this.ParentMemory.MemoryIndex);
        }

        private void SetEnvDetectionEnabledFlag(HIAInstrument engineeringInstrument, MemoryTypeID currentMemory)
        {
            // The flag is an OR over the listed adjustments: 1 if any of them is off position 0.
            // An empty list gives 0. Each name must exist in ParentMemory.Adjustments.
            bool anyEnabled = false;
            foreach (string participatingAdjName in participatingEnvDetectionEnabledFlagAdjustments)
            {
                IAdjustment participatingAdj = ParentMemory.Adjustments[participatingAdjName];
                anyEnabled |= participatingAdj.Position != 0;
            }
            engineeringInstrument.SetParamValue(currentMemory, ParamIdentifier.EnvironmentDetectionEnableFlag, 0, anyEnabled ? 1 : 0, false);
        }

        private void SetEnvAdaptationEnabledFlag(HIAInstrument engineeringInstrument, MemoryTypeID currentMemory)
        {
            // Same OR rule as above, applied to the adaptation list and the adaptation flag.
            bool anyEnabled = false;
            foreach (string participatingAdjName in participatingEnvAdaptationEnabledFlagAdjustments)
            {
                IAdjustment participatingAdj = ParentMemory.Adjustments[participatingAdjName];
                anyEnabled |= participatingAdj.Position != 0;
            }
            engineeringInstrument.SetParamValue(currentMemory, ParamIdentifier.EnvironmentAdaptationEnableFlag, 0, anyEnabled ? 1 : 0, false);
        }

        private void SetEnvDetWindMachNoiseEnabledFlag(HIAInstrument engineeringInstrument, MemoryTypeID currentMemory)
        {
            // Same OR rule, applied to the wind/machine-noise list and its flag.
            bool anyEnabled = false;
            foreach (string participatingAdjName in participatingEnvDetWindMachNoiseEnabledFlagAdjustments)
            {
                IAdjustment participatingAdj = ParentMemory.Adjustments[participatingAdjName];
                anyEnabled |= participatingAdj.Position != 0;
            }
            engineeringInstrument.SetParamValue(currentMemory, ParamIdentifier.EnvDetWindMachNoiseEnableFlag, 0, anyEnabled ? 1 : 0, false);
        }

        #endregion
        #region Private Methods

        private void ChangeThingsThatAffectOtherAdjustments(AdjustmentPositionChangeAttemptedEventArgs e)
        {


        }

        protected virtual void CalculateAndSetPerformanceString(int position)
        {
            // The list is built lazily once from the taper and indexed by position, so the
            // position must be within the list.
            if (!m_performanceListFilled)
            {
                m_performanceStringList = ((HIAInstrument)this.m_parentInstrument).TaperLookup.FillPerformanceStringList(this.Name, this.m_taper);
                m_performanceListFilled = true;
            }
            base.SetPerformanceString(m_performanceStringList[position]);

        }
        #endregion
    }
}
