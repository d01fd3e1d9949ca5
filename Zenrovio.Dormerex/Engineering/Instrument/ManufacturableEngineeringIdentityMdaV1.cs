using System.Reflection;
using System.Xml;
using Zenrovio.Framework.IO;

namespace Zenrovio.Dormerex.Engineering.Instrument
{
    /// <summary>
    /// Release 1 of the identity of a manufacturable instrument: the common fields, then the
    /// engineering instrument id as a 32-bit field.
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = false)]
    public class ManufacturableEngineeringIdentityMdaV1 : EngineeringIdentityMdaBase, IManufacturableEngineeringIdentityMdaV1
    {
        private BitMaskField _engineeringInstrumentId;

        protected override uint CurrentReleaseVersion
        {
            get { return 1; }
        }

        /// <summary>
        /// The engineering instrument the instrument was built as; fixed at manufacture like the
        /// hybrid id, so set only in Write access mode.
        /// </summary>
        public int EngineeringInstrumentID
        {
            get { return (int)_engineeringInstrumentId.ValueAsUInt; }
            set
            {
                if (AccessMode != EngineeringIdentityMdaAccessMode.Write)
                {
                    ThrowAccessViolation();
                }
                _engineeringInstrumentId.ValueAsUInt = (uint)value;
                OnChanged();
            }
        }

        protected override int GetMdaSizeInstance(uint developmentVersion)
        {
            return CommonFieldsEndByte + 4;
        }

        protected override void BindFields(uint developmentVersion)
        {
            base.BindFields(developmentVersion);
            _engineeringInstrumentId = new BitMaskField(@"EngineeringInstrumentID", CommonFieldsEndByte, 0, 32, true, ByteBuffer);
        }

        protected override void WriteFields(XmlWriter writer)
        {
            writer.WriteElementString("EngineeringInstrumentID", XmlConvert.ToString(EngineeringInstrumentID));
        }

        protected override void ReadXml(XmlElement mdaElement)
        {
            base.ReadXml(mdaElement);
            _engineeringInstrumentId.ValueAsUInt = (uint)XmlConvert.ToInt32(GetElementText(mdaElement, "EngineeringInstrumentID"));
        }
    }
}
