#region Using Directives

using System;
using System.Collections.Generic;
using System.Globalization;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;

#endregion

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
	/// <summary>
	/// The gain of one frequency band of a memory ("Band0", "Band1", ...). Its taper is the gain
	/// scale of GSoft (position 0 is the most gain), and the band lies in the channel whose
	/// frequency range holds its display frequency. What a band writes is its gain relative to
	/// that channel's GSoft: DSP_BANDGAIN (and DSP_ADJUSTEDBANDGAIN) of each DSP channel whose
	/// centre lies in the band's frequency range. GSoft moves the bands with it, so a band at the
	/// GSoft position adds no gain.
	/// </summary>
	public class HIABandAdjustment : HIAMemoryAdjustmentBase
	{
		#region Constructors

		public HIABandAdjustment(int bandNumber)
		{
			m_bandNumber = bandNumber;
			m_name = AdjustmentTag.Band + bandNumber.ToString(CultureInfo.InvariantCulture);
			m_undoText = AudiologyTranslator.GetString(AudiologyStringKeys.Audiology_InstrumentBase_Hia_Adjustments_HIABandAdjustment_UndoText);
			this.m_validForOneWayMemoryLinking = true;
		}

		#endregion

		#region Properties

		/// <summary>
		/// The index of the band in its memory.
		/// </summary>
		public int BandIndex
		{
			get { return m_bandNumber; }
		}

		/// <summary>
		/// The display frequency of the band (Hz).
		/// </summary>
		public int Frequency
		{
			get { return m_frequency; }
		}

		public override AdjustmentType AdjustmentType
		{
			get { return AdjustmentType.Continuous; }
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Sets the display frequency of the band, which places it in a channel.
		/// </summary>
		public void SetFrequency(int frequency)
		{
			m_frequency = frequency;
			string toolTip = frequency >= 1000
				? string.Format(CultureInfo.CurrentCulture, "{0} {1}", frequency / 1000.0, AudiologyTranslator.GetString(AudiologyStringKeys.Audiology_InstrumentBase_Hia_Adjustments_HIABandAdjustment_KHz_ToolTip))
				: string.Format(CultureInfo.CurrentCulture, "{0} {1}", frequency, AudiologyTranslator.GetString(AudiologyStringKeys.Audiology_InstrumentBase_Hia_Adjustments_HIABandAdjustment_Hz_ToolTip));
			m_ToolTipTextBase = toolTip;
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

		#endregion

		#region Overridden Methods

		protected override void OnParentSet()
		{
			InitializeTaper();
		}

		private void InitializeTaper()
		{
			HIAInstrument instrument = (HIAInstrument)m_parentInstrument;
			this.m_taper = instrument.TaperLookup.GetAdjustmentTaper(AdjustmentTag.Band + instrument.GainSliderRange);
		}

		protected override void OnSetPositionInternally(AdjustmentPositionChangeAttemptedEventArgs e)
		{
			ChangeThingsThatAffectMyself(e);
		}

		protected override void OnSetPositionExternally(AdjustmentPositionChangeAttemptedEventArgs e)
		{
			ChangeThingsThatAffectMyself(e);
			this.m_position = e.NewPosition;
			ChangeThingsThatAffectOtherAdjustments(e);
		}

		/// <summary>
		/// Moves the position to the band gain of the band's DSP channels (their average) added to
		/// the GSoft gain of the channel.
		/// </summary>
		protected override void OnSyncPositionWithParameters(bool trusted)
		{
			HIAChannel channel = GetChannelWhichContainsMe();
			HIAInstrument instrument = (HIAInstrument)ParentMemory.ParentInstrument;
			MemoryTypeID firmwareMemory = CommonAdjustmentFunctions.GetFirmwareMemory(ParentMemory.MemoryIndex);
			IChannelAdjustment gSoft = channel.Adjustments["GSoft"];

			double sum = 0;
			int count = 0;
			foreach (int dspIndex in GetDSPChannelIndexes(this, channel))
			{
				if (instrument.GetParamDefinition(firmwareMemory, ParamIdentifier.DSP_BANDGAIN, dspIndex) != null)
				{
					sum += instrument.GetParamValue(firmwareMemory, ParamIdentifier.DSP_BANDGAIN, dspIndex);
					count++;
				}
			}

			int position = count == 0 || gSoft == null
				? Position
				: Taper.FindNearestPositionForValue(gSoft.Value + sum / count);
			if (position == Position)
			{
				if (!trusted)
				{
					OnSetPositionInternally(new AdjustmentPositionChangeAttemptedEventArgs(position, position, position));
				}
			}
			else if (trusted)
			{
				SetPositionInternallyWithoutParameterChanges(position);
			}
			else
			{
				SetPositionInternally(position);
			}
		}

		#endregion

		#region Protected Methods

		/// <summary>
		/// Writes the band's gain relative to GSoft for the new position.
		/// </summary>
		protected virtual void ChangeThingsThatAffectMyself(AdjustmentPositionChangeAttemptedEventArgs e)
		{
			HIAChannel channel = GetChannelWhichContainsMe();
			IChannelAdjustment gSoft = channel.Adjustments["GSoft"];
			double softValue = gSoft != null ? gSoft.Value : 0.0;
			SetAllFirmwareParametersPerGUIBand(this, Taper[e.NewPosition] - softValue);
			SetPerformanceString(string.Format(CultureInfo.CurrentCulture,
				AudiologyTranslator.GetString(AudiologyStringKeys.Audiology_InstrumentBase_Hia_Adjustments_HIABandAdjustment_PerfString), Taper[e.NewPosition]));
		}

		/// <summary>
		/// Override to move other adjustments with the band (e.g. GSoft for dual compression).
		/// </summary>
		protected virtual void ChangeThingsThatAffectOtherAdjustments(AdjustmentPositionChangeAttemptedEventArgs e)
		{
		}

		/// <summary>
		/// The channel whose frequency range holds the band's display frequency.
		/// </summary>
		protected HIAChannel GetChannelWhichContainsMe()
		{
			foreach (IChannel channel in ParentMemory.Channels)
			{
				if (channel.LowFrequency <= m_frequency && channel.HighFrequency >= m_frequency)
				{
					return (HIAChannel)channel;
				}
			}
			throw new AudiologyException(string.Format(CultureInfo.InvariantCulture, "No channel holds band {0} at {1} Hz.", m_bandNumber, m_frequency));
		}

		/// <summary>
		/// Writes a band's gain relative to GSoft to each DSP channel of the band.
		/// </summary>
		protected void SetAllFirmwareParametersPerGUIBand(HIABandAdjustment band, double gainRelativeToGSoft)
		{
			HIAInstrument instrument = (HIAInstrument)ParentMemory.ParentInstrument;
			MemoryTypeID firmwareMemory = CommonAdjustmentFunctions.GetFirmwareMemory(ParentMemory.MemoryIndex);
			foreach (int dspIndex in GetDSPChannelIndexes(band, band.GetChannelWhichContainsMe()))
			{
				if (instrument.GetParamDefinition(firmwareMemory, ParamIdentifier.DSP_BANDGAIN, dspIndex) != null)
				{
					instrument.SetParamValue(firmwareMemory, ParamIdentifier.DSP_BANDGAIN, dspIndex, gainRelativeToGSoft, false);
				}
				if (instrument.GetParamDefinition(firmwareMemory, ParamIdentifier.DSP_ADJUSTEDBANDGAIN, dspIndex) != null)
				{
					instrument.SetParamValue(firmwareMemory, ParamIdentifier.DSP_ADJUSTEDBANDGAIN, dspIndex, gainRelativeToGSoft, false);
				}
			}
		}

		/// <summary>
		/// The DSP channels of the channel given whose centre lies in the band's frequency range;
		/// all of them when the memory keeps no band of that index.
		/// </summary>
		private static IEnumerable<int> GetDSPChannelIndexes(HIABandAdjustment band, HIAChannel channel)
		{
			Band memoryBand = null;
			foreach (Band b in band.ParentMemory.Bands)
			{
				if (b.BandIndex == band.BandIndex)
				{
					memoryBand = b;
					break;
				}
			}

			List<int> indexes = new List<int>();
			foreach (HIAChannelFrequency dspChannel in channel.DSPChannels)
			{
				double centre = (dspChannel.LowFrequency + dspChannel.HighFrequency) / 2.0;
				if (memoryBand == null || (centre >= memoryBand.LowFrequency && centre <= memoryBand.HighFrequency))
				{
					indexes.Add(dspChannel.ChannelIndex);
				}
			}
			return indexes;
		}

		#endregion

		#region Fields

		private readonly int m_bandNumber;
		private int m_frequency;

		#endregion
	}
}
