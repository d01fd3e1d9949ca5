using System;
using System.Globalization;
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Engineering.Instrument;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
    /// <summary>
    /// HIA threshold spectrum type adjustment. This adjustment does not have any public members because the dependent adjustments are virtual.
    /// </summary>
    public class HIAThresholdSpectrumType : HIAThresholdFrequencyAdjustmentBase
    {
        #region Constants

        /// <summary>
        /// Offsets added to the looked-up threshold. Note that the Average position gets
        /// LOUD_PRESCRIBED and GAverage gets AVERAGE_PRESCRIBED.
        /// </summary>
        private const int AVERAGE_PRESCRIBED = 15;
        private const int LOUD_PRESCRIBED = 30;
        private const int SOFT_PRESCRIBED = 0;

        #endregion Constants

        #region Nested Types

        /// <summary>
        /// Values stored per memory in the fitting MDA. They are distinct from the slider
        /// positions.
        /// </summary>
        private enum ThresholdSpectrumMdaPosition
        {
            Speech,
            Flat
        }

        #endregion Nested Types

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="HIAThresholdSpectrumType"/> class.
        /// </summary>
        public HIAThresholdSpectrumType()
        {
            m_name = CommonStrings.kWCTaThresholdSpectrumTypeAdjustmentName;
            m_ToolTipTextBase = AudiologyTranslator.GetString(AudiologyStringKeys.HiaAdjustmentThresholdSpectrumTypeToolTip);
            m_undoText = AudiologyTranslator.GetString(AudiologyStringKeys.HiaAdjustmentThresholdSpectrumTypeUndoText);
        }

        #endregion Constructors

        #region Properties

        public override int[] ChannelRange
        {
            get { return new[] { 0, 1, 2, 3, 4, 5, 6, 7 }; }
        }
        
        #endregion Properties

        #region Methods

        /// <summary>
        /// Only the speech positions from Soft to Average move the audiogram thresholds. The Flat
        /// position does not.
        /// </summary>
        protected override bool SpectrumTypeAllowsThisToBeChangedRightNow()
        {
            return
                ParentMemory.Adjustments[CommonStrings.kWCTaThresholdSpectrumTypeAdjustmentName]
                    .Position >=
                (int)ThresholdSpectrumPosition.Soft &&
                ParentMemory.Adjustments[CommonStrings.kWCTaThresholdSpectrumTypeAdjustmentName]
                    .Position <= (int)ThresholdSpectrumPosition.Average;
        }

        protected override void OnParentSet()
        {
            m_taper = ((HIAInstrument)m_parentInstrument).TaperLookup.GetAdjustmentTaper(m_name);
        }

        protected override double OnGetCompressionThreshold(int channelIndex, int dspChannelIndexForThisHiaChannel, int position)
        {
            var hiaChannel = ParentMemory.Channels[channelIndex] as HIAChannel;
            var threshold = CommonFunctions.LookupAugmentedCompressionThreshold(hiaChannel.DSPChannels[dspChannelIndexForThisHiaChannel].LowFrequency, hiaChannel.DSPChannels[dspChannelIndexForThisHiaChannel].HighFrequency, ParentMemory.ParentInstrument.Definition.AudiologyInstrumentConfig);
            switch (position)
            {
                // Only these three positions have a threshold, so any other position, including
                // Flat, throws here.
                case (int)ThresholdSpectrumPosition.Soft:
                    threshold += SOFT_PRESCRIBED;
                    break;
                case (int)ThresholdSpectrumPosition.GAverage:
                    threshold += AVERAGE_PRESCRIBED;
                    break;
                case (int)ThresholdSpectrumPosition.Average:
                    threshold += LOUD_PRESCRIBED;
                    break;
                default:
                    throw new ArgumentException(string.Format(CultureInfo.CurrentCulture, "Invalid position {0} for {1} adjustment", position, Name));
            }

            return threshold;
        }

        protected override void OnSyncPositionWithParameters(bool trusted)
        {
            var mda = (FittingMdaBase)ParentMemory.ParentInstrument.FittingMDA;

            //  Get the original position from the adjustment
            int position = Position;
            //  Get the current adjustment value
            double currentValue = Value;

            //  Get the MDA position from this adjustment
            int memoryThresholdSpectrumType = mda.GetMemoryThresholdSpectrumType(ParentMemory.MemoryIndex);

            // Out-of-range MDA values are clamped. Setting currentValue to int.MinValue forces the
            // untrusted branch below to rewrite firmware.
            if (memoryThresholdSpectrumType < (int)ThresholdSpectrumMdaPosition.Speech)
            {
                memoryThresholdSpectrumType = (int)ThresholdSpectrumMdaPosition.Speech; //  Force speech thresholds in the hope that this is a speech program
                currentValue = int.MinValue; //  This didn't resolve to a real position, so it definitely won't be equal to the current position
            }
            else if (memoryThresholdSpectrumType > (int)ThresholdSpectrumMdaPosition.Flat)
            {
                memoryThresholdSpectrumType = (int)ThresholdSpectrumMdaPosition.Flat; //  Force flat thresholds in the hope that this is a music program
                currentValue = int.MinValue; //  This didn't resolve to a real position, so it definitely won't be equal to the current position
            }

            // Falls back to Soft unless the speech branch finds a nearer position or the type is
            // Flat.
            int nearestPositionToFirmware = (int)ThresholdSpectrumPosition.Soft;

            if (memoryThresholdSpectrumType == (int)ThresholdSpectrumMdaPosition.Speech)
            {
                var instrument = (HIAInstrument)ParentMemory.ParentInstrument;
                var memoryType = CommonAdjustmentFunctions.GetFirmwareMemory(ParentMemory.MemoryIndex);

                //  Get the compression threshold from the first channel that is supposed to be affected by this adjustment
                double firstThresholdForThisMemory =
                    instrument.GetParamValue(memoryType, ParamIdentifierAcoustic.CompressionThreshold,
                        ChannelRange[0]);

                //  Get the taper and CTs for this position
                var numPositions = Taper.Count == 4 ? Taper.Count - 1 : Taper.Count; //  If this is four positions, remove the last one because we will not use it. (For safety--a bad exe could accidentally create this.)
                var thresholds = new double[numPositions];
                for (var i = 0; i < numPositions; i++)
                {
                    thresholds[i] = this.OnGetCompressionThreshold(this.ChannelRange[0], 0, i);
                }

                nearestPositionToFirmware = new Taper(thresholds).FindNearestPositionForValue(firstThresholdForThisMemory);
            }
            
            // The flat sliders are enabled only while the type is Flat. This is set on every sync,
            // so it never lags the MDA.
            if (memoryThresholdSpectrumType == (int)ThresholdSpectrumMdaPosition.Flat)
            {
                nearestPositionToFirmware = (int)ThresholdSpectrumPosition.Flat;

                ((HIAThresholdFrequencyFlatAdjustmentBase)ParentMemory.Adjustments[CommonStrings.kWCTaThresholdLowFrequencyFlatAdjustmentName]).SetEnabledInternal(true);
                ((HIAThresholdFrequencyFlatAdjustmentBase)ParentMemory.Adjustments[CommonStrings.kWCTaThresholdHighFrequencyFlatAdjustmentName]).SetEnabledInternal(true);
            }
            else
            {
                ((HIAThresholdFrequencyFlatAdjustmentBase)ParentMemory.Adjustments[CommonStrings.kWCTaThresholdLowFrequencyFlatAdjustmentName]).SetEnabledInternal(false);
                ((HIAThresholdFrequencyFlatAdjustmentBase)ParentMemory.Adjustments[CommonStrings.kWCTaThresholdHighFrequencyFlatAdjustmentName]).SetEnabledInternal(false);
            }

            // Taper must have an entry at Flat's position as well as the speech ones.
            double firmwareValue = Taper[nearestPositionToFirmware];
            if (position == nearestPositionToFirmware)
            {
                //  Nothing to do if things are already in sync
                //  The events get fired on the first sync from firmware, set with the default that was calculated from initiation, when there was no fitting indication.
                if (!trusted)
                {
                    if(currentValue != firmwareValue)
                    {
                        OnSetPositionInternally(new AdjustmentPositionChangeAttemptedEventArgs(position, nearestPositionToFirmware, nearestPositionToFirmware));
                    }
                }
            }
            else
            {
                if (trusted)
                {
                    SetPositionInternallyWithoutParameterChanges(nearestPositionToFirmware);

                    CalculateAndSetPerformanceString(nearestPositionToFirmware);

                    return;
                }

                SetPositionInternally(nearestPositionToFirmware);

            }
            
        }

        protected override void OnSetPositionInternally(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            ChangeThingsThatAffectMyself(e);
        }

        /// <summary>
        /// m_position is updated before the MDA and thresholds, so the base's spectrum type check
        /// reads the new position, and dependents are updated after it.
        /// </summary>
        protected override void OnSetPositionExternally(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            m_position = e.NewPosition;
            ChangeThingsThatAffectMyself(e);
            ChangeThingsThatAffectOtherAdjustments(e);
        }

        protected override void ChangeThingsThatAffectMyself(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            var mda = (FittingMdaBase)ParentMemory.ParentInstrument.FittingMDA;
            int newMemoryThresholdSpectrumType;
            if (e.NewPosition == (int)ThresholdSpectrumPosition.Flat)
            {
                newMemoryThresholdSpectrumType = (int)ThresholdSpectrumMdaPosition.Flat;
            }
            else
            {
                newMemoryThresholdSpectrumType = (int)ThresholdSpectrumMdaPosition.Speech;
            }

            mda.SetMemoryThresholdSpectrumType(ParentMemory.MemoryIndex, newMemoryThresholdSpectrumType);

            // When the type is Flat, the thresholds are left to the flat sliders and only the
            // label is updated.
            if (e.NewPosition >= (int)ThresholdSpectrumPosition.Soft && e.NewPosition <= (int)ThresholdSpectrumPosition.Average) // Only adjust my audiogram thresholds because its ok to use the speech to loud type taper when flats are involved
            {
                base.ChangeThingsThatAffectMyself(e);
            }
            else
            {
                CalculateAndSetPerformanceString(e.NewPosition);
            }
        }

        protected override void ChangeThingsThatAffectOtherAdjustments(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            var threshAdjustments = new HIAThresholdFrequencyFlatAdjustmentBase[]{(HIAThresholdFrequencyFlatAdjustmentBase)ParentMemory.Adjustments[CommonStrings.kWCTaThresholdLowFrequencyFlatAdjustmentName],(HIAThresholdFrequencyFlatAdjustmentBase)ParentMemory.Adjustments[CommonStrings.kWCTaThresholdHighFrequencyFlatAdjustmentName]};

            // Switching to Flat puts both flat sliders back at their default positions.
            if (e.NewPosition == (int)ThresholdSpectrumPosition.Flat)
            {
                // The defaults are set anyway when you toggle between the speech and flat position,
                // because sync position with parameters will find the relative position in the taper to use, but it doesn't hurt to set it twice.
                // First reset the taper positions
                foreach (HIAThresholdFrequencyFlatAdjustmentBase adjustment in threshAdjustments)
                {
                    SetThresholdFrequency(adjustment);
                }
                SetEnabledAdjustment(threshAdjustments, true);
            }
            else
            {
                base.ChangeThingsThatAffectOtherAdjustments(e);
                SetEnabledAdjustment(threshAdjustments, false);
            }
        }

        private static void SetEnabledAdjustment(IAdjustment[] adjustments, bool isEnabled)
        {
            foreach (IAdjustment adjustment in adjustments)
            {
                (adjustment as HIAThresholdFrequencyAdjustmentBase).SetEnabledInternal(isEnabled);
            }
        }

        /// <summary>
        /// Setting Position to its current value may not recalculate, so the default is forced
        /// through ReCalculateFirmware in that case.
        /// </summary>
        private static void SetThresholdFrequency(HIAThresholdFrequencyFlatAdjustmentBase adjustment)
        {
            if (adjustment == null)
            {
                throw new NullReferenceException("Null reference to an adjustment in SetThresholdLowFrequency.");
            }

			if (adjustment.Position == adjustment.GetDefaultPosition())
            {
                adjustment.ReCalculateFirmware();
            }
            else
            {
                adjustment.Position = adjustment.GetDefaultPosition();
            }
        }

        protected override void CalculateAndSetPerformanceString(int position)
        {
            // The label list is built once on first use and reused afterwards.
            if (!m_performanceListFilled)
            {
                m_performanceStringList = ((HIAInstrument) m_parentInstrument).TaperLookup.FillPerformanceStringList(Name, Taper);
                m_performanceListFilled = true;
            }

            SetPerformanceString(m_performanceStringList[position]);
        }

        #endregion Methods
    }
}
