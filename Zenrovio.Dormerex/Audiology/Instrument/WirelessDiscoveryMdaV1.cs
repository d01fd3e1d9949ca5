using System;
using System.Globalization;
using System.Text;
using System.Xml;

using Zenrovio.Framework.Logging;
using Zenrovio.Framework.IO;
using System.Reflection;
using Zenrovio.Dormerex.Audiology.Definition;


namespace Zenrovio.Dormerex.Audiology.Instrument
{
    /// <summary>
    /// WirelessDiscoveryMda to control wireless discovery.  The MDA in the Zenrovio Hearing Instrument Architecture
    /// is the band of memory that controlls much of the hardware of the instrument.
    /// </summary>
    [Obfuscation(ApplyToMembers = false, Exclude = true)]
    public class WirelessDiscoveryMdaV1 : WirelessDiscoveryMdaBase, IWirelessDiscoveryMda
    {
        /// <summary>
        /// Logging!
        /// </summary>
        private static readonly ILog m_log = BasicLogManager.GetLogger(typeof(FittingMdaV1));

        #region Raw MDA storage

        /// <summary>
        /// 6 bits
        /// </summary>
        protected BitMaskField _version;

        /// <summary>
        /// 15 bits
        /// </summary>
        protected BitMaskField _productLineId;

        /// <summary>
        /// 8 bits
        /// </summary>
        protected BitMaskField _matrixPeakOutput;

        /// <summary>
        /// 7 bits
        /// </summary>
        protected BitMaskField _matrixGain;

        /// <summary>
        /// 6 bits
        /// </summary>
        protected BitMaskField _styleId;

        /// <summary>
        /// 4 bits
        /// </summary>
        protected BitMaskField _serialNumberLength;

        /// <summary>
        /// 40 bits
        /// </summary>
        protected BitMaskField _serialNumber;

        /// <summary>
        /// 10 bits
        /// </summary>
        protected BitMaskField _productFamilyId;

        /// <summary>
        /// 13 bits
        /// </summary>
        protected BitMaskField _designGroupId;

        /// <summary>
        /// 8 bits
        /// </summary>
        protected BitMaskField _circuitFeaturePackageId;

        /// <summary>
        /// 1 bit
        /// </summary>
        protected BitMaskField _side;

        /// <summary>
        /// 4 bits
        /// </summary>
        protected BitMaskField _firmwareVersionMajor;

        /// <summary>
        /// 8 bits
        /// </summary>
        protected BitMaskField _firmwareVersionMinor;

        /// <summary>
        /// 8 bits
        /// </summary>
        protected BitMaskField _firmwareVersionBuild;

        /// <summary>
        /// 320 bits
        /// </summary>
        protected BitMaskField _customerName;

        /// <summary>
        /// 22 bits
        /// </summary>
        protected BitMaskField _pairStarcomAddress;

        /// <summary>
        /// 1 bit indicating that the sound check auto path ui needs to be shown.
        /// </summary>
        protected BitMaskField _showAutoPathUI;

        /// <summary>
        /// 6 bits encoding the fitting formula id.
        /// </summary>
        protected BitMaskField _fittingFormulaID;

        #endregion Raw MDA storage

        #region Private Constants

        private const UInt32 _currentReleaseVersion = 1;
        private const UInt32 _currentDevelopmentVersion = 2;

        private const Int32 SECONDS_IN_A_DAY = 60 * 60 * 24;    // 24H * 60M * 60S
        private const Int32 SECONDS_IN_AN_HOUR = 60 * 60;       // 60M * 60S
        private const Int32 SECONDS_IN_A_MINUTE = 60;           // 60S

        #endregion Private Constants

        #region Constructors

        /// <summary>
        /// Constructor.
        /// </summary>
        public WirelessDiscoveryMdaV1()
        {
            // This constructor attaches no buffer and binds no fields, so the field-backed members
            // have no storage until a buffer is attached and bound.
            return;
        }

        /// <summary>
        /// Constructor attaching to the given buffer, or to an internal buffer when none is given.
        /// </summary>
        public WirelessDiscoveryMdaV1(IByteBuffer byteBuffer)
        {
            // The buffer must be attached before BindFields, because every BitMaskField is created
            // over base.ByteBuffer. When no buffer is given, an internal one is created for
            // development version 2, which is 61 bytes.
            if (byteBuffer == null)
            {
                AttachToInternalBuffer(_currentDevelopmentVersion);
            }
            else
            {
                AttachToBuffer(byteBuffer);
            }
            BindFields(_currentDevelopmentVersion);
            // Runs last so that the release and development versions are written into the buffer
            // after all fields are bound.
            LoadDefaultValues();
        }

        #endregion Constructors

        #region State

        /// <summary>
        /// Returns the size of the MDA for the specified DV.
        /// </summary>
        /// <param name="developmentVersion">Development Version in question.</param>
        /// <returns>Size of the MDA in bytes given a DV.</returns>
        public static int GetMdaSize(UInt32 developmentVersion)
        {
            // Sizes are given in bytes for each development version: version 1 is 18 bytes and
            // version 2 is 61 bytes. Any other version is logged as a warning and then rejected
            // with MdaHasInvalidDevelopmentVersionException.
            switch (developmentVersion)
            {
                case 0x01:
                    return 18;
                case 0x02:
                    return 61;
                default:
                    String message = String.Format(CultureInfo.InvariantCulture,
                        "WirelessDiscoveryMda [WirelessDiscoveryMdaV1] has Invalid Development Version: {0}", developmentVersion);
                    m_log.Warn(message);
                    throw new MdaHasInvalidDevelopmentVersionException(message);
            }
        }

        /// <summary>
        /// Returns the current correct size of the MDA.
        /// </summary>
        public static int NewMdaSize
        {
            // Always reflects the current development version (2), giving 61 bytes.
            get { return GetMdaSize(_currentDevelopmentVersion); }
        }

        #endregion State

        #region Xml IO

        /// <summary>
        /// Read the xml into this class.
        /// At the time of this call the object and the mda are already created, existed, and initialized to default state.
        /// </summary>
        /// <param name="mdaElement">The xml element that contains an AOD xml representation.</param>
        protected override void ReadXml(XmlElement mdaElement)
        {
            // The base class reads the release and development versions first. The remaining
            // elements are then read by name through the property setters, so each one is subject
            // to the same checks as direct assignment.
            base.ReadXml(mdaElement);               // (version) releaseVersion, developmentVersion
            this.Version = XmlConvert.ToInt32(GetElementText(mdaElement, "Version"));
            this.ProductLineId = XmlConvert.ToInt32(GetElementText(mdaElement, "ProductLineId"));
            this.MatrixPeakOutput = XmlConvert.ToInt32(GetElementText(mdaElement, "MatrixPeakOutput"));
            this.MatrixGain = XmlConvert.ToInt32(GetElementText(mdaElement, "MatrixGain"));
            this.StyleId = XmlConvert.ToInt32(GetElementText(mdaElement, "StyleId"));
            this.SerialNumberLength = XmlConvert.ToInt32(GetElementText(mdaElement, "SerialNumberLength"));
            this.SerialNumber = GetElementText(mdaElement, "SerialNumber");
            this.ProductFamilyId = XmlConvert.ToInt32(GetElementText(mdaElement, "ProductFamilyId"));
            this.DesignGroupId = XmlConvert.ToInt32(GetElementText(mdaElement, "DesignGroupId"));
            this.CircuitFeaturePackageId = XmlConvert.ToInt32(GetElementText(mdaElement, "CircuitFeaturePackageId"));
            // Side is written as its integer value. Enum.Parse accepts both that numeric text and
            // the member name.
            this.Side = (Side)Enum.Parse(typeof(Side),
                GetElementText(mdaElement, "Side"));
            this.FirmwareVersionMajor = XmlConvert.ToInt32(GetElementText(mdaElement, "FirmwareVersionMajor"));
            this.FirmwareVersionMinor = XmlConvert.ToInt32(GetElementText(mdaElement, "FirmwareVersionMinor"));
            this.FirmwareVersionBuild = XmlConvert.ToInt32(GetElementText(mdaElement, "FirmwareVersionBuild"));
            // Members supported from MDA V3 are read only from development version 3 onward.
            if (this.DevelopmentVersion >= 3)
            {
                this.FirmwareVersionRevision = XmlConvert.ToInt32(GetElementText(mdaElement, "FirmwareVersionRevision"));
            }
            this.CustomerName = GetElementText(mdaElement, "CustomerName");
            this.PairStarcomAddress = GetElementText(mdaElement, "PairStarcomAddress");
            if (this.DevelopmentVersion >= 3)
            {
                // XmlConvert.ToBoolean accepts "true", "false", "1" and "0".
                this.FFUInProgress = XmlConvert.ToBoolean(GetElementText(mdaElement, "FFUStatus"));
                this.FirmwareID = XmlConvert.ToInt32(GetElementText(mdaElement, "FirmwareID"));
                this.FittingBreakingVersion = XmlConvert.ToInt32(GetElementText(mdaElement, "FittingBreakingVersion"));
                this.FittingCompatibleVersion = XmlConvert.ToInt32(GetElementText(mdaElement, "FittingCompatibleVersion"));
                this.PlatformID = XmlConvert.ToInt32(GetElementText(mdaElement, "PlatformID"));
                this.PlatformVersion = XmlConvert.ToInt32(GetElementText(mdaElement, "PlatformVersion"));
                this.AllowedToBeReadByAnyZenrovioInspire = XmlConvert.ToBoolean(GetElementText(mdaElement, "AllowedToBeReadByAnyZenrovioInspire"));
            }
        }

        /// <summary>
        /// Write out this class as xml.
        /// </summary>
        /// <param name="writer">Where to write the xml.</param>
        public override void WriteXml(XmlWriter writer)
        {
            // A null writer is rejected with ArgumentException rather than ArgumentNullException.
            if (writer == null)
            {
                throw new ArgumentException("Argument 'writer' cannot be null.", "writer");
            }

            // Any failure while writing, including one thrown by a property getter, is rethrown as
            // MdaFormatException with the original as the inner exception.
            try
            {
                writer.WriteStartElement("WirelessDiscoveryMDA");
                // The versions are written before the fields, the same order ReadXml expects.
                base.WriteVersions(writer);
                writer.WriteElementString("Version", XmlConvert.ToString(this.Version));
                writer.WriteElementString("ProductLineId", XmlConvert.ToString(this.ProductLineId));
                writer.WriteElementString("MatrixPeakOutput", XmlConvert.ToString(this.MatrixPeakOutput));
                writer.WriteElementString("MatrixGain", XmlConvert.ToString(this.MatrixGain));
                writer.WriteElementString("StyleId", XmlConvert.ToString(this.StyleId));
                writer.WriteElementString("SerialNumberLength", XmlConvert.ToString(this.SerialNumberLength));
                writer.WriteElementString("SerialNumber", this.SerialNumber);
                writer.WriteElementString("ProductFamilyId", XmlConvert.ToString(this.ProductFamilyId));
                writer.WriteElementString("DesignGroupId", XmlConvert.ToString(this.DesignGroupId));
                writer.WriteElementString("CircuitFeaturePackageId", XmlConvert.ToString(this.CircuitFeaturePackageId));
                // Side is written as 0 or 1 rather than as its name.
                writer.WriteElementString("Side", XmlConvert.ToString((int)this.Side));
                writer.WriteElementString("FirmwareVersionMajor", XmlConvert.ToString(this.FirmwareVersionMajor));
                writer.WriteElementString("FirmwareVersionMinor", XmlConvert.ToString(this.FirmwareVersionMinor));
                writer.WriteElementString("FirmwareVersionBuild", XmlConvert.ToString(this.FirmwareVersionBuild));
                // Members supported from MDA V3 are written only from development version 3 onward.
                if (this.DevelopmentVersion >= 3)
                {
                    writer.WriteElementString("FirmwareVersionRevision", XmlConvert.ToString(this.FirmwareVersionRevision));
                }
                writer.WriteElementString("CustomerName", this.CustomerName);
                writer.WriteElementString("PairStarcomAddress", this.PairStarcomAddress);
                if (this.DevelopmentVersion >= 3)
                {
                    writer.WriteElementString("FFUStatus", XmlConvert.ToString(this.FFUInProgress));
                    writer.WriteElementString("FirmwareID", XmlConvert.ToString(this.FirmwareID));
                    writer.WriteElementString("FittingBreakingVersion", XmlConvert.ToString(this.FittingBreakingVersion));
                    writer.WriteElementString("FittingCompatibleVersion", XmlConvert.ToString(this.FittingCompatibleVersion));
                    writer.WriteElementString("PlatformID", XmlConvert.ToString(this.PlatformID));
                    writer.WriteElementString("PlatformVersion", XmlConvert.ToString(this.PlatformVersion));
                    writer.WriteElementString("AllowedToBeReadByAnyZenrovioInspire", XmlConvert.ToString(this.AllowedToBeReadByAnyZenrovioInspire));
                }
                writer.WriteEndElement();    // WirelessDiscoveryMda
            }
            catch (Exception e)
            {
                throw new MdaFormatException("Unable to write the Wireless Discovery MDA to XML.", e);
            }
        }

        #endregion Xml IO

        #region IWirelessDiscoveryMda Members

        /// <summary>
        /// Gets the byte length of this MDA.
        /// </summary>
        public override UInt32 MdaByteLength
        {
            // Reports the size for the current development version, not for whatever version the
            // attached buffer carries.
            get { return (UInt32)GetMdaSize(_currentDevelopmentVersion); }
        }

        /// <summary>
        /// Is this a Bluetooth Discovery Mda?
        /// </summary>
        public virtual bool IsBluetooth
        { get { return false; } }

        /// <summary>
        /// Gets or sets the Version field.
        /// <para>SUPPORTED IN MDA V2</para>
        /// </summary>
        public virtual Int32 Version
        {
            get { return (int)_version.ValueAsUInt; }
            set
            {
                // Every numeric setter follows the same pattern: it compares first, so OnChanged
                // fires only on a real change. Negative values are cast to UInt32 before being
                // stored.
                if ((int)_version.ValueAsUInt != value)
                {
                    _version.ValueAsUInt = (UInt32)value;
                    OnChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets the identification of the product line that the wireless device represents.
        /// </summary>
        public virtual Int32 ProductLineId
        {
            get { return (int)_productLineId.ValueAsUInt; }
            set
            {
                if ((int)_productLineId.ValueAsUInt != value)
                {
                    _productLineId.ValueAsUInt = (UInt32)value;
                    OnChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets the wireless hearing instruments maximum peak output.
        /// </summary>
        public virtual Int32 MatrixPeakOutput
        {
            get { return (int)_matrixPeakOutput.ValueAsUInt; }
            set
            {
                if ((int)_matrixPeakOutput.ValueAsUInt != value)
                {
                    _matrixPeakOutput.ValueAsUInt = (UInt32)value;
                    OnChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets the wireless hearing instruments minimum output.
        /// </summary>
        public virtual Int32 MatrixGain
        {
            get { return (int)_matrixGain.ValueAsUInt; }
            set
            {
                if ((int)_matrixGain.ValueAsUInt != value)
                {
                    _matrixGain.ValueAsUInt = (UInt32)value;
                    OnChanged();
                }
            }
        }
        /// <summary>
        /// Gets or sets the matrix slope as an s21.10 encoded string.
        /// </summary>
        public virtual string MatrixSlope
        {
            // This member is not backed by any field in this layout and always throws.
            get { throw new NotImplementedException(String.Format(CultureInfo.CurrentCulture,
                "WirelessDiscoveryMdaV1.MatrixSlope (GET) is not implemented")); }
            set { throw new NotImplementedException(String.Format(CultureInfo.CurrentCulture,
                "WirelessDiscoveryMdaV1.MatrixSlope (SET) is not implemented")); }
        }

        /// <summary>
        /// Gets or sets the Earmold Retention Type according to the Earmold enumeration
        /// </summary>
        public virtual Int32 StyleId
        {
            get { return (int)_styleId.ValueAsUInt; }
            set
            {
                if ((int)_styleId.ValueAsUInt != value)
                {
                    _styleId.ValueAsUInt = (UInt32)value;
                    OnChanged();
                }
            }
        }

        /// <summary>
        /// Represents that length of the serial number.  A serial number without leading zeros, 
        /// i.e. .ValueAsUInt64.ToString(), does not contain enough information to properly 
        /// represent the serial number.
        /// </summary>
        public virtual Int32 SerialNumberLength
        {
            get { return (int)_serialNumberLength.ValueAsUInt; }
            set
            {
                if ((int)_serialNumberLength.ValueAsUInt != value)
                {
                    _serialNumberLength.ValueAsUInt = (UInt32)value;
                    OnChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets the wireless products serial number.
        /// </summary>
        public virtual String SerialNumber
        {
            get
            {
                String serialString;
                // From development version 4 onward, the stored length restores leading zeros: 123
                // with length 5 gives "00123". If the number has more digits than the length, only
                // the leading digits are kept: 12345 with length 3 gives "123".
                if (this.DevelopmentVersion >= 4)
                {
                    char ZERO = '0';
                    UInt64 actualSerialNumber = _serialNumber.ValueAsUInt64;
                    UInt64 SerialNumberLength = _serialNumberLength.ValueAsUInt64;
                    serialString = _serialNumber.ValueAsUInt64.ToString(CultureInfo.InvariantCulture).PadLeft((int)SerialNumberLength,
                        ZERO).Substring(0, (int)SerialNumberLength);
                }
                else
                {
                    // Below development version 4 the length is ignored, so 123 stored with length
                    // 5 reads back as "123".
                    serialString = _serialNumber.ValueAsUInt64.ToString(CultureInfo.InvariantCulture);
                }
                return serialString;
            }
            set
            {
                // The digit count is stored alongside the number so that leading zeros survive.
                // For example, "00123" is stored as 123 with a length of 5.
                UInt64 safeLength = (UInt64)value.Length;
                // The limit of 11 keeps the length within the 4-bit length field (maximum 15) and
                // the number within 40 bits.
                if (safeLength > 11)
                {
                    throw new ArgumentException("serial number longer than " + 11.ToString(CultureInfo.InvariantCulture)
                        + " digits");
                }
                UInt64 safeSerialNumber;
                // An empty string stores 0 with a length of 0. A null value throws
                // NullReferenceException at value.Length before anything is written.
                if (value == String.Empty)
                {
                    safeSerialNumber = 0;
                }
                else
                {
                    try
                    {
                        safeSerialNumber = UInt64.Parse(value, CultureInfo.InvariantCulture);
                    }
                    catch (FormatException fe)
                    {
                        throw new ArgumentException("serial number not numeric", "value", fe);
                    }
                    catch (OverflowException oe)
                    {
                        throw new ArgumentException("serial number out of range", "value", oe);
                    }
                    catch (ArgumentNullException e)
                    {
                        throw new ArgumentException("serial number null value", "value", e);
                    }
                }

                // Unlike the other setters, this one always writes and always raises OnChanged,
                // even when the value is unchanged.
                _serialNumber.ValueAsUInt64 = safeSerialNumber;

                if (this.DevelopmentVersion >= 0x00)
                {
                    _serialNumberLength.ValueAsUInt64 = safeLength;
                }
                OnChanged();
            }
        }

        /// <summary>
        /// Gets or sets the wireless instruments product family identifier.
        /// <para>SUPPORTED IN MDA V2</para>
        /// </summary>
        public virtual Int32 ProductFamilyId
        {
            get { return (int)_productFamilyId.ValueAsUInt; }
            set
            {
                if ((int)_productFamilyId.ValueAsUInt != value)
                {
                    _productFamilyId.ValueAsUInt = (UInt32)value;
                    OnChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets the wireless hearing instruments design group identification.
        /// </summary>
        public virtual Int32 DesignGroupId
        {
            get { return (int)_designGroupId.ValueAsUInt; }
            set
            {
                if ((int)_designGroupId.ValueAsUInt != value)
                {
                    _designGroupId.ValueAsUInt = (UInt32)value;
                    OnChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets the wireless hearing instruments circuit feature package id.
        /// </summary>
        public virtual Int32 CircuitFeaturePackageId
        {
            get { return (int)_circuitFeaturePackageId.ValueAsUInt; }
            set
            {
                if ((int)_circuitFeaturePackageId.ValueAsUInt != value)
                {
                    _circuitFeaturePackageId.ValueAsUInt = (UInt32)value;
                    OnChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets the wireless hearing instruments Side.
        /// </summary>
        public virtual Side Side
        {
            get
            {
                // The field is 1 bit wide, so 0 maps to Left and 1 maps to Right.
                switch (_side.ValueAsUInt)
                {
                    case 0x00:
                        return Side.Left;
                    case 0x01:
                        return Side.Right;
                    default:
                        throw new ArgumentException("Specified value for side was invalid.");
                }
            }
            set
            {
                // Values other than Left or Right are silently ignored, leaving the bit and the
                // change state untouched.
                if ((value == Side.Left) || (value == Side.Right))
                {
                    // The bit is written and OnChanged is raised only when the stored bit actually
                    // differs from the requested side.
                    if ((value == Side.Left) && (_side.ValueAsUInt != 0))
                    {
                        _side.ValueAsUInt = 0;
                        OnChanged();
                    }
                    else if ((value == Side.Right) && (1 != _side.ValueAsUInt))
                    {
                        _side.ValueAsUInt = 1;
                        OnChanged();
                    }
                }
            }

        }

        /// <summary>
        /// Gets or sets the wireless hearing instruments firmware version.
        /// </summary>
        public virtual Int32 FirmwareVersionMajor
        {
            get
            {
                return (int)_firmwareVersionMajor.ValueAsUInt;
            }
            set
            {
                if ((int)_firmwareVersionMajor.ValueAsUInt != value)
                {
                    _firmwareVersionMajor.ValueAsUInt = (UInt32)value;
                    OnChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets the Minor components of the Firmware Version Number.
        /// <para>SUPPORTED IN MDA V2</para>
        /// </summary>
        public virtual Int32 FirmwareVersionMinor
        {
            get { return (int)_firmwareVersionMinor.ValueAsUInt; }
            set
            {
                if ((int)_firmwareVersionMinor.ValueAsUInt != value)
                {
                    _firmwareVersionMinor.ValueAsUInt = (UInt32)value;
                    OnChanged();
                }
            }
        }
        
        /// <summary>
        /// Gets or sets the build number compenent of the Firmware Version Number.
        /// <para>SUPPORTED IN MDA V2</para>
        /// </summary>
        public virtual Int32 FirmwareVersionBuild
        {
            get { return (int)_firmwareVersionBuild.ValueAsUInt; }
            set
            {
                if ((int)_firmwareVersionBuild.ValueAsUInt != value)
                {
                    _firmwareVersionBuild.ValueAsUInt = (UInt32)value;
                    OnChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets the Revision component of the Firmware Version Number.
        /// <para>SUPPORTED IN MDA V3</para>
        /// </summary>
        public virtual Int32 FirmwareVersionRevision
        {
            // Revision has no field in this layout, so both accessors always throw.
            get { throw new NotImplementedException(String.Format(CultureInfo.CurrentCulture,
                "WirelessDiscoveryMdaV1.FirmwareVersionRevision (GET) is not implemented")); }
            set { throw new NotImplementedException(String.Format(CultureInfo.CurrentCulture,
                "WirelessDiscoveryMdaV1.FirmwareVersionRevision (SET) is not implemented")); }
        }

        /// <summary>
        /// Gets the Application ID.
        /// <para>SUPPORTED IN MDA V3</para>
        /// </summary>
        public virtual Int32 AppId
        {
            get { throw new NotImplementedException(String.Format(CultureInfo.CurrentCulture,
                "WirelessDiscoveryMdaV1.AppId (GET) is not implemented")); }
        }

        /// <summary>
        /// Gets the CROS Bi-CROS Device Type.
        /// </summary>
        public virtual CrosBiCrosDeviceType CrosBiCrosDeviceType
        {
            // Always reports Standard, since this layout carries no device-type field.
            get { return CrosBiCrosDeviceType.Standard; }
        }

        /// <summary>
        /// Gets or sets the IsResetSettingsInProgress.
        /// <para>SUPPORTED IN MDA V3</para>
        /// </summary>
        public virtual bool IsResetSettingsInProgress
        {
            get
            {
                throw new NotImplementedException(String.Format(
                    CultureInfo.CurrentCulture, "WirelessDiscoveryMdaV1.IsResetSettingsInProgress (GET) is not implemented"));
            }
            set
            {
                throw new NotImplementedException(String.Format(
                    CultureInfo.CurrentCulture, "WirelessDiscoveryMdaV1.IsResetSettingsInProgress (SET) is not implemented"));
            }
        }
        
        /// <summary>
        /// Gets or sets the IsBrandedBySuite
        /// <para>SUPPORTED IN MDA V3</para>
        /// </summary>
        public virtual bool IsBrandedBySuite
        {
            get
            {
                throw new NotImplementedException(String.Format(
                    CultureInfo.CurrentCulture, "WirelessDiscoveryMdaV1.IsBrandedBySuite (GET) is not implemented"));
            }
            set
            {
                throw new NotImplementedException(String.Format(
                    CultureInfo.CurrentCulture, "WirelessDiscoveryMdaV1.IsBrandedBySuite (SET) is not implemented"));
            }
        }

        /// <summary>
        /// Unicode customer name of the instrument.
        /// </summary>
        public virtual String CustomerName
        {
            get
            {
                // The bytes are decoded as UTF-16 little-endian, matching the encoding the setter
                // uses. Padding spaces are not trimmed.
                return Encoding.Unicode.GetString(_customerName.ValueAsByteArray);
            }
            set
            {
                // The field holds 40 bytes, which is 20 UTF-16 characters at 2 bytes each. A null
                // value throws NullReferenceException here.
                if ((value.Length * 2) > 40)
                {
                    throw new ArgumentException("Customer Name Exceeded Allocated Storage Block");
                }
                // Padding to 20 characters makes the encoded array exactly 40 bytes, filling the
                // whole field. Shorter names are therefore returned with trailing spaces by the
                // getter.
                if (value == string.Empty)
                {
                    value = new String(' ', 20);
                }
                else
                {
                    value = value.PadRight(20, ' ');
                }

                _customerName.ValueAsByteArray = Encoding.Unicode.GetBytes(value);
                OnChanged();
            }
        }

        /// <summary>
        /// Gets or sets whether the sound check auto path UI needs to be displayed.
        /// <para>SUPPORTED IN MDA V2</para>
        /// </summary>
        public virtual Int32 ShowAutoPathUI
        {
            get
            {
                return (int)this._showAutoPathUI.ValueAsUInt;
            }
            set
            {
                if ((int)this._showAutoPathUI.ValueAsUInt != value)
                {
                    this._showAutoPathUI.ValueAsUInt = (UInt32)value;
                    OnChanged();
                }

            }
        }

        /// <summary>
        /// Gets or sets the Fitting Formula ID from the instrument.
        /// <para>SUPPORTED IN MDA V2</para>
        /// </summary>
        public virtual Int32 FittingFormulaID
        {
            get
            {
                return (int)this._fittingFormulaID.ValueAsUInt;
            }
            set
            {
                if ((int)this._fittingFormulaID.ValueAsUInt != value)
                {
                    this._fittingFormulaID.ValueAsUInt = (UInt32)value;
                    OnChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets the Pair Starcom Address.
        /// </summary>
        public virtual string PairStarcomAddress
        {
            get
            {
                // Returns uppercase hex with no prefix. For example, 6699 reads back as "1A2B".
                return this._pairStarcomAddress.ValueAsUInt.ToString("X", CultureInfo.InvariantCulture);
            }
            set
            {
                UInt32 newvalue = Convert.ToUInt32(value, 16);
                if (this._pairStarcomAddress.ValueAsUInt != newvalue)
                {
                    this._pairStarcomAddress.ValueAsUInt = newvalue;
                    OnChanged();
                }
            }
        }


        /// <summary>
        /// Gets or sets the FFU Status.
        /// <para>SUPPORTED IN MDA V3</para>
        /// </summary>
        public virtual bool FFUInProgress
        {
            get
            {
                throw new NotImplementedException(String.Format(
                    CultureInfo.CurrentCulture, "WirelessDiscoveryMdaV1.FFUInProgress (GET) is not implemented"));
            }
            set
            {
                throw new NotImplementedException(String.Format(
                    CultureInfo.CurrentCulture, "WirelessDiscoveryMdaV1.FFUInProgress (SET) is not implemented"));
            }
        }

        /// <summary>
        /// Gets or sets the Allowed to be Read by any Zenrovio Inspire
        /// <para>SUPPORTED IN MDA V3</para>
        /// </summary>
        public virtual bool AllowedToBeReadByAnyZenrovioInspire
        {
            get
            {
                throw new NotImplementedException(String.Format(
                    CultureInfo.CurrentCulture, "WirelessDiscoveryMdaV1.AllowedToBeReadByAnyZenrovioInspire (GET) is not implemented"));
            }
            set
            {
                throw new NotImplementedException(String.Format(
                    CultureInfo.CurrentCulture, "WirelessDiscoveryMdaV1.AllowedToBeReadByAnyZenrovioInspire (SET) is not implemented"));
            }
        }

        /// <summary>
        /// Gets or sets the Firmware ID
        /// <para>SUPPORTED IN MDA V3</para>
        /// </summary>
        public virtual Int32 FirmwareID
        {
            get { throw new NotImplementedException(String.Format(CultureInfo.CurrentCulture,
                "WirelessDiscoveryMdaV1.FirmwareID (GET) is not implemented")); }
            set
            {
                throw new NotImplementedException(String.Format(
                    CultureInfo.CurrentCulture, "WirelessDiscoveryMdaV1.FirmwareID (SET) is not implemented"));
            }
        }

        /// <summary>
        /// Gets or sets the Fitting Breaking Version
        /// <para>SUPPORTED IN MDA V3</para>
        /// </summary>
        public virtual Int32 FittingBreakingVersion
        {
            get { throw new NotImplementedException(String.Format(CultureInfo.CurrentCulture,
                "WirelessDiscoveryMdaV1.FittingBreakingVersion (GET) is not implemented")); }
            set
            {
                throw new NotImplementedException(String.Format(
                    CultureInfo.CurrentCulture, "WirelessDiscoveryMdaV1.FittingBreakingVersion (SET) is not implemented"));
            }
        }

        /// <summary>
        /// Gets or sets the Fitting Compatible Version
        /// <para>SUPPORTED IN MDA V3</para>
        /// </summary>
        public virtual Int32 FittingCompatibleVersion
        {
            get { throw new NotImplementedException(String.Format(CultureInfo.CurrentCulture, 
                "WirelessDiscoveryMdaV1.FittingCompatibleVersion (GET) is not implemented")); }
            set
            {
                throw new NotImplementedException(String.Format(
                    CultureInfo.CurrentCulture, "WirelessDiscoveryMdaV1.FittingCompatibleVersion (SET) is not implemented"));
            }
        }

        /// <summary>
        /// Gets or sets the Platform ID
        /// <para>SUPPORTED IN MDA V3</para>
        /// </summary>
        public virtual Int32 PlatformID
        {
            get { throw new NotImplementedException(String.Format(CultureInfo.CurrentCulture,
                "WirelessDiscoveryMdaV1.PlatformID (GET) is not implemented")); }
            set
            {
                throw new NotImplementedException(String.Format(
                    CultureInfo.CurrentCulture, "WirelessDiscoveryMdaV1.PlatformID (SET) is not implemented"));
            }
        }

        /// <summary>
        /// Gets or sets the Platform Version
        /// <para>SUPPORTED IN MDA V3</para>
        /// </summary>
        public virtual Int32 PlatformVersion
        {
            get { throw new NotImplementedException(String.Format(CultureInfo.CurrentCulture, 
                "WirelessDiscoveryMdaV1.PlatformVersion (GET) is not implemented")); }
            set
            {
                throw new NotImplementedException(String.Format(
                    CultureInfo.CurrentCulture, "WirelessDiscoveryMdaV1.PlatformVersion (SET) is not implemented"));
            }
        }

        /// <summary>
        /// Gets the Device ID - MAC Address of the Bluetooth hardware or the like.
        /// <para>SUPPORTED IN MDA V3</para>
        /// </summary>
        public virtual String DeviceID
        {
            get { throw new NotImplementedException(String.Format(CultureInfo.CurrentCulture, 
                "WirelessDiscoveryMdaV1.DeviceID (GET) is not implemented")); }
        }


        #endregion

        #region ManufacturerDataAreaBase virtual

        /// <summary>
        /// Returns the size of the MDA for the specified DV.
        /// </summary>
        /// <param name="developmentVersion">Development Version in question.</param>
        /// <returns>Size of the MDA in bytes given a DV.</returns>
        protected override int GetMdaSizeInstance(UInt32 developmentVersion)
        {
            return GetMdaSize(developmentVersion);
        }

        /// <summary>
        /// Bind to the fields defined in the Wireless-Discovery MDA.
        /// </summary>
        /// <param name="developmentVersion">The Development version of this Wireless-Discovery MDA.</param>
        protected override void BindFields(UInt32 developmentVersion)
        {
            // The base class binds its own fields first, then this layout's fields are created
            // over the same buffer.
            base.BindFields(developmentVersion);
            // Each field is named, then given a byte offset, a bit offset within that byte, a
            // width in bits and a flag. Each field starts exactly where the previous one ends.
            // Version ends at bit 0*8+0+6 = 6, and ProductLine starts at 0*8+6. ProductLine ends
            // at 6+15 = 21 = 2*8+5, where PeakOutput starts. Moving or resizing one field means
            // shifting every later offset.
            _version = new BitMaskField("Version", 0, 0, 6, true, base.ByteBuffer);
            _productLineId = new BitMaskField("ProductLine", 0, 6, 15, true, base.ByteBuffer);
            _matrixPeakOutput = new BitMaskField("PeakOutput", 2, 5, 8, true, base.ByteBuffer);
            _matrixGain = new BitMaskField("MatrixGain", 3, 5, 7, true, base.ByteBuffer);
            _styleId = new BitMaskField("Style", 4, 4, 6, true, base.ByteBuffer);
            _serialNumberLength = new BitMaskField("SerialNumberLength", 5, 2, 4, true, base.ByteBuffer);
            // SerialNumber starts at bit 5*8+6 = 46 and ends at 46+40 = 86 = 10*8+6, where
            // ProductFamilyID begins. Its 40 bits hold up to 1,099,511,627,775, so any 11-digit
            // value fits.
            _serialNumber = new BitMaskField("SerialNumber", 5, 6, 40, true, base.ByteBuffer);
            _productFamilyId = new BitMaskField("ProductFamilyID", 10, 6, 10, true, base.ByteBuffer);
            _designGroupId = new BitMaskField("DesignGroupID", 12, 0, 13, true, base.ByteBuffer);
            _circuitFeaturePackageId = new BitMaskField("CFP", 13, 5, 8, true, base.ByteBuffer);
            _side = new BitMaskField("Side", 14, 5, 1, true, base.ByteBuffer);
            _firmwareVersionMajor = new BitMaskField("FirmwareVersionMajor", 14, 6, 4, true, base.ByteBuffer);
            _firmwareVersionMinor = new BitMaskField("FirmwareVersionMinor", 15, 2, 8, true, base.ByteBuffer);
            _firmwareVersionBuild = new BitMaskField("FirmwareVersionBuild", 16, 2, 8, true, base.ByteBuffer);
            // CustomerName starts at bit 17*8+2 = 138, right after the 8-bit build field at 130.
            // It spans 320 bits (40 bytes) and ends at bit 458 = 57*8+2.
            _customerName = new BitMaskField("CustomerName", 17, 2, 320, true, base.ByteBuffer);
            _showAutoPathUI = new BitMaskField("ShowAutoPathUI", 57, 2, 1, true, base.ByteBuffer);
            _fittingFormulaID = new BitMaskField("FittingFormulaID", 57, 3, 6, true, base.ByteBuffer);
            _pairStarcomAddress = new BitMaskField("PairStarcomAddress", 58, 1, 22, true, base.ByteBuffer);
        }

        /// <summary>
        /// Loads the default values into the fields.
        /// </summary>
        protected override void LoadDefaultValues()
        {
            base.LoadDefaultValues();
            // Stamps release version 1 and development version 2 into the buffer, so a freshly
            // built block reports the layout this class binds.
            this.SetReleaseVersion(_currentReleaseVersion);
            this.SetDevelopmentVersion(_currentDevelopmentVersion);
        }

        #endregion ManufacturerDataAreaBase virtual
    }
}
