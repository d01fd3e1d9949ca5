/*
 * Ties a recommendation to one of four instrument memories and lets subclasses check whether
 * volume control is on. The constructor maps memory index 0 to 3 onto MemoryType.Memory1 to
 * Memory4. IsVolumeControlEnabled combines the firmware-dependent setting from GetVCEnableSetting
 * with a static key mapping parameter and the T2 key mapping state.
 */
using System;
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.DataLog
{
	/// <summary>
	/// Abstract class used as a base clase for memory-specific recommendations 
	/// </summary>
	public abstract class MemoryRecommendationBase : RecommendationBase
	{
		/// <summary>
		/// RecommendationBase.GetMemoryFactor adds 1000 per index to the sort priority, so index 2
		/// sorts after indexes 0 and 1.
		/// </summary>
		private readonly int _MemoryIndex;
		private readonly MemoryType _MemoryType;

		public MemoryRecommendationBase( IAudiologyInstrument audiologyInstrument, IDataLogV1 dataLog, int memoryIndex )
			: base( audiologyInstrument, dataLog )
		{
			_MemoryIndex = memoryIndex;

			if( memoryIndex == 0 )
			{
				_MemoryType = MemoryType.Memory1;
			}
			else if( memoryIndex == 1 )
			{
				_MemoryType = MemoryType.Memory2;
			}
			else if( memoryIndex == 2 )
			{
				_MemoryType = MemoryType.Memory3;
			}
			else if( memoryIndex == 3 )
			{
				_MemoryType = MemoryType.Memory4;
			}
			else
			{
				// Any index outside 0 to 3 stops construction; for example, 4 throws here.
				throw new Exception( "Unexpected memory index: " + memoryIndex );
			}
		}

		protected bool IsVolumeControlEnabled
		{
			get
			{
				bool volumeControlEnabledInEngine = false;

				if( AudiologyInstrument != null )
				{
					// The cast assumes an HIAInstrument, and any other implementation throws
					// InvalidCastException.
					HIAInstrument hiaInstrument = (HIAInstrument) AudiologyInstrument;

					bool volumeControlEnabledSetting = GetVCEnableSetting();
					double soundScapeKeyMappingsParamValue = hiaInstrument.GetParamValue( Zenrovio.Dormerex.Engineering.Firmware.Memory.MemoryTypeID.Static, Zenrovio.Dormerex.Engineering.Firmware.ParamIdentifier.StaticSoundScapeKeymappings, 0 );
					bool allT2KeyMappingsOn = CommonAdjustmentFunctions.GetT2KeyMappingsState( hiaInstrument );

					// True if the setting is on, or if the key mapping parameter equals 1 and all
					// T2 key mappings are on; false when there is no instrument.
					volumeControlEnabledInEngine = volumeControlEnabledSetting || ( soundScapeKeyMappingsParamValue == 1 && allT2KeyMappingsOn );
				}

				return volumeControlEnabledInEngine;
			}
		}

		private bool GetVCEnableSetting()
		{
			bool isVolumeControlEnabled;

			// Firmware at or above Hiada_1 asks the volume control manager, while older firmware
			// reads the VC enable state parameter, where 1 means enabled.
			if( AudiologyInstrument.Definition.AudiologyInstrumentConfig.Firmware.IsGreaterThanOrEqualTo( Definition.Firmware.Hiada_1 ) )
			{
				isVolumeControlEnabled = AudiologyInstrument.VolumeControlManager.IsAnyVolumeControlEnabled;
			}
			else
			{
				isVolumeControlEnabled = 1 == ( (HIAInstrument) AudiologyInstrument ).GetParamValue( Zenrovio.Dormerex.Engineering.Firmware.Memory.MemoryTypeID.State, Zenrovio.Dormerex.Engineering.Firmware.ParamIdentifier.StateVcEnable, 0 );
			}

			return isVolumeControlEnabled;
		}

		public int MemoryIndex
		{
			get { return _MemoryIndex; }
		}

		public MemoryType MemoryType
		{
			get { return _MemoryType; }
		}

	}
}
