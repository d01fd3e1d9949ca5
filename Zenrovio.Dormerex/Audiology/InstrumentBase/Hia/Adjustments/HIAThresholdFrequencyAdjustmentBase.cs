using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Instrument;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
	public abstract class HIAThresholdFrequencyAdjustmentBase: HIAMemoryAdjustmentBase
	{
		/// <summary>
		/// A ratio of 3.33 matches the slope 1/3.33 - 1, about -0.6997.
		/// </summary>
		protected const double MAX_SPEECH_COMPRESSION_RATIO = 3.33;
		protected const double MAX_SPEECH_COMPRESSION_SLOPE = -0.6996996996996997;

        public abstract int[] ChannelRange { get; }

		protected abstract void CalculateAndSetPerformanceString(int position);
		protected abstract double OnGetCompressionThreshold(int channelIndex, int dspChannelIndexForThisHiaChannel, int position);
		protected abstract bool SpectrumTypeAllowsThisToBeChangedRightNow();



        public override AdjustmentType AdjustmentType { get { return AdjustmentType.Adaption; } }


		protected override void OnParentSet()
		{
			//set my firmware position initially based on the model
			OnModelChanged(ParentMemory.MemoryIndex);
			CalculateAndSetPerformanceString(m_position);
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
		/// Other memories' model changes are ignored; for this memory only the label is recomputed.
		/// </summary>
		protected override void OnModelChanged(int memoryIndexAffected)
		{
			//ignore notification if this agj is for another memory
			if (this.ParentMemory.MemoryIndex != memoryIndexAffected)
			{
				return;
			}
			//we are affected by spec changes and the dsps being equated
			//the only thing that can be affected is the max output levels
			//then we need to update our performance string
			CalculateAndSetPerformanceString(m_position);


		}
		internal void ReCalculateFirmware()
		{
			AdjustmentPositionChangeAttemptedEventArgs e =
				new AdjustmentPositionChangeAttemptedEventArgs(m_position, m_position, m_position);
			ChangeThingsThatAffectMyself(e);
		}

		protected virtual void ChangeThingsThatAffectMyself(AdjustmentPositionChangeAttemptedEventArgs e)
		{
			// When the spectrum type forbids changes, the requested position is reverted in the
			// event args and nothing is written.
			if (!SpectrumTypeAllowsThisToBeChangedRightNow())
			{
				e.NewPosition = e.OldPosition;
				return;
			}

			MemoryTypeID tFirmwareMemoryId = CommonAdjustmentFunctions.GetFirmwareMemory(ParentMemory.MemoryIndex);
			HIAInstrument hiaInstrument = (HIAInstrument)ParentMemory.ParentInstrument;
			foreach (int i in this.ChannelRange)
			{
				HIAChannel tChannel = this.ParentMemory.Channels[i] as HIAChannel;
				int tDSPCount = tChannel.DSPChannels.Length;
				for (int tDsp = 0; tDsp < tDSPCount; tDsp++)
				{
					//two calculations:
					//1.  calculate the new thresholds
					double thresholdValue = OnGetCompressionThreshold(i, tDsp, e.NewPosition);
                    // Only on this product family, at position 9 and for DSP channel 7, the write
                    // is flagged for the retrofit handling.
                    var retroFitToV2Intensity = hiaInstrument.Definition.AudiologyInstrumentConfig.ProductFamilyGroup == ProductFamilyGroup.Z_Series_PilotV2 && e.NewPosition == 9 && tChannel.DSPChannels[tDsp].ChannelIndex == 7;
                    hiaInstrument.SetParamValue(tFirmwareMemoryId, 
						ParamIdentifierAcoustic.NS3_KneePointVolume, 
						tChannel.DSPChannels[tDsp].ChannelIndex, 
						thresholdValue, 
						retroFitToV2Intensity);
					//2.  get the expansion thresholds for this frequency (that's hard coded) and compare to the threshold value.
					// we don't recalculate the expansion thresholds, we might adjust them for very high thresholds if the expansion
					// threshold is below the threshold.
					double expansionThresholdDefault = GetExpansionThresholdDefault(i, tDsp);
					// The silence knee point is clamped to at most the compression threshold: the
					// expansion default is used unless the threshold is lower.
					if (thresholdValue < expansionThresholdDefault)
					{
						//need to change the knee point.
						hiaInstrument.SetParamValue(tFirmwareMemoryId,
							ParamIdentifierAcoustic.NS3_KneePointSilence,
							tChannel.DSPChannels[tDsp].ChannelIndex,
							thresholdValue, 
							retroFitToV2Intensity);
					}
					else
					{
						//need to change the knee point.
						hiaInstrument.SetParamValue(tFirmwareMemoryId,
							ParamIdentifierAcoustic.NS3_KneePointSilence,
							tChannel.DSPChannels[tDsp].ChannelIndex,
							expansionThresholdDefault, 
							retroFitToV2Intensity);
					}
				}
			}
			CalculateAndSetPerformanceString(e.NewPosition);
		}

		/// <summary>
		/// Recomputes each channel's GLoud from the new threshold so the loud-sound output stays
		/// consistent.
		/// </summary>
		protected virtual void ChangeThingsThatAffectOtherAdjustments(AdjustmentPositionChangeAttemptedEventArgs e)
		{
			
			MemoryTypeID tFirmwareMemoryId = CommonAdjustmentFunctions.GetFirmwareMemory(ParentMemory.MemoryIndex);
			HIAInstrument hiaInstrument = (HIAInstrument)ParentMemory.ParentInstrument;

            foreach (int i in this.ChannelRange)
			{
				double tCompressionThresholdFirmwareValue = hiaInstrument.GetParamValue(
                    tFirmwareMemoryId, ParamIdentifierAcoustic.NS3_KneePointVolume, i);
				double tCompressionRatioFirmwareValue = hiaInstrument.GetParamValue(tFirmwareMemoryId,
					ParamIdentifier.FD3_BaseRGPLimitInputMax,
					i);
				HIAGLoudAdjustment tCompressionGLoudAdjustment = this.ParentMemory.Channels[i].Adjustments["GLoud"] as HIAGLoudAdjustment;
				int tOldCompressionGLoudAdjustmentPosition = tCompressionGLoudAdjustment.Position;
				double tExpansionSlopeFirmwareValue = hiaInstrument.GetParamValue(tFirmwareMemoryId,
					ParamIdentifier.FD3_BaseRGPLimitInputMin,
					i);
				// Inverts the firmware encoding of 1/slope - 1. For example, a stored 0.5 gives a
				// slope of 1/0.5 - 1 = 1.
				double tCompressionSlope = 1.0 / tExpansionSlopeFirmwareValue - 1.0; //expansion slope firmware value is 1/(comp slope) - 1;
				// Extrapolates the output at a 90 dB input. For example, ratio 80, slope -0.5 and
				// threshold 50 give 80 - (-0.5 x -40) = 60, minus the channel's maximum gain.
				double newCompressionGLoudState = tCompressionRatioFirmwareValue - //gloud value = cr fdr value
					(tCompressionSlope * (tCompressionThresholdFirmwareValue - 90)); //- expsloperp1 * (thresholdp904fv - 90)

				newCompressionGLoudState -= ((this.ParentMemory.Channels[i] as HIAChannel).MaxChannelGain);

				int tNewCompressionGLoudAdjustmentPosition = tCompressionGLoudAdjustment.Taper.FindNearestPositionForValue(newCompressionGLoudState);
				//if the gloud isn't the same as it was before, update it
				if (tOldCompressionGLoudAdjustmentPosition == tNewCompressionGLoudAdjustmentPosition)
				{ //the "new" adjustment was probably set by the igging value, add recalc
					tCompressionGLoudAdjustment.ReCalculateFirmware();
				}
				else {
					tCompressionGLoudAdjustment.Position = tNewCompressionGLoudAdjustmentPosition;
				}
			}
		}

        /// <summary>
        /// Looks up the hard-coded expansion threshold for this DSP channel's frequency range on
        /// this instrument configuration.
        /// </summary>
        protected double GetExpansionThresholdDefault(int channelIndex, int dspChannelIndexForThisHiaChannel)
        {
            HIAChannel tChannel = this.ParentMemory.Channels[channelIndex] as HIAChannel;
            return CommonFunctions.LookupAugmentedCompressionThreshold(
                tChannel.DSPChannels[dspChannelIndexForThisHiaChannel].LowFrequency,
                tChannel.DSPChannels[dspChannelIndexForThisHiaChannel].HighFrequency, 
                ((HIAInstrument)this.ParentMemory.ParentInstrument).Definition.AudiologyInstrumentConfig);
        }


        
	}
}
