using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Zenrovio.Framework.IO;
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;
using Zenrovio.Dormerex.Engineering.Firmware.Interfaces;
using Zenrovio.Dormerex.Engineering.Instrument;
using Zenrovio.Dormerex.Audiology;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia
{
	/// <summary>
	/// The HIAInstrument is an implementation of the IAudiologyInstrument
	/// delegate class that should be used for all Hi3p instruments
	/// </summary>
	public abstract partial class HIAInstrument : AudiologyInstrumentBase
	{
		internal void SetFixedDirectional(bool newValue)
		{
			this.m_isFixedDirectional = newValue;
		}

		internal void SuspendReserveGainForVolumeControlChangeHandling()
		{
			_allowVolumeControlChangeHandling = false;
		}
		internal void ResumeReserveGainForVolumeControlChangeHandling()
		{
			_allowVolumeControlChangeHandling = true;
		}

		public bool AllowReserveGainForVolumeControlChangeHandling()
		{
			return _allowVolumeControlChangeHandling;

		}




		protected override void OnBeginAdjustmentChangeTransaction()
		{
			((HIAModelAdapter)this.Model.ModelAdapter).ModelChangeSequenceStarting();
		}

		protected override void OnEndAdjustmentChangeTransaction(bool anyAdjustmentActuallyChangedThisSequence)
		{
			((HIAModelAdapter)this.Model.ModelAdapter).ModelChangeSequenceFinished();
		}



		/// <summary>
		/// Hook the audiology instrument MDA buffer up to the inner instrument's main memory partition.
		/// </summary>
		protected override void WriteFittingMDAIntoInnerInstrument()
		{
			WriteMDABuffer(MemoryTypeID.MANUFACTURINGDATAAREAV2_FITTING, this.FittingMDA.GetBuffer());
		}

		/// <summary>
		/// Hook the audiology instrument MDA buffer up to the inner instrument's main memory partition.
		/// </summary>
		protected override void WriteIdentityMDAIntoInnerInstrument()
		{
			WriteMDABuffer(MemoryTypeID.MANUFACTURINGDATAAREAV2_IDENTITY, this.IdentityMDA.GetBuffer());
		}

		private void WriteMDABuffer(MemoryTypeID memTypeId, byte[] MdaBuffer)
		{
			EngineeringInstrument engineeringInstrument = this.EngineeringInstrument;

			// Writing without an engineering instrument is reported as an AudiologyException with
			// the memory type named.
			if (engineeringInstrument == null)
			{
				var message = string.Format(CultureInfo.InvariantCulture,
						"Can not write MDA for memTypeId = {0} to engineering instrument because it is NULL", memTypeId);
				throw new AudiologyException(message);
			}

			// The memory block is created if it does not yet exist; the buffer is written from
			// offset 0.
			IByteBuffer storage = engineeringInstrument.FirmwareData.MemoryBlockCollection.CreateOrFind(memTypeId);
			storage.Write(MdaBuffer, 0);
		}

		protected void HandleCertainDisabledVoiceLanguages(IAudiologyInstrument otherInstrument)
		{
			// If the other instrument's voice language index value is 97,23,24,49,71,or 72,
			// then this instrument's value is pushed into the other instrument.
			double[] voiceLanguageValuesToCheck = { 97, 49, 23, 24, 71, 72 };
			// -1 on either side means the instrument has no default voice language position, so
			// nothing is copied.
			if (DefaultVoiceLanguagePosition != -1 && otherInstrument.DefaultVoiceLanguagePosition != -1)
			{
				// The other instrument's event suppression state is saved and restored in finally,
				// so an exception while reading or writing still leaves it as it was.
				var restoreValue = otherInstrument.IndicatorMgr.SuppressPositionChangeEvents;
				try
				{
					double sourceCurrentValue = ((HIAInstrument)otherInstrument).GetParamValue(MemoryTypeID.NVRAM_PRODUCTCONFIG,
						ParamIdentifier.AUDIOLOGY3P0_DEFAULT_VOICE_LANGUAGE_INDEX_USERCHANGEABLEBYFITTER);

					double destCurrentValue = GetParamValue(MemoryTypeID.NVRAM_PRODUCTCONFIG,
						ParamIdentifier.AUDIOLOGY3P0_DEFAULT_VOICE_LANGUAGE_INDEX_USERCHANGEABLEBYFITTER);

					if (sourceCurrentValue != destCurrentValue)
					{
						// Only when the other instrument holds one of the listed values is this
						// instrument's value pushed into it; any other differing value is left
						// alone.
						if (voiceLanguageValuesToCheck.Contains(sourceCurrentValue))
						{
							otherInstrument.IndicatorMgr.SuppressPositionChangeEvents = true;
							((HIAInstrument)otherInstrument).SetParamValue(MemoryTypeID.NVRAM_PRODUCTCONFIG,
								ParamIdentifier.AUDIOLOGY3P0_DEFAULT_VOICE_LANGUAGE_INDEX_USERCHANGEABLEBYFITTER, destCurrentValue);
						}
					}
				}
				finally
				{
					otherInstrument.IndicatorMgr.SuppressPositionChangeEvents = restoreValue;
				}

			}
		}

		/// <summary>
		/// This returns the instrument's DTMF params needed to support RGC, instead an array of 6 doubles.
		/// </summary>
		public double[] RetrieveDTMFParamsForRGC()
		{
			double[] DTMFButtonParams = new double[6];

			// The NVRAM_DM layout is tried first; if neither layout is defined the returned array
			// stays all zeros.
			if (GetParamDefinition(MemoryTypeID.NVRAM_DM, ParamIdentifier.DM_DTMFRESONANTCIRCUITCENTERFREQUENCY, 0) != null)
			{
				DTMFButtonParams[0] = GetParamValue(MemoryTypeID.NVRAM_DM, ParamIdentifier.DM_DTMFRESONANTCIRCUITCENTERFREQUENCY, 0);
				DTMFButtonParams[1] = GetParamValue(MemoryTypeID.NVRAM_DM, ParamIdentifier.DM_DTMFRESONANTCIRCUITQGAIN, 0);
				DTMFButtonParams[2] = GetParamValue(MemoryTypeID.NVRAM_DM, ParamIdentifier.DM_DTMFRESONANTCIRCUITPEAKGAIN, 0);
				DTMFButtonParams[3] = GetParamValue(MemoryTypeID.NVRAM_DM, ParamIdentifier.DM_DTMFOUTPUT, 0);
				DTMFButtonParams[4] = GetParamValue(MemoryTypeID.NVRAM_DM, ParamIdentifier.DM_DTMFAUTOREJECTTONETIME, 0);
				DTMFButtonParams[5] = GetParamValue(MemoryTypeID.NVRAM_DM, ParamIdentifier.DM_DTMFMINIMUMBUTTONPRESSTIME, 0);
			}
			else if (GetParamDefinition(MemoryTypeID.NVRAM_DTMF, ParamIdentifier.DTMF_DTMFOUTPUTLEVEL, 0) != null)
			{
				// In this layout the first three entries come from RAM and the last three from
				// NVRAM; RestoreDTMFParamsForRGC relies on this same order.
				DTMFButtonParams[0] = GetParamValue(MemoryTypeID.RAM_DTMF, ParamIdentifier.DTMF_DTMFOUTPUTLEVEL, 0);
				DTMFButtonParams[1] = GetParamValue(MemoryTypeID.RAM_DTMF, ParamIdentifier.DTMF_DTMFPATTERNDURATION, 0);
				DTMFButtonParams[2] = GetParamValue(MemoryTypeID.RAM_DTMF, ParamIdentifier.DTMF_DTMFPATTERNPAUSEDURATION, 0);
				DTMFButtonParams[3] = GetParamValue(MemoryTypeID.NVRAM_DTMF, ParamIdentifier.DTMF_DTMFOUTPUTLEVEL, 0);
				DTMFButtonParams[4] = GetParamValue(MemoryTypeID.NVRAM_DTMF, ParamIdentifier.DTMF_DTMFPATTERNDURATION, 0);
				DTMFButtonParams[5] = GetParamValue(MemoryTypeID.NVRAM_DTMF, ParamIdentifier.DTMF_DTMFPATTERNPAUSEDURATION, 0);
			}
			return DTMFButtonParams;
		}

		/// <summary>
		/// This restores DTMFParams back to the instrument after an RGC, instead an array of 6 doubles.
		/// </summary>
		public void RestoreDTMFParamsForRGC(double[] values)
		{
			// Expects the six-element array produced by RetrieveDTMFParamsForRGC in the same
			// layout; a shorter array throws IndexOutOfRangeException.
			if (GetParamDefinition(MemoryTypeID.NVRAM_DM, ParamIdentifier.DM_DTMFRESONANTCIRCUITCENTERFREQUENCY, 0) != null)
			{
				SetParamValue(MemoryTypeID.NVRAM_DM, ParamIdentifier.DM_DTMFRESONANTCIRCUITCENTERFREQUENCY, 0, values[0]);
				SetParamValue(MemoryTypeID.NVRAM_DM, ParamIdentifier.DM_DTMFRESONANTCIRCUITQGAIN, 0, values[1]);
				SetParamValue(MemoryTypeID.NVRAM_DM, ParamIdentifier.DM_DTMFRESONANTCIRCUITPEAKGAIN, 0, values[2]);
				SetParamValue(MemoryTypeID.NVRAM_DM, ParamIdentifier.DM_DTMFOUTPUT, 0, values[3]);
				SetParamValue(MemoryTypeID.NVRAM_DM, ParamIdentifier.DM_DTMFAUTOREJECTTONETIME, 0, values[4]);
				SetParamValue(MemoryTypeID.NVRAM_DM, ParamIdentifier.DM_DTMFMINIMUMBUTTONPRESSTIME, 0, values[5]);
			}
			else if (GetParamDefinition(MemoryTypeID.NVRAM_DTMF, ParamIdentifier.DTMF_DTMFOUTPUTLEVEL, 0) != null)
			{
				SetParamValue(MemoryTypeID.RAM_DTMF, ParamIdentifier.DTMF_DTMFOUTPUTLEVEL, 0, values[0]);
				SetParamValue(MemoryTypeID.RAM_DTMF, ParamIdentifier.DTMF_DTMFPATTERNDURATION, 0, values[1]);
				SetParamValue(MemoryTypeID.RAM_DTMF, ParamIdentifier.DTMF_DTMFPATTERNPAUSEDURATION, 0, values[2]);
				SetParamValue(MemoryTypeID.NVRAM_DTMF, ParamIdentifier.DTMF_DTMFOUTPUTLEVEL, 0, values[3]);
				SetParamValue(MemoryTypeID.NVRAM_DTMF, ParamIdentifier.DTMF_DTMFPATTERNDURATION, 0, values[4]);
				SetParamValue(MemoryTypeID.NVRAM_DTMF, ParamIdentifier.DTMF_DTMFPATTERNPAUSEDURATION, 0, values[5]);
			}
		}


		public double[] RetrieveWirelessPrivateData(IAudiologyInstrument otherInstrument, out bool isDirty)
		{
			// Always reports dirty and reads from this instrument, not from otherInstrument.
			isDirty = true;
			return GetWirelessPrivateData(this);
		}

		/// <summary>
		/// The memory blocks of the firmware that hold data log data: the data logging sections,
		/// data log memories and the impressions list.
		/// </summary>
		protected virtual IList<MemoryTypeID> GetDataLogDataBlocks()
		{
			return EngineeringInstrument.FirmwareData.GetMemoryTypes()
				.Where(memoryType =>
				{
					string name = memoryType.ToString();
					return name.IndexOf("DATALOG", StringComparison.OrdinalIgnoreCase) >= 0 ||
						   name.IndexOf("IMPRESSIONS", StringComparison.OrdinalIgnoreCase) >= 0;
				})
				.ToList();
		}

		/// <summary>
		/// The private data log parameters a data log reset leaves alone: the writable parameters
		/// of the private data logging section.
		/// </summary>
		protected virtual IEnumerable<IParamDefinition> GetDataLogParamsToSkipDuringResetDataLogOperation()
		{
			IParameterCollection privateSection = EngineeringInstrument.FirmwareData.GetParameterCollection(MemoryTypeID.DATALOGGING_PRIVATESECTION);
			if (privateSection == null)
			{
				return Enumerable.Empty<IParamDefinition>();
			}
			return privateSection.ParameterDefinitionList.Where(definition => !definition.ReadOnly).ToList();
		}

		/// <summary>
		/// Retrieves Private Data Log Params that are blacklisted so users cannot reset them.
		/// </summary>
		/// <returns>Returns Keyvalue pairs of params and values from the Data Log or Impression Data List (if blacklisted)</returns>
		public Dictionary<IParamDefinition, double> GetDataLogDataToPreserve()
		{
			// Returns null rather than an empty dictionary when data logging is unsupported;
			// callers must handle both.
			if (!Definition.SupportsAudiologyFeature(AudiologyFeature.DataLoggingAvailable))
				return null;

			Dictionary<IParamDefinition, double> dataLogData = new Dictionary<IParamDefinition, double>();
			EngineeringInstrument instrument = this.EngineeringInstrument;
			// Grab impressions list if one is available
			MemoryTypeID dataMemory = GetDataLogDataBlocks().Contains(MemoryTypeID.NVRAM_IMPRESSIONSLIST) ?
					MemoryTypeID.NVRAM_IMPRESSIONSLIST : MemoryTypeID.NVRAM_DATALOGGING_RESULTSECTION;

			// Parameteres to skip during reset should be non-resettable, and thus shouldn't be read only
			foreach (var param in GetDataLogParamsToSkipDuringResetDataLogOperation())
			{
				if (instrument.FirmwareData.ParamExists(dataMemory, param.ParameterIdentifier, (int)param.Channel))
				{
					// Read values from the data memory and store them per param X channel.
					double value = GetParamValue(dataMemory, param.ParameterIdentifier, (int)param.Channel);
					// Dictionary.Add throws if the skip list contains the same definition twice.
					dataLogData.Add(param, value);
				}
			}
			return dataLogData;
		}

		/// <summary>
		/// This method returns the remote control address.  
		/// </summary>
		/// <param name="otherInstrument">this is a strange API for now, since the remote control address depends upon the instrument's
		/// existing memory view, I am passing in an alternative instrument from which to grab the current remote control address setting</param>
		public virtual double RetrieveRemoteControlAddressFromCurrentView(IAudiologyInstrument otherInstrument)
		{
			// remote control address is implemented from 3 different parameters in the parameter database.
			double lowByte = ((HIAInstrument)otherInstrument).GetParamValue(MemoryTypeID.RAM_FITTINGMODE, ParamIdentifier.REMOTECONTROL_REMOTECONTROLADDRESSLOWERBYTE, 0);
			double midByte = ((HIAInstrument)otherInstrument).GetParamValue(MemoryTypeID.RAM_FITTINGMODE, ParamIdentifier.REMOTECONTROL_REMOTECONTROLADDRESSMIDDLEBYTE, 0);
			double highByte = ((HIAInstrument)otherInstrument).GetParamValue(MemoryTypeID.RAM_FITTINGMODE, ParamIdentifier.REMOTECONTROL_REMOTECONTROLADDRESSUPPERBYTE, 0);

			return WirelessRemoteAddressArrayToDouble(lowByte, midByte, highByte);
		}

		/// <summary>
		/// Sets the Remote Control Address back to the session state level after processing a new rule-set.
		/// </summary>
		/// <param name="sessionRemoteControlAddress"></param>
		public virtual void RestoreRemoteControlAddressFromCurrentView(double sessionRemoteControlAddress)
		{
			if (Definition.SupportsAudiologyFeature(AudiologyFeature.RemoteControl))
			{
				// The address is restored only when either remote control or the cell phone device
				// adjustment is at position 1; otherwise remote control is switched off.
				if ((Adjustments["RemoteControlEnabled"] != null && Adjustments["RemoteControlEnabled"].Position == 1)
					|| (Adjustments["CellPhoneEntertainmentDeviceEnabled"] != null && Adjustments["CellPhoneEntertainmentDeviceEnabled"].Position == 1))
				{
					double[] preservedAddress = this.DoubleToWirelessRemoteAddressArray(sessionRemoteControlAddress);

					SetParamValue(MemoryTypeID.RAM_FITTINGMODE, ParamIdentifier.REMOTECONTROL_REMOTECONTROLADDRESSLOWERBYTE, preservedAddress[0]);
					SetParamValue(MemoryTypeID.RAM_FITTINGMODE, ParamIdentifier.REMOTECONTROL_REMOTECONTROLADDRESSMIDDLEBYTE, preservedAddress[1]);
					SetParamValue(MemoryTypeID.RAM_FITTINGMODE, ParamIdentifier.REMOTECONTROL_REMOTECONTROLADDRESSUPPERBYTE, preservedAddress[2]);
				}
				else
				{
					// we need to disable remote control given that there is no valid remote control address
					InstrumentRemoteControlFeature.IsEnabled = false;
				}
			}

			// now for the case of loading the session, we need to tell the adjustment so that it is in sync with reality:
			this.RefreshRemoteControlAdjustment();
		}

		private double[] DoubleToWirelessRemoteAddressArray(double address)
		{
			// Convert.ToInt32 rounds a fractional address to the nearest integer and throws
			// OverflowException for values outside the Int32 range.
			int intAddress = Convert.ToInt32(address);

			double lowByte = Convert.ToDouble((intAddress & 0x000000FF));
			double midByte = Convert.ToDouble((intAddress & 0x0000FF00) >> 8);
			// Only 6 bits of the upper byte are kept, matching the pack step, so a round trip
			// through both methods is lossless for addresses up to 0x3FFFFF. Example: 1193046
			// splits into 0x56, 0x34, 0x12.
			double highByte = Convert.ToDouble((intAddress & 0x003F0000) >> 16);

			double[] byteArray = new double[3];
			byteArray[0] = lowByte;
			byteArray[1] = midByte;
			byteArray[2] = highByte;

			return byteArray;
		}

		private double WirelessRemoteAddressArrayToDouble(double lowByte, double midByte, double highByte)
		{
			int lowInt = Convert.ToInt32(lowByte);
			int midInt = Convert.ToInt32(midByte);
			int highInt = Convert.ToInt32(highByte);

			// Packs three byte values into one address: upper byte keeps only 6 bits (0x3F), so
			// the result is at most 0x3FFFFF. Example: high 0x12, mid 0x34, low 0x56 gives
			// 0x123456 = 1193046.
			return Convert.ToDouble(((highInt & 0x0000003F) << 16)
							  + ((midInt & 0x000000FF) << 8)
							  + (lowInt & 0x000000FF));
		}

		public double[] GetWirelessConfigData()
		{
			return GetData(MemoryTypeID.RAM_FITTINGMODE, () => this.Definition.SupportsAudiologyFeature(AudiologyFeature.RemoteControl));
		}

		public double[] GetWirelessInformationData()
		{

			var id = GetMemoryType(MemoryTypeID.RAM_PATIENTMODE);

			return GetData(id, () => Definition.SupportsAudiologyFeature(AudiologyFeature.WirelessInformationData));
		}

		/// <summary>
		/// Returns null when the predicate fails; otherwise values follow the collection's
		/// definition order, which RestoreData relies on to index them back.
		/// </summary>
		private double[] GetData(MemoryTypeID id, Func<bool> predicate)
		{
			if (predicate())
			{
				var collection = this.EngineeringInstrument.FirmwareData.GetParameterCollection(id);
				var result = new double[collection.ParameterDefinitionList.Count];

				int index = 0;
				foreach (var definition in collection.ParameterDefinitionList)
				{
					result[index] = GetParamValue(id, definition.ParameterIdentifier, (int)definition.Channel);
					index++;
				}
				return result;
			}
			return null;
		}

		private static double[] GetWirelessPrivateData(IAudiologyInstrument instrument)
		{
			var temp = (HIAInstrument)instrument;
			if (temp.Definition.SupportsAudiologyFeature(AudiologyFeature.RemoteControl))
			{
				var collection = temp.EngineeringInstrument.FirmwareData.GetParameterCollection(MemoryTypeID.DATALOGGING_PRIVATESECTION);
				var result = new double[collection.ParameterDefinitionList.Count];

				int index = 0;
				foreach (var definition in collection.ParameterDefinitionList)
				{
					result[index] = temp.GetParamValue(MemoryTypeID.DATALOGGING_PRIVATESECTION, definition.ParameterIdentifier, (int)definition.Channel);
					index++;
				}
				return result;
			}
			return null;
		}

		public void RestoreWirelessConfigDataDataInto(double[] WirelessConfigData)
		{
			RestoreData(WirelessConfigData, MemoryTypeID.RAM_FITTINGMODE, () => this.Definition.SupportsAudiologyFeature(AudiologyFeature.RemoteControl));
			this.RefreshRemoteControlAdjustment();
		}

		public void RestoreWirelessPrivateData(double[] WirelessConfigData)
		{
			RestoreData(WirelessConfigData, MemoryTypeID.DATALOGGING_PRIVATESECTION, () => this.Definition.SupportsAudiologyFeature(AudiologyFeature.RemoteControl));
		}

		public void RestoreWirelessInformationData(double[] data)
		{
			var id = GetMemoryType(MemoryTypeID.RAM_PATIENTMODE);

			RestoreData(data, id, () => Definition.SupportsAudiologyFeature(AudiologyFeature.WirelessInformationData));
		}

		/// <summary>
		/// This is used by SessionIO to write back the DataLogging data after the session file has been loaded and the target and fitting memories are
		/// synced across the instrument tabs.
		/// </summary>
		/// <param name="dataLogData">Impression Data List to write back into instrument</param>
		public void RestoreDataLogData(Dictionary<IParamDefinition, double> dataLogData)
		{
			if (!Definition.SupportsAudiologyFeature(AudiologyFeature.DataLoggingAvailable))
				return;

			var dataMemory = GetDataLogDataBlocks().Contains(MemoryTypeID.NVRAM_IMPRESSIONSLIST) ?
				MemoryTypeID.NVRAM_IMPRESSIONSLIST : MemoryTypeID.NVRAM_DATALOGGING_RESULTSECTION;
			var inst = this.EngineeringInstrument;

			// Only restore params that are writable
            foreach (var data in dataLogData.AsEnumerable())
			{
				IParamDefinition param = inst.FirmwareData.GetParamDefinition(dataMemory, data.Key.ParameterIdentifier, (int)data.Key.Channel);

				if (param != null && !param.ReadOnly)
				{
					SetParamValue(dataMemory, data.Key.ParameterIdentifier, (int)data.Key.Channel, data.Value);
				}
			}
		}

		private void RestoreData(double[] data, MemoryTypeID id, Func<bool> predicate)
		{
			if (predicate())
			{
				// currently not used because there are no ReadOnly params in the PRIVATESECTION, so work fine
				var updateRealTimeClient = false;

				var collection = this.EngineeringInstrument.FirmwareData.GetParameterCollection(id);

				int i = 0;
				// The index advances for read-only entries too, so data must line up one-to-one
				// with the definition list and be at least as long, or an IndexOutOfRangeException
				// is thrown.
				foreach (var definition in collection.ParameterDefinitionList)
				{
					if (!definition.ReadOnly)
					{
						SetParamValue(id, definition.ParameterIdentifier, (int)definition.Channel, data[i], updateRealTimeClient);
					}
					i++;
				}
			}
		}

		public override bool HasSameHybridId(IAudiologyInstrument otherInstrument)
		{
			// A null instrument never matches; a non-HIAInstrument throws InvalidCastException.
			if (otherInstrument == null)
				return false;
			var instrumentHybridId = this.EngineeringInstrument.EngineeringInstrumentIdentity.HybridId;
			var otherInstrumentHybridId = ((HIAInstrument)otherInstrument).EngineeringInstrument.EngineeringInstrumentIdentity.HybridId;
			return instrumentHybridId.Equals(otherInstrumentHybridId);
		}

		/// <summary>
		/// Builds a combined feature flag from the circuit definition; the result is compared
		/// against whole combinations, so any change to the bits set here changes which
		/// manufacturing branch is taken.
		/// </summary>
		protected static FeatureOfAI FeatureFor(CircuitDefinition definition)
		{
			var features = FeatureOfAI.None;

			if (definition.SupportsCircuitFeature(CircuitFeatures.MultiMemoryMachine))
				features |= FeatureOfAI.MultiMemory2;
			if (definition.SupportsCircuitFeature(CircuitFeatures.MultiMemoryMachineFourMemories))
				features |= FeatureOfAI.MultiMemory4;
			if (definition.SupportsCircuitFeature(CircuitFeatures.SingleMemory))
				features |= FeatureOfAI.SingleMemory;
			if (definition.SupportsCircuitFeature(CircuitFeatures.DirectionalMicrophone))
				features |= FeatureOfAI.Directional;
			if (definition.SupportsCircuitFeature(CircuitFeatures.AutomaticTelephoneDetection))
				features |= FeatureOfAI.AutomaticTelephoneResponse;
			if (definition.SupportsCircuitFeature(CircuitFeatures.TelcoilSwitchProgrammable))
				features |= FeatureOfAI.ProgrammableTelecoil;
			if (definition.SupportsCircuitFeature(CircuitFeatures.AutomaticTelecoil))
			{
				features |= FeatureOfAI.AutomaticTelecoil;
				// XOR toggles rather than clears: AutomaticTelephoneResponse is removed here only
				// if the earlier check set it; if it was not set, this line sets it.
				features ^= FeatureOfAI.AutomaticTelephoneResponse;
			}
			if (definition.SupportsCircuitFeature(CircuitFeatures.InductionCoil))
			{
				features |= FeatureOfAI.InductionCoil;
				// Same toggle rule: AutomaticTelecoil and ProgrammableTelecoil are removed only
				// when they were set above, otherwise they are turned on. The resulting
				// combination must match one of the FeatureOfAI values in the manufacturing
				// switch.
				features ^= FeatureOfAI.AutomaticTelecoil;
				features ^= FeatureOfAI.ProgrammableTelecoil;
			}
			return features;
		}

		#region PUBLIC METHODS

		/// <summary>
		/// Applies the offset within a single memory, using it as both source and destination.
		/// </summary>
		public void SetdBGainInMemory(int MemoryIndex, double dBRelativeToFOG)
		{
			SetdBGainInMemory(MemoryIndex, MemoryIndex, dBRelativeToFOG);
		}

		public virtual void SetdBGainInMemory(int srcMemoryIndex, int destMemoryIndex, double dBRelativeToFOG)
		{
			double gain = 0;

			// Memory indexes are zero-based while the enum names are one-based: index 1 maps to
			// RAM_Memory2. Enum.Parse throws if no such memory type exists.
			string srcMemory = string.Format(CultureInfo.InvariantCulture, "RAM_Memory{0}", srcMemoryIndex + 1);
			string destMemory = string.Format(CultureInfo.InvariantCulture, "RAM_Memory{0}", destMemoryIndex + 1);

			MemoryTypeID srcMemTypeId = (MemoryTypeID)Enum.Parse(typeof(MemoryTypeID), srcMemory);
			MemoryTypeID destMemTypeId = (MemoryTypeID)Enum.Parse(typeof(MemoryTypeID), destMemory);

			for (int i = 0; i < Model.FrequencySetProvider.MaxProductDSPBands; i++)
			{
				// Bands without a definition in the source memory are skipped, so products with
				// fewer bands than MaxProductDSPBands are handled.
				if (GetParamDefinition(srcMemTypeId, ParamIdentifier.DSP_BANDATTENUATION, i) != null)
				{
					double preserveGaReserveBackByTurningVolumeControlUp = GetParamValue(srcMemTypeId, ParamIdentifier.DSP_BANDATTENUATION, i);

					// New gain is the source band gain offset by dBRelativeToFOG; for example 20
					// dB with -8 gives 12 dB, written to both band gain and adjusted band gain of
					// the destination.
					gain = GetParamValue(srcMemTypeId, ParamIdentifier.DSP_BANDGAIN, i) + dBRelativeToFOG;

					SetParamValue(destMemTypeId, ParamIdentifier.DSP_BANDGAIN, i, gain);
					SetParamValue(destMemTypeId, ParamIdentifier.DSP_ADJUSTEDBANDGAIN, i, gain);
				}
			}
		}

		protected virtual void SetEnvironmentRulesAndGainsForManufacturing()
		{
			var feat = FeatureFor(this.Definition.CircuitDefinition);

			// Every memory is first set to Insitu so only the environments assigned below remain
			// afterwards.
			foreach (var memory in this.Memories)
			{
				this.SetHIAMemoryEnvironment(memory.MemoryIndex, MemoryEnvironment.Insitu); // clear out TC rules
			}

			// The switch matches the exact combined flag value; any combination not listed returns
			// early, leaving gains unchanged, skipping the adjustment sync and environment
			// assignment, although memory environments were already reset above.
			switch (feat)
			{
				case FeatureOfAI.MultiMemory4:
					SetdBGainInMemory(1, -8);
					SetdBGainInMemory(2, -16);
					SetdBGainInMemory(3, -8);
					break;
				case FeatureOfAI.MultiMemory4WithInductionCoil:
					SetdBGainInMemory(2, -8);
					break;
				case FeatureOfAI.MultiMemory4WithATR:
					SetdBGainInMemory(1, -8);
					SetdBGainInMemory(2, -16);
					SetdBGainInMemory(3, -8);
					break;
				case FeatureOfAI.PDIMultiMemory4:
					SetdBGainInMemory(2, -8);
					SetdBGainInMemory(3, -16);
					break;
				case FeatureOfAI.PDIMultiMemory4WithATR:
					SetdBGainInMemory(2, -8);
					SetdBGainInMemory(3, -8);
					break;
				case FeatureOfAI.MultiMemory2WithATR:
					SetdBGainInMemory(1, -8);
					break;
				case FeatureOfAI.PDIMultiMemory2WithATR:
					SetdBGainInMemory(2, -8);
					break;
				case FeatureOfAI.MultiMemory4WithInductionCoilNoGMR:
					SetdBGainInMemory(2, -8);
					SetdBGainInMemory(3, -16);
					break;
				case FeatureOfAI.PDIMultiMemory4WithInductionCoilNoGMR:
					SetdBGainInMemory(3, -8);
					break;
				case FeatureOfAI.SingleMemory:
				case FeatureOfAI.PDIMultiMemory4WithInductionCoil:
				case FeatureOfAI.MultiMemory2WithAUC:
				case FeatureOfAI.PDIMultiMemory2WithAUC:
					break;
				default:
					return;
			}

			// SetParamValue sucks when assigning combinations of values, because it does all the complex logic like BandAttenuation,BandGain,and Adjusted Band Gain stuff, violent as that is
			// Instead of calling SetParamValue for each and every damned band of Gain, just update all the bands of Gain in this magical method and then resync the adjustments one time.
			this.SyncAdjustmentsWithUntrustedParameters();

			// Now that we've sync'd the AGC states, assign the needed environments
			switch (feat)
			{
				case FeatureOfAI.MultiMemory4WithInductionCoil:
					//4 memory with lowest in InductionCoil
					SetHIAMemoryEnvironment(1, MemoryEnvironment.InsituWithPhone);
					SetHIAMemoryEnvironment(3, MemoryEnvironment.InsituWithInductionCoilLoop);
					break;
				case FeatureOfAI.MultiMemory4WithATR:
				case FeatureOfAI.PDIMultiMemory4WithATR:
					// 4 memory ATR strongest to weakest order 3,2,1
					// PDI4withATR strongest to weakest 3,2,1
					SetHIAMemoryEnvironment(3, MemoryEnvironment.TelephoneStandardLevel);
					break;
				case FeatureOfAI.PDIMultiMemory4WithInductionCoil:
					//4 memory with lowest in InductionCoil
					SetHIAMemoryEnvironment(2, MemoryEnvironment.InsituWithPhone);
					SetHIAMemoryEnvironment(3, MemoryEnvironment.InsituWithInductionCoilLoop);
					break;
				case FeatureOfAI.MultiMemory2WithATR:
					SetHIAMemoryEnvironment(1, MemoryEnvironment.TelephoneStandardLevel);
					break;
				case FeatureOfAI.MultiMemory2WithAUC:
					SetHIAMemoryEnvironment(1, MemoryEnvironment.InsituWithInductionCoilLoop);
					break;
				case FeatureOfAI.PDIMultiMemory2WithAUC:
					SetHIAMemoryEnvironment(2, MemoryEnvironment.InsituWithPhone);
					break;
				case FeatureOfAI.MultiMemory4WithInductionCoilNoGMR:
					SetHIAMemoryEnvironment(1, MemoryEnvironment.InsituWithPhone);
					break;
				case FeatureOfAI.PDIMultiMemory4WithInductionCoilNoGMR:
					SetHIAMemoryEnvironment(2, MemoryEnvironment.InsituWithPhone);
					break;
				// Cases with gains but no environment change (such as MultiMemory4 or
				// SingleMemory) return here, so SyncAllMemoryEnvironmentsAtOnce is only called
				// when some environment was set.
				default:
					return;
			}

			((HIAMemory)this.Memories[0]).SyncAllMemoryEnvironmentsAtOnce();
		}

		protected void SetHIAMemoryEnvironment(int MemoryIndex, MemoryEnvironment env)
		{
			((IFittingMdaV1)this.FittingMDA).SetMemoryEnvironment(MemoryIndex, env);
		}


		public virtual void MatchTinnitusStimulusLevels(IAudiologyInstrument aiSource, int sourceMemoryIndex, int destinationMemoryIndex)
		{
		}

		public virtual void ResetAutoAcclimatization()
		{
		}

		/// <summary>
		/// This instrument doesn't support auto acclimatization, so nothing is cleared here.
		/// </summary>
		public virtual void ClearAutoAcclimatizationData()
		{
		}
		#endregion PUBLIC METHODS
	}
}
