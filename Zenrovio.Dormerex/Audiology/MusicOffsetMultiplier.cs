/*
 * Ties one input level, written as an XML attribute, to repeated unqualified AdaptationLevel child
 * elements. Each child carries its own level and offset multiplier.
 */
namespace Zenrovio.Dormerex.Audiology
{
    using System;
    using System.Xml.Serialization;
    [Serializable]
    public class MusicOffsetMultiplier
    {        
        AdaptationLevel[] _adaptationLevel;
        int _inputLevel;

        [XmlElement("AdaptationLevel", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public AdaptationLevel[] AdaptationLevel
        {
            get { return _adaptationLevel; }
            set { _adaptationLevel = value; }
        }
        [XmlAttribute]
        public int InputLevel
        {
            get { return _inputLevel; }
            set { _inputLevel = value; }
        }       
    }
}
