using System.Collections.Generic;
using Zenrovio.Framework.Serialization;

namespace Zenrovio.Dormerex.Audiology.Instrument
{
    /// <summary>
    /// State indicating recommendations have been applied.
    /// </summary>
    public class DataLogState : IGpbSerializable
    {
        /// <summary>
        /// Memory count Field Number
        /// </summary>
        private const int StateDataCountField = 1;

        /// <summary>
        /// Dictionary key for state data
        /// </summary>
        private Dictionary<int, DataLogStateValues> _stateData = new Dictionary<int, DataLogStateValues>();

        /// <summary>
        /// Initializes a new instance of the DataLogState class.
        /// </summary>
        public DataLogState()
        {
            // Pre-populate the list of memories.
            for (int i = 0; i < 4; i++)
            {
                // Memories 0 to 3 always exist with both flags false, so a memory missing from the
                // stream reads as "not applied" and the serialized count is never below four.
                _stateData.Add(i, new DataLogStateValues(false, false));
            }
        }

        /// <summary>
        /// Add state values for a memory.
        /// </summary>
        /// <param name="memoryIndex">Memory index of the state.</param>
        /// <param name="decreaseGainRecommendation">Gain decrease state for the memory.</param>
        /// <param name="increaseGainRecommendation">Gain increase state for the memory.</param>
        public void Add(int memoryIndex, bool decreaseGainRecommendation, bool increaseGainRecommendation)
        {
            // Remove then Add replaces an existing entry; Dictionary.Add alone would throw on a
            // duplicate key.
            if (_stateData.ContainsKey(memoryIndex))
            {
                _stateData.Remove(memoryIndex);
            }

            _stateData.Add(memoryIndex, new DataLogStateValues(decreaseGainRecommendation, increaseGainRecommendation));
        }

        /// <summary>
        /// Does this state indicate an increase has been applied?
        /// </summary>
        /// <param name="memoryIndex">Memory index of the state.</param>
        /// <returns>true if so.</returns>
        public bool IncreaseHasBeenApplied(int memoryIndex)
        {
            // An unknown memory index answers false instead of throwing KeyNotFoundException.
            return _stateData.ContainsKey(memoryIndex) && _stateData[memoryIndex]._increaseGainRecommendationHasBeenApplied;            
        }
        
        /// <summary>
        /// Does this state indicate a decrease has been applied?
        /// </summary>
        /// <param name="memoryIndex">Memory index of the state.</param>
        /// <returns>true if so.</returns>
        public bool DecreaseHasBeenApplied(int memoryIndex)
        {
            return _stateData.ContainsKey(memoryIndex) && _stateData[memoryIndex]._decreaseGainRecommendationHasBeenApplied;
        }

        /// <summary>
        /// Begins an instance deserialize.
        /// </summary>
        /// <param name="stream">The stream from which to deserialize.</param>
        public void BeginDeserialize(CodedInputStream stream)
        {
            stream.BeginDeserialize(DeserializeField);
        }

        /// <summary>
         /// Serializes this object.
         /// </summary>
         /// <param name="stream">The stream to which to write the serialized object.</param>
        public void Serialize(CodedOutputStream stream)
        {
            // Only the count carries a field tag; the entries follow untagged as index, decrease,
            // increase. DeserializeField reads them back in that exact order, so the two must
            // change together.
            stream.WriteInt32(StateDataCountField, _stateData.Count);

            foreach (KeyValuePair<int, DataLogStateValues> kvp in _stateData)
            {
                stream.WriteInt32WithoutTag(kvp.Key);
                stream.WriteBoolWithoutTag(kvp.Value._decreaseGainRecommendationHasBeenApplied);
                stream.WriteBoolWithoutTag(kvp.Value._increaseGainRecommendationHasBeenApplied);
            }
        }

        /// <summary>
        /// Computes the serialization size for this object.
        /// </summary>
        /// <returns>The size of this object when serialized, in bytes.</returns>
        public int ComputeSize()
        {
            var size = 0;

            // Must mirror Serialize field by field, or the computed size will not match the bytes
            // written.
            size += CodedOutputStream.ComputeInt32Size(StateDataCountField, _stateData.Count);

            foreach (KeyValuePair<int, DataLogStateValues> kvp in _stateData)
            {
                size += CodedOutputStream.ComputeInt32SizeWithoutTag(kvp.Key);
                size += CodedOutputStream.ComputeBoolSizeWithoutTag(kvp.Value._decreaseGainRecommendationHasBeenApplied);
                size += CodedOutputStream.ComputeBoolSizeWithoutTag(kvp.Value._increaseGainRecommendationHasBeenApplied);
            }

            return size;
        }

        /// <summary>
        /// Deserializes a single field of this object.
        /// </summary>
        /// <param name="fieldNumber">The field number corresponding to the protocol buffer field.</param>
        /// <param name="stream">The stream from which to read this object.</param>
        public void DeserializeField(int fieldNumber, CodedInputStream stream)
        {
            if (fieldNumber == StateDataCountField)
            {
                // The tagged count tells how many untagged triples follow; with four memories the
                // stream holds 4 followed by four (index, bool, bool) groups.
                var size = stream.ReadInt32();

                for (var i = 0; i < size; i++)
                {
                    var memoryIndex = stream.ReadInt32();

                    // A repeated index in the stream overwrites the earlier entry, so the last one
                    // wins.
                    if (_stateData.ContainsKey(memoryIndex))
                    {
                        _stateData.Remove(memoryIndex);
                    }

                    // C# evaluates arguments left to right, so the first bool read is the decrease
                    // flag and the second the increase flag, matching the write order.
                    _stateData.Add(memoryIndex, new DataLogStateValues(stream.ReadBool(), stream.ReadBool()));
                }
            }
        }

        /// <summary>
        /// Ends the deserialization of this object after the last non-default fields was encountered.
        /// </summary>
        public void EndDeserialize()
        {
        }

        /// <summary>
        /// Struture grouping the two state values.
        /// </summary>
        private struct DataLogStateValues
        {
            /// <summary>
            /// Has increase been applied?
            /// </summary>
            internal bool _increaseGainRecommendationHasBeenApplied;

            /// <summary>
            /// Has decrease been applied?
            /// </summary>
            internal bool _decreaseGainRecommendationHasBeenApplied;

            /// <summary>
            /// Initializes a new instance of the DataLogStateValues struct.
            /// </summary>
            /// <param name="decrease">Has decrease been applied?</param>
            /// <param name="increase">Has increase been applied?</param>
            public DataLogStateValues(bool decrease, bool increase)
            {
                _decreaseGainRecommendationHasBeenApplied = decrease;
                _increaseGainRecommendationHasBeenApplied = increase;
            }
        }
    }
}
