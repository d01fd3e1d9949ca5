/*
 * Records selected parameter values before a fitting is copied onto an HIA instrument and writes
 * them back afterwards. CommonMemoryAccessMemento holds one memory, parameter and optional channel
 * reading. The static builders group many such mementos into a CompositeCopyFittingAspect,
 * sometimes with a cleanup delegate or a condition attached. Each memento needs
 * TakePreCopySnapshot before RestoreSnapshotData.
 */
using System;
using System.Collections.Generic;
using Zenrovio.Dormerex.Audiology.Instrument.CopyFittingAspects;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;
using System.Linq;
using Zenrovio.Dormerex.Engineering.Instrument;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.CopyFittingAspects
{
	
	public class CommonMemoryAccessMemento : HIACopyFittingMementoAspect
	{
    	private readonly MemoryTypeID memory;
        private readonly ParamIdentifier parameter;
		private readonly int? channel;
        /// <summary>
        /// Stays null until a snapshot is taken, which is how RestoreSnapshotData detects a restore
        /// with no prior snapshot.
        /// </summary>
        private double? data;
		
		public CommonMemoryAccessMemento(
            HIAInstrument instrument,
            MemoryTypeID memory,
			ParamIdentifier parameter,
            int? channel = null)
            : base(instrument)
		{
			this.memory = memory;
			this.parameter = parameter;
			this.channel = channel;
		}
		
		/// <summary>
		/// The source instrument argument is ignored: the value is read from the HIA instrument
		/// given to the constructor, through the channel overload only when a channel was supplied.
		/// </summary>
		public override void TakePreCopySnapshot( IAudiologyInstrument sourceInstrument)
		{
			if(channel.HasValue)
			{
				data = Instrument.GetParamValue(memory, parameter, channel.Value);
				return;
			}
			
			data = Instrument.GetParamValue(memory, parameter);
		}
		
		public override void  RestoreSnapshotData()
		{
			if( ! data.HasValue )
			{
				throw new InvalidOperationException(RestoreMustHappenAfterSnapshotMessage);	
			}
			if(channel.HasValue)
			{
				Instrument.SetParamValue(memory, parameter, channel.Value, data.Value,false);
				return;
			}
			
			Instrument.SetParamValue(memory, parameter, data.Value);
		}
		
		/// <summary>
		/// Reports the single parameter this memento guards.
		/// </summary>
		public override List<ParamIdentifier> GetExcludedParameters()
		{
			return new List<ParamIdentifier> { parameter };
		}
		
		
	}
	
	public abstract class HIACopyFittingMementoAspect : CopyFittingMementoAspect
	{
		public abstract override void TakePreCopySnapshot(IAudiologyInstrument sourceInstrument);

		public abstract override void RestoreSnapshotData();

		protected HIAInstrument Instrument { get; private set; }
		
		public HIACopyFittingMementoAspect(HIAInstrument instrument)
		{
			Instrument = instrument;
		}
		
		/// <summary>
		/// Returns a deferred action instead of syncing now: when invoked, it syncs
		/// instrument-level adjustments, then repeats the sync for each memory index that
		/// GetAllMemories returns at that moment.
		/// </summary>
		public static Action CleanupToSyncInstrumentAndMemoryAdjustmentsFor(HIAInstrument instrument)
		{
			return () => 
			{
				instrument.SyncInstrumentAdjustmentsWithUntrustedParameters();
                foreach (var memory in instrument.GetAllMemories())
                {
                    instrument.SyncAdjustmentsWithUntrustedParametersPerMemory(memory.MemoryIndex);
                }
			};
		}

		public static CopyFittingMementoAspect GetAspectToMaintainActiveFeedbackInterceptState(HIAInstrument instrument)
		{
			var aspects = new List<CopyFittingMementoAspect>();

			var simpleParms = new List<ParamIdentifier>
			{
				ParamIdentifier.ActiveFeedbackInterceptEnabled,
				ParamIdentifier.AdaptivefitPref1,
				ParamIdentifier.AfiFmax,
				ParamIdentifier.AfiMpd,
				ParamIdentifier.AfiPlc
			};

			// Each of the five parameters is read and written in QEMemory on channel 0.
			aspects.AddRange(simpleParms.Select(p => new CommonMemoryAccessMemento(instrument, MemoryTypeID.QEMemory, p, 0)));
			
			var processedMemories = new List<MemoryTypeID>
			{
				MemoryTypeID.PrimeMemory,
				MemoryTypeID.CompressionWorkingMemory,
                MemoryTypeID.ProgramExpansionMemory,
				MemoryTypeID.MemoryBlock8
			};

            // The instrument must also be an EngineeringInstrument, or this cast throws; the cast
            // gives access to the firmware data that says which optional memory blocks exist.
            var instr = (EngineeringInstrument)instrument;
            if (instr.FirmwareData.MemoryBlockExists(MemoryTypeID.MemoryBlock81))
            {
                processedMemories.Add(MemoryTypeID.MemoryBlock81);
            }

            if (instr.FirmwareData.MemoryBlockExists(MemoryTypeID.ExpansionMemoryBlock5))
            {
                processedMemories.Add(MemoryTypeID.ExpansionMemoryBlock5);
            }



            // Two channel-less mementos per memory, one for each limit parameter: four to six
            // memories give eight to twelve, so the composite holds thirteen to seventeen in all.
            aspects.AddRange(processedMemories.Select(m => new CommonMemoryAccessMemento(instrument, m, ParamIdentifier.LimitRel1, null)));
			aspects.AddRange(processedMemories.Select(m => new CommonMemoryAccessMemento(instrument, m, ParamIdentifier.LimitRel2, null)));

			return new CompositeCopyFittingAspect(aspects.ToArray())
					.WithCleanup(CleanupToSyncInstrumentAndMemoryAdjustmentsFor(instrument));
		}
		
		public static CopyFittingMementoAspect GetAspectToMaintainFirmwareBrandingData(HIAInstrument instrument)
		{
			var simpleParms = new List<ParamIdentifier>();
			simpleParms.Add(ParamIdentifier.FirmwareRevMajor);
			simpleParms.Add(ParamIdentifier.FirmwareRevMinor);
			simpleParms.Add(ParamIdentifier.FirmwareRevSub);
			simpleParms.Add(ParamIdentifier.HearingAidType);
			
			MemoryTypeID memoryTypeID = MemoryTypeID.MemoryBlock3;
			
			// Parameters with no definition in MemoryBlock3 on channel 0 are dropped, so the
			// composite holds zero to four mementos.
			return new CompositeCopyFittingAspect(
					simpleParms
					.Where(param => instrument.GetParamDefinition(memoryTypeID, param, 0) != null)
					.Select( param => new CommonMemoryAccessMemento(instrument, memoryTypeID, param, 0))
					.ToArray())
					.WithCleanup(instrument.SyncInstrumentAdjustmentsWithUntrustedParameters);
		}

		public static CopyFittingMementoAspect GetAspectToMaintainAutoStreamingDataFor2Point4(HIAInstrument instrument)
		{
			var aspects = new List<CopyFittingMementoAspect>();

			List<MemoryTypeID> processedMemories;

			// Firmware 2.4 or later keeps this setting in one dedicated memory; older firmware
			// spreads it over six memories, each given one memento without a channel.
			if( instrument.Definition.AudiologyInstrumentConfig.Firmware.IsGreaterThanOrEqualTo(Definition.Firmware.V2_4_X_X) )
			{
				processedMemories = new List<MemoryTypeID>
				{
					MemoryTypeID.AutoStreamingMemory
				};
			}
			else
			{
				processedMemories = new List<MemoryTypeID>
				{
					MemoryTypeID.PrimeMemory,
					MemoryTypeID.CompressionWorkingMemory,
					MemoryTypeID.ProgramExpansionMemory,
					MemoryTypeID.MemoryBlock8,
					MemoryTypeID.ExpansionMemoryBlock5,
					MemoryTypeID.MemoryBlock81
				};
			}


			aspects.AddRange(processedMemories.Select(m => new CommonMemoryAccessMemento(instrument, m, ParamIdentifier.VoiceSteeringListDefaultPositionOrBeamBias, null)));

			// The feature check is passed as a delegate, so it runs whenever that delegate is
			// called rather than while this composite is built.
			return new CompositeCopyFittingAspect(aspects.ToArray())
				.OnlyIf(() => instrument.Definition.SupportsAudiologyFeature(Definition.AudiologyFeature.DT_AutoPrioritySwitching));
		}
	}
}
