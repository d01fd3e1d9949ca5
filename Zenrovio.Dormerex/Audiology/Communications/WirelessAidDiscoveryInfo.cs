using System;
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Engineering.Instrument;
using System.Globalization;


namespace Zenrovio.Dormerex.Audiology.Communications
{    
    /// <summary>
    /// Describes one hearing instrument found during wireless discovery. Identity for equality is
    /// the node address, serial number and protocol together; the other fields are descriptive and
    /// may change without affecting equality.
    /// </summary>
    public class WirelessAidDiscoveryInfo
    {
        private string _SerialNumber;
        private Side _Side;
        private int _Style;
        private int _ProductLine;
        private int _PeakOutput;
        private int _MatrixGain;
        private string _MatrixSlope;
        private int _ProductFamilyID;
        private int _DesignGroupID;
        private int _CircuitFeaturePackageID;
        private int _FirmwareVersionMajor;
        private int _FirmwareVersionMinor;
        private int _FirmwareVersionBuild;
        private int _FirmwareVersionRevision;
        private WirelessProtocol _WirelessProtocol;
        private string _NodeAddress;
        private string _ConnectionAddress;
        private bool _Selected;
        private string _customerName = null;
        private string _pairedInstrumentAddress = null;
        private double _batteryVoltage = 0.0;
        private byte _batteryPercent = 0;
        private byte _signalLevel = 0;
        private byte _noiseLevel = 0;
        private int _FittingFormula = 0;
        private bool _showAutoPath = false;
        private bool _selfAnnounced = false;
        private bool _FFUInProgress = false;
        /// <summary>
        /// The -1 defaults below mark firmware and platform values that have not been reported yet.
        /// FirmwareConfig passes them on unchanged.
        /// </summary>
        private bool _allowedToBeReadByAnyZenrovioInspire = false;

        private int _firmwareID = -1;
        private int _fittingBreakingVersion = -1;
        private int _fittingCompatibleVersion = -1;

        private int _appId;

        private CrosBiCrosDeviceType _crosBiCrosDeviceType;

        private bool _isResetSettingsInProgress;
        private int _platformID = -1;
        private int _platformVersion = -1;
        private bool _isBrandedBySuite = true;

        private FrequencyBand _requiredFrequencyBand;


        /// <summary>
        /// Default Constructor simply initializes fields
        /// </summary>
        public WirelessAidDiscoveryInfo()
        {
            // The serial number starts empty rather than null, so equality against a second unset
            // instance compares two equal empty strings. Side defaults to Left until discovery
            // reports it.
            _SerialNumber = "";
            _selfAnnounced = false;
            _Side = Side.Left;
        }

        /// <summary>
        /// Additional constructor to set battery voltage and signal levels given
        /// </summary>
        /// <param name="BatteryVoltage">Set Battery Voltage in contructor</param>
        /// <param name="SignalLevel">Set Signal Level in constructor</param>
        public WirelessAidDiscoveryInfo(double BatteryVoltage, byte SignalLevel, bool SelfAnnounced)
        {
            // This constructor is the only way to set the battery voltage, because BatteryVoltage
            // has no setter. Signal level and self-announced state likewise have no setters.
            _batteryVoltage = BatteryVoltage;
            _signalLevel = SignalLevel;
            _selfAnnounced = SelfAnnounced;
            _SerialNumber = "";
            _Side = Side.Left;
        }

        /// <summary>
        /// Additional constructor to set battery voltage and signal levels given
        /// </summary>
        /// <param name="BatteryVoltage">Set Battery Voltage in contructor</param>
        /// <param name="BatteryPrecent">Set Battery Percent in constructor </param>
        /// <param name="SignalLevel">Set Signal Level in constructor</param>
        public WirelessAidDiscoveryInfo(double BatteryVoltage, byte BatteryPrecent, byte SignalLevel, bool SelfAnnounced)
        {
            _batteryVoltage = BatteryVoltage;
            _batteryPercent = BatteryPrecent;
            _signalLevel = SignalLevel;
            _selfAnnounced = SelfAnnounced;
            _SerialNumber = "";
            _Side = Side.Left;
        }

        /// <summary>
        /// Additional constructor to set battery voltage and signal levels given
        /// </summary>
        /// <param name="BatteryVoltage">Battery Voltage</param>
        /// <param name="BatteryPrecent">Battery Precent</param>
        /// <param name="SignalLevel">Signal Level</param>
        /// <param name="NoiseLevel">Noise Level</param>
        /// <param name="SelfAnnounced">Self-Announced latching indicator</param>
        public WirelessAidDiscoveryInfo(double BatteryVoltage, byte BatteryPrecent, byte SignalLevel, byte NoiseLevel, bool SelfAnnounced)
        {
            // Noise level can only be given here, because NoiseLevel is read-only.
            _batteryVoltage = BatteryVoltage;
            _batteryPercent = BatteryPrecent;
            _signalLevel = SignalLevel;
            _noiseLevel = NoiseLevel;
            _selfAnnounced = SelfAnnounced;
            _SerialNumber = "";
            _Side = Side.Left;
        }

        /// <summary>
        /// Both the audiology identity and the firmware configuration must match. The identity is
        /// built from AudiologyInstrumentConfig, so the style, product and matrix fields must
        /// already be set when this is called.
        /// </summary>
        public bool IsCompatibleWith(IAudiologyIdentityMda identityMda, IFirmwareConfiguration otherFirmwareConfig)
        {
            IAudiologyIdentityMda audioIdentity = AudiologyInstrumentBuilder.ConvertAudiologyInstrumentConfigToAudiologyInstrumentIdentity(AudiologyInstrumentConfig);
            return (audioIdentity.IsIdentityCompatible(identityMda) && FirmwareConfig.IsCompatibleWith(otherFirmwareConfig));
        }

        /// <summary>
        /// Determine if this instrument is compatible for fitting with another discovered aid.
        /// </summary>
        /// <param name="otherInfo"></param>
        /// <returns></returns>
        public bool CanBeFitTogether(WirelessAidDiscoveryInfo otherInfo, out bool inst1NeedsUpgrade, out bool inst2NeedsUpgrade)
        {
            // initialize out params
            inst1NeedsUpgrade = false;
            // Both flags are reset first, so they read false on every path that does not set them.
            inst2NeedsUpgrade = false;

            // default return value
            bool bReturn = true;	

            // create a temporary object representing this audiology instrument
            IFirmwareConfiguration inst1Config = this.FirmwareConfig;
            // FirmwareConfig builds a new object on each read, so the two configurations here are
            // independent snapshots of the current IDs and versions.
            IFirmwareConfiguration inst2Config = otherInfo.FirmwareConfig;
                
                if (!inst1Config.IsCompatibleForFittingTogether(inst2Config))
                {
                    // An instrument needs an upgrade when its configuration compares lower than
                    // the other's. If the two compare equal, neither flag is set; at most one flag
                    // can be true.
                    inst1NeedsUpgrade = (inst1Config.CompareTo(inst2Config) < 0);
                    inst2NeedsUpgrade = (inst2Config.CompareTo(inst1Config) < 0);
                    bReturn = false;
                }

            return bReturn;
        }


        /// <summary>
        /// Gets the AudiologyInstrumentConfig object for this instance
        /// </summary>
        public AudiologyInstrumentConfig AudiologyInstrumentConfig
        {
            get
            {
                // The config is filled only while it still equals Empty. Later changes to Style,
                // ProductLine, the matrix values or the IDs are not reflected after the first
                // read.
                if (_AudiologyInstrumentConfig == AudiologyInstrumentConfig.Empty)
                {
                    //Describe define an instrument
                    _AudiologyInstrumentConfig.CircuitFeaturePackageID = _CircuitFeaturePackageID;
                    _AudiologyInstrumentConfig.DesignGroupID = _DesignGroupID;
                    // The matrix combines peak output, gain and slope. MatrixSlope is passed as
                    // given, including null if it was never set.
                    _AudiologyInstrumentConfig.Matrix = new Matrix(_PeakOutput, _MatrixGain, _MatrixSlope);
                    _AudiologyInstrumentConfig.ProductFamilyID = _ProductFamilyID;
                    _AudiologyInstrumentConfig.ProductLineIncludeID = _ProductLine;
                    _AudiologyInstrumentConfig.StyleID = _Style;
                }
                return (_AudiologyInstrumentConfig);
            }
        }

        /// <summary>
        /// Gets a value indicating whether the fitting software can communicate
        /// with this hearing aid via auto path. 
        /// </summary>
        public bool ShowAutoPath
        {
            get
            {
                return _showAutoPath;
            }
            set
            {
                _showAutoPath = value;
            }
        }

        /// <summary>
        /// Gets the fitting formula for this instance
        /// </summary>
        public FittingFormula FittingFormula
        {
            get
            {
                // The stored int is cast straight to the enum without a range check, so the
                // default 0 yields whatever FittingFormula member has value 0.
                return (FittingFormula)_FittingFormula;
            }
            set
            {
                _FittingFormula = (int)value;
            }
        }

        /// <summary>
		/// Gets the serial number for this instance.
		/// </summary>
		public string SerialNumber
		{
			get
			{
				return _SerialNumber;
			}
			set 
			{
				_SerialNumber = value;
			}
		}

		/// <summary>
		/// Gets or sets the side for this instance.
		/// </summary>
		public Side Side
		{
			get { return _Side; }
			set { _Side = value; }
		}

		/// <summary>
		/// Gets the style ID for this instance.
		/// </summary>
		public int Style
		{
			get
			{
				return _Style;
			}
			set
			{
				_Style = value;
			}
		}

	    /// <summary>
	    /// Get the style name for this instance.
	    /// </summary>
	    public string StyleName
	    {
	        get
	        {
	            // The style name depends on the product line and the circuit feature package as
	            // well as the style, so all three must be set first.
	            return Audiology.Instrument.Naming.GetStyleNameForProductLineAndCircuitFeaturePackage(Style,
	                ProductLine, CircuitFeaturePackageID);
	        }
	    }

        /// <summary>
        /// Gets or sets the wireless protocol for this instance.
        /// </summary>
        public WirelessProtocol Protocol
        {
            get
            {
                return this._WirelessProtocol;
            }
            set
            {
                this._WirelessProtocol = value;
            }
        }

		/// <summary>
		/// Gets the connection address for this instance.
		/// </summary>
        public string ConnectionAddress
		{
			get
			{
				return this._ConnectionAddress;
			}
			set
			{
                this._ConnectionAddress = value;
			}
		}

        /// <summary>
        /// Gets the node address string for this instance.
        /// </summary>
        public string NodeAddress
        {
            get
            {
                return _NodeAddress;
            }
            set
            {
                _NodeAddress = value;
            }
        }

        /// <summary>
        /// Gets the product line for this instance.
        /// </summary>
        public int ProductLine
        {
            get
            {
                return _ProductLine;
            }
            set
            {
                _ProductLine = value;
            }
        }

		/// <summary>
		/// Gets the peak output for this instance.
		/// </summary>
		public int PeakOutput
		{
			get
			{
				return _PeakOutput;
			}
			set
			{
				_PeakOutput = value;
			}
		}

		/// <summary>
		/// Gets the matrix gain for this instance.
		/// </summary>
		public int MatrixGain
		{
			get
			{
				return _MatrixGain;
			}
			set
			{
				_MatrixGain = value;
			}
		}

		/// <summary>
		/// Gets the matrix slope for this instance.
		/// </summary>
		public string MatrixSlope
		{
			get
			{
				return _MatrixSlope;
			}
			set
			{
				_MatrixSlope = value;
			}
		}

		/// <summary>
		/// Gets the product family ID for this instance.
		/// </summary>
		public int ProductFamilyID
		{
			get
			{
				return _ProductFamilyID;
			}
			set
			{
				_ProductFamilyID = value;
			}
		}

        /// <summary>
        /// Returns the name for this instance.
        /// </summary>
        public string ProductFamily
        {
            get
            {
                return Audiology.Instrument.Naming.GetProductFamilyName(this.ProductFamilyID);
            }
        }

		/// <summary>
		/// Gets the design group ID for this instance.
		/// </summary>
		public int DesignGroupID
		{
			get
			{
				return _DesignGroupID;
			}
			set
			{
				_DesignGroupID = value;
			}
		}

		/// <summary>
		/// Gets the circuit feature package ID for this instance.
		/// </summary>
		public int CircuitFeaturePackageID
		{
			get
			{
				return _CircuitFeaturePackageID;
			}
			set
			{
				_CircuitFeaturePackageID = value;
			}
		}

        /// <summary>
        /// Gets the firmware version major number for this instance.
        /// </summary>
        public int FirmwareVersionMajor
        {
            get
            {
                return _FirmwareVersionMajor;
            }
            set
            {
                _FirmwareVersionMajor = value;
            }
        }

        /// <summary>
        /// Gets the firmware version minor number for this instance.
        /// </summary>
        public int FirmwareVersionMinor
        {
            get
            {
                return _FirmwareVersionMinor;
            }
            set
            {
                _FirmwareVersionMinor = value;
            }
        }

        /// <summary>
        /// Gets the firmware version build number for this instance.
        /// </summary>
        public int FirmwareVersionBuild
        {
            get
            {
                return _FirmwareVersionBuild;
            }
            set
            {
                _FirmwareVersionBuild = value;
            }
        }

        /// <summary>
        /// Gets the firmware version revision number for this instance.
        /// </summary>
        public int FirmwareVersionRevision
        {
            get
            {
                return _FirmwareVersionRevision;
            }
            set
            {
                _FirmwareVersionRevision = value;
            }
        }

        /// <summary>
        /// Gets the firmware version for this instance.
        /// </summary>
		public string FirmwareVersion
		{
			get
			{
				return FirmwareVersionMajor.ToString(CultureInfo.InvariantCulture) + "." +
					FirmwareVersionMinor.ToString(CultureInfo.InvariantCulture) + "." +
					FirmwareVersionBuild.ToString(CultureInfo.InvariantCulture) + "." +
					FirmwareVersionRevision.ToString(CultureInfo.InvariantCulture);
			}
		}

        ///<summary>
        ///get firmware version as a System.Version data type
        ///</summary>
        public Version FwVersion
        {
            get
            {
                return new Version(FirmwareVersionMajor, FirmwareVersionMinor, FirmwareVersionBuild, 0);
            }
        }

        /// <summary>
        /// <para>Gets or sets the firmware id for this instance
        /// </para>
        /// <para>A value of -1 indicates this property is unset</para>
        /// </summary>
        public int FirmwareID
        {
            get { return _firmwareID; }
            set { _firmwareID = value; }
        }

        /// <summary>
        /// <para>Gets or sets the breaking version for this instance
        /// </para>
        /// <para>A value of -1 indicates this property is unset</para>
        /// </summary>
        public int FittingBreakingVersion
        {
            get { return _fittingBreakingVersion; }
            set { _fittingBreakingVersion = value; }
        }

        /// <summary>
        /// <para>Gets or sets the fitting compatible version for this instance
        /// </para>
        /// <para>A value of -1 indicates this property is unset</para>
        /// </summary>
        public int FittingCompatibleVersion
        {
            get { return _fittingCompatibleVersion; }
            set { _fittingCompatibleVersion = value; }
        }


        /// <summary>
        /// <para>Gets or sets the platform ID</para>
        /// <para>A value of -1 indicates this property is unset</para>
        /// </summary>
        public int PlatformID
        {
            get { return _platformID; }
            set { _platformID = value; }
        }

        /// <summary>
        /// <para>Gets or sets the platform version</para>
        /// <para>A value of -1 indicates this property is unset</para>
        /// </summary>
        public int PlatformVersion
        {
            get { return _platformVersion; }
            set { _platformVersion = value; }
        }


        /// <summary>
        /// Gets the firmware configuration for this instance.
        /// </summary>
        public IFirmwareConfiguration FirmwareConfig
        {
            get
            {
                // A new configuration object is created on every access from the current property
                // values. Setting properties afterwards does not change a configuration that was
                // already obtained.
                return new Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.HiaFirmwareConfiguration(
                       new Engineering.Firmware.FirmwareConfig
                       {
                           PlatformID = this.PlatformID,
                           PlatformVersion = this.PlatformVersion,
                           FirmwareID = this.FirmwareID,
                           FittingBreakingVersion = this.FittingBreakingVersion,
                           FittingCompatibleVersion = this.FittingCompatibleVersion
                       });
            }
        }

        /// <summary>
        /// Combines Peak Output and Matrix Gain to a single string.
        /// </summary>
        public string OutputByGain
        {
            get
            {
                try
                {
                    // The result is peak output and gain joined with a slash, for example 132/60.
                    return (PeakOutput.ToString(CultureInfo.InvariantCulture) + @"/" + MatrixGain.ToString(CultureInfo.InvariantCulture));
                }
                catch (DivideByZeroException exc)
                {
                    GC.KeepAlive(exc);
                    return string.Empty;
                }
            }
        }

        /// <summary>
        /// <para>Gets or sets the customer name</para>
        /// <para>May be null</para>
        /// </summary>
        public string CustomerName
        {
            get
            {
                // An empty or null name reads back as the placeholder text, so callers cannot tell
                // an unset name from the placeholder by reading this property.
                if (!string.IsNullOrEmpty(_customerName))
                {
                    return _customerName;
                }
                return "<No Customer Name>";
            }
            set { _customerName = value; }
        }

        /// <summary>
        /// Gets or sets the paired instrument address
        /// </summary>
        public string PairedInstrumentAddress
        {
            get { return _pairedInstrumentAddress; }
            set { _pairedInstrumentAddress = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether or not a FFU has been started on
        /// this aid and no response has yet been received from it.
        /// </summary>
        public bool FFUInProgress
        {
            get { return _FFUInProgress; }
            set { _FFUInProgress = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether or not this aid is allowed to
        /// broadcast itself to any Zenrovio Inspire.
        /// </summary>
        public bool AllowedToBeReadByAnyZenrovioInspire
        {
            get { return _allowedToBeReadByAnyZenrovioInspire; }
            set { _allowedToBeReadByAnyZenrovioInspire = value; }
        }

        /// <summary>
        /// gets and sets the App Id for the bean or instrument base(aid) this object represents
        /// </summary>
        public int AppId
        {
            get { return _appId; }
            set { _appId = value; }
        }

        /// <summary>
        /// Gets and Sets the discovery info CrosBiCrosDeviceType
        /// </summary>
        public CrosBiCrosDeviceType CrosBiCrosDeviceType
        {
            get { return _crosBiCrosDeviceType; }
            set { _crosBiCrosDeviceType = value; }
        }

        /// <summary>
        /// Gets or sets a flag indicating whether a Reset settings operation is in progress
        /// </summary>
        public bool IsResetSettingsInProgress
        {
            get { return _isResetSettingsInProgress; }
            set { _isResetSettingsInProgress = value; }
        }

        /// <summary>
        /// Gets or sets a flag indicating if this instrument is branded by Suite.
        /// </summary>
        public bool IsBrandedBySuite
        {
            get { return _isBrandedBySuite; }
            set { _isBrandedBySuite = value; }
        }        

        /// <summary>
        /// Gets the batteryVoltage for this instance.
        /// </summary>
        public double BatteryVoltage
        {
            get
            {
                return (_batteryVoltage);
            }
        }

        public double BatteryPercent
        {
            get
            {
                return (_batteryPercent);
            }
            set
            {
                // The value is cast to byte, so fractions are truncated, for example 87.9 becomes
                // 87. Values outside 0 to 255 are not clamped.
                this._batteryPercent = (byte)value;
            }
        }

        /// <summary>
        /// Gets the Signal Level for this instance.
        /// </summary>
        public double SignalLevel
        {
            get
            {
                return (_signalLevel);
            }
        }

        /// <summary>
        /// Gets the Noise Level for this instance.
        /// </summary>
        public double NoiseLevel
        {
            get
            {
                return (_noiseLevel);
            }
        }

        /// <summary>
        /// Gets a value indicating if this aid was self-announced.
        /// </summary>
        public bool SelfAnnounced
        {
            get
            {
                return _selfAnnounced;
            }
        }

        public FrequencyBand RequiredFrequencyBand
        {
            get { return _requiredFrequencyBand; }
            set { _requiredFrequencyBand = value; }
        }

        /// <summary>
        /// gets hashcode
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            // NodeAddress must be decimal integer text, for example "1234" gives 1234. A null or
            // non-numeric address makes this throw, which affects any hash-based collection
            // holding this object.
            return int.Parse(NodeAddress, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Equals method overide
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            // Equality is delegated to the == operator, so Equals and == always agree.
            return obj is WirelessAidDiscoveryInfo && this == ((WirelessAidDiscoveryInfo)obj);
        }

        /// <summary>
        /// Equals operator overload
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <returns></returns>
        public static bool operator ==(WirelessAidDiscoveryInfo x, WirelessAidDiscoveryInfo y)
        {
            // The casts to object force a reference check. Without them, == would recurse into
            // this operator.
            if ((object)x == null && (object)y == null)
            {
                return true;
            }

            if ((object)x == null || (object)y == null)
            {
                return false;
            }

            // All three of node address, serial number and protocol must match. Equal node
            // addresses with different serial numbers are treated as different instruments.
            return x.NodeAddress == y.NodeAddress && x.SerialNumber == y.SerialNumber && x.Protocol == y.Protocol;
        }

        /// <summary>
        /// Not equals operator
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <returns></returns>
        public static bool operator !=(WirelessAidDiscoveryInfo x, WirelessAidDiscoveryInfo y)
        {
            if ((object)x == null && (object)y == null)
            {
                return false;
            }

            if ((object)x == null || (object)y == null)
            {
                return true;
            }

            // This is the exact negation of ==, including the null cases above. Keep the two
            // operators in step.
            return x.NodeAddress != y.NodeAddress || x.SerialNumber != y.SerialNumber || x.Protocol != y.Protocol;
        }

        public bool Selected
        {
            get { return _Selected; }
            set { _Selected = value; }
        }

        private AudiologyInstrumentConfig _AudiologyInstrumentConfig;
		
    }
}
