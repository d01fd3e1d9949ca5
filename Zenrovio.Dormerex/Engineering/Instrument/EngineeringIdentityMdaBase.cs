using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Xml;
using Zenrovio.Dormerex;
using Zenrovio.Framework.IO;

namespace Zenrovio.Dormerex.Engineering.Instrument
{
    /// <summary>
    /// The engineering identity in the manufacturer data area. Every version lays out its start
    /// the same way: the release version (6 bits) and the development version (6 bits) in the
    /// first two bytes, as the audiology identity does, then the three parts of the hybrid id as
    /// 16-bit fields. The class of a buffer is the family name (e.g.
    /// "ManufacturableEngineeringIdentityMdaV") followed by the buffer's release version.
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = false)]
    public abstract class EngineeringIdentityMdaBase : ManufacturerDataAreaBase, IEngineeringIdentityMda
    {
        private const int HybridIdStartByte = 2;
        private const int HybridIdPartBits = 16;

        private BitMaskField _releaseVersionField;
        private BitMaskField _developmentVersionField;
        private BitMaskField _hybridIdPartA;
        private BitMaskField _hybridIdPartB;
        private BitMaskField _hybridIdPartC;
        private EngineeringIdentityMdaAccessMode _accessMode = EngineeringIdentityMdaAccessMode.Read;

        protected EngineeringIdentityMdaBase()
        {
        }

        #region Creation

        /// <summary>
        /// Creates a new identity of the given class, with its versions set and every other field
        /// zero.
        /// </summary>
        public static IEngineeringIdentityMda Create(Type mdaType)
        {
            var identity = ConstructIdentity(mdaType);
            identity.AttachToInternalBuffer(identity.CurrentDevelopmentVersion);
            identity.BindFields(identity.CurrentDevelopmentVersion);
            identity.SetDevelopmentVersion(identity.CurrentDevelopmentVersion);
            identity.SetReleaseVersion(identity.CurrentReleaseVersion);
            return identity;
        }

        /// <summary>
        /// Creates the identity a buffer holds. A buffer with a release version is read by the
        /// class of the given type's family for that version, or else by the identity class of
        /// another family for that version; an empty buffer (release version 0) is given the
        /// given type, versions and all.
        /// </summary>
        /// <exception cref="MdaFormatException">The family has no class for the buffer's version.</exception>
        public static IEngineeringIdentityMda CreateFromBufferOrType(IByteBuffer byteBuffer, Type mdaType)
        {
            if (byteBuffer == null)
            {
                throw new ArgumentNullException("byteBuffer");
            }

            uint releaseVersion = GetReleaseVersionField(byteBuffer).ValueAsUInt;
            if (releaseVersion == 0)
            {
                var identity = ConstructIdentity(mdaType);
                identity.AttachToBuffer(byteBuffer);
                identity.BindFields(identity.CurrentDevelopmentVersion);
                identity.SetDevelopmentVersion(identity.CurrentDevelopmentVersion);
                identity.SetReleaseVersion(identity.CurrentReleaseVersion);
                return identity;
            }
            // The family of the type asked for first; then any identity family with a class for
            // that version, since the two families share their layout.
            string family = FamilyName(mdaType);
            if (mdaType.Assembly.GetType(family + releaseVersion) == null)
            {
                foreach (Type candidate in typeof(EngineeringIdentityMdaBase).Assembly.GetTypes())
                {
                    if (!candidate.IsAbstract && typeof(EngineeringIdentityMdaBase).IsAssignableFrom(candidate)
                        && candidate.FullName == FamilyName(candidate) + releaseVersion)
                    {
                        family = FamilyName(candidate);
                        break;
                    }
                }
            }
            return (IEngineeringIdentityMda)CreateFromBuffer(mdaType.Assembly, family, byteBuffer, releaseVersion);
        }

        /// <summary>
        /// Creates an identity from the XML WriteXml wrote: the element names the family and its
        /// ReleaseVersion the class.
        /// </summary>
        public static IEngineeringIdentityMda CreateFromXml(string xml)
        {
            var doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.LoadXml(xml);
            XmlElement element = doc.DocumentElement;
            string family = typeof(EngineeringIdentityMdaBase).Namespace + "." + element.Name + "V";
            return (IEngineeringIdentityMda)CreateFromXml(typeof(EngineeringIdentityMdaBase).Assembly, family, element, null);
        }

        private static EngineeringIdentityMdaBase ConstructIdentity(Type mdaType)
        {
            if (mdaType == null || !typeof(EngineeringIdentityMdaBase).IsAssignableFrom(mdaType) || mdaType.IsAbstract)
            {
                throw new MdaFormatException("Not an engineering identity class: " + mdaType);
            }
            return (EngineeringIdentityMdaBase)Activator.CreateInstance(mdaType);
        }

        /// <summary>
        /// The class name of the type without its version digits, e.g.
        /// "Zenrovio.Dormerex.Engineering.Instrument.EngineeringIdentityMdaV" for EngineeringIdentityMdaV16.
        /// </summary>
        private static string FamilyName(Type mdaType)
        {
            return mdaType.FullName.TrimEnd('0', '1', '2', '3', '4', '5', '6', '7', '8', '9');
        }

        private static BitMaskField GetReleaseVersionField(IByteBuffer byteBuffer)
        {
            return new BitMaskField(@"ReleaseVersion", 0, 0, 6, true, byteBuffer);
        }

        private static BitMaskField GetDevelopmentVersionField(IByteBuffer byteBuffer)
        {
            return new BitMaskField(@"DevelopmentVersion", 0, 6, 6, true, byteBuffer);
        }

        #endregion

        #region Version of the class

        /// <summary>
        /// The release version this class reads and writes.
        /// </summary>
        protected abstract uint CurrentReleaseVersion { get; }

        /// <summary>
        /// The development version this class writes.
        /// </summary>
        protected virtual uint CurrentDevelopmentVersion
        {
            get { return 1; }
        }

        /// <summary>
        /// The XML element of the family: the class name without its version.
        /// </summary>
        protected string FamilyElementName
        {
            get { return GetType().Name.TrimEnd('0', '1', '2', '3', '4', '5', '6', '7', '8', '9').TrimEnd('V'); }
        }

        #endregion

        #region IEngineeringIdentityMda

        public EngineeringIdentityMdaAccessMode AccessMode
        {
            get { return _accessMode; }
            set
            {
                _accessMode = value;
                OnChanged();
            }
        }

        /// <summary>
        /// The hybrid id; set only in Write access mode.
        /// </summary>
        /// <exception cref="MdaAccessViolationException">Set while the access mode is Read.</exception>
        public HybridID HybridId
        {
            get { return new HybridID(_hybridIdPartA.ValueAsUInt, _hybridIdPartB.ValueAsUInt, _hybridIdPartC.ValueAsUInt); }
            set
            {
                if (_accessMode != EngineeringIdentityMdaAccessMode.Write)
                {
                    ThrowAccessViolation();
                }
                _hybridIdPartA.ValueAsUInt = value.PartA;
                _hybridIdPartB.ValueAsUInt = value.PartB;
                _hybridIdPartC.ValueAsUInt = value.PartC;
                OnChanged();
            }
        }

        #endregion

        #region ManufacturerDataAreaBase

        public override uint DevelopmentVersion
        {
            get { return _developmentVersionField.ValueAsUInt; }
        }

        public override uint ReleaseVersion
        {
            get { return _releaseVersionField.ValueAsUInt; }
        }

        public override uint MdaByteLength
        {
            get { return (uint)GetMdaSizeInstance(_developmentVersionField.ValueAsUInt); }
        }

        /// <summary>
        /// The byte after the fields every version has.
        /// </summary>
        protected static int CommonFieldsEndByte
        {
            get { return HybridIdStartByte + 3 * HybridIdPartBits / 8; }
        }

        /// <summary>
        /// The sum of the identity's bytes, modulo 2^16.
        /// </summary>
        protected override int Checksum
        {
            get
            {
                int sum = 0;
                foreach (byte b in GetBuffer())
                {
                    sum += b;
                }
                return sum & 0xFFFF;
            }
        }

        protected override void BindFields(uint developmentVersion)
        {
            IByteBuffer buffer = ByteBuffer;
            _releaseVersionField = GetReleaseVersionField(buffer);
            _developmentVersionField = GetDevelopmentVersionField(buffer);
            _hybridIdPartA = new BitMaskField(@"HybridIdPartA", HybridIdStartByte, 0, HybridIdPartBits, true, buffer);
            _hybridIdPartB = new BitMaskField(@"HybridIdPartB", HybridIdStartByte + 2, 0, HybridIdPartBits, true, buffer);
            _hybridIdPartC = new BitMaskField(@"HybridIdPartC", HybridIdStartByte + 4, 0, HybridIdPartBits, true, buffer);
        }

        protected override BitMaskField GetDevelopmentVersionFieldInstance(IByteBuffer byteBuffer)
        {
            return GetDevelopmentVersionField(byteBuffer);
        }

        protected override BitMaskField GetReleaseVersionFieldInstance(IByteBuffer byteBuffer)
        {
            return GetReleaseVersionField(byteBuffer);
        }

        protected override void SetDevelopmentVersion(uint developmentVersion)
        {
            _developmentVersionField.ValueAsUInt = developmentVersion;
        }

        protected override void SetReleaseVersion(uint releaseVersion)
        {
            _releaseVersionField.ValueAsUInt = releaseVersion;
        }

        /// <summary>
        /// Writes the identity as an element named after its family, holding its versions and
        /// fields.
        /// </summary>
        public override void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement(FamilyElementName);
            WriteVersions(writer);
            HybridID hybridId = HybridId;
            writer.WriteElementString("HybridIdPartA", XmlConvert.ToString(hybridId.PartA));
            writer.WriteElementString("HybridIdPartB", XmlConvert.ToString(hybridId.PartB));
            writer.WriteElementString("HybridIdPartC", XmlConvert.ToString(hybridId.PartC));
            WriteFields(writer);
            writer.WriteEndElement();
        }

        /// <summary>
        /// Writes the fields of the version after the common ones.
        /// </summary>
        protected virtual void WriteFields(XmlWriter writer)
        {
        }

        protected override void ReadXml(XmlElement mdaElement)
        {
            base.ReadXml(mdaElement);
            _hybridIdPartA.ValueAsUInt = XmlConvert.ToUInt32(GetElementText(mdaElement, "HybridIdPartA"));
            _hybridIdPartB.ValueAsUInt = XmlConvert.ToUInt32(GetElementText(mdaElement, "HybridIdPartB"));
            _hybridIdPartC.ValueAsUInt = XmlConvert.ToUInt32(GetElementText(mdaElement, "HybridIdPartC"));
        }

        #endregion

        /// <summary>
        /// The identity as an XML fragment.
        /// </summary>
        public string ToXml()
        {
            var sb = new StringBuilder();
            var settings = new XmlWriterSettings { OmitXmlDeclaration = true, ConformanceLevel = ConformanceLevel.Fragment };
            using (XmlWriter writer = XmlWriter.Create(new StringWriter(sb, CultureInfo.InvariantCulture), settings))
            {
                WriteXml(writer);
            }
            return sb.ToString();
        }
    }
}
