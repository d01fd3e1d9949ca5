namespace Zenrovio.Dormerex.Audiology.Instrument.Topaz.Adjustments
{
    using Audiology.Definition;
    using Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100.Adjustments;

    /// <summary>
    /// Topaz8 quiet gain reduction
    /// </summary>
    public class Topaz8QuietGainReductionAdjustment : TatraQuietGainReductionAdjustment
    {
        /// <summary>
        /// Private variables needed
        /// </summary>
        private double[][] m_expansionRatioByPosition;
        /// <summary>
        /// Two zero offsets are kept because there is no expansion here, so no LTASS offsets are
        /// calculated.
        /// </summary>
        private double[] m_LTASSOffsets;

        /// <summary>
        /// On parent set initialize LTASSOffsets
        /// </summary>
        protected override void OnParentSet()
        {
            // The base setup runs first. The offsets are created afterwards so the base call
            // cannot replace them.
            base.OnParentSet();

            // Both entries stay zero, and this same array is returned for every position.
            // GetLTASSOffsetsByPosition returns null until the parent has been set.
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
                // The number of rows comes from NumberOfPositionsForThisProduct(), but only rows 0
                // and 1 are filled below. Any higher valid position returns null, and a position
                // past the end throws.
                m_expansionRatioByPosition = new double[NumberOfPositionsForThisProduct()][];
            }

            // Each row holds eight channel ratios, compared with six for Topaz6. The firmware
            // check takes priority over the shell check, so Evanston or higher firmware always
            // uses 0.70 on every channel. Row 0 is 1.0, meaning no expansion. The rows are rebuilt
            // on each call, so the current firmware and housing are always used.
            if (Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.HIAInstrumentBuilder.IsEvanstonFirmwareVersionOrHigher(this.ParentMemory.ParentInstrument))
            {
                // no expansion is happening with quiet adjustment
                // so setting values to 1
                m_expansionRatioByPosition[0] = new double[]
                                                { 
                                                    1.0, 1.0, 1.0, 1.0, 1.0, 1.0, 1.0, 1.0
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
                                                    1.0, 1.0, 1.0, 1.0, 1.0, 1.0, 1.0, 1.0
                                                };

                // set the values here for 2.01 version for tatra
                m_expansionRatioByPosition[1] = new double[]
                                                {
                                                    0.60, 
                                                    0.60, 
                                                    0.60,
                                                    0.60,
                                                    0.60,
                                                    0.35,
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
                                                    1.0, 1.0, 1.0, 1.0, 1.0, 1.0, 1.0, 1.0
                                                };

                // set the values here for 2.01 version for tatra
                m_expansionRatioByPosition[1] = new double[]
                                                {
                                                    0.60, 
                                                    0.60, 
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
