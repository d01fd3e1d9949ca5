/*
 * Root record for XmlSerializer. Its MusicOffsetMultiplier elements appear without a wrapper
 * element and fill one array of per-input-level entries.
 */
namespace Zenrovio.Dormerex.Audiology
{
    using System;
    using System.Xml.Serialization;

    [Serializable]
    public class MusicOffsetMultiplierData
    {
        
        MusicOffsetMultiplier[] _musicOffsetMultipliers;

        [XmlElement("MusicOffsetMultiplier", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public MusicOffsetMultiplier[] MusicOffsetMultipliers
        {
            get { return _musicOffsetMultipliers; }
            set { _musicOffsetMultipliers = value; }
        }
    }
}
