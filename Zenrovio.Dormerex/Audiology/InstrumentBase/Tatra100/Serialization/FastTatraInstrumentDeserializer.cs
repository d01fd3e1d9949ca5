/*
 * Restores a live TatraInstrument from fast-serialized data. Each constructor obtains the decoded
 * payload, either directly or by unwrapping a byte array from an outer
 * SerializedInstrumentContainer. It then rebuilds a standalone source EngineeringInstrument from
 * the payload's engineering bytes. The destination is the live instrument itself, viewed as an
 * EngineeringInstrument. The Deserialize* methods copy parameter values block by block from source
 * to destination through CopyMemoryParameters, or pass model, MDA, data log, self-learning,
 * diagnostics and linked-memory state to the instrument's own objects.
 * ReplaceMemorysOrModelIfValid copies in the other direction, from the live instrument into the
 * source, so that Reserialize can emit updated bytes.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using Zenrovio.Framework.IO;
using Zenrovio.Framework.Serialization;
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;
using Zenrovio.Dormerex.Engineering.Instrument;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100.Serialization
{
    public class FastTatraInstrumentDeserializer : ITatraInstrumentDeserializer
    {
        /// <summary>
        /// The live instrument receiving the audiology-level state such as model, MDA, data log and
        /// memories.
        /// </summary>
        TatraInstrument _tatraInstrument;
        /// <summary>
        /// The same object as _tatraInstrument, viewed as an EngineeringInstrument, so every
        /// parameter written here changes the live instrument directly.
        /// </summary>
        EngineeringInstrument _destEngineeringInstrument;

        /// <summary>
        /// The decoded payload; ReplaceMemorysOrModelIfValid changes its flags, model state and
        /// engineering bytes in place.
        /// </summary>
        IContainerForFastSerialization _serializedData;
        /// <summary>
        /// A separate instrument holding only the parameter values decoded from the payload; it is
        /// the copy source for every memory-block restore.
        /// </summary>
        EngineeringInstrument _sourceEngineeringInstrument;
        /// <summary>
        /// Only SerializationType.Diagnostics changes behaviour, and only in
        /// DeserializeGlobalParameters_Digital.
        /// </summary>
        SerializationType _serializationType;

        /// <summary>
        /// Used only by DeserializeBluetoothMemoryBlocks to choose the CM3 and wireless-settings
        /// blocks.
        /// </summary>
        readonly SerializationHelper _serializationHelper;


        /// <summary>
        /// Takes an already decoded payload and decodes its embedded engineering bytes into a fresh
        /// EngineeringInstrument through that instrument's serializer.
        /// </summary>
        public FastTatraInstrumentDeserializer( TatraInstrument tatraInstrument, SerializationHelper serializationHelper, IContainerForFastSerialization serializedData, SerializationType serializationType )
        {
            _tatraInstrument = tatraInstrument;
            _serializationHelper = serializationHelper;
            _destEngineeringInstrument = (EngineeringInstrument)tatraInstrument;

            _serializedData = serializedData;

            _sourceEngineeringInstrument = new EngineeringInstrument();
            GpbSerializer.Deserialize( serializedData.EngineeringInstrument, _sourceEngineeringInstrument.Serializer as IGpbSerializable );

            _serializationType = serializationType;
        }


        /// <summary>
        /// Reads the two-layer format written by
        /// FastTatraInstrumentSerializer.SerializePopulatedData: the outer
        /// SerializedInstrumentContainer first, then its InstrumentData as
        /// TatraDataForGpbSerialization, and finally the engineering bytes inside that.
        /// </summary>
        public FastTatraInstrumentDeserializer( TatraInstrument tatraInstrument, SerializationHelper serializationHelper, byte[] serializedData, SerializationType serializationType )
        {
            SerializedInstrumentContainer container = GpbSerializer.Deserialize( serializedData, new SerializedInstrumentContainer() );

            _tatraInstrument = tatraInstrument;
            _serializationHelper = serializationHelper;
            _destEngineeringInstrument = (EngineeringInstrument)tatraInstrument;

            _serializedData = GpbSerializer.Deserialize( container.InstrumentData, new TatraDataForGpbSerialization() );

            _sourceEngineeringInstrument = new EngineeringInstrument();
            GpbSerializer.Deserialize( _serializedData.EngineeringInstrument, _sourceEngineeringInstrument.Serializer as IGpbSerializable );

            _serializationType = serializationType;
        }


        /// <summary>
        /// Fills gaps in the payload from the live instrument: a block whose MemorySerialized flag
        /// is false but which the instrument reports valid is copied live-to-source (note the
        /// reversed argument order) and flagged. Flag indexes 0 to 5 match Memory1 to Memory6 and
        /// the same block IDs used by DeserializeMemory1 to DeserializeMemory6. For example, with
        /// flag 1 false and Memory2 valid, the HifaBroadband values go into the source and flag 1
        /// becomes true, so a later DeserializeMemory2 copies them back.
        /// </summary>
        public void ReplaceMemorysOrModelIfValid()
        {
            if( !_serializedData.MemorySerialized[ 0 ] && _tatraInstrument.IsMemoryBlockValidToSerialize( SerializationMemoryBlock.Memory1 ) )
            {
                CopyMemoryParameters( MemoryTypeID.OtcOffsetMemory, _destEngineeringInstrument, _sourceEngineeringInstrument );
                _serializedData.MemorySerialized[ 0 ] = true;
            }
            if( !_serializedData.MemorySerialized[ 1 ] && _tatraInstrument.IsMemoryBlockValidToSerialize( SerializationMemoryBlock.Memory2 ) )
            {
                CopyMemoryParameters( MemoryTypeID.HifaBroadbandMemory, _destEngineeringInstrument, _sourceEngineeringInstrument );
                _serializedData.MemorySerialized[ 1 ] = true;
            }
            if( !_serializedData.MemorySerialized[ 2 ] && _tatraInstrument.IsMemoryBlockValidToSerialize( SerializationMemoryBlock.Memory3 ) )
            {
                CopyMemoryParameters( MemoryTypeID.HifaNarrowbandMemory, _destEngineeringInstrument, _sourceEngineeringInstrument );
                _serializedData.MemorySerialized[ 2 ] = true;
            }
            if( !_serializedData.MemorySerialized[ 3 ] && _tatraInstrument.IsMemoryBlockValidToSerialize( SerializationMemoryBlock.Memory4 ) )
            {
                CopyMemoryParameters( MemoryTypeID.FrtdigMemory, _destEngineeringInstrument, _sourceEngineeringInstrument );
                _serializedData.MemorySerialized[ 3 ] = true;
            }
            if( !_serializedData.MemorySerialized[ 4 ] && _tatraInstrument.IsMemoryBlockValidToSerialize( SerializationMemoryBlock.Memory5 ) )
            {
                CopyMemoryParameters( MemoryTypeID.SlowdigMemory, _destEngineeringInstrument, _sourceEngineeringInstrument );
                _serializedData.MemorySerialized[ 4 ] = true;
            }
            if( !_serializedData.MemorySerialized[ 5 ] && _tatraInstrument.IsMemoryBlockValidToSerialize( SerializationMemoryBlock.Memory6 ) )
            {
                CopyMemoryParameters( MemoryTypeID.ExternalAnalogMemory, _destEngineeringInstrument, _sourceEngineeringInstrument );
                _serializedData.MemorySerialized[ 5 ] = true;
            }
            // The cast requires ModelState to be a ModelStateForGPBSerialization; a model state
            // that is not yet ready is replaced by a fresh snapshot of the live model.
            if( !( (ModelStateForGPBSerialization)_serializedData.ModelState ).AREReadyToSerialize && _tatraInstrument.IsMemoryBlockValidToSerialize( SerializationMemoryBlock.Model ) )
            {
                _serializedData.ModelState = new ModelStateForGPBSerialization( _tatraInstrument, true );
            }

            // Serialize the current _sourceEngineeringInstrument in case we copied data over to it when the block was valid.
            _serializedData.EngineeringInstrument = GpbSerializer.Serialize( _sourceEngineeringInstrument.Serializer as IGpbSerializable );
        }


        /// <summary>
        /// Wraps the current payload, including any changes from ReplaceMemorysOrModelIfValid, in
        /// the same two-layer format; the cast requires the payload to be a
        /// TatraDataForGpbSerialization.
        /// </summary>
        public byte[] Reserialize()
        {
            return FastTatraInstrumentSerializer.SerializePopulatedData( (TatraDataForGpbSerialization)_serializedData );
        }


        /// <summary>
        /// Decodes bytes straight into a TatraDataForGpbSerialization, without the outer
        /// SerializedInstrumentContainer layer that the byte-array constructor removes first.
        /// </summary>
        public static TatraDataForGpbSerialization DeserializeInstrumentData( byte[] serializedData )
        {
            TatraDataForGpbSerialization data = new TatraDataForGpbSerialization();
            GpbSerializer.Deserialize( serializedData, data );
            return data;
        }


        /// <summary>
        /// Builds the same kind of standalone instrument the constructors use as a copy source,
        /// with no link to any live instrument.
        /// </summary>
        public static EngineeringInstrument ExtractEngineeringInstrument( TatraDataForGpbSerialization stateData )
        {
            var destInst = new EngineeringInstrument();
            GpbSerializer.Deserialize( stateData.EngineeringInstrument, destInst.Serializer as IGpbSerializable );

            return destInst;
        }


        /// <summary>
        /// Builds the identity from the stored buffer but does not apply it to the instrument; the
        /// as cast gives null when the created object is not an IAudiologyIdentityMdaV1.
        /// </summary>
        public IAudiologyIdentityMdaV1 DeserializeIdentityMDA()
        {
            return (AudiologyIdentityMdaBase.CreateFromBuffer( new ByteBuffer( _serializedData.AudiologyIdentity ) ) as IAudiologyIdentityMdaV1);
        }


        /// <summary>
        /// Does nothing when the instrument has no data log; otherwise the stored state must be a
        /// DataLogState.
        /// </summary>
        public void DeserializeDataLog()
        {
            IDataLog dataLog = _tatraInstrument.GetDataLog();

            if( dataLog != null )
            {
                dataLog.SetStateData( (DataLogState) (_serializedData.DataLogState) );
            }
        }

        public void DeserializeDataLogParameters()
        {
            // This is not serialized in Tatra1.0 so no data to deserialize
        }


        /// <summary>
        /// Copies the identity buffer decoded from the payload into the live instrument.
        /// </summary>
        public void DeserializeEngineeringIdentity()
        {
            _destEngineeringInstrument.SetEngineeringInstrumentIdentityFromDeserializedBuffer( _sourceEngineeringInstrument.EngineeringInstrumentIdentity.GetBuffer() );
        }


        /// <summary>
        /// Copies the four channels 0 to 3 of FirmwareVersionMemoryMajor, skipping any channel that
        /// either side lacks. CopyMemoryParameters skips read-only parameters, so it cannot be used
        /// here.
        /// </summary>
        public void DeserializeFirmwareVersion()
        {
            for( int parameterIndex = 0; parameterIndex <= 3; parameterIndex++ )
            {
                var destParam = _destEngineeringInstrument.FirmwareData.GetParamDefinition( MemoryTypeID.FirmwareVersionMemory, ParamIdentifier.FirmwareVersionMemoryMajor, parameterIndex );
                var sourceParam = Engineering.Firmware.Data.ParameterWrapper.Create( _sourceEngineeringInstrument.ParamValues, MemoryTypeID.FirmwareVersionMemory, ParamIdentifier.FirmwareVersionMemoryMajor, parameterIndex );

                if( ( destParam != null ) &&
                    ( sourceParam != null ) )
                {
                    // The FirmwareVersion is ReadOnly and hence we need to use the method to ignore read only attribute
                    _destEngineeringInstrument.ParamValues.SetParamValueOverrideReadOnly( MemoryTypeID.FirmwareVersionMemory, ParamIdentifier.FirmwareVersionMemoryMajor, parameterIndex, sourceParam.Value );
                }
            }
        }

        
        /// <summary>
        /// The MDA is loaded first because the model then reads its vent and acoustic plumbing item
        /// from it.
        /// </summary>
        public void DeserializeFittingMDA()
        {
            _tatraInstrument.FittingMDA.DeserializeIntoForUndo( _serializedData.FittingMda );
            _tatraInstrument.Model.SetModelingVentAndAcousticPlumbingItemFromMDAWithoutLevelUpdates( false );
        }


        public void DeserializeGlobalParameters_Acoustic()
        {
            // not supported on Tatra1.0. Does not exist anymore.
        }


        /// <summary>
        /// Each stored state is matched to a live memory by MemoryIndex, and states with no
        /// matching memory are dropped. When the feature is unsupported, everything stored is
        /// ignored. Each item must cast to ISelfLearning.
        /// </summary>
        public void DeserializeSelfLearningStates()
        {
            if( _tatraInstrument.Definition.SupportsAudiologyFeature( AudiologyFeature.SelfLearning ) )
            {
                foreach( IGpbSerializable serializedStateData in _serializedData.SelfLearningStates )
                {
                    var storedStateData = (ISelfLearning)serializedStateData;
                    IMemory loadedMemory = _tatraInstrument.Memories.Find( ( IMemory m ) => m.MemoryIndex == storedStateData.MemoryIndex );

                    if( loadedMemory != null )
                    {
                        loadedMemory.SelfLearning.DeserializeStateData( storedStateData );
                    }
                }
            }
        }


        /// <summary>
        /// In Diagnostics mode the live values of two monitor parameters survive the block copy:
        /// they are read first and written back afterwards. For example, a live LatchEnableStatus
        /// of 1 stays 1 even when the payload holds 0. Any other type copies the whole block.
        /// </summary>
        public void DeserializeGlobalParameters_Digital()
        {
            if( _serializationType == SerializationType.Diagnostics )
            {
                double latchEnableStatus = _destEngineeringInstrument.ParamValues.GetParamValue( MemoryTypeID.MonitorMemory, ParamIdentifier.MonitorMemoryLatchEnableStatus, 0 );
                double filterBypassSelect = _destEngineeringInstrument.ParamValues.GetParamValue( MemoryTypeID.MonitorMemory, ParamIdentifier.MonitorMemoryFilterBypassSelect, 0 );

                CopyMemoryParameters( MemoryTypeID.MonitorMemory, _sourceEngineeringInstrument, _destEngineeringInstrument );

                _destEngineeringInstrument.ParamValues.SetParamValue( MemoryTypeID.MonitorMemory, ParamIdentifier.MonitorMemoryLatchEnableStatus, 0, latchEnableStatus );
                _destEngineeringInstrument.ParamValues.SetParamValue( MemoryTypeID.MonitorMemory, ParamIdentifier.MonitorMemoryFilterBypassSelect, 0, filterBypassSelect );
            }
            else
            {
                CopyMemoryParameters( MemoryTypeID.MonitorMemory, _sourceEngineeringInstrument, _destEngineeringInstrument );
            }
        }


        /// <summary>
        /// Memory1 to Memory6 restore their block only when the payload flags it, either from the
        /// serializer's SerializeMemoryN or from ReplaceMemorysOrModelIfValid.
        /// </summary>
        public void DeserializeMemory1()
        {
            if( _serializedData.MemorySerialized[ 0 ] )
            {
                CopyMemoryParameters( MemoryTypeID.OtcOffsetMemory, _sourceEngineeringInstrument, _destEngineeringInstrument );
            }
        }

        public void DeserializeMemory2()
        {
            if( _serializedData.MemorySerialized[ 1 ] )
            {
                CopyMemoryParameters( MemoryTypeID.HifaBroadbandMemory, _sourceEngineeringInstrument, _destEngineeringInstrument );
            }
        }

        public void DeserializeMemory3()
        {
            if( _serializedData.MemorySerialized[ 2 ] )
            {
                CopyMemoryParameters( MemoryTypeID.HifaNarrowbandMemory, _sourceEngineeringInstrument, _destEngineeringInstrument );
            }
        }

        public void DeserializeMemory4()
        {
            if( _serializedData.MemorySerialized[ 3 ] )
            {
                CopyMemoryParameters( MemoryTypeID.FrtdigMemory, _sourceEngineeringInstrument, _destEngineeringInstrument );
            }
        }

        public void DeserializeMemory5()
        {
            if( _serializedData.MemorySerialized[ 4 ] )
            {
                CopyMemoryParameters( MemoryTypeID.SlowdigMemory, _sourceEngineeringInstrument, _destEngineeringInstrument );
            }
        }

        public void DeserializeMemory6()
        {
            if( _serializedData.MemorySerialized[ 5 ] )
            {
                CopyMemoryParameters( MemoryTypeID.ExternalAnalogMemory, _sourceEngineeringInstrument, _destEngineeringInstrument );
            }
        }


        /// <summary>
        /// Copied unconditionally; if the source has no parameter collection for this block,
        /// CopyMemoryParameters returns without change.
        /// </summary>
        public void DeserializeMicAndRecvrCalibExtensionData()
        {
            CopyMemoryParameters( MemoryTypeID.MicRcvrCalibrationExtensionMemory, _sourceEngineeringInstrument, _destEngineeringInstrument );
        }


        /// <summary>
        /// The model state may be the live snapshot installed by ReplaceMemorysOrModelIfValid
        /// rather than the stored one.
        /// </summary>
        public void DeserializeModel()
        {
            _tatraInstrument.Model.DeserializeInto( _serializedData.ModelState );
        }


        public void DeserializeReceiverLinearity()
        {
            CopyMemoryParameters( MemoryTypeID.RcvrLinearityExtensionMemory, _sourceEngineeringInstrument, _destEngineeringInstrument );
        }


        /// <summary>
        /// An empty string leaves the reminder untouched, and an unparsable one sets
        /// DateTime.MinValue. The parse uses the same invariant culture that
        /// SerializeReminderInterval formats with.
        /// </summary>
        public void DeserializeReminderDate()
        {
            if( !string.IsNullOrEmpty( _serializedData.DateTimeString ) )
            {
                DateTime reminderDate;
                if( !DateTime.TryParse( _serializedData.DateTimeString, CultureInfo.InvariantCulture, DateTimeStyles.None, out reminderDate ) )
                {
                    reminderDate = DateTime.MinValue;
                }

                _tatraInstrument.SetReminderDate( reminderDate );
            }
        }


        /// <summary>
        /// Decodes into the existing SelfDiagnostics object in place, and only when both that
        /// object and stored bytes exist.
        /// </summary>
        public void DeserializeSelfDiagnostics()
        {
            if( ( _tatraInstrument.SelfDiagnostics != null ) && ( _serializedData.SelfDiagnostics != null ) )
            {
                GpbSerializer.Deserialize( _serializedData.SelfDiagnostics, _tatraInstrument.SelfDiagnostics );
            }
        }


        public void DeserializeFirmwareFeatureVersions()
        {
            CopyMemoryParameters( MemoryTypeID.FeatureVersionMemory, _sourceEngineeringInstrument, _destEngineeringInstrument );
        }


        public void DeserializeSurfWirelessConfiguration()
        {
            CopyMemoryParameters( MemoryTypeID.WirelessConfigurationMemory, _sourceEngineeringInstrument, _destEngineeringInstrument );
        }


        public void DeserializeAutoAcclimatizationLog()
        {
            CopyMemoryParameters( MemoryTypeID.ActAutoAcclimatizationLogMemory, _sourceEngineeringInstrument, _destEngineeringInstrument );
        }


        /// <summary>
        /// The block is restored only when the instrument definition supports the OCL max-threshold
        /// feature.
        /// </summary>
        public void DeserializeOCLMaxThreshold()
        {
            if( _tatraInstrument.Definition.SupportsAudiologyFeature( AudiologyFeature.OCLMaxThreshold ) )
            {
                CopyMemoryParameters( MemoryTypeID.OclExtensionMemory, _sourceEngineeringInstrument, _destEngineeringInstrument );
            }
        }


        /// <summary>
        /// Restores the indicator blocks from the Gen3 list only for blocks present in the live
        /// firmware, and only when custom indicator settings are supported.
        /// </summary>
        public void DeserializeIndicatorBlocks()
        {
            if( _tatraInstrument.Definition.SupportsAudiologyFeature( AudiologyFeature.CustomIndicatorSetting ) )
            {
                IEnumerable<MemoryTypeID> memories = CommonAdjustmentFunctions.Tesla.GetGen3IndicatorBlocks().Where( m => _destEngineeringInstrument.FirmwareData.MemoryBlockExists( m ) );
                foreach( MemoryTypeID memoryBlock in memories )
                {
                    CopyMemoryParameters( memoryBlock, _sourceEngineeringInstrument, _destEngineeringInstrument );
                }

            }
        }


        /// <summary>
        /// Optionally copies the CM3 block first, then maps each instrument's active CM3 index to a
        /// wireless-information block. The destination index is read after that optional copy, so
        /// any change it made is seen when choosing the target block. The source block's values are
        /// then written into the destination's block, which may be a different block ID.
        /// </summary>
        public void DeserializeBluetoothMemoryBlocks()
        {
            if( _serializationHelper.IsDeserializationOfActiveCM3MemoryIndexNeeded( _sourceEngineeringInstrument, _destEngineeringInstrument ) )
            {
                CopyMemoryParameters( _serializationHelper.GetCM3Block(), _sourceEngineeringInstrument, _destEngineeringInstrument );
            }
            
            double srcInstCM3Index = _serializationHelper.GetActiveCM3MemoryIndexFromInstrument( _sourceEngineeringInstrument );
            
            double destInstCM3Index = _serializationHelper.GetActiveCM3MemoryIndexFromInstrument( _destEngineeringInstrument );

            MemoryTypeID srcWirelessSettingsMemory = _serializationHelper.ConvertActiveCM3MemoryIndexToWirelessInformationMemoryTypeID( srcInstCM3Index );
            MemoryTypeID destWirelessSettingsMemory = _serializationHelper.ConvertActiveCM3MemoryIndexToWirelessInformationMemoryTypeID( destInstCM3Index );

            CopyMemoryParameters( srcWirelessSettingsMemory, _sourceEngineeringInstrument, _destEngineeringInstrument, destWirelessSettingsMemory );
        }


        public void DeserializeLinkedMemories()
        {
            // Hands the stored linked-memory list to the live linked-memories object.
            _tatraInstrument.Memories.LinkedMemories.SetStateFromFastSerialization( _serializedData.LinkedMemories );
        }



        /// <summary>
        /// A source without this block makes the call a no-op. Each writable source parameter is
        /// copied only when the destination has the same identifier and channel. For example, three
        /// source parameters, one read-only and one missing in the destination, result in one
        /// written value.
        /// </summary>
        private static void CopyMemoryParameters( MemoryTypeID memoryToCopy, EngineeringInstrument sourceEngInst, EngineeringInstrument destEngInst )
        {
            var paramCollection = sourceEngInst.FirmwareData.GetParameterCollection( memoryToCopy );

            if( paramCollection == null )
            {
                return;
            }

            foreach( var param in paramCollection.ParameterDefinitionList.Where( param => ( !param.ReadOnly ) && ( destEngInst.FirmwareData.ParamExists( memoryToCopy, param.ParameterIdentifier, (int)param.Channel ) ) ) )
            {
                double paramValue = sourceEngInst.GetParamValue( memoryToCopy, param.ParameterIdentifier, (int)param.Channel );
                destEngInst.FirmwareData.SetParamValue( memoryToCopy, param.ParameterIdentifier, (int)param.Channel, paramValue );
            }
        }

        /// <summary>
        /// Like the overload above, but values read from one block are written under the same
        /// identifier and channel into another block. The existence check is made against that
        /// target block.
        /// </summary>
        private static void CopyMemoryParameters( MemoryTypeID memoryToCopyFrom, EngineeringInstrument sourceEngInst, EngineeringInstrument destEngInst, MemoryTypeID memoryToCopyTo )
        {
            var paramCollection = sourceEngInst.FirmwareData.GetParameterCollection( memoryToCopyFrom );

            if( paramCollection == null )
            {
                return;
            }

            foreach( var param in paramCollection.ParameterDefinitionList.Where( param => ( !param.ReadOnly ) && ( destEngInst.FirmwareData.ParamExists( memoryToCopyTo, param.ParameterIdentifier, (int)param.Channel ) ) ) )
            {
                double paramValue = sourceEngInst.GetParamValue( memoryToCopyFrom, param.ParameterIdentifier, (int)param.Channel );
                destEngInst.FirmwareData.SetParamValue( memoryToCopyTo, param.ParameterIdentifier, (int)param.Channel, paramValue );
            }
        }
    }
}
