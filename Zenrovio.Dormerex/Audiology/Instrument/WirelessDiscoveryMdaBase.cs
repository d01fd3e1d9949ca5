/*
 * Builds wireless discovery manufacturer data areas from raw bytes and exposes their version.
 * CreateFromBuffer reads the version field from the buffer and rejects zero. It then passes that
 * version, the namespace-qualified class prefix and the executing assembly to the inherited buffer
 * factory, and casts the result to IWirelessDiscoveryMda. Each instance binds one BitMaskField in
 * BindFields, and DevelopmentVersion and ReleaseVersion both read and write that same field, so
 * the two values always match. BindFields has to run before either version property or setter is
 * used, because _versionField stays null until then.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Xml;
using System.Reflection;
using Zenrovio.Framework.IO;
using Zenrovio.Framework.Logging;
using Zenrovio.Dormerex.Audiology.Definition;

namespace Zenrovio.Dormerex.Audiology.Instrument
{
    [Obfuscation(Exclude = true, ApplyToMembers = false)]
    public abstract class WirelessDiscoveryMdaBase : ManufacturerDataAreaBase
    {
        #region Private Members

        /// <summary>
        /// Joined to this class's namespace in GetFullyQualifiedBaseTypeName, so renaming it
        /// changes the type name handed to the factory in CreateFromBuffer.
        /// </summary>
        private static readonly string _classBaseName = "WirelessDiscoveryMdaV";
        private static readonly ILog m_log = BasicLogManager.GetLogger(typeof(WirelessDiscoveryMdaV2));
        /// <summary>
        /// Shared by the development and release version accessors and setters; null until
        /// BindFields assigns it.
        /// </summary>
        private BitMaskField _versionField;

        #endregion

        #region Protected Constructors

        /// <summary>
        /// Default class constructor.
        /// </summary>
        protected WirelessDiscoveryMdaBase()
            : base()
        {
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Creates a new instance of IWirelessDiscoveryMda from a byte buffer.  Determines the
        /// most recent concrete class type based on the developmentVersion of the MDA for use in deserialization.
        /// </summary>
        public static IWirelessDiscoveryMda CreateFromBuffer(IByteBuffer byteBuffer)
        {
            // Checked first, so a null buffer is reported with its parameter name before any field
            // is built over it.
            if (byteBuffer == null)
            {
                throw new ArgumentNullException("byteBuffer");
            }

            // Uses the same static layout that instances bind in BindFields, so the version
            // checked here is the one DevelopmentVersion later reports.
            BitMaskField versionField = GetDevelopmentVersionField(byteBuffer);

            // A zero version is logged as a warning and then rejected with NotSupportedException,
            // and no instance is created. The log text is formatted with the invariant culture,
            // while the exception text uses the current culture.
            if (versionField.ValueAsUInt == 0)
            {
                string message = string.Format(CultureInfo.InvariantCulture,
                    "WirelessDiscoveryMda has the Development Version set to ZERO", new object[0]);
                m_log.Warn(message);
                throw new NotSupportedException(string.Format(CultureInfo.CurrentCulture,
                    "Version field cannot be zero. Please re-brand the Wireless Discovery MDA with a valid Version.", new object[0]));
            }

            // With this namespace the result is
            // "Zenrovio.Dormerex.Audiology.Instrument.WirelessDiscoveryMdaV".
            string fullyQualifiedBaseTypeName = GetFullyQualifiedBaseTypeName();

            // The version read above, for example 3, goes to the inherited factory together with
            // that prefix. The explicit cast throws InvalidCastException if the returned object
            // does not implement IWirelessDiscoveryMda.
            IWirelessDiscoveryMda instance = (IWirelessDiscoveryMda)CreateFromBuffer(Assembly.GetExecutingAssembly(),
                fullyQualifiedBaseTypeName, byteBuffer, versionField.ValueAsUInt);

            return instance;
        }

        /// <summary>
        /// Creates a new IWirelessDiscoveryMda from an XmlReader.
        /// </summary>
        public static IWirelessDiscoveryMda CreateFromXml(XmlReader reader)
        {
            throw new NotImplementedException(string.Format(CultureInfo.CurrentCulture,
                "WirelessDiscoveryMdaBase.CreateFromXml(XmlReader) is not implemented", new object[0]));
        }

        /// <summary>
        /// Creates a new IWirelessDiscoveryMda from an XmlReader and the provided byte buffer.
        /// </summary>
        public static IWirelessDiscoveryMda CreateFromXml(XmlReader reader, IByteBuffer byteBuffer)
        {
            throw new NotImplementedException(string.Format(CultureInfo.CurrentCulture,
                "WirelessDiscoveryMdaBase.CreateFromXml(XmlReader, IByteBuffer) is not implemented", new object[0]));
        }

        /// <summary>
        /// Serialize into an XML stream for the undo process.
        /// </summary>
        public void WriteXmlForUndo(XmlWriter writer)
        {
            throw new NotImplementedException(string.Format(CultureInfo.CurrentCulture,
                "WirelessDiscoveryMdaBase.WriteXmlForUndo is not implemented", new object[0]));
        }

        /// <inheritdoc />
        public override void WriteXml(XmlWriter writer)
        {
            throw new NotImplementedException(string.Format(CultureInfo.CurrentCulture,
                "WirelessDiscoveryMdaBase.WriteXml is not implemented", new object[0]));
        }

        public void DeserializeIntoForUndo(XmlReader reader)
        {
            throw new NotImplementedException(string.Format(CultureInfo.CurrentCulture,
                "WirelessDiscoveryMdaBase.DeserializeIntoForUndo is not implemented", new object[0]));
        }

        #endregion

        #region Public Properties

        /// <inheritdoc />
        public override uint DevelopmentVersion
        {
            get
            {
                // Reads the field that BindFields assigned; if BindFields has not run yet, this
                // throws NullReferenceException.
                return this._versionField.ValueAsUInt;
            }
        }

        public override uint MdaByteLength
        {
            get
            {
                throw new NotImplementedException(string.Format(CultureInfo.CurrentCulture,
                    "WirelessDiscoveryMdaBase.MdaByteLength is not implemented", new object[0]));
            }
        }

        /// <inheritdoc />
        public override uint ReleaseVersion
        {
            get
            {
                // Reads the same field as DevelopmentVersion, so the release and development
                // versions never differ.
                return this._versionField.ValueAsUInt;
            }
        }

        #endregion

        /// <summary>
        /// Determines whether we are compatible with another MDA
        /// </summary>
        public bool IsInstrumentAdjustmentCompatible(IAudiologyIdentityMda otherInstrumentMda)
        {
            throw new NotImplementedException(string.Format(CultureInfo.CurrentCulture,
                    "WirelessDiscoveryMdaBase.IsInstrumentAdjustmentCompatible is not implemented", new object[0]));
        }

        #region Protected Methods

        protected static BitMaskField GetDevelopmentVersionField(IByteBuffer byteBuffer)
        {
            // Same layout as GetDevelopmentVersionFieldInstance. The static factory path and the
            // instance path must be kept in step, or they would read different versions from the
            // same buffer.
            return new BitMaskField("DevelopmentVersion", 0, 0, 8, true, byteBuffer);
        }

        protected static string GetFullyQualifiedBaseTypeName()
        {
            return typeof(WirelessDiscoveryMdaBase).Namespace + "." + WirelessDiscoveryMdaBase._classBaseName;
        }

        protected static BitMaskField GetReleaseVersionField(IByteBuffer byteBuffer)
        {
            // The release version has no field of its own and reuses the development version
            // layout.
            return GetDevelopmentVersionField(byteBuffer);
        }

        protected override void BindFields(uint developmentVersion)
        {
            // The developmentVersion argument is not used here; the field is always bound over
            // this instance's ByteBuffer with the single version layout.
            this._versionField = GetDevelopmentVersionField(this.ByteBuffer);
        }

        protected override int Checksum
        {
            get
            {
                throw new NotImplementedException(string.Format(CultureInfo.CurrentCulture,
                    "WirelessDiscoveryMdaBase.Checksum is not implemented", new object[0]));
            }
        }

        /// <inheritdoc />
        protected override BitMaskField GetDevelopmentVersionFieldInstance(IByteBuffer byteBuffer)
        {
            // Must match GetDevelopmentVersionField, which CreateFromBuffer and BindFields use, so
            // that every path reads the version from the same bits.
            return new BitMaskField("DevelopmentVersion", 0, 0, 8, true, byteBuffer);
        }

        /// <inheritdoc />
        protected override BitMaskField GetReleaseVersionFieldInstance(IByteBuffer byteBuffer)
        {
            // Reuses the development layout, which keeps the release version tied to the same bits
            // as the development version.
            return this.GetDevelopmentVersionFieldInstance(byteBuffer);
        }

        protected override void LoadDefaultValues()
        {
            // call the base method
            base.LoadDefaultValues();
        }

        protected override void ReadXml(XmlElement mdaElement)
        {
            throw new NotImplementedException(string.Format(CultureInfo.CurrentCulture,
                "WirelessDiscoveryMdaBase.ReadXml is not implemented", new object[0]));
        }

        /// <inheritdoc />
        protected override void SetDevelopmentVersion(uint developmentVersion)
        {
            // Writes the shared field, so this also changes ReleaseVersion.
            this._versionField.ValueAsUInt = developmentVersion;
        }

        /// <inheritdoc />
        protected override void SetReleaseVersion(uint releaseVersion)
        {
            // Writes the shared field, so this also changes DevelopmentVersion.
            this._versionField.ValueAsUInt = releaseVersion;
        }

        protected override void OnChanged()
        {
            base.OnChanged();
        }

        #endregion
    }
}
