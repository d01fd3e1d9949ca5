#region Using Directives

using System;
using System.Text;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Engineering.Instrument;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;
using Zenrovio.Dormerex.Audiology.TargetGeneration;
using Zenrovio.Dormerex.Engineering.Firmware;
using System.Globalization;

#endregion

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
	/// <summary>
	/// Represents the GSoft on-instrument adjustment for a Zenrovio HIA powered hearing instrument.
	/// Changing this adjustment via property accessor or command will attempt to change the instrument beyond the limits of the taper for this adjustment.
	/// The user-facing interpretation of this adjustment differs from the majority of the adjustments.  See the manual for details.
	/// </summary>
	public class HIAGSoftAdjustment : HIAChannelAdjustmentBase, ICompressionRatioSupportingAdjustment
	{
		#region Constructors

		/// <summary>
		/// Constructs an HIAGSoftAdjustment instance.
		/// </summary>
		public HIAGSoftAdjustment()
		{
			m_name = "GSoft";
			m_undoText = AudiologyTranslator.GetString(AudiologyStringKeys.GSoftUndoText);
			this.m_validForOneWayMemoryLinking = true;

		}

		#endregion 

		#region Protected Properties

		/// <summary>
		/// Returns the type of this adjustment, which is always AdjustmentType.Continuous.
		/// </summary>
		public override AdjustmentType AdjustmentType
		{
			get { return AdjustmentType.Continuous; }
		}

		#endregion 

	    #region Overridden Methods

		/// <summary>
		/// This method call chain initializes this adjustment.  This method is not intended
		/// to be called directly through SetParentChannel.
		/// </summary>
		protected override void OnParentSet()
		{
			// The taper key depends on the instrument's gain slider range, so the taper has to be
			// loaded before anything reads Taper for this channel.
			InitializeTaper();
			m_parentMemory = this.ParentChannel.ParentMemory;
		    string toolTipText = string.Empty;
			toolTipText = AudiologyTranslator.GetString(AudiologyStringKeys.SlowAttackSoftLimitingToolTip) + " " + (ParentChannel.ChannelIndex + 1).ToString(CultureInfo.CurrentCulture) + " " + AudiologyTranslator.GetString(AudiologyStringKeys.AdjustmentToolTipClickAndDrag);
			m_ToolTipTextBase = toolTipText;
		}

		private void InitializeTaper()
		{
            HIAInstrument startkeyInstrument = (HIAInstrument)m_parentInstrument;
            string currentBandSuffix = startkeyInstrument.GainSliderRange;
            string gainSliderTaperKey = this.m_name.ToString() + currentBandSuffix;
            this.m_taper = startkeyInstrument.TaperLookup.GetAdjustmentTaper(gainSliderTaperKey);
		}

		/// <summary>
		/// This method updates the taper to the new values following a target generation product bank switch.
		/// </summary>
		public override void MatrixChangeRefresh()
		{
			base.MatrixChangeRefresh();
			InitializeTaper();
			// A new product bank can bring a shorter taper. Clamping to the last index keeps later
			// Taper[m_position] reads in range.
			if ( this.m_position >= this.Taper.Count )
			{
				this.m_position = this.Taper.Count - 1;
			}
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
            // ChangeThingsThatAffectMyself may lower e.NewPosition to the limit found by
            // CanSoftCompressFurther. The stored position and the band shift below must use that
            // lowered value, so they come after it.
            ChangeThingsThatAffectMyself(e);
            this.m_position = e.NewPosition;
            ChangeThingsThatAffectOtherAdjustments(e);
		}

		/// <summary>
		/// Updates the openness for the selected memory only.
		/// </summary>
		/// <param name="memoryIndexAffected">The index of the memory that is affected.</param>
		protected override void OnModelChanged(int memoryIndexAffected)
		{
			if (memoryIndexAffected == m_parentMemory.MemoryIndex)
			{
				base.SetPerformanceString(
					String.Format(CultureInfo.CurrentCulture, AudiologyTranslator.GetString(AudiologyStringKeys.SlopeOfCompressionThreshold), PerformanceValue));
			
			}
		}

		/// <summary>
		/// Gets a real number representing the most accurate estimation of the slope of the knee of compression.
		/// </summary>
		/// <returns>Real number representing the most accurate estimation of the slope of the knee of compression.</returns>
		protected override double GetPerformanceValue()
		{
			if (this.m_parentInstrument.Definition.SupportsAudiologyFeature(AudiologyFeature.InstantaneousInputCompression))
			{
				int centerFrequencyLin = this._parentChannel.ModelCenterFrequency;

                double acousticGain = m_parentMemory.ParentInstrument.Model.GetAcousticGain(m_parentMemory.MemoryIndex, ModelConsumerType.VirtualFit, InputLevel.Test, centerFrequencyLin);

				// The gain is rounded to a whole number here, and the result is widened back to
				// double for the return.
				return Convert.ToInt64(acousticGain);
			}
            return 0;
		}

		/// <summary>
		/// This method is not used for the GSoft adjustment.
		/// </summary>
		/// <param name="trusted">Not used.</param>
		protected override void OnSyncPositionWithParameters(bool trusted)
		{
			// Position sync for this adjustment must go through the combined GSoft and GLoud
			// routine. Calling this override always throws.
			throw new AudiologyException("The OnSyncPositionWithParameters method for GSoft and GLoud has been replaced with a single method OnSyncPositionWithParametersForBothGSoftAndGLoud.  This method is obsolete for these two adjustments.");
		}

		internal void ReCalculateFirmware()
		{
			// Old, new and requested positions are all the current position. This rewrites the
			// firmware for the present slider setting without moving the slider.
			AdjustmentPositionChangeAttemptedEventArgs eventArgs = new AdjustmentPositionChangeAttemptedEventArgs(this.m_position, this.m_position, this.m_position);
			ChangeThingsThatAffectMyself(eventArgs);
		}

		#endregion 

		#region Private Methods

		/// <summary>
		/// This method calculates firmware parameter IDS 106, 172 and 109 for use by the compression component only, since the
		/// Compression Threshold has no input and output in the user interface.  It also calculates the new position for the compression
		/// threshold which will be very close to the value chosen in the UI for GSoft.  Previously, the compression threshold 
		/// was not calculated at all in the GSoft sections, which sometimes caused both existing anomalies and new defects in the taper.
		/// </summary>
        protected virtual void ChangeThingsThatAffectMyself(AdjustmentPositionChangeAttemptedEventArgs e)
		{
			HIAChannel channel = (HIAChannel)ParentChannel;
			HIAInstrument currentInstrument = (HIAInstrument)channel.ParentMemory.ParentInstrument;
			MemoryTypeID memoryToModify = CommonAdjustmentFunctions.GetFirmwareMemory(channel.ParentMemory.MemoryIndex);
			double currentDspGain = -1.0;

			IChannelAdjustment soft = channel.Adjustments["GSoft"];
			IChannelAdjustment loud = channel.Adjustments["GLoud"];

			int dspChannelCount = channel.DSPChannels.Length;

			double[] slopes = new double[dspChannelCount];

			double loudInputLevel = double.NaN;

			// loudInputLevel comes back from CanSoftCompressFurther holding the GLoud gain, and it
			// is used below as the loud point of the slope.
			int newPosition = CanSoftCompressFurther(e.NewPosition, currentInstrument, channel, ref loudInputLevel);
			double gainAtNewPosition = channel.MaxChannelGain + soft.Taper[newPosition];

			e.NewPosition = newPosition;

			for (int dspIndex = 0; dspIndex < dspChannelCount; dspIndex++)
			{

				// Every DSP channel inside this channel gets the same knee gain and total gain, so
				// they stay in step.
				currentInstrument.SetParamValue(memoryToModify, ParamIdentifier.HardwareGainAtKneepoint, channel.DSPChannels[dspIndex].ChannelIndex, gainAtNewPosition, false);
				currentInstrument.SetParamValue(memoryToModify, ParamIdentifier.TotalChannelGain, channel.DSPChannels[dspIndex].ChannelIndex, gainAtNewPosition, false);

				currentDspGain = currentInstrument.GetParamValue(memoryToModify, ParamIdentifierAcoustic.CompressionThreshold60, channel.DSPChannels[dspIndex].ChannelIndex);
				slopes[dspIndex] = CommonAdjustmentFunctions.CalculateSlope(currentDspGain, gainAtNewPosition, 90.0, loudInputLevel);

				// Converts a slope into a ratio. For example, a slope of -0.5 gives 1 / 0.5 = 2,
				// and a slope of 0 gives 1, which is linear.
				double value = 1.0 / (slopes[dspIndex] + 1.0);
				currentInstrument.SetParamValue(memoryToModify, ParamIdentifier.HardwareGainCompressionRatio, channel.DSPChannels[dspIndex].ChannelIndex, value, false);
			}
		}

		/// <summary>
		/// It is essential that changes to GSoft create corresponding changes in all band gains since GSoft and the bands are contained by the channel
		/// and thus can both be thought of as channel gain.
		/// </summary>
		/// <param name="e"></param>
		protected virtual void ChangeThingsThatAffectOtherAdjustments(AdjustmentPositionChangeAttemptedEventArgs e)
		{
			// When both positions map to the same taper value, the gain has not changed, so the
			// bands are left where they are.
			if (this.Taper[e.OldPosition] == this.Taper[e.NewPosition])
			{
				return;
			}

			// The bands move by the same number of positions as GSoft, not by a dB amount. For
			// example, going from position 4 to 6 moves every band up by two positions.
			int positionDeltaForBands = e.NewPosition - e.OldPosition;

			HIAChannel channel = (HIAChannel)ParentChannel;
			if (channel != null)
			{
				HIABandAdjustment[] bands = channel.GetContainedBands();
				for (int bandIndex = 0; bandIndex < bands.Length; bandIndex++)
				{
					bands[bandIndex].SetPositionInternally(bands[bandIndex].Position + positionDeltaForBands);
				}
			}
		}

		/// <summary>
		/// Returns the default DSP gain for the given position.  This method is for informational
		/// purposes only, because it ignores instrument level gain loss.
		/// </summary>
		/// <returns>Returns the default DSP gain for the given position.</returns>
		protected virtual double GetDigitalGain(int position)
		{
			return this.Taper[position] + ((HIAChannel)ParentChannel).MaxChannelGain;
		}

		/// <summary>
		/// Returns the parent instrument as an engineering instrument.
		/// </summary>
		/// <returns>The appropriate engineering instrument object.</returns>
		protected virtual EngineeringInstrument GetEngineeringInstument()
		{
			return (EngineeringInstrument)(HIAInstrument)ParentChannel.ParentMemory.ParentInstrument;
		}

		/// <summary>
		/// Returns false when no further compression can be applied without causing a slope that is too high.  It tests for the condition
		/// at the next position, so that attempting to test it at the last position will always return false.
		/// </summary>
		/// <returns>True when further compression is possible with GSoft position changes, false otherwise.</returns>
		public virtual bool CanCompressFurther()
		{
			if (Position > 0)
			{
				int newPosition = Position - 1;
				HIAChannel channel  = (HIAChannel)ParentChannel;
				HIAInstrument currentInstrument = (HIAInstrument)(channel.ParentMemory.ParentInstrument);

				double dummy = double.NaN;
				int softCompresssFurtherValue = CanSoftCompressFurther(newPosition, currentInstrument, channel, ref dummy);

				// A result above newPosition means the search had to go higher to keep the slope
				// within the limit, so this step would compress too far.
				return (softCompresssFurtherValue <= newPosition);
			}
			return false;
		}


		/// <summary>
		/// Returns the lowest position, taken as the maximum over all DSP channels, at which the
		/// slope stays below MAX_COMPRESSION_SLOPE. It is never above the GLoud position. loudGain
		/// is overwritten with the GLoud gain.
		/// </summary>
		private int CanSoftCompressFurther(int position, HIAInstrument currentInstrument, HIAChannel channel, ref double loudGain)
		{
		    MemoryTypeID memoryToModify = CommonAdjustmentFunctions.GetFirmwareMemory(ParentChannel.ParentMemory.MemoryIndex);
		    double currentDspGain = -1.0;
			// Starts at MinValue so the first DSP channel always sets the result. If there are no
			// DSP channels, MinValue itself is returned.
			int maxAllowablePosition = Int32.MinValue;
			IChannelAdjustment soft = ParentChannel.Adjustments["GSoft"];
		    IChannelAdjustment loud = ParentChannel.Adjustments["GLoud"];

			int dspChannelCount = channel.DSPChannels.Length;

			double[] slopes = new double[dspChannelCount];

			for (int dspIndex = 0; dspIndex < dspChannelCount; dspIndex++)
			{
				currentDspGain = currentInstrument.GetParamValue(memoryToModify, ParamIdentifierAcoustic.CompressionThreshold60, channel.DSPChannels[dspIndex].ChannelIndex);

				int newPosition = position;
				int loudPosition = loud.Position;
				loudGain = channel.MaxChannelGain + loud.Taper[loudPosition];
				double gainAtNewPosition;
				// GSoft is capped at the GLoud position.
				if (position >= loudPosition)
				{
					newPosition = loudPosition;
					gainAtNewPosition = channel.MaxChannelGain + soft.Taper[newPosition];
				}
				else
				{
					// Walks upward from the requested position until the slope reaches the limit.
					// If it never does, the search stops at the last taper index.
					for (int testPosition = position; testPosition < soft.Taper.Count; testPosition++)
					{
						newPosition = testPosition;
						gainAtNewPosition = channel.MaxChannelGain + soft.Taper[newPosition];

						slopes[dspIndex] = CommonAdjustmentFunctions.CalculateSlope(currentDspGain, gainAtNewPosition, 90.0, loudGain);
						if (slopes[dspIndex] >= MAX_COMPRESSION_SLOPE)
						{
							break;
						}
					}
				}
				if (maxAllowablePosition < newPosition)
				{
					maxAllowablePosition = newPosition;
				}
			}
			return maxAllowablePosition;
		}

		#endregion 

		#region Private Fields

		protected const double MAX_COMPRESSION = 3.33;

		/// <summary>
		/// This is the minimum slope allowed before the GSoft adjustment prevents further compression.
		/// </summary>
		protected const double MAX_COMPRESSION_SLOPE = 1 / MAX_COMPRESSION - 1;

	    private IMemory m_parentMemory;

		#endregion 

		#region ICompressionRatioSupportingAdjustment Members

		#endregion
	}
}
