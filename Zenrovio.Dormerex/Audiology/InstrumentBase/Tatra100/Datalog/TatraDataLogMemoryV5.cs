using System.Xml;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.DataLog;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100.Datalog
{
    /// <summary>
    /// Datalog memory of the fifth Tatra datalog variant. The variant adds streaming and remote
    /// programming figures to the log itself; a memory carries the V3 data and its own element in
    /// the V5 section of the XML.
    /// </summary>
    public class TatraDataLogMemoryV5 : TatraDataLogMemoryV3
    {
        public TatraDataLogMemoryV5(TatraDataLogV5 parentDataLog)
            : base(parentDataLog)
        {
        }

        internal TatraDataLogMemoryV5(IAudiologyInstrument ai, bool useSampleLogData, MemoryType memoryType, TatraDataLogV5 parentDataLog)
            : base(ai, useSampleLogData, memoryType, parentDataLog)
        {
        }

        /// <summary>
        /// Copy all of the information from the datalog memory specified to this memory.
        /// </summary>
        internal void CopyTatraDataLogMemoryV3(TatraDataLogMemoryV3 fromTatraDataLogMemoryV3)
        {
            fromTatraDataLogMemoryV3.CopyTo(this);
        }

        internal void SerializeMemoryDataV5(XmlWriter writer)
        {
            writer.WriteStartElement("TatraDataLogMemoryV5");
            writer.WriteElementString("m_memoryType", XmlConvert.ToString((int)m_memoryType));
            writer.WriteEndElement();
        }

        /// <summary>
        /// Reads the element SerializeMemoryDataV5 wrote; unknown simple elements are skipped.
        /// </summary>
        internal void DeserializeMemoryDataV5(XmlReader reader, InstrumentDataLogV1 parentDataLog)
        {
            m_parentDataLog = parentDataLog;
            reader.ReadStartElement("TatraDataLogMemoryV5");
            while (reader.NodeType != XmlNodeType.EndElement)
            {
                switch (reader.Name)
                {
                    case "m_memoryType":
                        m_memoryType = (MemoryType)XmlConvert.ToInt32(reader.ReadElementString());
                        break;
                    default:
                        reader.ReadStartElement();
                        reader.Read();
                        reader.ReadEndElement();
                        break;
                }
            }
            reader.ReadEndElement();
        }
    }
}
