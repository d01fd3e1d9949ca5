/*
 * Gathers the live TatraInstrument state into a TatraDataForGpbSerialization bucket and encodes
 * it. The constructor encodes the engineering instrument at once, so parameter values for memory
 * blocks and global digital parameters are already present. Later Serialize* calls add
 * audiology-level state, flag memories in MemorySerialized, or do nothing. SerializePopulatedData
 * encodes the bucket and wraps it with ProductFamilyId in a SerializedInstrumentContainer, the
 * format read by FastTatraInstrumentDeserializer.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using Zenrovio.Framework.Serialization;
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;
using Zenrovio.Dormerex.Engineering.Instrument;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100.Serialization
{
    public class FastTatraInstrumentSerializer : ITatraInstrumentSerializer
    {
        TatraInstrument _tatraInstrument;
        EngineeringInstrument _engineeringInstrument;
        /// <summary>
        /// Filled step by step by the Serialize* methods and encoded only when
        /// SerializePopulatedData runs.
        /// </summary>
        TatraDataForGpbSerialization _dataBucket;

        public FastTatraInstrumentSerializer( TatraInstrument tatraInstrument, SerializationType serializeType )
        {
            _tatraInstrument = tatraInstrument;
            _engineeringInstrument = ( EngineeringInstrument ) _tatraInstrument;

            // The lists and the empty string are set so that later methods and the deserializer
            // find values instead of null.
            _dataBucket = new TatraDataForGpbSerialization();

            // Always serialize the engineering instrument first
            _dataBucket.EngineeringInstrument = GpbSerializer.Serialize( _engineeringInstrument.Serializer as IGpbSerializable );

            _dataBucket.SelfLearningStates = new List<IGpbSerializable>();
            _dataBucket.LinkedMemories = new List<int>();
            // DeserializeReminderDate treats an empty string as no reminder, so the date stays
            // unset unless SerializeReminderInterval runs.
            _dataBucket.DateTimeString = "";
        }


        public void SerializeInstrumentBuilderInputs()
        {
            _dataBucket.ProductFamilyId = _tatraInstrument.Definition.AudiologyInstrumentConfig.ProductFamilyID;
        }


        public void SerializeAudiologyIdentity()
        {
            _dataBucket.AudiologyIdentity = ( _tatraInstrument.IdentityMDA ).GetBuffer();
        }

        public void SerializeFirmwareConfig() { }

        public void SerializeFirmwareVersion() { }


        public void SerializeFittingMda( bool serializeForUndo )
        {
            _dataBucket.FittingMda = _tatraInstrument.FittingMDA.GetBuffer();
        }


        public void SerializeMicAndRecvrCalibExtensionData() { } // Not supported in Tatra1.0. Does not exist anymore.

        public void SerializeFirmwareFeatureVersions() { } // Not supported in Tatra1.0

        public void SerializeSurfWirelessConfiguration() { } // Not supported in Tatra1.0

        public void SerializeReceiverLinearity() { } // Not supported in Tatra1.0 anymore

        /// <summary>
        /// No values are stored here because they are already inside the engineering bytes. The
        /// flag only tells the deserializer's matching DeserializeMemoryN to copy the block, with
        /// indexes 0 to 5 for Memory1 to Memory6.
        /// </summary>
        public void SerializeMemory1() { _dataBucket.MemorySerialized[ 0 ] = true; }

        public void SerializeMemory2() { _dataBucket.MemorySerialized[ 1 ] = true; }

        public void SerializeMemory3() { _dataBucket.MemorySerialized[ 2 ] = true; }

        public void SerializeMemory4() { _dataBucket.MemorySerialized[ 3 ] = true; }

        public void SerializeMemory5() { _dataBucket.MemorySerialized[ 4 ] = true; }

        public void SerializeMemory6() { _dataBucket.MemorySerialized[ 5 ] = true; }


        public void SerializeGlobalParameters_Digital() { } // Handled in Engineering instrument serialization

        public void SerializeGlobalParameters_Acoustic() { } // Not supported in Tatra1.0. Does not exist anymore.


        /// <summary>
        /// Adds the SelfLearning of every memory that has one. The deserializer matches each one
        /// back to a memory by MemoryIndex.
        /// </summary>
        public void SerializeSelfLearningStates()
        {
            if( _tatraInstrument.Definition.SupportsAudiologyFeature( AudiologyFeature.SelfLearning ) )
            {
                foreach( IMemory memory in _tatraInstrument.Memories.Where( mem => ( mem.SelfLearning != null ) ) )
                {
                    _dataBucket.SelfLearningStates.Add( memory.SelfLearning );
                }
            }
        }

        public void SerializeEngineeringIdentity() { } // Handled in Engineering instrument class

        public void SerializeLinkedMemories()
        {
            _dataBucket.LinkedMemories = _tatraInstrument.Memories.LinkedMemories.GetStateForFastSerialization();
        }


        public void SerializeDataLog()
        {
            IDataLog dataLog = _tatraInstrument.GetDataLog();
            // Stores an empty DataLogState when there is no data log, so the field is always set
            // after this call.
            _dataBucket.DataLogState = dataLog != null ? dataLog.GetStateData() : new DataLogState();
        }

        public void SerializeDataLogParameters() { } // Not supported in Tatra1.0. Does not exist anymore.


        /// <summary>
        /// Snapshots the model now, passing the undo flag through to the model state.
        /// </summary>
        public void SerializeModel( bool serializeForUndo )
        {
            _dataBucket.ModelState = new ModelStateForGPBSerialization( _tatraInstrument, serializeForUndo );
        }


        public void SerializeReminderInterval()
        {
            // Formatted in local time with the invariant culture, which DeserializeReminderDate
            // parses back with the same culture.
            _dataBucket.DateTimeString = _tatraInstrument.ReminderDateInterval.ToLocalTime().ToString( CultureInfo.InvariantCulture );
        }


        public void SerializeSelfDiagnostics()
        {
            _dataBucket.SelfDiagnostics = GpbSerializer.Serialize( _tatraInstrument.SelfDiagnostics );
        }


        public byte[] SerializePopulatedData()
        {
            return SerializePopulatedData( _dataBucket );
        }

        /// <summary>
        /// Encodes the inner payload first, then the outer container holding ProductFamilyId and
        /// those bytes. The byte-array constructor of the deserializer reverses these two steps.
        /// </summary>
        public static byte[] SerializePopulatedData( TatraDataForGpbSerialization dataContainer )
        {
            byte[] instrumentData = GpbSerializer.Serialize( dataContainer );

            return GpbSerializer.Serialize( new SerializedInstrumentContainer
            {
                ProductFamilyId = dataContainer.ProductFamilyId,
                InstrumentData = instrumentData
            } );
        }


        public void SerializeBluetoothBlocks() { }

        public void SerializeAutoAcclimatizationLog() { }

        public void SerializeOCLMaxThreshold() { }

        public void SerializeIndicatorBlocks() { }
    }
}
