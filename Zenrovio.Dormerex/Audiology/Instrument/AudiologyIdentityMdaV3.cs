using System;
using System.Reflection;
using System.Xml;

using Zenrovio.Framework.IO;

using Zenrovio.Dormerex;    // ManufacturerDataAreaBase
using Zenrovio.Dormerex.Audiology.Definition; // MdaDefinitionsAudiologyIdentity

namespace Zenrovio.Dormerex.Audiology.Instrument
{
    /// <summary>
    /// Represents the Audiology Identity MDA V3 and encapsulates the builder pattern.
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = false)]  // "MDA*.FFI" Function call "EndEditingMda" fails using an indexer on the MDA manager if obfuscated."
    public class AudiologyIdentityMdaV3 : AudiologyIdentityMdaV2, IAudiologyIdentityMdaV3
    {
        /// <summary>
        /// Bound to the same ByteBuffer as the inherited fields in BindFields.
        /// </summary>
        protected BitMaskField _isBrandedBySuite;
        private const uint CURRENTRELEASEVERSION = 3;
        /// <summary>
        /// Selects the field layout at construction and is also written as the default development
        /// version.
        /// </summary>
        private const uint CURRENTDEVELOPMENTVERSION = 1;

        /// <summary>
        /// Initializes a new instance of the <see cref="AudiologyIdentityMdaV3" /> class.
        /// </summary>
        public AudiologyIdentityMdaV3()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AudiologyIdentityMdaV3"/> class.
        /// </summary>
        /// <param name="byteBuffer">The optional byte buffer that should contain the contents of the MDA.  Can be null.</param>
        public AudiologyIdentityMdaV3(IByteBuffer byteBuffer)
        {
            // A null buffer means the MDA owns an internal buffer sized for the current
            // development version.
            if (byteBuffer == null)
            {
                AttachToInternalBuffer(CURRENTDEVELOPMENTVERSION); // use internal byte buffer otherwise
            }
            else
            {
                AttachToBuffer(byteBuffer);
            }

            // bind the fields
            BindFields(CURRENTDEVELOPMENTVERSION);  // bind fields based on oldest available version

            // this MDA starts out in initializing mode 
            AccessMode = AudiologyIdentityMdaAccessMode.Initializing; // can only be set after the fields are bound

            // Must run last, after the fields are bound and the mode is Initializing. Even with a
            // supplied buffer, the version fields end up as 3 and 1.
            LoadDefaultValues();
        }

        /// <summary>
        /// Reads this from XML.
        /// </summary>
        protected override void ReadXml(XmlElement mdaElement)
        {
            // Every element must be present and well formed, or XmlConvert throws.
            // SerialNumberLength, which WriteXml emits, is not read back here.
            SetDevelopmentVersion(XmlConvert.ToUInt32(GetElementText(mdaElement, MdaDefinitionsAudiologyIdentityV2.DevelopmentVersion.Name)));
            SetReleaseVersion(XmlConvert.ToUInt32(GetElementText(mdaElement, MdaDefinitionsAudiologyIdentityV2.ReleaseVersion.Name)));
            ProductFamilyId = XmlConvert.ToInt32(GetElementText(mdaElement, MdaDefinitionsAudiologyIdentityV2.ProductFamilyId.Name));
            ProductLineId = XmlConvert.ToInt32(GetElementText(mdaElement, MdaDefinitionsAudiologyIdentityV2.ProductLineId.Name));
            MatrixPeakOutput = XmlConvert.ToInt32(GetElementText(mdaElement, MdaDefinitionsAudiologyIdentityV2.MatrixPeakOutput.Name));
            MatrixGain = XmlConvert.ToInt32(GetElementText(mdaElement, MdaDefinitionsAudiologyIdentityV2.MatrixGain.Name));
            DesignGroupId = XmlConvert.ToInt32(GetElementText(mdaElement, MdaDefinitionsAudiologyIdentityV2.DesignGroupId.Name));
            StyleId = XmlConvert.ToInt32(GetElementText(mdaElement, MdaDefinitionsAudiologyIdentityV2.StyleId.Name));
            CircuitFeaturePackageId = XmlConvert.ToInt32(GetElementText(mdaElement, MdaDefinitionsAudiologyIdentityV2.CircuitFeaturePackageId.Name));
            SerialNumber = GetElementText(mdaElement, MdaDefinitionsAudiologyIdentityV2.SerialNumber.Name);
            // WriteXml stores only the date, so a time of 14:30 comes back as midnight UTC.
            BrandTime = XmlConvert.ToDateTime(GetElementText(mdaElement, MdaDefinitionsAudiologyIdentityV2.BrandTime.Name), XmlDateTimeSerializationMode.Utc);
            AidState = (AidStateEnum)XmlConvert.ToInt32(GetElementText(mdaElement, MdaDefinitionsAudiologyIdentityV2.AidState.Name));
            FitDepthId = XmlConvert.ToInt32(GetElementText(mdaElement, MdaDefinitionsAudiologyIdentityV2.FitDepthId.Name));
            // The setter throws unless the MDA is initializing, so ReadXml is only usable in that
            // state.
            IsBrandedBySuite = XmlConvert.ToBoolean(GetElementText(mdaElement, MdaDefinitionsAudiologyIdentityV2.IsBrandedBySuite.Name));
            // Raised once after all fields are set, not once per field.
            OnChanged();
        }

        /// <summary>
        /// Writes the MDA as Xml to the specified XmlWriter. 
        /// The caller is responsible for positioning the Xml write such that 
        /// after the call the caller need only emit an EndElement to complete the MDA.
        /// </summary>
        /// <param name="writer">The writer to use to create Xml.</param>
        public override void WriteXml(XmlWriter writer)
        {
            // A null writer raises ArgumentException before anything is written.
            if (writer == null)
            {
                throw new ArgumentException("argument 'writer' cannot be null.", "writer");
            }

            // Any writer failure is wrapped in MdaFormatException. Elements written before the
            // failure stay in the output.
            try
            {
                // start root element
                writer.WriteStartElement("AudiologyIdentityMDA");

                WriteVersions(writer);

                writer.WriteElementString(MdaDefinitionsAudiologyIdentityV2.ProductFamilyId.Name, XmlConvert.ToString(ProductFamilyId));
                writer.WriteElementString(MdaDefinitionsAudiologyIdentityV2.ProductLineId.Name, XmlConvert.ToString(ProductLineId));
                writer.WriteElementString(MdaDefinitionsAudiologyIdentityV2.MatrixPeakOutput.Name, XmlConvert.ToString(MatrixPeakOutput));
                writer.WriteElementString(MdaDefinitionsAudiologyIdentityV2.MatrixGain.Name, XmlConvert.ToString(MatrixGain));
                writer.WriteElementString(MdaDefinitionsAudiologyIdentityV2.DesignGroupId.Name, XmlConvert.ToString(DesignGroupId));
                writer.WriteElementString(MdaDefinitionsAudiologyIdentityV2.StyleId.Name, XmlConvert.ToString(StyleId));
                writer.WriteElementString(MdaDefinitionsAudiologyIdentityV2.CircuitFeaturePackageId.Name, XmlConvert.ToString(CircuitFeaturePackageId));
                writer.WriteElementString(MdaDefinitionsAudiologyIdentityV2.SerialNumberLength.Name, XmlConvert.ToString(_serialNumberLength.ValueAsUInt));
                writer.WriteElementString(MdaDefinitionsAudiologyIdentityV2.SerialNumber.Name, SerialNumber);
                // Drops the time of day. ReadXml parses this date-only text as UTC.
                writer.WriteElementString(MdaDefinitionsAudiologyIdentityV2.BrandTime.Name, XmlConvert.ToString(BrandTime, "yyyy-MM-dd"));
                writer.WriteElementString(MdaDefinitionsAudiologyIdentityV2.AidState.Name, XmlConvert.ToString((int)AidState));
                writer.WriteElementString(MdaDefinitionsAudiologyIdentityV2.FitDepthId.Name, XmlConvert.ToString(FitDepthId));
                // Emits "true" or "false", which XmlConvert.ToBoolean in ReadXml accepts.
                writer.WriteElementString(MdaDefinitionsAudiologyIdentityV2.IsBrandedBySuite.Name, XmlConvert.ToString(IsBrandedBySuite));

                // end root element
                writer.WriteEndElement();
            }
            catch (Exception e)
            {
                throw new MdaFormatException("Unable to write the Audiology Identity MDA to XML.", e);
            }
        }

        /// <summary>
        /// Gets or Sets whether the instrument has been branded by suite.
        /// </summary>
        public bool IsBrandedBySuite
        {
            get
            {
                return _isBrandedBySuite.ValueAsBool;
            }
            set
            {
                // Writes are allowed only while initializing; OnChanged fires only after a
                // successful write.
                if (this.Initializing || AccessMode == AudiologyIdentityMdaAccessMode.Initializing)
                {
                    _isBrandedBySuite.ValueAsBool = value;
                    OnChanged();
                }
                else
                {
                    ThrowAccessViolation();
                }
            }
        }

        /// <summary>   Binds the fields. </summary>
        /// <param name="developmentVersion">    . </param>
        protected override void BindFields(uint developmentVersion)
        {
            // Base fields are bound first. Binding must follow the buffer attach in the
            // constructor so this field maps onto the live buffer.
            base.BindFields(developmentVersion);

            _isBrandedBySuite = new BitMaskField(MdaDefinitionsAudiologyIdentityV2.IsBrandedBySuite, ByteBuffer);
        }

        /// <summary>   Loads the default values. </summary>
        protected override void LoadDefaultValues()
        {
            // Base defaults run first, so the version values set here override any the base
            // applied.
            base.LoadDefaultValues();

            // set major and minor versions
            SetReleaseVersion(CURRENTRELEASEVERSION);
            SetDevelopmentVersion(CURRENTDEVELOPMENTVERSION);
        }

        /// <summary>   Development version field instance. </summary>
        /// <param name="byteBuffer">The byte buffer.</param>
        /// <returns>   A BitMaskField. </returns>
        protected override BitMaskField GetDevelopmentVersionFieldInstance(IByteBuffer byteBuffer)
        {
            // Uses the V2 definitions, so the version field layout is shared with V2.
            return new BitMaskField(MdaDefinitionsAudiologyIdentityV2.DevelopmentVersion, byteBuffer);
        }

        /// <summary>   Release version field instance. </summary>
        /// <param name="byteBuffer">The byte buffer.</param>
        /// <returns>   A BitMaskField. </returns>
        protected override BitMaskField GetReleaseVersionFieldInstance(IByteBuffer byteBuffer)
        {
            return new BitMaskField(MdaDefinitionsAudiologyIdentityV2.ReleaseVersion, byteBuffer);
        }
    }
}  // end namespace
