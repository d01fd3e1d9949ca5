#region Using Directives

using System;
using System.Globalization;
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;
using Zenrovio.Dormerex.Engineering.Instrument;

#endregion

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
	/// <summary>
	/// Represents the GLoud on-instrument adjustment of one channel: the gain for loud (90 dB SPL)
	/// input. Together with GSoft, the gain at the compression threshold, it sets the compression
	/// ratio of the channel: the slope from (threshold, GSoft gain) to (90, GLoud gain) is written
	/// as HardwareGainCompressionRatio = 1 / (slope + 1). Positions follow the GSoft taper (0 is
	/// the most gain); GLoud is never moved past the steepest slope allowed
	/// (<see cref="MaxSpeechCompressionSlope"/>).
	/// </summary>
	public class HIAGLoudAdjustment : HIAChannelAdjustmentBase, ICompressionRatioSupportingAdjustment
	{
		#region Constructors

		public HIAGLoudAdjustment()
		{
			m_name = "GLoud";
			m_undoText = AudiologyTranslator.GetString(AudiologyStringKeys.Audiology_InstrumentBase_Hia_Adjustments_HIAGLoudAdjustment_UndoText);
			this.m_validForOneWayMemoryLinking = true;
		}

		#endregion

		#region Properties

		public override AdjustmentType AdjustmentType
		{
			get { return AdjustmentType.Continuous; }
		}

		/// <summary>
		/// Steepest (most negative) slope of the loud segment allowed: the 3.33:1 limit that GSoft
		/// also keeps (HIAGSoftAdjustment.MAX_COMPRESSION_SLOPE).
		/// </summary>
		protected virtual double MaxSpeechCompressionSlope
		{
			get { return 1.0 / MAX_SPEECH_COMPRESSION - 1.0; }
		}

		#endregion

		#region Overridden Methods

		protected override void OnParentSet()
		{
			InitializeTaper();
			m_ToolTipTextBase = AudiologyTranslator.GetString(AudiologyStringKeys.Audiology_InstrumentBase_Hia_Adjustments_HIAGLoudAdjustment_ToolTipGainLoud) + " " +
				(ParentChannel.ChannelIndex + 1).ToString(CultureInfo.CurrentCulture) + " " +
				AudiologyTranslator.GetString(AudiologyStringKeys.AdjustmentToolTipClickAndDrag);
		}

		private void InitializeTaper()
		{
			HIAInstrument instrument = (HIAInstrument)m_parentInstrument;
			this.m_taper = instrument.TaperLookup.GetAdjustmentTaper(this.m_name + instrument.GainSliderRange);
		}

		/// <summary>
		/// Reloads the taper after a target generation product bank switch.
		/// </summary>
		public override void MatrixChangeRefresh()
		{
			base.MatrixChangeRefresh();
			InitializeTaper();
			if (this.m_position >= this.Taper.Count)
			{
				this.m_position = this.Taper.Count - 1;
			}
		}

		protected override void OnSetPositionInternally(AdjustmentPositionChangeAttemptedEventArgs e)
		{
			ChangeThingsThatAffectMyself(e);
		}

		protected override void OnSetPositionExternally(AdjustmentPositionChangeAttemptedEventArgs e)
		{
			// ChangeThingsThatAffectMyself may move e.NewPosition back to the slope limit, so the
			// stored position and the other adjustments use the position actually taken.
			ChangeThingsThatAffectMyself(e);
			this.m_position = e.NewPosition;
			ChangeThingsThatAffectOtherAdjustments(e);
		}

		/// <summary>
		/// GSoft and GLoud are synchronized together, GSoft first.
		/// </summary>
		protected override void OnSyncPositionWithParameters(bool trusted)
		{
			OnSyncPositionWithParametersForBothGSoftAndGLoud(trusted);
		}

		/// <summary>
		/// The acoustic gain of the channel's centre frequency for loud input.
		/// </summary>
		protected override double GetPerformanceValue()
		{
			if (this.m_parentInstrument.Definition.SupportsAudiologyFeature(AudiologyFeature.InstantaneousInputCompression))
			{
				IMemory memory = ParentChannel.ParentMemory;
				double acousticGain = memory.ParentInstrument.Model.GetAcousticGain(memory.MemoryIndex, ModelConsumerType.VirtualFit, InputLevel.Loud, ((HIAChannel)ParentChannel).ModelCenterFrequency);
				return Convert.ToInt64(acousticGain);
			}
			return 0;
		}

		#endregion

		#region GSoft and GLoud synchronization

		/// <summary>
		/// Moves the GSoft and GLoud positions to the firmware parameters of the channel: GSoft from
		/// the gain at the kneepoint, GLoud from the gain that the compression ratio gives for 90 dB
		/// SPL input. Each DSP channel votes for a position and the most common one wins. An
		/// untrusted sync writes the parameters of the voted positions back to every DSP channel.
		/// </summary>
		protected internal virtual void OnSyncPositionWithParametersForBothGSoftAndGLoud(bool trusted)
		{
			HIAChannel channel = (HIAChannel)ParentChannel;
			HIAInstrument instrument = (HIAInstrument)channel.ParentMemory.ParentInstrument;
			MemoryTypeID firmwareMemory = CommonAdjustmentFunctions.GetFirmwareMemory(channel.ParentMemory.MemoryIndex);
			HIAGSoftAdjustment gSoft = (HIAGSoftAdjustment)channel.Adjustments["GSoft"];
			int dspChannelCount = channel.DSPChannels.Length;

			int[] votes = new int[gSoft.Taper.Count];
			for (int i = 0; i < dspChannelCount; i++)
			{
				double kneeGain = instrument.GetParamValue(firmwareMemory, ParamIdentifier.HardwareGainAtKneepoint, channel.DSPChannels[i].ChannelIndex);
				votes[gSoft.Taper.FindNearestPositionForValue(kneeGain - channel.MaxChannelGain)]++;
			}
			int softPosition = CommonAdjustmentFunctions.VoteOnPosition(votes);
			if (gSoft.Position != softPosition)
			{
				gSoft.SetPositionInternallyWithoutParameterChanges(softPosition);
			}
			double softGain = gSoft.Taper[softPosition] + channel.MaxChannelGain;

			votes = new int[Taper.Count];
			for (int i = 0; i < dspChannelCount; i++)
			{
				int dspIndex = channel.DSPChannels[i].ChannelIndex;
				double threshold = instrument.GetParamValue(firmwareMemory, ParamIdentifierAcoustic.CompressionThreshold60, dspIndex);
				double ratio = instrument.GetParamValue(firmwareMemory, ParamIdentifier.HardwareGainCompressionRatio, dspIndex);
				// The ratio holds 1/(slope+1); a positive slope (expansion) is read as linear.
				double slope = Math.Min(0.0, 1.0 / ratio - 1.0);
				double loudGain = softGain + slope * (LOUD_INPUT_LEVEL - threshold);
				votes[Taper.FindNearestPositionForValue(loudGain - channel.MaxChannelGain)]++;
			}
			int loudPosition = CommonAdjustmentFunctions.VoteOnPosition(votes);

			// Each DSP channel can move the position further toward more gain, and the position
			// carries over, so the result suits all of them.
			double achievedSlope;
			for (int i = 0; i < dspChannelCount; i++)
			{
				double threshold = instrument.GetParamValue(firmwareMemory, ParamIdentifierAcoustic.CompressionThreshold60, channel.DSPChannels[i].ChannelIndex);
				loudPosition = DecreaseGLoudPositionUntilItHasAValidCompressionSlope(loudPosition, threshold, softGain, LOUD_INPUT_LEVEL, out achievedSlope);
			}

			if (this.Position != loudPosition)
			{
				this.SetPositionInternallyWithoutParameterChanges(loudPosition);
			}

			if (!trusted)
			{
				double loudGain = Taper[loudPosition] + channel.MaxChannelGain;
				for (int i = 0; i < dspChannelCount; i++)
				{
					int dspIndex = channel.DSPChannels[i].ChannelIndex;
					instrument.SetParamValue(firmwareMemory, ParamIdentifier.HardwareGainAtKneepoint, dspIndex, softGain, false);
					instrument.SetParamValue(firmwareMemory, ParamIdentifier.TotalChannelGain, dspIndex, softGain, false);
					double threshold = instrument.GetParamValue(firmwareMemory, ParamIdentifierAcoustic.CompressionThreshold60, dspIndex);
					double slope = CommonAdjustmentFunctions.CalculateSlope(threshold, softGain, LOUD_INPUT_LEVEL, loudGain);
					instrument.SetParamValue(firmwareMemory, ParamIdentifier.HardwareGainCompressionRatio, dspIndex, 1.0 / (slope + 1.0), false);
				}
			}
		}

		/// <summary>
		/// Walks the position toward more gain (lower index) from the one given until the slope from
		/// (crossover, softGain) to (loudInputLevel, gain at the position) is no steeper than
		/// <see cref="MaxSpeechCompressionSlope"/>. Position 0 is returned when none is.
		/// </summary>
		protected int DecreaseGLoudPositionUntilItHasAValidCompressionSlope(int position, double crossover, double softGain, double loudInputLevel, out double achievedSlope)
		{
			return DecreaseGAdjPositionUntilItHasAValidCompressionSlope(this, MaxSpeechCompressionSlope, ((HIAChannel)ParentChannel).MaxChannelGain,
				position, crossover, softGain, loudInputLevel, out achievedSlope);
		}

		/// <summary>
		/// Walks a gain adjustment's position toward more gain (lower index) from the one given
		/// until the slope from (x1, y1) to (x2, maxChannelGain + taper value) is no steeper than
		/// maxSlope (within 1E-06). Position 0 is returned, with its slope, when no position is.
		/// </summary>
		public static int DecreaseGAdjPositionUntilItHasAValidCompressionSlope(IAdjustment adjustment, double maxSlope, double maxChannelGain,
			int position, double x1, double y1, double x2, out double achievedSlope)
		{
			int testPosition = Math.Min(Math.Max(position, 0), adjustment.Taper.Count - 1);
			achievedSlope = double.NaN;
			for (; testPosition >= 0; testPosition--)
			{
				achievedSlope = CommonAdjustmentFunctions.CalculateSlope(x1, y1, x2, maxChannelGain + adjustment.Taper[testPosition]);
				if (achievedSlope >= maxSlope || Math.Abs(achievedSlope - maxSlope) < 1E-06)
				{
					return testPosition;
				}
			}
			return 0;
		}

		#endregion

		#region Position changes

		/// <summary>
		/// Writes the compression ratio for the new GLoud gain to every DSP channel; the position is
		/// first moved back to the steepest slope allowed.
		/// </summary>
		protected virtual void ChangeThingsThatAffectMyself(AdjustmentPositionChangeAttemptedEventArgs e)
		{
			HIAChannel channel = (HIAChannel)ParentChannel;
			HIAInstrument instrument = (HIAInstrument)channel.ParentMemory.ParentInstrument;
			MemoryTypeID firmwareMemory = CommonAdjustmentFunctions.GetFirmwareMemory(channel.ParentMemory.MemoryIndex);
			IChannelAdjustment gSoft = channel.Adjustments["GSoft"];
			double softGain = channel.MaxChannelGain + gSoft.Taper[gSoft.Position];

			int newPosition = CanLoudCompressFurther(e.NewPosition, instrument, channel);
			e.NewPosition = newPosition;
			double loudGain = channel.MaxChannelGain + Taper[newPosition];

			for (int i = 0; i < channel.DSPChannels.Length; i++)
			{
				int dspIndex = channel.DSPChannels[i].ChannelIndex;
				double threshold = instrument.GetParamValue(firmwareMemory, ParamIdentifierAcoustic.CompressionThreshold60, dspIndex);
				double slope = CommonAdjustmentFunctions.CalculateSlope(threshold, softGain, LOUD_INPUT_LEVEL, loudGain);
				double ratio = 1.0 / (slope + 1.0);
				if (double.IsInfinity(ratio))
				{
					throw new AudiologyException("The loud compression slope results in a compression ratio of infinity.");
				}
				instrument.SetParamValue(firmwareMemory, ParamIdentifier.HardwareGainCompressionRatio, dspIndex, ratio, false);
			}
		}

		/// <summary>
		/// GSoft may not have less gain than GLoud: when GLoud moved to more gain than GSoft, GSoft
		/// follows it.
		/// </summary>
		protected virtual void ChangeThingsThatAffectOtherAdjustments(AdjustmentPositionChangeAttemptedEventArgs e)
		{
			HIAGSoftAdjustment gSoft = ParentChannel.Adjustments["GSoft"] as HIAGSoftAdjustment;
			if (gSoft != null && gSoft.Position > e.NewPosition)
			{
				gSoft.SetPositionInternally(e.NewPosition);
			}
		}

		/// <summary>
		/// Rewrites the firmware for the current position without moving it.
		/// </summary>
		internal void ReCalculateFirmware()
		{
			ChangeThingsThatAffectMyself(new AdjustmentPositionChangeAttemptedEventArgs(this.m_position, this.m_position, this.m_position));
		}

		/// <summary>
		/// True when one more step toward less gain keeps the slope within the limit on every DSP
		/// channel.
		/// </summary>
		public virtual bool CanCompressFurther()
		{
			if (Position < Taper.Count - 1)
			{
				int attemptPosition = Position + 1;
				HIAChannel channel = (HIAChannel)ParentChannel;
				HIAInstrument instrument = (HIAInstrument)channel.ParentMemory.ParentInstrument;
				return CanLoudCompressFurther(attemptPosition, instrument, channel) >= attemptPosition;
			}
			return false;
		}

		/// <summary>
		/// The position nearest the one attempted, over all DSP channels, whose slope is within the
		/// limit.
		/// </summary>
		private int CanLoudCompressFurther(int attemptPosition, HIAInstrument instrument, HIAChannel channel)
		{
			MemoryTypeID firmwareMemory = CommonAdjustmentFunctions.GetFirmwareMemory(channel.ParentMemory.MemoryIndex);
			IChannelAdjustment gSoft = channel.Adjustments["GSoft"];
			double softGain = channel.MaxChannelGain + gSoft.Taper[gSoft.Position];
			int position = attemptPosition;
			double achievedSlope;
			for (int i = 0; i < channel.DSPChannels.Length; i++)
			{
				double threshold = instrument.GetParamValue(firmwareMemory, ParamIdentifierAcoustic.CompressionThreshold60, channel.DSPChannels[i].ChannelIndex);
				position = DecreaseGLoudPositionUntilItHasAValidCompressionSlope(position, threshold, softGain, LOUD_INPUT_LEVEL, out achievedSlope);
			}
			return position;
		}

		#endregion

		#region Constants

		/// <summary>
		/// Input level (dB SPL) of the loud point.
		/// </summary>
		protected const double LOUD_INPUT_LEVEL = 90.0;

		/// <summary>
		/// Largest compression ratio of the loud segment, the same as GSoft's.
		/// </summary>
		protected const double MAX_SPEECH_COMPRESSION = 3.33;

		#endregion
	}
}
