/*
 * Supplies expansion ratios for each quiet gain-reduction position from one of three fixed tables,
 * chosen by firmware level and fitting. It also returns a stored two-entry LTASS offset array.
 */
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100.Adjustments;
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;


namespace Zenrovio.Dormerex.Audiology.Instrument.Topaz.Adjustments
{
    public class Topaz4QuietGainReductionAdjustment : TatraQuietGainReductionAdjustment
    {
        private double[][] m_expansionRatioByPosition;
        private double[] m_LTASSOffsets;

        /// <summary>
        /// Allocates the offset array after the parent is set. Its two values stay at zero in this
        /// class, and the same array is returned for every call to GetLTASSOffsetsByPosition.
        /// </summary>
        protected override void OnParentSet()
        {
            base.OnParentSet();
            //these are all calculated at the rig for proprietary products
            //we just need to hold values here so we can pass them back on
            m_LTASSOffsets = new double[2];
        }

        protected override double[] GetParameterValuesForExpansionRatioForAllChannelsAtPosition(int position)
        {
            if (m_expansionRatioByPosition == null)
            {
                // Allocated once, with one slot per product position. Only slots 0 and 1 are
                // filled below, and every call refills both, so a change in firmware or
                // configuration shows up on the next call.
                m_expansionRatioByPosition = new double[NumberOfPositionsForThisProduct()][];
            }

            #region WSE - WSR Matrix Magic, Cannonball - AV, Evanston - * 
            // The Evanston-or-higher firmware check comes first, ahead of the open-fit check. Open
            // fits are OpenBTE with a matrix gain of at most 50, or BTEOM on an OpenEar model.
            if (HIAInstrumentBuilder.IsEvanstonFirmwareVersionOrHigher(ParentMemory.ParentInstrument))
            { 
                // In all three cases, position 0 holds 1 in each of its four entries.
                m_expansionRatioByPosition[0] = new double[]
                                                {
                                                    1, 1, 1, 1
                                                };

                m_expansionRatioByPosition[1] = new double[]
                                                { 
                                                    0.70, 0.70, 0.70, 0.70
                                                };
            }
            else if ((ParentMemory.ParentInstrument.Definition.AudiologyInstrumentConfig.ShellCode == ShellCode.OpenBTE &&
                      ParentMemory.ParentInstrument.Definition.AudiologyInstrumentConfig.Matrix.Gain <= 50) ||
                     (ParentMemory.ParentInstrument.Definition.AudiologyInstrumentConfig.ShellCode == ShellCode.BTEOM &&
                      ParentMemory.ParentInstrument.Model.OpenEar))
            {
                m_expansionRatioByPosition[0] = new double[]
                                                    {1, 1, 1, 1};
                // Only the open-fit table varies across its entries, falling from 0.6 to 0.35.
                m_expansionRatioByPosition[1] = new double[]
                                                    {0.6, 0.6, 0.45, 0.35};

            }
            else 
            {
                m_expansionRatioByPosition[0] = new double[]
                                                { 
                                                    1, 1, 1, 1
                                                };

                m_expansionRatioByPosition[1] = new double[]
                                                {
                                                    0.6, 0.6, 0.6, 0.6
                                                };
            }
            #endregion

            // The position indexes the array directly, with no range check.
            return m_expansionRatioByPosition[position];
        }

        protected override double[] GetLTASSOffsetsByPosition()
        {
            return m_LTASSOffsets;
        }
    }
}
