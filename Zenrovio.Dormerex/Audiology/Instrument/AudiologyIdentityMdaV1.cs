/*
 * Keeps the V1 audiology identity record as a 30-byte buffer, with typed properties over bit
 * fields bound into it, and reads and writes the same values as XML. The constructor attaches the
 * buffer, binds each field to it and then loads defaults, in that order. Every property setter
 * passes the write-access check and raises OnChanged after storing. Shared fields take their
 * layouts from the V2 definitions, while the three fields only V1 has are laid out by hand. The
 * catalog id falls back to a product-catalog lookup while its stored value is zero.
 */
using System;
using System.Globalization;
using System.Reflection;
using System.Text;
using System.Xml;
using Zenrovio.Framework.IO;
using Zenrovio.Dormerex.Audiology.Data;
using Zenrovio.Dormerex.Audiology.Definition;

namespace Zenrovio.Dormerex.Audiology.Instrument
{
    /// <summary>
    /// Audiology Identity Mda V1. The shared fields sit where the V2 definitions place them; the
    /// fields only V1 carries (matrix slope, catalog id, branding software code) use bytes 23 to
    /// 28 of the 30-byte record.
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = false)]
    public class AudiologyIdentityMdaV1 : AudiologyIdentityMdaBase, IAudiologyIdentityMdaV1
    {
        /// <summary>
        /// Stamped into the record by LoadDefaultValues; the constructor binds and sizes the record
        /// with the development version.
        /// </summary>
        private const uint CURRENTRELEASEVERSION = 1;
        private const uint CURRENTDEVELOPMENTVERSION = 3;
        /// <summary>
        /// The slope's length in bytes: the field is bound as 3 × 8 = 24 bits, and the setter
        /// refuses more characters than this.
        /// </summary>
        private const int MATRIX_SLOPE_LENGTH = 3;

        /// <summary>
        /// These are protected so derived versions can rebind or read the shared fields; the three
        /// V1-only fields below are private and reached only through their properties.
        /// </summary>
        protected BitMaskField _productFamilyId;
        protected BitMaskField _productLineId;
        protected BitMaskField _matrixPeakOutput;
        protected BitMaskField _matrixGain;
        protected BitMaskField _designGroupId;
        protected BitMaskField _serialNumberLength;
        protected BitMaskField _serialNumber;
        protected BitMaskField _circuitFeaturePackageId;
        protected BitMaskField _styleId;
        protected BitMaskField _aidState;
        protected BitMaskField _fitDepthId;
        protected BitMaskField _brandTime;
        private BitMaskField _matrixSlope;
        private BitMaskField _catalogId;
        private BitMaskField _brandingSoftwareCode;

        /// <summary>
        /// Creates the record on an internal buffer with its default values; versions derived from
        /// this one bind their own layout and defaults here through the virtual members.
        /// </summary>
        public AudiologyIdentityMdaV1()
        {
            // BindFields points each field at ByteBuffer, so the buffer must exist first, and
            // LoadDefaultValues writes through the fields, so they must be bound before it runs.
            AttachToInternalBuffer(CURRENTDEVELOPMENTVERSION);
            BindFields(CURRENTDEVELOPMENTVERSION);
            LoadDefaultValues();
        }

        #region Static Methods

        public static int GetMdaSize(uint developmentVersion)
        {
            // Zero is refused here and in BindFields; any other development version gets the same
            // 30-byte size.
            if (developmentVersion == 0)
            {
                throw new MdaHasInvalidDevelopmentVersionException("AudiologyIdentityMda[AudiologyIdentityMdaV1] has invalid Development Version: 0");
            }
            return 30;
        }

        /// <summary>
        /// The catalog edition of a product line include, from the product catalog.
        /// </summary>
        public static int ConvertProductLineIDToCatalogID(int productLineId)
        {
            // A new data factory is built on each call, so each CatalogId read that falls back
            // does a fresh catalog lookup.
            var generalData = (IAudiologyGeneralData)new AudiologyDataFactory().Create("IAudiologyGeneralData");
            return generalData.GetCatalogEditionFromProductLineInclude(productLineId);
        }

        #endregion

        #region Fields for Audiology Identity Mda

        public ZenrovioSoftware BrandingSoftwareCode
        {
            // Stored as the enum's numeric code in the 8-bit field bound for it.
            get { return (ZenrovioSoftware)_brandingSoftwareCode.ValueAsUInt; }
            set { SetField(_brandingSoftwareCode, (uint)value); }
        }

        /// <summary>
        /// The catalog id written into the record, or, while none is written, the catalog of the
        /// product line.
        /// </summary>
        public int CatalogId
        {
            get
            {
                // Zero counts as not written. If the product line's catalog lookup gives 5, the id
                // reads as 5 until a nonzero id is stored, and storing 0 again brings the fallback
                // back.
                if (_catalogId != null && _catalogId.ValueAsUInt != 0)
                {
                    return (int)_catalogId.ValueAsUInt;
                }
                return ConvertProductLineIDToCatalogID(ProductLineId);
            }
            set { SetField(_catalogId, (uint)value); }
        }

        public int ProductFamilyId
        {
            get { return (int)_productFamilyId.ValueAsUInt; }
            set { SetField(_productFamilyId, (uint)value); }
        }

        public int ProductLineId
        {
            get { return (int)_productLineId.ValueAsUInt; }
            set { SetField(_productLineId, (uint)value); }
        }

        public int DesignGroupId
        {
            get { return (int)_designGroupId.ValueAsUInt; }
            set { SetField(_designGroupId, (uint)value); }
        }

        public int MatrixPeakOutput
        {
            get { return (int)_matrixPeakOutput.ValueAsUInt; }
            set { SetField(_matrixPeakOutput, (uint)value); }
        }

        public int MatrixGain
        {
            get { return (int)_matrixGain.ValueAsUInt; }
            set { SetField(_matrixGain, (uint)value); }
        }

        /// <summary>
        /// Up to three ASCII characters (such as "+6"); unused characters are stored as zero.
        /// </summary>
        public virtual string MatrixSlope
        {
            // Trailing zero bytes are dropped, so "+6" stored with one zero byte reads back as
            // "+6".
            get { return Encoding.ASCII.GetString(_matrixSlope.ValueAsByteArray).TrimEnd('\0'); }
            set
            {
                if (CanWrite())
                {
                    // Null is taken as empty. Encoding.ASCII turns each non-ASCII character into
                    // '?', so such a character still takes one byte.
                    string slope = value ?? string.Empty;
                    if (slope.Length > MATRIX_SLOPE_LENGTH)
                    {
                        throw new ArgumentException("matrix slope longer than " + MATRIX_SLOPE_LENGTH.ToString(CultureInfo.InvariantCulture) + " characters");
                    }
                    _matrixSlope.ValueAsByteArray = Encoding.ASCII.GetBytes(slope);
                    OnChanged();
                }
                else
                {
                    ThrowAccessViolation();
                }
            }
        }

        public int StyleId
        {
            get { return (int)_styleId.ValueAsUInt; }
            set { SetField(_styleId, (uint)value); }
        }

        public int FitDepthId
        {
            get { return (int)_fitDepthId.ValueAsUInt; }
            set { SetField(_fitDepthId, (uint)value); }
        }

        public virtual int CircuitFeaturePackageId
        {
            get { return (int)_circuitFeaturePackageId.ValueAsUInt; }
            set { SetField(_circuitFeaturePackageId, (uint)value); }
        }

        /// <summary>
        /// The serial number as text, padded with leading zeros to its stored length.
        /// </summary>
        public virtual string SerialNumber
        {
            get
            {
                // The number cannot hold leading zeros, so the stored length restores them.
                // "00123" is kept as 123 with length 5 and reads back as "00123". An empty serial
                // keeps 0 with length 0 and reads back as empty, because Substring(0, 0) drops the
                // "0".
                int length = (int)_serialNumberLength.ValueAsUInt;
                return _serialNumber.ValueAsUInt64.ToString(CultureInfo.InvariantCulture).PadLeft(length, '0').Substring(0, length);
            }
            set
            {
                if (CanWrite())
                {
                    string serialNumber = value ?? string.Empty;
                    // Eleven digits stay well inside ulong's range, so the parse below cannot
                    // overflow.
                    if (serialNumber.Length > 11)
                    {
                        throw new ArgumentException("serial number longer than 11 digits");
                    }
                    ulong number = 0;
                    // NumberStyles.None accepts digits only, so "-5" or " 12" is refused. An empty
                    // string skips parsing and stores 0.
                    if (serialNumber.Length > 0 && !ulong.TryParse(serialNumber, NumberStyles.None, CultureInfo.InvariantCulture, out number))
                    {
                        throw new ArgumentException("not numeric", "value");
                    }
                    // The number and its length are both written before the single OnChanged call.
                    _serialNumber.ValueAsUInt64 = number;
                    _serialNumberLength.ValueAsUInt = (uint)serialNumber.Length;
                    OnChanged();
                }
                else
                {
                    ThrowAccessViolation();
                }
            }
        }

        /// <summary>
        /// Whole seconds since 1970-01-01 UTC.
        /// </summary>
        public DateTime BrandTime
        {
            // The field holds an unsigned count of seconds after the Unix epoch in UTC, so no
            // earlier time can be represented.
            get { return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(_brandTime.ValueAsUInt); }
            set
            {
                // ToUniversalTime treats a value of Unspecified kind as local time before the
                // difference is taken.
                TimeSpan sinceEpoch = value.ToUniversalTime() - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
                // The seconds are floored and clamped into the uint range. A time before the epoch
                // stores 0 and reads back as the epoch itself, and 12.9 s after it stores 12.
                SetField(_brandTime, (uint)Math.Max(0, Math.Min(uint.MaxValue, Math.Floor(sinceEpoch.TotalSeconds))));
            }
        }

        public AidStateEnum AidState
        {
            get { return (AidStateEnum)_aidState.ValueAsUInt; }
            set { SetField(_aidState, (uint)value); }
        }

        #endregion

        #region Xml

        protected override void ReadXml(XmlElement mdaElement)
        {
            // Every value goes through its property setter, so the write check applies and each
            // setter raises OnChanged. A final OnChanged follows the whole read.
            base.ReadXml(mdaElement);
            ProductFamilyId = XmlConvert.ToInt32(GetElementText(mdaElement, MdaDefinitionsAudiologyIdentityV2.ProductFamilyId.Name));
            ProductLineId = XmlConvert.ToInt32(GetElementText(mdaElement, MdaDefinitionsAudiologyIdentityV2.ProductLineId.Name));
            MatrixPeakOutput = XmlConvert.ToInt32(GetElementText(mdaElement, MdaDefinitionsAudiologyIdentityV2.MatrixPeakOutput.Name));
            MatrixGain = XmlConvert.ToInt32(GetElementText(mdaElement, MdaDefinitionsAudiologyIdentityV2.MatrixGain.Name));
            // The V1-only fields (slope, catalog id and branding code) use literal element names,
            // the same ones WriteXml writes.
            MatrixSlope = GetElementText(mdaElement, "MatrixSlope");
            DesignGroupId = XmlConvert.ToInt32(GetElementText(mdaElement, MdaDefinitionsAudiologyIdentityV2.DesignGroupId.Name));
            StyleId = XmlConvert.ToInt32(GetElementText(mdaElement, MdaDefinitionsAudiologyIdentityV2.StyleId.Name));
            CircuitFeaturePackageId = XmlConvert.ToInt32(GetElementText(mdaElement, MdaDefinitionsAudiologyIdentityV2.CircuitFeaturePackageId.Name));
            SerialNumber = GetElementText(mdaElement, MdaDefinitionsAudiologyIdentityV2.SerialNumber.Name);
            // Read in UTC mode, the mode WriteXml writes BrandTime in, so the instant survives a
            // round trip.
            BrandTime = XmlConvert.ToDateTime(GetElementText(mdaElement, MdaDefinitionsAudiologyIdentityV2.BrandTime.Name), XmlDateTimeSerializationMode.Utc);
            AidState = (AidStateEnum)XmlConvert.ToInt32(GetElementText(mdaElement, MdaDefinitionsAudiologyIdentityV2.AidState.Name));
            FitDepthId = XmlConvert.ToInt32(GetElementText(mdaElement, MdaDefinitionsAudiologyIdentityV2.FitDepthId.Name));
            // A stored 0 read back through the setter keeps the catalog fallback active.
            CatalogId = XmlConvert.ToInt32(GetElementText(mdaElement, "CatalogId"));
            BrandingSoftwareCode = (ZenrovioSoftware)XmlConvert.ToInt32(GetElementText(mdaElement, "BrandingSoftwareCode"));
            OnChanged();
        }

        public override void WriteXml(XmlWriter writer)
        {
            // A null writer throws ArgumentException before any element is started.
            if (writer == null)
                throw new ArgumentException("argument 'writer' cannot be null.", "writer");

            try
            {
                writer.WriteStartElement("AudiologyIdentityMDA");
                WriteVersions(writer);
                writer.WriteElementString(MdaDefinitionsAudiologyIdentityV2.ProductFamilyId.Name, XmlConvert.ToString(ProductFamilyId));
                writer.WriteElementString(MdaDefinitionsAudiologyIdentityV2.ProductLineId.Name, XmlConvert.ToString(ProductLineId));
                writer.WriteElementString(MdaDefinitionsAudiologyIdentityV2.MatrixPeakOutput.Name, XmlConvert.ToString(MatrixPeakOutput));
                writer.WriteElementString(MdaDefinitionsAudiologyIdentityV2.MatrixGain.Name, XmlConvert.ToString(MatrixGain));
                writer.WriteElementString("MatrixSlope", MatrixSlope);
                writer.WriteElementString(MdaDefinitionsAudiologyIdentityV2.DesignGroupId.Name, XmlConvert.ToString(DesignGroupId));
                writer.WriteElementString(MdaDefinitionsAudiologyIdentityV2.StyleId.Name, XmlConvert.ToString(StyleId));
                writer.WriteElementString(MdaDefinitionsAudiologyIdentityV2.CircuitFeaturePackageId.Name, XmlConvert.ToString(CircuitFeaturePackageId));
                writer.WriteElementString(MdaDefinitionsAudiologyIdentityV2.SerialNumber.Name, SerialNumber);
                writer.WriteElementString(MdaDefinitionsAudiologyIdentityV2.BrandTime.Name, XmlConvert.ToString(BrandTime, XmlDateTimeSerializationMode.Utc));
                writer.WriteElementString(MdaDefinitionsAudiologyIdentityV2.AidState.Name, XmlConvert.ToString((int)AidState));
                writer.WriteElementString(MdaDefinitionsAudiologyIdentityV2.FitDepthId.Name, XmlConvert.ToString(FitDepthId));
                // The raw stored value is written rather than the CatalogId getter's result. A
                // record with no catalog id therefore writes 0 instead of the looked-up edition,
                // and reading it back keeps the fallback.
                writer.WriteElementString("CatalogId", XmlConvert.ToString((int)_catalogId.ValueAsUInt));
                writer.WriteElementString("BrandingSoftwareCode", XmlConvert.ToString((int)BrandingSoftwareCode));
                writer.WriteEndElement();
            }
            catch (Exception ex)
            {
                // Any failure while writing is rethrown as MdaFormatException with the original as
                // its inner exception; by then the writer may already hold part of the element.
                throw new MdaFormatException("Unable to write the Audiology Identity MDA to XML.", ex);
            }
        }

        #endregion

        #region ManufacturerDataAreaBase Overrides

        /// <summary>
        /// Routes the instance size query to the static size, so both refuse version 0.
        /// </summary>
        protected override int GetMdaSizeInstance(uint developmentVersion)
        {
            return GetMdaSize(developmentVersion);
        }

        protected override void BindFields(uint developmentVersion)
        {
            if (developmentVersion == 0)
            {
                throw new MdaHasInvalidDevelopmentVersionException("AudiologyIdentityMda[AudiologyIdentityMdaV1] has invalid Development Version: 0");
            }
            // The base binds its own fields first; the shared fields then take their offsets and
            // widths from the V2 definitions.
            base.BindFields(developmentVersion);

            _productFamilyId = new BitMaskField(MdaDefinitionsAudiologyIdentityV2.ProductFamilyId, ByteBuffer);
            _productLineId = new BitMaskField(MdaDefinitionsAudiologyIdentityV2.ProductLineId, ByteBuffer);
            _matrixPeakOutput = new BitMaskField(MdaDefinitionsAudiologyIdentityV2.MatrixPeakOutput, ByteBuffer);
            _matrixGain = new BitMaskField(MdaDefinitionsAudiologyIdentityV2.MatrixGain, ByteBuffer);
            _designGroupId = new BitMaskField(MdaDefinitionsAudiologyIdentityV2.DesignGroupId, ByteBuffer);
            _serialNumberLength = new BitMaskField(MdaDefinitionsAudiologyIdentityV2.SerialNumberLength, ByteBuffer);
            _serialNumber = new BitMaskField(MdaDefinitionsAudiologyIdentityV2.SerialNumber, ByteBuffer);
            _styleId = new BitMaskField(MdaDefinitionsAudiologyIdentityV2.StyleId, ByteBuffer);
            _circuitFeaturePackageId = new BitMaskField(MdaDefinitionsAudiologyIdentityV2.CircuitFeaturePackageId, ByteBuffer);
            _fitDepthId = new BitMaskField(MdaDefinitionsAudiologyIdentityV2.FitDepthId, ByteBuffer);
            _aidState = new BitMaskField(MdaDefinitionsAudiologyIdentityV2.AidState, ByteBuffer);
            _brandTime = new BitMaskField(MdaDefinitionsAudiologyIdentityV2.BrandTime, ByteBuffer);
            // The V1-only fields are bound at byte offsets 23, 26 and 28 with widths of 24, 16 and
            // 8 bits, which ends them inside the 30 bytes GetMdaSize reports.
            _matrixSlope = new BitMaskField("MatrixSlope", 23, 0, MATRIX_SLOPE_LENGTH * 8, true, ByteBuffer);
            _catalogId = new BitMaskField("CatalogId", 26, 0, 16, true, ByteBuffer);
            _brandingSoftwareCode = new BitMaskField("BrandingSoftwareCode", 28, 0, 8, true, ByteBuffer);
        }

        protected override void LoadDefaultValues()
        {
            base.LoadDefaultValues();
            // These run after the base defaults, so release version 1 and development version 3
            // are the values left in the record.
            SetReleaseVersion(CURRENTRELEASEVERSION);
            SetDevelopmentVersion(CURRENTDEVELOPMENTVERSION);
        }

        #endregion

        /// <summary>
        /// Fields are written while initializing and in the write and read-write modes; the
        /// read-only and privileged modes write nothing.
        /// </summary>
        private bool CanWrite()
        {
            // Initializing lets the constructor and the defaults write in any access mode; after
            // that only FullAccess and ReadWrite allow writes.
            return Initializing || AccessMode == AudiologyIdentityMdaAccessMode.FullAccess || AccessMode == AudiologyIdentityMdaAccessMode.ReadWrite;
        }

        /// <summary>
        /// The integer and enum properties share this path: it stores the value and raises
        /// OnChanged, or, when writes are not allowed, throws through ThrowAccessViolation and
        /// leaves the field unchanged.
        /// </summary>
        private void SetField(BitMaskField field, uint value)
        {
            if (CanWrite())
            {
                field.ValueAsUInt = value;
                OnChanged();
            }
            else
            {
                ThrowAccessViolation();
            }
        }
    }
}
