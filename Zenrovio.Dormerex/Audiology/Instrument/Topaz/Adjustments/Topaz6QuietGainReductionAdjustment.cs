namespace Zenrovio.Dormerex.Audiology.Instrument.Topaz.Adjustments
{
    using Audiology.Definition;
    using Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100.Adjustments;

    /// <summary>
    /// Topaz6 quiet gain reduction
    /// </summary>
    public class Topaz6QuietGainReductionAdjustment : TatraQuietGainReductionAdjustment
    {
        /// <summary>
        /// Private variables needed
        /// </summary>
        private double[][] m_expansionRatioByPosition;
        /// <summary>
        /// Two zero offsets are kept here because this adjustment does no expansion, so no LTASS
        /// offsets need to be calculated.
        /// </summary>
        private double[] m_LTASSOffsets;

        protected override void OnParentSet()
        {
            // The base setup runs first. The offsets are created afterwards so the base call
            // cannot replace them.
            base.OnParentSet();

            // Both entries stay zero. GetLTASSOffsetsByPosition returns this same array every
            // time, and it is null until the parent has been set.
            m_LTASSOffsets = new double[2];
        }

        /// <summary>
        /// Get Parameter Values for the expansion ratio of all channels at this position
        /// </summary>
        /// <param name="position">expansion position</param>
        /// <returns>returns list of values per expansion ratio per channel</returns>
        protected override double[] GetParameterValuesForExpansionRatioForAllChannelsAtPosition(int position)
        {
            // hardcoded value for maximum number of quiet bands adjusted 
            // in the firmware
            if (m_expansionRatioByPosition == null)
            {
                // The size comes from NumberOfPositionsForThisProduct(). The branches below fill
                // only indexes 0 and 1, so any higher position returns null. A position beyond the
                // size throws.
                m_expansionRatioByPosition = new double[NumberOfPositionsForThisProduct()][];
            }

            // The firmware check comes before the shell check, so Evanston or higher firmware
            // always gets 0.70 on all six channels, whatever the housing type. Position 0 is 1.0,
            // meaning no expansion. The rows are rebuilt on every call, so a change to firmware or
            // housing takes effect on the next call.
            if (Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.HIAInstrumentBuilder.IsEvanstonFirmwareVersionOrHigher(this.ParentMemory.ParentInstrument))
            {
                // no expansion is happening with quiet adjustment
                // so setting values to 1
                m_expansionRatioByPosition[0] = new double[]
                                                {
                                                    1.0, 1.0, 1.0, 1.0, 1.0, 1.0
                                                };

                // Note: All values sourced Manufacturing Deliverable Expansion Calibration English
                // rev 3.1 September 18, 2015
                // set the values here for 2.01 version for tatra Evanston
                m_expansionRatioByPosition[1] = new double[]
                                                {
                                                    0.70, 
                                                    0.70, 
                                                    0.70, 
                                                    0.70, 
                                                    0.70, 
                                                    0.70
                                                };
            }
            else if ((this.ParentMemory.ParentInstrument.Definition.AudiologyInstrumentConfig.ShellCode == ShellCode.BTE13 && this.ParentMemory.ParentInstrument.Definition.AudiologyInstrumentConfig.Matrix.Gain <= 50) || ((this.ParentMemory.ParentInstrument.Definition.AudiologyInstrumentConfig.ShellCode == ShellCode.RIC3x && this.ParentMemory.ParentInstrument.Model.OpenEar) == true))
            {
                // no expansion is happening with quiet adjustment
                // so setting values to 1
                m_expansionRatioByPosition[0] = new double[]
                                                {
                                                    1.0, 1.0, 1.0, 1.0, 1.0, 1.0
                                                };

                // set the values here for 2.01 version for tatra
                m_expansionRatioByPosition[1] = new double[]
                                                {
                                                    0.60, 
                                                    0.60, 
                                                    0.60, 
                                                    0.60,
                                                    0.35,
                                                    0.35
                                                };
            }
            else
            {
                // no expansion is happening with quiet adjustment
                // so setting values to 1
                m_expansionRatioByPosition[0] = new double[]
                                                {
                                                    1.0, 1.0, 1.0, 1.0, 1.0, 1.0
                                                };

                // set the values here for 2.01 version for tatra
                m_expansionRatioByPosition[1] = new double[]
                                                {
                                                    0.60, 
                                                    0.60, 
                                                    0.60, 
                                                    0.60, 
                                                    0.60, 
                                                    0.60
                                                };
            }

            // return value
            return m_expansionRatioByPosition[position];
        }

        /// <summary>
        /// Get LTASS Offset per channel for this position
        /// </summary>
        /// <returns>list of channel LTASS offsets</returns>
        protected override double[] GetLTASSOffsetsByPosition()
        {
            // warning - no need to calculate ltass offsets because we are not expanding
            return m_LTASSOffsets;
        }
    }
}
