/*
 * Extends the Tatra version 2 data log so that each memory slot holds a version 3 log memory, and
 * the V3 fields travel through XML together with the V2 data. The constructors set the XML start
 * tag. InitializeMemoryData creates one TatraDataLogMemoryV3 for each base index and one for the
 * NA global slot. It adds hidden-memory entries only when real firmware reports the matching
 * block. SerializeGlobalData writes the V2 content and then a DataLogV3 element, and
 * DeserializeGlobalData reads them back in the same order. Each V3 memory is seeded from the V2
 * memory currently in its slot before its own fields are read.
 */
using System.Linq;
using System.Xml;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.DataLog;


namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100.Datalog
{
    /// <summary>
    /// Represents a DataLogV3 for Tatra instruments (Zest). 
    /// The AI objact must reference a Tatra instrument.
    /// DataLogV3 introduced a few elements that weren't in V2:
    ///     Streaming hours logging
    ///     DSP memory power on time logging
    /// </summary>
    public class TatraDataLogV3 : TatraDataLogV2
    {
        /// <summary>
        /// Both constructors set _startTagForXML after the base constructor has run, so XML for
        /// this log uses the V3 tag in place of whatever the base set.
        /// </summary>
        public TatraDataLogV3(IAudiologyInstrument ai, bool useSampleLogData) : base(ai, useSampleLogData)
        {
            _startTagForXML = "TatraDataLogV3";
        }

        public TatraDataLogV3() : base()
        {
            _startTagForXML = "TatraDataLogV3";
        }

        /// <summary>
        /// Fills the visible slots first, then the NA slot, then hidden slots. In simulated mode
        /// hiddenMemoryExists stays false, so the hidden array gets no entries at all.
        /// </summary>
        protected override void InitializeMemoryData(IAudiologyInstrument ai)
        {
            foreach (int index in _baseMemoryIndexes)
            {
                MemoryType memoryIndex = (MemoryType)index;
                m_dataLogMemoryArray[memoryIndex] = new TatraDataLogMemoryV3(ai, m_isDataSimulated, memoryIndex, this);
            }

            m_dataLogMemoryArray[MemoryType.NA] = new TatraDataLogMemoryV3(ai, m_isDataSimulated, MemoryType.NA, this);

            // The cast requires ai to be an HIAInstrument. Any other implementation throws
            // InvalidCastException here, even in simulated mode where the instrument is not
            // consulted inside the loop.
            HIAInstrument hiaInstrument = (HIAInstrument)ai;
            foreach (int index in _hiddenMemoryIndexes)
            {
                bool hiddenMemoryExists = false;
                if (!m_isDataSimulated)
                {
                    // Each hidden memory type is mapped to its firmware memory block, and an entry
                    // is made only if the connected firmware has that block.
                    Zenrovio.Dormerex.Engineering.Firmware.Memory.MemoryTypeID memoryBlockId = GetMemoryBlock((MemoryType)index);
                    hiddenMemoryExists = hiaInstrument.FirmwareData.MemoryBlockExists(memoryBlockId);
                }

                if (hiddenMemoryExists)
                {
                    m_hiddenDataLogMemoryArray[(MemoryType)index] = new TatraDataLogMemoryV3(ai, m_isDataSimulated, (MemoryType)index, this);
                }
            }
        }

        /// <summary>
        /// The V2 payload comes first and the DataLogV3 element follows it; DeserializeGlobalData
        /// depends on this order.
        /// </summary>
        protected override void SerializeGlobalData(XmlWriter writer)
        {
            base.SerializeGlobalData(writer);
            writer.WriteStartElement("DataLogV3");
            // For simulated data nothing is written inside, so XmlWriter emits the element in
            // short empty form, which the reader consumes whole in ReadStartElement.
            if (!IsDataSimulated)
            {
                writer.WriteStartElement("m_dataLogMemoryArray");
                // NA is written before the base indexes, and the base indexes follow in
                // _baseMemoryIndexes order. Records carry no key, so deserialization matches them
                // purely by position in exactly this order.
                TatraDataLogMemoryV3 globalDataLogMemory = (TatraDataLogMemoryV3)GetDataLogMemory(MemoryType.NA);
                globalDataLogMemory.SerializeMemoryDataV3(writer);
                foreach (int index in _baseMemoryIndexes)
                {
                    TatraDataLogMemoryV3 dataLogMemory = (TatraDataLogMemoryV3)GetDataLogMemory((MemoryType)index);
                    dataLogMemory.SerializeMemoryDataV3(writer);
                }
                writer.WriteEndElement();
                // Hidden records are written only for indexes whose memory lookup returns
                // non-null, so this section can be empty or hold fewer records than
                // _hiddenMemoryIndexes has entries.
                if (_hiddenMemoryIndexes.Any())
                {
                    writer.WriteStartElement("m_hiddenDataLogMemoryArray");
                    foreach (int hiddenMemoryIndex in _hiddenMemoryIndexes)
                    {
                        TatraDataLogMemoryV3 dataLogMemory = (TatraDataLogMemoryV3)GetDataLogMemory((MemoryType)hiddenMemoryIndex);
                        if (dataLogMemory != null)
                        {
                            dataLogMemory.SerializeMemoryDataV3(writer);
                        }
                    }
                    writer.WriteEndElement();
                }
            }
            writer.WriteEndElement();
        }

        /// <summary>
        /// base.DeserializeGlobalData runs first and consumes the V2 content that precedes
        /// DataLogV3. Each V3 memory is then built fresh, given the V2 data of the memory now in
        /// the same slot, and reads its own V3 fields.
        /// </summary>
        protected override void DeserializeGlobalData(XmlReader reader)
        {
            base.DeserializeGlobalData(reader);
            reader.ReadStartElement("DataLogV3");

            // In simulated mode the element was written empty and ReadStartElement has already
            // consumed all of it, so no end tag is read.
            if (!m_isDataSimulated)
            {
                while (reader.NodeType != XmlNodeType.EndElement)
                {
                    switch (reader.Name)
                    {
                        case "m_dataLogMemoryArray":
                            reader.ReadStartElement("m_dataLogMemoryArray");
                            // Results collect in a local collection and replace
                            // m_dataLogMemoryArray only after every record has been read, so an
                            // exception midway leaves the previous array in place.
                            MemoryTypeInstrumentDataLogMemoryCollection local_dataLogMemoryArray = new MemoryTypeInstrumentDataLogMemoryCollection();
                            TatraDataLogMemoryV3 dataLogMemory = new TatraDataLogMemoryV3(this);
                            // The cast requires the NA slot to hold a TatraDataLogMemoryV2 or a
                            // subtype; any other type throws InvalidCastException here.
                            dataLogMemory.CopyTatraDataLogMemoryV2((TatraDataLogMemoryV2)m_dataLogMemoryArray[MemoryType.NA]);
                            dataLogMemory.DeserializeMemoryDataV3(reader, this);
                            local_dataLogMemoryArray[MemoryType.NA] = dataLogMemory;

                            foreach (int index in _baseMemoryIndexes)
                            {
                                dataLogMemory = new TatraDataLogMemoryV3(this);
                                dataLogMemory.CopyTatraDataLogMemoryV2((TatraDataLogMemoryV2)m_dataLogMemoryArray[(MemoryType)index]);
                                dataLogMemory.DeserializeMemoryDataV3(reader, this);
                                local_dataLogMemoryArray[(MemoryType)index] = dataLogMemory;
                            }

                            m_dataLogMemoryArray = local_dataLogMemoryArray;
                            reader.ReadEndElement();
                            break;
                        case "m_hiddenDataLogMemoryArray":
                            reader.ReadStartElement("m_hiddenDataLogMemoryArray");
                            // An empty hidden section was consumed whole by ReadStartElement,
                            // leaving the reader on the following node. That case skips both the
                            // loop and ReadEndElement.
                            if (reader.NodeType != XmlNodeType.EndElement)
                            {
                                MemoryTypeInstrumentDataLogMemoryCollection local_hiddenDataLogMemoryArray =
                                    new MemoryTypeInstrumentDataLogMemoryCollection();

                                foreach (int hiddenMemoryIndex in _hiddenMemoryIndexes)
                                {
                                    // This skip must match the null check in SerializeGlobalData,
                                    // because records are matched to indexes by position alone.
                                    TatraDataLogMemoryV2 existingHiddenMemory = (TatraDataLogMemoryV2)GetDataLogMemory((MemoryType)hiddenMemoryIndex);
                                    if (existingHiddenMemory == null)
                                    {
                                        continue;
                                    }
                                    TatraDataLogMemoryV3 hiddenDataLogMemory = new TatraDataLogMemoryV3(this);
                                    // Every hidden index with a record is read here, so the XML
                                    // holds a record for each such index, in index order.
                                    hiddenDataLogMemory.CopyTatraDataLogMemoryV2(existingHiddenMemory);
                                    hiddenDataLogMemory.DeserializeMemoryDataV3(reader, this);
                                    local_hiddenDataLogMemoryArray[(MemoryType)hiddenMemoryIndex] = hiddenDataLogMemory;
                                }

                                m_hiddenDataLogMemoryArray = local_hiddenDataLogMemoryArray;
                                reader.ReadEndElement();
                            }
                            break;
                        // Any other element is skipped by reading its start tag, one content node
                        // and its end tag, which assumes the element holds exactly one content
                        // node.
                        default:
                            reader.ReadStartElement();
                            reader.Read();
                            reader.ReadEndElement();
                            break;
                    }
                }
                // Consumes the closing DataLogV3 tag the loop stopped on.
                reader.ReadEndElement();
            }            
        }
    }
}
