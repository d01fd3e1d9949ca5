#region Using Directives

using System;
using System.Text;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Engineering.Instrument;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;
using Zenrovio.Dormerex.Audiology.Definition;
using System.Globalization;

#endregion

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
	/// <summary>
	/// This is the base class for low threshold adjustments, which are instantiated per program and per channel.
	/// </summary>
	public abstract class HIALowThresholdAdjustment : HIAChannelAdjustmentBase
	{
		#region Protected Fields

		/// <summary>
		/// The taper value that corresponds to the catalog compression threshold. Taper offsets are
		/// measured relative to this value.
		/// </summary>
		protected double m_DefaultValueForThisChannel;

		#endregion 

		#region Protected Methods

		/// <summary>
		/// Looks up the taper which is overridden in derived classes.
		/// </summary>
		/// <param name="channelIndex">The channel index for which the taper information is needed.</param>
		/// <returns>An array of the channel-specific lot values.</returns>
		protected abstract double[] LookUpTaperForChannel(int channelIndex);

		/// <summary>
		/// Returns the default taper value (lot value), which is implemented in the derived class.
		/// </summary>
		/// <param name="channelIndex">Channel index for which to retrieve the default lot value.</param>
		/// <returns>The default lot value for the given channel index.</returns>
		protected abstract double LookUpDefaultTaperValueForChannel(int channelIndex);

		#endregion 

		#region Protected Constructors
		protected HIALowThresholdAdjustment()
		{
			m_name = "LowThreshold";
			m_undoText = AudiologyTranslator.GetString(AudiologyStringKeys.LowThresholdUndoText);
		}

		#endregion 

		#region Public Properties



		#endregion 

		#region Overridden Methods

		public override AdjustmentType AdjustmentType
		{
			get { return AdjustmentType.Discrete; }
		}

		protected override void OnSyncPositionWithParameters(bool trusted)
		{
			HIAInstrument instrument = (HIAInstrument)ParentChannel.ParentMemory.ParentInstrument;
			HIAChannel channel = ParentChannel as HIAChannel;
			MemoryTypeID converterType = CommonAdjustmentFunctions.GetFirmwareMemory(ParentChannel.ParentMemory.MemoryIndex);
			double dependentValue = this.Value;

			int newPosition = this.m_position;
			double dependentParamSetting = -1;
			double newTaperValue = -1;
			int nearestTaperPoint = -1;
			double newlowThreshold = -1;
			double currentUcl;

			
			int newPositionIndex;
			int[] vote = new int[Taper.Count];
			

			// In the trusted case only the first DSP channel is read. In the untrusted case every
			// DSP channel votes on the position.
			if (trusted)
			{
				currentUcl = instrument.GetParamValue(converterType, ParamIdentifierAcoustic.CompressionThreshold60, channel.DSPChannels[0].ChannelIndex);
				dependentParamSetting = CommonFunctions.LookupAugmentedCompressionThreshold(
					channel.DSPChannels[0].LowFrequency, 
					channel.DSPChannels[0].HighFrequency,
                    ParentChannel.ParentMemory.ParentInstrument.Definition.AudiologyInstrumentConfig);

				// Maps CT60 back onto the taper. For example, with CT60 = 52, a looked-up
				// threshold of 50 and a default of 0, the taper value is 2.
				newTaperValue = currentUcl - dependentParamSetting + m_DefaultValueForThisChannel;
				nearestTaperPoint = Taper.FindNearestPositionForValue(newTaperValue);
				newlowThreshold = dependentParamSetting + (this.Taper[nearestTaperPoint] - m_DefaultValueForThisChannel);
				
			}
			else
			{
                

				newPositionIndex = 0;



				for (int dsp = 0; dsp < channel.DSPChannels.Length; dsp++)
				{
					currentUcl = instrument.GetParamValue(converterType, ParamIdentifierAcoustic.CompressionThreshold60, channel.DSPChannels[dsp].ChannelIndex);
					dependentParamSetting = CommonFunctions.LookupAugmentedCompressionThreshold(
						channel.DSPChannels[dsp].LowFrequency, 
						channel.DSPChannels[dsp].HighFrequency,
						ParentChannel.ParentMemory.ParentInstrument.Definition.AudiologyInstrumentConfig);
					newTaperValue = currentUcl - dependentParamSetting + m_DefaultValueForThisChannel;
					newPositionIndex = Taper.FindNearestPositionForValue(newTaperValue); 
					// Each DSP channel casts one vote for its nearest taper index. VoteOnPosition
					// then picks a single position.
					vote[newPositionIndex]++;
				}
				nearestTaperPoint = CommonAdjustmentFunctions.VoteOnPosition(vote);
				newlowThreshold = dependentParamSetting + (this.Taper[nearestTaperPoint] - m_DefaultValueForThisChannel);
			}


            // Check to make sure we are already in our trusted position (taper position) and the CT60 
            // has been properly aligned with this adjustment's taper.
            if (newPosition == nearestTaperPoint)
            {

                // The position already matches, but the stored value differs from the snapped
                // threshold. Firmware is rewritten so CT60 lands exactly on the taper point.
                if (!trusted && (dependentValue != newlowThreshold))
                {
                    OnSetPositionInternally(new AdjustmentPositionChangeAttemptedEventArgs(newPosition, nearestTaperPoint, nearestTaperPoint));
                }
                return;
            }

			//If we are in another position (taper) then update the CT60 value
			if (trusted )
			{
				// In the trusted case only the position and the display are updated, and the
				// firmware parameters are left as they are.
				this.SetPositionInternallyWithoutParameterChanges(nearestTaperPoint);
				this.CalculateAndSetPerformanceString(nearestTaperPoint);
			}
			else
			{
                //Update position.
                SetPositionInternally(nearestTaperPoint);

            }
		}

		protected override void OnParentSet()
		{
			double[] lot = LookUpTaperForChannel(ParentChannel.ChannelIndex);
			
            // The taper comes from per-channel values, not from the shared taper lookup.
            m_taper = new Taper(lot);
			m_DefaultValueForThisChannel = LookUpDefaultTaperValueForChannel(ParentChannel.ChannelIndex);
            m_ToolTipTextBase = AudiologyTranslator.GetString(AudiologyStringKeys.LowThresholdBase).Trim() + " " + (ParentChannel.ChannelIndex + 1).ToString(CultureInfo.CurrentCulture) + " " +
                                    AudiologyTranslator.GetString(AudiologyStringKeys.AdjustmentToolTipClickAndDrag).Trim();
            
			CalculateAndSetPerformanceString(m_position);

		}

		/// <summary>
		/// This method causes a refitting.  See the OnSetPositionExternally method.
		/// </summary>
		/// <param name="e">The position change arguments.</param>
		protected override void OnSetPositionInternally(AdjustmentPositionChangeAttemptedEventArgs e)
		{
			ChangeThingsThatAffectMyself(e);
		}
		
		/// <param name="e">This parameter contains all the parameters of the adjustment including the new position.</param>
		protected override void OnSetPositionExternally(AdjustmentPositionChangeAttemptedEventArgs e)
		{
			ChangeThingsThatAffectMyself(e);
			// The threshold is written first because the GLoud recalculation reads the new CT60.
			ChangeThingsThatAffectGainAdjustments(e);
		}

		protected override void OnModelChanged(int memoryIndexAffected)
		{
			if (this.ParentChannel.ParentMemory.MemoryIndex == memoryIndexAffected)
			{
				CalculateAndSetPerformanceString(m_position);
			}
		}

        #endregion

        #region Internal Methods

        internal void ReCalculateFirmware()
        {
            AdjustmentPositionChangeAttemptedEventArgs eventArgs = new AdjustmentPositionChangeAttemptedEventArgs(this.m_position, this.m_position, this.m_position);
            ChangeThingsThatAffectMyself(eventArgs);
            ReCalculateFirmwareAfterCrossoverChange(eventArgs);
        }

        internal void ReCalculateFirmwareAfterCrossoverChange(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            ChangeThingsThatAffectGainAdjustments(e);
        }

		internal void SetPositionInternallyPlusGainAdjustments(int newPosition)
		{
			AdjustmentPositionChangeAttemptedEventArgs e = new AdjustmentPositionChangeAttemptedEventArgs(this.m_position, newPosition, newPosition);

			this.SetPositionInternally(newPosition);
			ChangeThingsThatAffectGainAdjustments(e);
		}

		#endregion 

		#region Protected Methods

        /// <summary>
        /// Calculates the percent speech compression slope.
        /// </summary>
        /// <param name="TComp">Compression Threshold.</param>
        /// <param name="GComp">Sound pressure level at compression.</param>
        /// <param name="TLoud">Loud threshold input level at very loud.</param>
        /// <param name="GLoud">Gain at very loud.</param>
        /// <returns>Compression slope percent speech.</returns>
        protected static double CalculateSpeechCompressionSlope(double TComp, double GComp, double TLoud, double GLoud)
        {
            // This is the gain difference over the threshold difference. It is undefined when
            // TComp equals TLoud.
            return (GComp - GLoud) / (TComp - TLoud);
        }

		protected void CalculateAndSetPerformanceString(int position)
		{
			this.SetPerformanceString(this.Taper[position].ToString(CultureInfo.CurrentCulture) + " dB");
		}

		/// <summary>
		/// Returns the default taper position, or it's closest match, which should be the same value if provided
		/// by the target generation component.
		/// </summary>
		/// <returns>Returns the default taper position, or it's closest match.</returns>
		public virtual int GetDefaultLTASSPosition()
		{
			return this.m_taper.FindNearestPositionForValue(LookUpDefaultTaperValueForChannel(this.ParentChannel.ChannelIndex));
		}

        #endregion

        #region Public Properties

        public double[] DefaultCompressionThresholdsValuesFromProductCatalog
        {
          get;set;
        }

        #endregion

        #region Public Methods

        public virtual void SetCompressionThresholdValuesPerChannel(double[] defaultCompressionThresholdsValuesFromProductCatalog)
        {
            //override as needed
        }

		#endregion 

		#region Private Methods

		/// <summary>
		/// This method causes the CT(60) parameter to update and sets the performane string.
		/// </summary>
		protected virtual void ChangeThingsThatAffectMyself(AdjustmentPositionChangeAttemptedEventArgs e)
		{
			IAudiologyInstrument instrument = ParentChannel.ParentMemory.ParentInstrument;
			HIAChannel channel = ParentChannel as HIAChannel;
			MemoryTypeID converterType = CommonAdjustmentFunctions.GetFirmwareMemory(ParentChannel.ParentMemory.MemoryIndex);
			HIAInstrument hiaInstrument = (HIAInstrument)ParentChannel.ParentMemory.ParentInstrument;

			for (int dspIndex = 0; dspIndex < channel.DSPChannels.Length; dspIndex++)
			{
				double dependentParamSetting = CommonFunctions.LookupAugmentedCompressionThreshold(
					channel.DSPChannels[dspIndex].LowFrequency, 
					channel.DSPChannels[dspIndex].HighFrequency,
                    ParentChannel.ParentMemory.ParentInstrument.Definition.AudiologyInstrumentConfig);
				// The taper offset from the default is added to the catalog threshold. For
				// example, a looked-up value of 50, a taper value of 3 and a default of 0 give a
				// CT60 of 53.
				double newCt60 = dependentParamSetting + (this.Taper[e.NewPosition] - m_DefaultValueForThisChannel);

				bool extendedGainRange = false;
								
				if(instrument.Definition.AudiologyInstrumentConfig.ProductFamilyGroup == ProductFamilyGroup.Yoda)				
				{
					// This single combination of position and DSP channel index is written with
					// the extended gain range flag.
					if(e.NewPosition == 9 && channel.DSPChannels[dspIndex].ChannelIndex == 7)
					{
						extendedGainRange = true;
					}
				}
				hiaInstrument.SetParamValue(converterType, ParamIdentifierAcoustic.CompressionThreshold60, channel.DSPChannels[dspIndex].ChannelIndex, newCt60, extendedGainRange);
				double maxssoutThreshold = dependentParamSetting;
				// CT50 is CT60 capped at the looked-up threshold. For example, with a looked-up
				// value of 50, a CT60 of 47 gives CT50 = 47, and a CT60 of 53 gives CT50 = 50.
				if (newCt60 < maxssoutThreshold)
				{
					hiaInstrument.SetParamValue(converterType, ParamIdentifierAcoustic.CompressionThreshold50, channel.DSPChannels[dspIndex].ChannelIndex, newCt60, extendedGainRange);
				}
				else
				{
					hiaInstrument.SetParamValue(converterType, ParamIdentifierAcoustic.CompressionThreshold50, channel.DSPChannels[dspIndex].ChannelIndex, maxssoutThreshold, extendedGainRange);
				}
			}
			CalculateAndSetPerformanceString(e.NewPosition);
		}

		protected virtual void ChangeThingsThatAffectGainAdjustments(AdjustmentPositionChangeAttemptedEventArgs e)
		{
			IAudiologyInstrument instrument = ParentChannel.ParentMemory.ParentInstrument;
			HIAChannel channel = ParentChannel as HIAChannel;
			MemoryTypeID converterType = CommonAdjustmentFunctions.GetFirmwareMemory(ParentChannel.ParentMemory.MemoryIndex);
			HIAInstrument currentInstrument = (HIAInstrument)ParentChannel.ParentMemory.ParentInstrument;
			IChannelAdjustment loud = ParentChannel.Adjustments["GLoud"];
			

			
			int[] vote = new int[loud.Taper.Count];
			int nearestTaperValue = int.MinValue;
            int currentPosition = int.MinValue;
			for (int dspIndex = 0; dspIndex < channel.DSPChannels.Length; dspIndex++)
			{
                
				double dependentParamSetting = currentInstrument.GetParamValue(
					converterType, 
					ParamIdentifierAcoustic.CompressionThreshold60, 
					channel.DSPChannels[dspIndex].ChannelIndex);
				double gainAtKneePoint = currentInstrument.GetParamValue(
					converterType, 
					ParamIdentifier.HardwareGainAtKneepoint, 
					channel.DSPChannels[dspIndex].ChannelIndex);
                 currentPosition = loud.Position;
                 double hardwareCompressionRatio = currentInstrument.GetParamValue(
					converterType,
					ParamIdentifier.HardwareGainCompressionRatio,
					channel.DSPChannels[dspIndex].ChannelIndex);
				// This reverses the ratio-from-slope formula used by GSoft. A ratio of 2 gives a
				// slope of -0.5.
				double slope = 1.0 / hardwareCompressionRatio - 1.0;
				// Extrapolates the gain from the knee out to the 90 dB loud input, then takes off
				// the channel maximum to reach GLoud's relative taper scale.
				double newDigitalGain = gainAtKneePoint - slope * (dependentParamSetting - 90.0);
				// Adjust digital gain down by the channel gain.
				newDigitalGain -= (ParentChannel as HIAChannel).MaxChannelGain;
				nearestTaperValue = loud.Taper.FindNearestPositionForValue(newDigitalGain);
				vote[nearestTaperValue]++;
			}

			nearestTaperValue = CommonAdjustmentFunctions.VoteOnPosition(vote);
			// currentPosition is GLoud's position, which does not change inside the loop. When the
			// vote matches it, only the firmware is refreshed, because setting Position would not
			// move anything.
			if (currentPosition == nearestTaperValue)
			{
				((HIAGLoudAdjustment)loud).ReCalculateFirmware();
				return;
			}

			loud.Position = nearestTaperValue;
		}

		#endregion 
	}
}
