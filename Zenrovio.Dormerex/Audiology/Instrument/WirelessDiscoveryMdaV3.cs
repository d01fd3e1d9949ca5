/*
 * Extends the version-2 record to a 69-byte layout that adds a 40-byte customer name and a 22-bit
 * pairing address, moving the firmware bytes to offsets 66 to 68. Construction follows the same
 * attach, bind, load-defaults order. BindFields first runs the version-2 binding and then rebinds
 * every field. Getters not redeclared here, including FirmwareVersionBuild and the joined circuit
 * feature package id, are inherited and read the fields bound below.
 */
namespace Zenrovio.Dormerex.Audiology.Instrument
{
   using System;
   using System.Globalization;
   using System.Reflection;
   using System.Text;
   using Framework.IO;
   using Framework.Logging;

   #region Using Directives

   #endregion

   /// <summary>
   /// Wireless Discovery MDA - Version 3
   /// </summary>
   [Obfuscation(Exclude = true, ApplyToMembers = false)]
   public class WirelessDiscoveryMdaV3 : WirelessDiscoveryMdaV2
   {
      #region Fields

      private static readonly ILog m_log = BasicLogManager.GetLogger(typeof(WirelessDiscoveryMdaBase));

      /// <summary>
      /// Used by this class's size check and constructor; inherited code keeps using its own
      /// class's constant.
      /// </summary>
      private const uint _currentDevelopmentVersion = 3;

      #endregion Fields

      #region Constructors

      /// <summary>Initializes a new instance of the <see cref="WirelessDiscoveryMdaV3"/> class.</summary>
      public WirelessDiscoveryMdaV3()
      {
      }

      /// <summary>
      /// Initializes a new instance of the <see cref="WirelessDiscoveryMdaV3"/> class using a byte buffer.
      /// <param name="byteBuffer">Buffer to initialize with. If null, a buffer of the correct size will be allocated.</param>
      /// </summary>
      public WirelessDiscoveryMdaV3(IByteBuffer byteBuffer)
      {
         // The parameterless base constructor runs before this body, so the version-2 buffer logic
         // does not run a second time.
         if (byteBuffer == null)
         {
            this.AttachToInternalBuffer(WirelessDiscoveryMdaV3._currentDevelopmentVersion);
         }
         else
         {
            this.AttachToBuffer(byteBuffer);
         }

         this.BindFields(WirelessDiscoveryMdaV3._currentDevelopmentVersion);
         this.LoadDefaultValues();
      }

      #endregion Constructors

      #region Properties

      /// <summary>Gets the size of the MDA in bytes.</summary>
      /// <value>The size of the MDA in bytes.</value>
      /// <exception cref="MdaHasInvalidDevelopmentVersionException">Version is not supported.</exception>
      public static int GetMdaSize(uint developmentVersion)
      {
         if (developmentVersion == WirelessDiscoveryMdaV3._currentDevelopmentVersion)
         {
            // 0x45 is 69 bytes, so the firmware build at offset 68 is the final byte of the
            // record. Every other version throws after a warning.
            return 0x45;
         }

         string errorMsg =
             string.Format(CultureInfo.InvariantCulture,
                           "WirelessDiscoveryMda [WirelessDiscoveryMdaV3] has Invalid Development Version: {0}",
                           developmentVersion);

         m_log.Warn(errorMsg);
         throw new MdaHasInvalidDevelopmentVersionException(errorMsg);
      }

      #endregion Properties

      #region Implement Abstract MDA

      public override uint MdaByteLength
      {
         get { return (uint)WirelessDiscoveryMdaV3.GetMdaSize(WirelessDiscoveryMdaV3._currentDevelopmentVersion); }
      }

      #endregion Implement Abstract MDA

      #region Implement IWirelessDiscoveryMda

      public override string CustomerName
      {
         // The 40-byte name field is decoded as UTF-16 little-endian, so it holds up to 20
         // characters. Zero fill bytes come back as '\0' characters because GetString does not
         // trim them.
         get { return System.Text.Encoding.Unicode.GetString(this._customerName.ValueAsByteArray); }
         set { throw new NotImplementedException(string.Format(CultureInfo.CurrentCulture, "WirelessDiscoveryMdaV3.CustomerName (SET) is not implemented")); }
      }

      public override string PairStarcomAddress
      {
         // The 22-bit address is formatted as uppercase hex with no padding or prefix; for
         // example, 0x02A3F becomes "2A3F", and the largest value is "3FFFFF".
         get { return this._pairStarcomAddress.ValueAsUInt.ToString("X", CultureInfo.InvariantCulture); }
         set { throw new NotImplementedException(string.Format(CultureInfo.CurrentCulture, "WirelessDiscoveryMdaV3.PairStarcomAddress (SET) is not implemented")); }
      }

      #endregion Implement IWirelessDiscoveryMda

      #region PrivateMethods

      protected override void BindFields(uint developmentVersion)
      {
         // The base call leaves the name and address fields null, so they must be rebuilt after
         // it. The 40 * 8 width is 320 bits: starting at byte 22 bit 2, the name ends in byte 62,
         // where the address begins at bit 2. The serial number widens from 35 to 40 bits here, so
         // it can reach 13 digits.
         base.BindFields(developmentVersion);
         this._version = new BitMaskField("Version", 0, 0, 8, true, this.ByteBuffer);
         this._productFamilyId = new BitMaskField("ProductFamilyID", 1, 4, 10, true, this.ByteBuffer);
         this._productLineId = new BitMaskField("ProductLine", 2, 6, 15, true, this.ByteBuffer);
         this._matrixPeakOutput = new BitMaskField("PeakOutput", 4, 5, 8, true, this.ByteBuffer);
         this._matrixGain = new BitMaskField("MatrixGain", 5, 5, 7, true, this.ByteBuffer);
         this._designGroupId = new BitMaskField("DesignGroupID", 8, 6, 13, true, this.ByteBuffer);
         this._styleId = new BitMaskField("Style", 10, 3, 6, true, this.ByteBuffer);
         this._circuitFeaturePackageId = new BitMaskField("CFP", 11, 1, 8, true, this.ByteBuffer);
         this._serialNumberLength = new BitMaskField("SerialNumberLength", 12, 1, 4, true, this.ByteBuffer);
         this._serialNumber = new BitMaskField("SerialNumber", 12, 5, 40, true, this.ByteBuffer);
         this._circuitFeaturePackageId_MSBits = new BitMaskField("CircuitFeaturePackageId_MSBits", 18, 1, 2, true, this.ByteBuffer);
         this._fittingFormulaID = new BitMaskField("FittingFormulaID", 19, 4, 6, true, this.ByteBuffer);
         this._side = new BitMaskField("Side", 20, 6, 1, true, this.ByteBuffer);
         this._showAutoPathUI = new BitMaskField("ShowAutoPathUI", 21, 3, 1, true, this.ByteBuffer);
         this._customerName = new BitMaskField("CustomerName", 22, 2, 40 * 8, true, this.ByteBuffer);
         this._pairStarcomAddress = new BitMaskField("PairStarcomAddress", 62, 2, 22, true, this.ByteBuffer);
         this._firmwareVersionMajor = new BitMaskField("FirmwareVersionMajor", 66, 0, 8, true, this.ByteBuffer);
         this._firmwareVersionMinor = new BitMaskField("FirmwareVersionMinor", 67, 0, 8, true, this.ByteBuffer);
         this._firmwareVersionBuild = new BitMaskField("FirmwareVersionBuild", 68, 0, 8, true, this.ByteBuffer);
      }

      #endregion PrivateMethods
   }
}
