/*
 * Describes the version 5 wireless discovery record, a 115-byte buffer whose fields are bound to
 * fixed bit positions. BindFields rebinds the inherited fields to their version 5 positions and
 * adds a device ID field, after which the getters read those bits. Setters of the overridden
 * numeric properties throw, so the record is read-only through them. DeviceID and
 * PairStarcomAddress decode 20-byte fields as ASCII, and IsBluetooth is always true.
 */
using System.Globalization;

using Zenrovio.Framework;
using Zenrovio.Framework.IO;
using Zenrovio.Framework.Logging;
using Zenrovio.Dormerex.Audiology.Instrument;
using System;
using System.Reflection;
using System.Text;

namespace Zenrovio.Dormerex.Audiology.Instrument
{
  [Obfuscation(Exclude = true, ApplyToMembers=false)]
  public class WirelessDiscoveryMdaV5 : WirelessDiscoveryMdaV4
  {
    /// <summary>
    /// The one development version GetMdaSize accepts; it is passed to AttachToInternalBuffer and
    /// BindFields and used by MdaByteLength.
    /// </summary>
    private const uint _currentDevelopmentVersion = 5;

    protected BitMaskField _deviceID;

    private static readonly ILog m_log = BasicLogManager.GetLogger(typeof(WirelessDiscoveryMdaBase));

    #region Construction/init
    ///<summary>
    /// This constructs the Mda.
    ///</summary>
    public WirelessDiscoveryMdaV5()
      : base()
    {
    }

    /// <summary>
    /// With a null buffer an internal one is created for version 5. A buffer must be attached
    /// before BindFields, because every field captures base.ByteBuffer when it is created; defaults
    /// are loaded last.
    /// </summary>
    public WirelessDiscoveryMdaV5(IByteBuffer byteBuffer)
      : base()
    {
      if (byteBuffer == null)
      {
        base.AttachToInternalBuffer(_currentDevelopmentVersion);
      }
      else
        base.AttachToBuffer(byteBuffer);

      BindFields(_currentDevelopmentVersion);
      base.LoadDefaultValues();
    }

    /// <summary>
    /// The new modifier hides the base method, so WirelessDiscoveryMdaV4.GetMdaSize still resolves
    /// to the base version. Only 5 is valid, giving 115 bytes; any other version is logged as a
    /// warning and throws MdaHasInvalidDevelopmentVersionException.
    /// </summary>
    public new static int GetMdaSize(uint developmentVersion)
    {
      switch (developmentVersion)
      {
        case 5: return 115;
        default:
          {
            string error = string.Format(CultureInfo.InvariantCulture, "WirelessDiscoveryMda [WirelessDiscoveryMdaV5] has Invalid Development Version: {0}", developmentVersion);
            m_log.Warn(error);
            throw new MdaHasInvalidDevelopmentVersionException(error);
          }
      }
    }
    #endregion

    #region Interface IWirelessDiscoveryMda
    /// <summary>
    /// Returns the byte length of the version of MDA represented by this class.
    /// </summary> 
    public override uint MdaByteLength
    {
      // Always 115, since the constant version 5 is the one case GetMdaSize accepts.
      get { return (uint)GetMdaSize(_currentDevelopmentVersion); }
    }

    /// <summary>
    /// This and the following numeric overrides only read their bit fields; each setter throws
    /// NotImplementedException.
    /// </summary>
    public override int FirmwareVersionRevision
    {
      get
      {
        return (int)_firmwareVersionRevision.ValueAsUInt;
      }
      set
      {
        throw new NotImplementedException(string.Format(CultureInfo.CurrentCulture, "WirelessDiscoveryMdaV5.FirmwareVersionRevision (SET) is not implemented"));
      }
    }
    
    // BIT 112 (bit 3-7)
    public override int FirmwareID
    {
      get
      {
        return (int)_firmwareID.ValueAsUInt;
      }
      set
      {
        throw new NotImplementedException(string.Format(CultureInfo.CurrentCulture, "WirelessDiscoveryMdaV5.FirmwareID (SET) is not implemented"));
      }
    }
    
    // BIT 113
    public override int FittingBreakingVersion
    {
      get
      {
        return (int)_fittingBreakingVersion.ValueAsUInt;
      }
      set
      {
        throw new NotImplementedException(string.Format(CultureInfo.CurrentCulture, "WirelessDiscoveryMdaV5.FittingBreakingVersion (SET) is not implemented"));
      }
    }
    
    // BIT 114
    public override int FittingCompatibleVersion
    {
      get
      {
        return (int)_fittingCompatibleVersion.ValueAsUInt;
      }
      set
      {
        throw new NotImplementedException(string.Format(CultureInfo.CurrentCulture, "WirelessDiscoveryMdaV5.FittingCompatibleVersion (SET) is not implemented"));
      }
    }
    
    // BIT 111
    public override int PlatformID
    {
      get
      {
        return (int)(_platformID.ValueAsUInt);
      }
      set
      {
        throw new NotImplementedException(string.Format(CultureInfo.CurrentCulture, "WirelessDiscoveryMdaV5.PlatformID (SET) is not implemented"));
      }
    }

    public override int PlatformVersion
    {
      get
      {
        return (int)(_platformVersion.ValueAsUInt);
      }
      set
      {
        throw new NotImplementedException(string.Format(CultureInfo.CurrentCulture, "WirelessDiscoveryMdaV5.PlatformVersion (SET) is not implemented"));
      }
    }

    /// <summary>
    /// The 160-bit field gives 20 bytes; ASCII decoding keeps any trailing zero bytes as '\0'
    /// characters and turns bytes above 127 into '?'.
    /// </summary>
    public override string DeviceID
    {
      get
      {
        return Encoding.ASCII.GetString(_deviceID.ValueAsByteArray);
      }
    }

    public override string PairStarcomAddress
    {
      get
      {
        // Decoded the same way as DeviceID, from its own 20-byte field starting at byte 87.
        return Encoding.ASCII.GetString(_pairStarcomAddress.ValueAsByteArray);
      }
    }

    public override bool IsBluetooth
    {
      get
      {
        return true;
      }
    }
   
    #endregion

    protected override void BindFields(uint developmentVersion)
    {
      // Base fields are bound first and then most of them are replaced here, so the version 5
      // offsets win.
      base.BindFields(developmentVersion);
      _version = new BitMaskField("Version", 0, 0, 8, true, base.ByteBuffer);
      _productFamilyId = new BitMaskField("ProductFamilyID", 1, 4, 10, true, base.ByteBuffer);
      _productLineId = new BitMaskField("ProductLine", 2, 6, 15, true, base.ByteBuffer);
      _matrixPeakOutput = new BitMaskField("PeakOutput", 4, 5, 8, true, base.ByteBuffer);
      _matrixGain = new BitMaskField("MatrixGain", 5, 5, 7, true, base.ByteBuffer);
      _matrixSlope = new BitMaskField("Slope", 6, 4, 16, true, base.ByteBuffer);
      _designGroupId = new BitMaskField("DesignGroupID", 8, 6, 13, true, base.ByteBuffer);
      _styleId = new BitMaskField("Style", 10, 3, 6, true, base.ByteBuffer);
      _circuitFeaturePackageId = new BitMaskField("CFP", 11, 1, 8, true, base.ByteBuffer);
      _serialNumberLength = new BitMaskField("SerialNumberLength", 12, 1, 4, true, base.ByteBuffer);
      // The serial number spans 40 bits from bit 5 of byte 12, after a 4-bit length that starts at
      // bit 1 of the same byte.
      _serialNumber = new BitMaskField("SerialNumber", 12, 5, 40, true, base.ByteBuffer);
      _circuitFeaturePackageId_MSBits = new BitMaskField("CircuitFeaturePackageId_MSBits", 18, 1, 2, true, base.ByteBuffer);
      _fittingFormulaID = new BitMaskField("FittingFormulaID", 19, 4, 6, true, base.ByteBuffer);
      _side = new BitMaskField("Side", 20, 6, 1, true, base.ByteBuffer);
      _showAutoPathUI = new BitMaskField("ShowAutoPathUI", 21, 3, 1, true, base.ByteBuffer);
      _allowedToBeReadByAnyZenrovioInspire = new BitMaskField("AllowedToBeReadByAnyZenrovioInspire", 21, 4, 1, true, base.ByteBuffer);
      _ffuStatus = new BitMaskField("FFUStatus", 22, 4, 2, true, base.ByteBuffer);
      // 320 bits from bit 2 of byte 23 end in byte 63, before the device ID starts at byte 67.
      _customerName = new BitMaskField("CustomerName", 23, 2, 320, true, base.ByteBuffer);
     
      // Byte layout from here: device ID 67-86, pair address 87-106, firmware major, minor, build
      // and revision in 107-110, platform ID 111, platform version and firmware ID 112, then 113
      // and 114, which ends at the 115 bytes GetMdaSize reports.
      _deviceID = new BitMaskField("DeviceID", 67, 0, 160, true, base.ByteBuffer);
      _pairStarcomAddress = new BitMaskField("PairStarcomAddress", 87, 0, 160, true, base.ByteBuffer);
      _firmwareVersionMajor = new BitMaskField("FirmwareVersionMajor", 107, 0, 8, true, base.ByteBuffer);
      _firmwareVersionMinor = new BitMaskField("FirmwareVersionMinor", 108, 0, 8, true, base.ByteBuffer);
      _firmwareVersionBuild = new BitMaskField("FirmwareVersionBuild", 109, 0, 8, true, base.ByteBuffer);
      _firmwareVersionRevision = new BitMaskField("FirmwareVersionRevision", 110, 0, 8, true, base.ByteBuffer);
      _platformID = new BitMaskField("PlatformID", 111, 0, 8, true, base.ByteBuffer);
      _platformVersion = new BitMaskField("PlatformVersion", 112, 0, 3, true, base.ByteBuffer);
      _firmwareID = new BitMaskField("FirmwareID", 112, 3, 5, true, base.ByteBuffer);
      _fittingBreakingVersion = new BitMaskField("FittingBreakingVersion", 113, 0, 8, true, base.ByteBuffer);
      _fittingCompatibleVersion = new BitMaskField("FittingCompatibleVersion", 114, 0, 8, true, base.ByteBuffer);
    }
  }
}
