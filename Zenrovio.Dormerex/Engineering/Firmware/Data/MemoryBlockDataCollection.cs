/*
 * Keeps the in-memory image of the instrument's memory blocks, keyed by memory type, so that
 * changes can be tracked without hashing or comparing whole data files. CreateOrFind is the entry
 * point. Blocks whose specification is allocated get one lazily created VirtualMemoryBlockData,
 * which is cached in _savedBuffers. Every other block is served by a new VirtualMemoryBlockWindow
 * over its parent's data. Two internal methods move values in either direction between those
 * buffers and the parameter values held by the firmware data. Only the cached buffers take part in
 * Equals and in serialization, which writes a version, a count and then key and buffer pairs.
 */
using System;
using System.Collections.Generic;
using Zenrovio.Dormerex.Engineering.Firmware.Memory.Interfaces;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;
using Zenrovio.Framework.Serialization;
using System.Data;
using Zenrovio.Dormerex.Engineering.Firmware.Specification;
using Zenrovio.Dormerex.Engineering.Firmware.Interfaces;

namespace Zenrovio.Dormerex.Engineering.Firmware.Data
{
    /// <summary>
    /// I am a collection specifically designed to track
    /// in-RAM changes because you can't do GetHashCode
    /// and shouldn't do Compares for changes in extremely
    /// large data files of all parameter values and contains
    /// the entire instrument image from initial read, to present for that.
    /// </summary>
    public class MemoryBlockDataCollection : IMemoryBlockDataCollection, IGpbSerializable
    {
		/// <summary>
		/// Holds buffers only for allocated blocks, one per memory type. Windows are rebuilt on
		/// each lookup and never stored here, so this map is the whole state that equality and
		/// serialization see.
		/// </summary>
		private Dictionary<MemoryTypeID, VirtualMemoryBlockData> _savedBuffers;
        private IFirmwareData _firmwareData;
        /// <summary>
        /// Casts the stored firmware data, so it throws InvalidCastException when the collection
        /// was built with some other IFirmwareData implementation.
        /// </summary>
        internal FirmwareData FirmwareData { get { return (FirmwareData)_firmwareData; } }

        #region IGpbSerializable Interface
        /// <summary>
        /// Serialize writes this value first, and DeserializeField rejects any stream whose version
        /// differs from it.
        /// </summary>
        private const int Version = 1;
        private const int VersionField = 1;
        /// <summary>
        /// Field numbers 1 and 2 tag the version and the entry count. The key and buffer pairs
        /// after the count carry no tags of their own and are read inside the count's case.
        /// </summary>
        private const int MemoryBlockDataCountField = 2;

        /// <summary>
        /// I track buffer data associated with ParameterValues buffers.
        /// </summary>
        public MemoryBlockDataCollection(IFirmwareData firmwareData)
        { 
            _firmwareData = firmwareData;
            _savedBuffers = new Dictionary<MemoryTypeID, VirtualMemoryBlockData>(); 
        }

        /// <summary>
        /// The basic IMemoryBlockData CreateOrFind function
        /// </summary>
        /// <param name="memType"></param>
        public IMemoryBlockData CreateOrFind(MemoryTypeID memType)
		{ 
			// find spec for id
			var spec = _firmwareData.FirmwareSpecification.FindMemoryBlockNOMASK(memType);
			// An unknown memory type yields null rather than an exception; Copy turns that null
			// into an EngineeringException.
			if (spec == null)
			{
                return null;
			}
			// if its block is RAM/EEPROM, try to use saved buffer if it exists
			IMemoryBlockData mbData = null;
            if (spec.Allocated)
			{
				// attempt to get saved buffer
			    VirtualMemoryBlockData savedBuffer;
                // The first request for an allocated type creates its buffer and caches it, so
                // later calls return the same instance and edits made through it persist.
                if (!_savedBuffers.TryGetValue(memType, out savedBuffer))
			    {
                    savedBuffer = new VirtualMemoryBlockData(this, spec);// generate data in memory
			        _savedBuffers.Add(memType, savedBuffer);
                }
                mbData = savedBuffer;
			}
			else
			{
				// recursively call this functions for our parent
                var parentMbData =  CreateOrFind(spec.ParentMemoryType);
			    // The parent has already been resolved by the recursive CreateOrFind just above,
			    // which climbs ParentMemoryType links until an allocated block supplies the
			    // backing buffer. If a parent's specification is not found, that call returns null
			    // and the window is built over a null parent. The window itself is new on every
			    // call and is not cached.
			    mbData = new VirtualMemoryBlockWindow(this, spec,parentMbData);
			}
		    return mbData;
        } 

        public void Copy(MemoryTypeID sourceMemType, MemoryTypeID destMemType)
        {
            // Both lookups run before the null check, so an allocated block that has never been
            // touched gets a cached buffer as a side effect, even when the other id is unknown and
            // the method then throws.
            var souceMemBlockData = CreateOrFind(sourceMemType);
            var destMemBlockData = CreateOrFind(destMemType);

            if (souceMemBlockData == null || destMemBlockData == null)
                throw new EngineeringException("MemoryBlockCollection.Copy: Memory block id not found");

            ((MemoryBlockBase)souceMemBlockData).Copy((MemoryBlockBase)destMemBlockData);
        }

	    /// <summary>
	    /// Pushes parameter values into memory bytes. When the block's type has its own parameter
	    /// collection, every definition in it is written and byteOffset and length are not
	    /// consulted. Otherwise FirmwareData supplies the parameters lying in the range, grouped by
	    /// memory type, and each group is written through a window over the given buffer.
	    /// </summary>
	    internal void UpdateMemoryBlockLocationFromParameterValues(VirtualMemoryBlockData virtualMemoryBlockData, int byteOffset, int length)
	    {
	        var memType = virtualMemoryBlockData.MemoryBlockSpecification.MemoryType;
	        var paramCollection = _firmwareData.GetParameterCollection(memType);
            if (paramCollection != null)
            {
                foreach (IParamDefinition paramDef in paramCollection.ParameterDefinitionList)
                {
                    ((ParameterValues)_firmwareData.ParameterValues).GetValueAndMemoryWrite(memType, virtualMemoryBlockData, paramDef);
                }
            }
            else
            {
                var paramKeys = ((FirmwareData)_firmwareData).ReturnParameterKeysFor(memType, byteOffset, length);
                foreach (var parameterMemType in paramKeys.Keys)
                {
                    var memoryBlockSpecification = _firmwareData.FirmwareSpecification.FindMemoryBlockNOMASK(parameterMemType);
                    // A window of the parameter's own memory type over the buffer being updated
                    // lets that type's parameters be written into this block's bytes.
                    var virtualMemoryBlockWindow = new VirtualMemoryBlockWindow(this,memoryBlockSpecification,virtualMemoryBlockData);
                    foreach (var parameterId in paramKeys[parameterMemType])
                    {
                        var paramDef = _firmwareData.FirmwareSpecification.GetParamDefinitionNOMASK(parameterId.MemoryType, parameterId.ParamId, (int)parameterId.Channel);

                        ((ParameterValues)_firmwareData.ParameterValues).GetValueAndMemoryWrite(parameterMemType, virtualMemoryBlockWindow, paramDef);
                    }
                }
            }
	    }

	    /// <summary>
	    /// Reads bytes back into parameter values, the reverse of
	    /// UpdateMemoryBlockLocationFromParameterValues. Unlike that method, its
	    /// parameter-collection branch filters definitions by the byte range.
	    /// </summary>
	    internal void UpdateParameterValuesFromMemoryBuffer(VirtualMemoryBlockData memoryData, int byteOffset, int length)
	    {
	        var memType = memoryData.MemoryBlockSpecification.MemoryType;
	        var paramCollection = _firmwareData.GetParameterCollection(memType);
            if (paramCollection != null)
            {
                foreach (IParamDefinition paramDef in paramCollection.ParameterDefinitionList)
                {
                        // The parameter's block address plus offset, added to the block's base
                        // instrument address, is turned into a byte address by the block
                        // specification before the range test.
                        uint addr = memoryData.MemoryBlockSpecification.CalcByteAddress(paramDef.BlockAddressPlusOffset + memoryData.MemoryBlockSpecification.BaseInstrumentAddress);
                        // The range is half-open: with byteOffset 16 and length 8, only parameters
                        // whose byte address is 16 through 23 are read, and one at 24 is skipped.
                        if (addr >= byteOffset && addr < (byteOffset + length))
                        ((ParameterValues)_firmwareData.ParameterValues).SetValueFromMemoryData(memType, memoryData, paramDef);
                }
            }
            else
            {
				var paramKeys = ((FirmwareData)_firmwareData).ReturnParameterKeysFor(memType, byteOffset, length);
                foreach (var parameterMemType in paramKeys.Keys)
                {
                    var memoryBlockSpecification = _firmwareData.FirmwareSpecification.FindMemoryBlockNOMASK(parameterMemType);
					var virtualMemoryBlockWindow = new VirtualMemoryBlockWindow(this, memoryBlockSpecification, memoryData);
                    foreach (var parameterId in paramKeys[parameterMemType])
                    {
                        var paramDef = _firmwareData.FirmwareSpecification.GetParamDefinitionNOMASK(parameterId.MemoryType, parameterId.ParamId, (int)parameterId.Channel);

                        ((ParameterValues)_firmwareData.ParameterValues).SetValueFromMemoryData(parameterId.MemoryType, virtualMemoryBlockWindow,
                                                                  paramDef);
                    }
                }            
            }
	    }


        /// <summary>
        /// I implement a basic way of determining if the buffer data 
        /// contained in me is identically equal to the incoming buffer.
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            // Returns false for null and for any other type, since the is test fails for both.
            if (!(obj is MemoryBlockDataCollection))
                return false;

            var bufferData = (MemoryBlockDataCollection) obj;

            // Equal counts, together with every key here being found with an equal buffer in the
            // other map, mean the key sets match too, so no reverse pass is needed.
            if (_savedBuffers.Count != bufferData._savedBuffers.Count)
                return false;

            // compare the arrays
            foreach (var pair in _savedBuffers)
            {
                // see if it has it, if not, bail now
                if (!(bufferData._savedBuffers.ContainsKey(pair.Key)))
                    return false;

                // see if the buffers relate
                if (!pair.Value.Equals(bufferData._savedBuffers[pair.Key]))
                    return false;
            }
            return true;
        }
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public int ComputeSize()
        {
            var size = 0;

            size +=
                CodedOutputStream.ComputeInt32Size(VersionField, Version);
            size += CodedOutputStream.ComputeInt32Size(MemoryBlockDataCountField, _savedBuffers.Count);

            // Each entry is sized as an untagged int32 key followed by an untagged object, exactly
            // as Serialize writes it. The two methods must change together, or the precomputed
            // size will not match the bytes written.
            foreach (KeyValuePair<MemoryTypeID, VirtualMemoryBlockData> pair in _savedBuffers)
            {
                size += CodedOutputStream.ComputeInt32SizeWithoutTag((int) pair.Key);
                size += CodedOutputStream.ComputeObjectSizeWithoutTag(pair.Value);
            }
            return size;
        }
        public void Serialize(CodedOutputStream stream)
        {
            // The version is written before the count so that DeserializeField checks it before
            // reading any buffers.
            stream.WriteInt32(VersionField, Version);
            stream.WriteInt32(MemoryBlockDataCountField, _savedBuffers.Count);

            foreach (KeyValuePair<MemoryTypeID, VirtualMemoryBlockData> pair in _savedBuffers)
            {
                stream.WriteInt32WithoutTag((int) pair.Key);
                stream.WriteObjectWithoutTag(pair.Value);
            }
        }
        public void BeginDeserialize(CodedInputStream stream)
        {
            stream.BeginDeserialize(DeserializeField);
        }
        public void DeserializeField(int fieldNumber, CodedInputStream stream)
        {
            switch (fieldNumber)
            {
                case (VersionField):
                    int version = stream.ReadInt32();
                    if (version != Version)
                        throw new VersionNotFoundException(
                            "InstrumentMemoryBufferCollection.DeserializeField: Version Mismatch");
                    break;

                case (MemoryBlockDataCountField):
                    // Each of the count entries is a memory type read as int32, followed by a
                    // buffer read into a VirtualMemoryBlockData that already holds that type's
                    // specification.
                    int count = stream.ReadInt32();
                    for (int i = 0; i < count; i++)
                    {
                        var memType = (MemoryTypeID) stream.ReadInt32();

                        // create a buffer for the new mem type.
                        var buf =
                            stream.ReadObject<VirtualMemoryBlockData>(
                                new VirtualMemoryBlockData(this, _firmwareData.FirmwareSpecification.FindMemoryBlockNOMASK(memType)));

                        // Dictionary.Add throws on a duplicate memory type, so deserializing into
                        // a collection that already holds that type fails rather than overwriting
                        // it.
                        _savedBuffers.Add(memType, buf);
                    }
                    
                    break;

                default:
                    // Any field number other than the version and the count is rejected.
                    throw new EngineeringException("InstrumentMemoryBufferCollection: DeSerialization error.");
            }
        }
        
        /// <summary>
        /// No work remains once the fields are read, because each buffer is added to the map as it
        /// arrives.
        /// </summary>
        public void EndDeserialize()
        {
        }
        #endregion  


    }
}
