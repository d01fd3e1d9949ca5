using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.DataLog;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Instrument;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;

using System.Xml;
using System;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100.Datalog
{
	/// <summary>
	/// COMPANION: Bijoux100.InstrumentDatalogV3
    /// Instrument datalog memory variant 3 for the Bijoux 100 instrument.
	/// Contains datalog memory for the Bijoux 100 instrument variant 3.
	/// </summary>
	public class TatraDataLogMemoryV3 : TatraDataLogMemoryV2, IDataLogMemoryV3
    {
		#region private variables
		/// <summary>
		/// This will be negative if invalid
		/// </summary>
		double _averageTinnitusStimulusLevel;
		/// <summary>
		/// This should be positive if valid (Count enabled * SNRV active epoch count)
		/// </summary>
		double _averageTinnitusStimulusLevelCount;
		#endregion private variables

		#region constructor

		/// <summary>
		/// Construct a Datalog Memory V3 for the instrument memory parent data log specified.
		/// </summary>
        /// <param name="parentDataLog">
		/// Call InitializeMemoryData() after construction.
		/// Parent Datalog for this memory.
        /// </param>
        public TatraDataLogMemoryV3(TatraDataLogV3 parentDataLog)
            : base(parentDataLog)
		{

		}

		/// <summary>
		/// Construct a Datalog Memory V3 from the audiology instrument specified.
		/// </summary>
		/// <param name="ai">Audiology instrument from which to initialize the data log data.</param>
		/// <param name="useSampleLogData">True if log data is simulated; otherwise false.
		/// Used to for simulated configuration memory.</param>
		/// <param name="memoryType">Memory type associated with this memory.</param>
		/// <param name="parentDataLog">Parent datalog for this memory.</param>
		internal TatraDataLogMemoryV3(IAudiologyInstrument ai, bool useSampleLogData, MemoryType memoryType, TatraDataLogV3 parentDataLog)
			: base(ai, useSampleLogData, memoryType, parentDataLog)
		{
			
		}
		#endregion constructor


		#region XML Serialize/Deserialize

		/// <summary>
		/// Serialize the DatalogMemoryDataV3 for the instrument to the XmlWriter specified.
		/// </summary>
		/// <param name="writer">Xml writer to serialize to.</param>
		internal void SerializeMemoryDataV3(XmlWriter writer)
		{
			// Element names must match the case labels in DeserializeMemoryDataV3; renaming either
			// side makes the other skip the value as unknown.
			writer.WriteStartElement("TatraDataLogMemoryV3");

			// XmlConvert writes culture-invariant text, so a log saved under one locale reads back
			// under another.
			writer.WriteElementString("_averageTinnitusStimulusLevel", XmlConvert.ToString(_averageTinnitusStimulusLevel));
			writer.WriteElementString("_averageTinnitusStimulusLevelCount", XmlConvert.ToString(_averageTinnitusStimulusLevelCount));

			writer.WriteEndElement();
		}

		/// <summary>
		/// Deserialize the DatalogMemoryDataV3 for the instrument from the XmlReader specified.
		/// </summary>
		/// <param name="reader">Xml reader to deserialize from.</param>
		/// <param name="parentDataLog">Parent datalog for this memory.</param>
		internal void DeserializeMemoryDataV3(XmlReader reader, InstrumentDataLogV1 parentDataLog)
		{
			// Throws if the current element is not TatraDataLogMemoryV3, so the reader must
			// already be positioned on it.
			reader.ReadStartElement("TatraDataLogMemoryV3");
			// Unknown elements are skipped one by one until the closing tag of
			// TatraDataLogMemoryV3 is reached.
			while(reader.NodeType != XmlNodeType.EndElement)
			{
				switch(reader.Name)
				{
					case "_averageTinnitusStimulusLevel":
						_averageTinnitusStimulusLevel = XmlConvert.ToDouble(reader.ReadElementString());
						break;
					case "_averageTinnitusStimulusLevelCount":
						_averageTinnitusStimulusLevelCount = XmlConvert.ToDouble(reader.ReadElementString());
						break;
					default:
						// The skip assumes a simple element holding one text node; an empty or
						// nested element would leave the reader misaligned.
						reader.ReadStartElement();
						reader.Read(); // read contents of element
						reader.ReadEndElement();
						break;
				}
			}
			reader.ReadEndElement();
		}


		#endregion XML Serialize/Deserialize

		#region IDataLogMemoryV3 methods
		/// <summary>
		/// Copy all of the information from the TatraDataLogMemoryV1 specified to this Memory.
		/// </summary>
		/// <param name="fromTatraDataLogMemoryV2">Datalog memory to copy from.</param>
		internal void CopyTatraDataLogMemoryV2(TatraDataLogMemoryV1 fromTatraDataLogMemoryV2)
		{
			// The copy is done by the source's CopyTo, so which fields reach this memory depends
			// on that method.
			fromTatraDataLogMemoryV2.CopyTo(this);
		}
		#endregion IDataLogMemoryV3 methods

		#region protected methods
		/// <summary>
		/// Load log data from the audiology instrument specified.
		/// </summary>
		/// <param name="ai">
		/// Audiology instument from which to populate the datalog memory with data.</param>
		protected override void LoadData(IAudiologyInstrument ai)
		{
			// Base data is loaded first; the Average branch below reads the other memories of the
			// parent log.
			base.LoadData(ai);

			// Just the average
			if(m_memoryType == MemoryType.NA)
			{
				double weightedTFL = 0.0;
				double tflMultiplier = 0.0;

				// Memory1 onward while the enum value stays below NumberOfMemories, so hidden
				// memories never count toward the average.
				for(MemoryType memoryType = MemoryType.Memory1; (int)memoryType < m_parentDataLog.NumberOfMemories; memoryType++)
				{
					TatraDataLogMemoryV3 memoryDataLog = (TatraDataLogMemoryV3)m_parentDataLog.GetDataLogMemory(memoryType);

					// A memory counts only with a positive epoch count and TinnitusEnabled at
					// position 1 on the instrument.
					if(memoryDataLog.IsAverageTinnitusStimulusLevelValid && ai.GetMemory((int)memoryType).Adjustments["TinnitusEnabled"].Position == 1)
					{
						// Weights by each memory's usage share. Example: levels 4 and 10 with
						// shares 0.75 and 0.25 give (3 + 2.5) / 1.0 = 5.5, rounded to 6.
						weightedTFL += memoryDataLog.AverageTinnitusStimulusLevel * m_parentDataLog.MemoryPercentage[memoryType];
						tflMultiplier += m_parentDataLog.MemoryPercentage[memoryType];
					}
				}
				// A zero total weight means no memory qualified, which also avoids dividing by
				// zero.
				if(tflMultiplier != 0.0)
				{
					_averageTinnitusStimulusLevel = (int)Math.Round(weightedTFL / tflMultiplier, MidpointRounding.AwayFromZero);
				}
				else
				{
					// -1 marks the average as invalid for callers.
					_averageTinnitusStimulusLevel = -1.0;
				}
				// Returns early so the Average memory never reads the per-memory firmware
				// parameters below.
				return;
			}

			HIAInstrument hiaInstrument = (HIAInstrument)ai;
			EngineeringInstrument instr = (EngineeringInstrument)hiaInstrument;
			// The count is read only when the firmware defines the parameter; otherwise it keeps
			// its current value, and a count of zero or less makes the level invalid.
			if(instr.FirmwareData.ParamExists(DataLogMemoryBlock, ParamIdentifier.SNRVActiveEpochCountParamId, 0))
			{
				_averageTinnitusStimulusLevelCount = hiaInstrument.GetParamValue(DataLogMemoryBlock, ParamIdentifier.SNRVActiveEpochCountParamId);
			}
			//note - if Count == 0, then AverageTinnitusStimulusLevel is invalid.  We can't test that at this (IData) layer.
			double averageTinnitusStimulusLevelParamValue = hiaInstrument.GetParamValue(DataLogMemoryBlock, ParamIdentifier.SNRVActiveEpochAccWithWeightingParamId);
			// The raw accumulator value is turned into a tone-level index before it is mapped to a
			// level.
			int toneLevel = (int)TranslateTinnitusStimulusLevelParameterValue(averageTinnitusStimulusLevelParamValue);

			// The tone-level index is looked up in the firmware's minimum-value table when that
			// table exists.
			if(instr.FirmwareData.ParamExists(MemoryTypeID.Accumulator, ParamIdentifier.SNRVToneLevelMinValueParamId, 0))
			{
				_averageTinnitusStimulusLevel = hiaInstrument.GetParamValue(MemoryTypeID.Accumulator, ParamIdentifier.SNRVToneLevelMinValueParamId, toneLevel);
			}
			else
			{
				// Without the table, a fixed offset of -40 maps the index to the level.
				_averageTinnitusStimulusLevel = toneLevel - 40;
			}
		}

		/// <summary>
		/// Translates the parameter value as read from the ZEKI V9 firmware value to the value required 
		/// by the app UI in decibels.
		/// </summary>
		/// <param name="paramValue">Raw value as read from the firmware parameter definition file.</param>
		/// <returns>The value in the units requested by the UI for ADC/DAC parameters.</returns>
		protected virtual double TranslateTinnitusStimulusLevelParameterValue(double paramValue)
		{
			// This level is where the accumulators jump two table entries "< 18"
			// Eg. level 0 sets the ADC accumulator table for values of 1, 2 -> instead of 1
			// Eg. level 1 sets the ADC accumulator table for values of 3, 4 -> instead of 3
			// Eg. level 2 sets the ADC accumulator table for values of 5, 6 -> instead of 5
			// Eg. level 3 sets the ADC accumulator table for values of 7, 8 -> instead of 7
			// Eg. level 4 sets the ADC accumulator table for values of 9, 10 -> instead of 9
			// Eg. level 5 sets the ADC accumulator table for values of 11, 12 -> instead of 11
			// Eg. level 6 sets the ADC accumulator table for values of 13, 14 -> instead of 13
			// Eg. level 7 sets the ADC accumulator table for values of 15, 16 -> instead of 15
			// Eg. level 8 sets the ADC accumulator table for values of 17, 18 -> instead of 17
			// Eg. level 9 sets the ADC accumulator table for values of 19 -> instead of 19
			// Apparently the firmware writers accepted this inaccuracy, so we need to translate to get TFL.

			uint toneLevel = ((uint)paramValue >> 18) + 1; // next higher integer, unsigned division.
			// Adds one and halves, so raw units 1-2 become level 1 and 3-4 become level 2 (1 >> 18
			// = 0, +1, >> 1 = 0 here for paramValue below 2^18).
			toneLevel = toneLevel >> 1;                    // floor
			return toneLevel;
		}

		/// <summary>
		/// Load sample log data.
		/// </summary>
		protected override void LoadSampleData()
		{
			base.LoadSampleData();

			// A positive count makes the sample level count as valid.
			_averageTinnitusStimulusLevel = 4;
			_averageTinnitusStimulusLevelCount = 10;
		}
		#endregion protected methods

		#region properties
		/// <summary>
		/// Gets a value representing the average Tinnitus Stimulus Level (TFL) value for this memory.
		/// </summary>
		/// <value>Returns a double value representing the average Tinnitus Stimulus Level (TFL) in dB. </value>
		public double AverageTinnitusStimulusLevel
		{
			//When AverageTinnitusStimulusLevel is used, the instrument is validated for tinnitus config enable, and datalog time is sufficient.
			get
			{
				// The Average level was already checked per memory when it was built, so it is
				// returned as is.
				if (m_memoryType == MemoryType.NA)
				{
					return _averageTinnitusStimulusLevel;
				}

				// Not valid or is simulated instrument... disable not active or not sufficient data logged per memory.
                if (!IsAverageTinnitusStimulusLevelValid ||
                    (_instrument != null && _instrument.GetMemory((int)m_memoryType).Adjustments["TinnitusEnabled"].Position != 1) ||
                    (m_parentDataLog.SufficientDataLogged() == false) ||
                    Math.Floor(m_parentDataLog.MemoryPercentage[m_memoryType] * 100.0) == 0.0)
				{
					// -1 tells callers the level is invalid.
					return -1.0;
				}

				// Reached only when the count is positive, tinnitus is enabled or no instrument is
				// attached, enough data is logged, and the memory's usage share is at least 1%.
				return _averageTinnitusStimulusLevel;
			}
		}

		/// <summary>
		/// Returns true if a TFL value is valid.
		/// </summary>
		private bool IsAverageTinnitusStimulusLevelValid
		{
			// A count of zero or less means no epochs were logged, so the stored level is
			// meaningless.
			get { return _averageTinnitusStimulusLevelCount > 0; }
		}
	#endregion properties
	}
}
