/*
 * Reads and writes an object as XML; the TypeConverter attribute names StringConverter for it.
 */
using System.ComponentModel;
using System.Xml;

namespace Zenrovio.Framework.Xml
{
    [TypeConverter(typeof(StringConverter))]
    public interface IXmlTextSerializable
    {
        void ReadXml(XmlReader reader);
        void WriteXml(XmlWriter writer);
    }
}
