/*
 * Reads the 70-byte version-4 discovery record. It adds a two-byte matrix slope string, an FFU
 * status and a read-permission bit, and appends firmware revision, platform and fitting
 * compatibility bytes. Because the status takes byte 22, the customer name, pairing address and
 * firmware bytes each sit one byte later than in version 3. Values past the nominal size are
 * guarded by buffer-length checks and read as 0 on shorter buffers. MatrixSlope is the only
 * property here with a working setter.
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
   /// Wireless Discovery MDA - Version 4
   /// </summary>
   [Obfuscation(Exclude = true, ApplyToMembers = false)]
   public class WirelessDiscoveryMdaV4 : WirelessDiscoveryMdaV3
   {
      #region Fields

      private static readonly ILog m_log = BasicLogManager.GetLogger(typeof(WirelessDiscoveryMdaBase));

      private const uint _currentDevelopmentVersion = 4;

      /// <summary>Stored as "Bits 4,5 within byte 22."</summary>
      protected BitMaskField _ffuStatus;

      /// <summary>Stored as "Bits 4 within byte 21. Valid. True or False"</summary>
      protected BitMaskField _allowedToBeReadByAnyZenrovioInspire;

      /// <summary>Stored as "Byte 70. "</summary>
      protected BitMaskField _firmwareVersionRevision;

      /// <summary>Stored as "Byte 6-8. STR String, End With Null. Invalid Fill Zero"</summary>
      protected BitMaskField _matrixSlope;

      /// <summary>Stored as "Starts at bit 3 for 5 bit wide."</summary>
      protected BitMaskField _firmwareID;

      /// <summary>Stored as "Byte 73, FF"</summary>
      protected BitMaskField _fittingBreakingVersion;

      /// <summary>Stored as "Byte 74, FF"</summary>
      protected BitMaskField _fittingCompatibleVersion;

      /// <summary>
      /// Bound to byte 71; it is read only when the buffer reaches 75 bytes.
      /// </summary>
      protected BitMaskField _platformID;

      /// <summary>
      /// Low three bits of byte 72, which it shares with the 5-bit firmware id.
      /// </summary>
      protected BitMaskField _platformVersion;

      protected BitMaskField _firmwareDatabaseID;

      #endregion Fields

      #region Constructors

      /// <summary>Initializes a new instance of the <see cref="WirelessDiscoveryMdaV4"/> class.</summary>
      public WirelessDiscoveryMdaV4()
      {
      }

      /// <summary>
      /// Initializes a new instance of the <see cref="WirelessDiscoveryMdaV4"/> class using a byte buffer.
      /// <param name="byteBuffer">Buffer to initialize with. If null, a buffer of the correct size will be allocated.</param>
      /// </summary>
      public WirelessDiscoveryMdaV4(IByteBuffer byteBuffer)
      {
         // As in the base classes, fields are bound after the buffer is attached and before
         // defaults are loaded. The overridden BindFields runs the version-2 and version-3
         // bindings before this one.
         if (byteBuffer == null)
         {
            this.AttachToInternalBuffer(WirelessDiscoveryMdaV4._currentDevelopmentVersion);
         }
         else
         {
            this.AttachToBuffer(byteBuffer);
         }

         this.BindFields(WirelessDiscoveryMdaV4._currentDevelopmentVersion);
         this.LoadDefaultValues();
      }

      #endregion Constructors

      #region Properties

      /// <summary>Gets the size of the MDA in bytes.</summary>
      /// <value>The size of the MDA in bytes.</value>
      /// <exception cref="MdaHasInvalidDevelopmentVersionException">Version is not supported.</exception>
      public static int GetMdaSize(uint developmentVersion)
      {
         if (developmentVersion == WirelessDiscoveryMdaV4._currentDevelopmentVersion)
         {
            // 0x46 is 70 bytes, covering offsets 0 to 69 with the firmware build at 69. The
            // revision at 70 and the bytes up to 74 lie beyond this size, which is why their
            // getters test the buffer length.
            return 0x46;
         }

         string errorMsg =
             string.Format(CultureInfo.InvariantCulture,
                           "WirelessDiscoveryMda [WirelessDiscoveryMdaV4] has Invalid Development Version: {0}",
                           developmentVersion);

         m_log.Warn(errorMsg);
         throw new MdaHasInvalidDevelopmentVersionException(errorMsg);
      }

      #endregion Properties

      #region Implement Abstract MDA

      public override uint MdaByteLength
      {
         get { return (uint)WirelessDiscoveryMdaV4.GetMdaSize(WirelessDiscoveryMdaV4._currentDevelopmentVersion); }
      }

      #endregion Implement Abstract MDA

      #region Implement IWirelessDiscoveryMda

      public override int FirmwareVersionRevision
      {
         // The length must exceed 70, meaning at least 71 bytes, so that index 70 exists; a
         // 70-byte buffer returns 0.
         get
         {
            // This is part of WDMDA Version 4
            if (this.GetByteBuffer().Length > WirelessDiscoveryMdaV4.GetMdaSize(WirelessDiscoveryMdaV4._currentDevelopmentVersion))
            {
               return (int)this._firmwareVersionRevision.ValueAsUInt;
            }
            else
            {
               return 0;
            }
         }
         set
         {
            throw new NotImplementedException(string.Format(CultureInfo.CurrentCulture, "WirelessDiscoveryMdaV4.FirmwareVersionRevision (SET) is not implemented"));
         }
      }

      public override bool AllowedToBeReadByAnyZenrovioInspire
      {
         // Reads bit 4 of byte 21, next to ShowAutoPathUI at bit 3. It has no length guard because
         // byte 21 lies inside the 70-byte record.
         get { return this._allowedToBeReadByAnyZenrovioInspire.ValueAsBool; }
      }

      /// <summary>
      /// Gets a value indicating in FFU file writing in progress.
      /// FFU Status is 2 bits value.
      /// When status is 0, then return false
      /// When status is non zero, then return true
      /// </summary>
      public override bool FFUInProgress
      {
         get
         {
            if ((int)this._ffuStatus.ValueAsUInt > 0)
            {
               return true;
            }
            else
            {
               return false;
            }
         }

         set
         {
            throw new NotImplementedException(string.Format(CultureInfo.CurrentCulture, "WirelessDiscoveryMdaV4.FFUInProgress (SET) is not implemented"));
         }
      }

      public override string MatrixSlope
      {
         get
         {
            // A zero 16-bit value means no slope was written, so an empty string is returned
            // instead of two NUL characters. Otherwise the raw bytes are decoded as ASCII, where
            // bytes above 127 become '?'.
            if (this._matrixSlope.ValueAsUInt == 0)
            {
               return string.Empty;
            }

            return System.Text.Encoding.ASCII.GetString(this._matrixSlope.ValueAsByteArray);
         }

         set
         {
            // Null becomes an empty string because Encoding.GetBytes throws on null. The encoded
            // bytes go to the field as they are, with no padding or cutting to the two-byte width
            // done here.
            if (value == null)
            {
               value = string.Empty;
            }

            this._matrixSlope.ValueAsByteArray = Encoding.ASCII.GetBytes(value);
         }
      }

      public override int FirmwareID
      {
         get
         {
            // Bytes 71 to 74 need a buffer of at least 75 bytes (70 + 5), and shorter buffers
            // report 0. The same test guards the fitting version and platform getters below.
            if (this.GetByteBuffer().Length >= WirelessDiscoveryMdaV4.GetMdaSize(WirelessDiscoveryMdaV4._currentDevelopmentVersion) + 5)
            {
               return (int)this._firmwareID.ValueAsUInt;
            }
            else
            {
               return 0;
            }
         }
         set
         {
            throw new NotImplementedException(string.Format(CultureInfo.CurrentCulture, "WirelessDiscoveryMdaV4.FirmwareID (SET) is not implemented"));
         }
      }

      public override int FittingBreakingVersion
      {
         get
         {
            // Reads byte 73, with the same 75-byte requirement as FirmwareID.
            if (this.GetByteBuffer().Length >= WirelessDiscoveryMdaV4.GetMdaSize(WirelessDiscoveryMdaV4._currentDevelopmentVersion) + 5)
            {
               return (int)this._fittingBreakingVersion.ValueAsUInt;
            }
            else
            {
               return 0;
            }
         }
         set
         {
            throw new NotImplementedException(string.Format(CultureInfo.CurrentCulture, "WirelessDiscoveryMdaV4.FittingBreakingVersion (SET) is not implemented"));
         }
      }

      public override int FittingCompatibleVersion
      {
         get
         {
            // Reads byte 74, the last byte any field in this layout reads.
            if (this.GetByteBuffer().Length >= WirelessDiscoveryMdaV4.GetMdaSize(WirelessDiscoveryMdaV4._currentDevelopmentVersion) + 5)
            {
               return (int)this._fittingCompatibleVersion.ValueAsUInt;
            }
            else
            {
               return 0;
            }
         }
         set
         {
            throw new NotImplementedException(string.Format(CultureInfo.CurrentCulture, "WirelessDiscoveryMdaV4.FittingCompatibleVersion (SET) is not implemented"));
         }
      }

      public override int PlatformID
      {
         get
         {
            if (this.GetByteBuffer().Length >= WirelessDiscoveryMdaV4.GetMdaSize(WirelessDiscoveryMdaV4._currentDevelopmentVersion) + 5)
            {
               return (int)this._platformID.ValueAsUInt;
            }
            else
            {
               return 0;
            }
         }
         set
         {
            throw new NotImplementedException(string.Format(CultureInfo.CurrentCulture, "WirelessDiscoveryMdaV4.PlatformID (SET) is not implemented"));
         }
      }

      public override int PlatformVersion
      {
         get
         {
            // Byte 72 is shared: this getter reads its 3-bit part, and FirmwareID reads the 5 bits
            // starting at bit 3.
            if (this.GetByteBuffer().Length >= WirelessDiscoveryMdaV4.GetMdaSize(WirelessDiscoveryMdaV4._currentDevelopmentVersion) + 5)
            {
               return (int)this._platformVersion.ValueAsUInt;
            }
            else
            {
               return 0;
            }
         }
         set
         {
            throw new NotImplementedException(string.Format(CultureInfo.CurrentCulture, "WirelessDiscoveryMdaV4.PlatformVersion (SET) is not implemented"));
         }
      }

      #endregion Implement IWirelessDiscoveryMda

      #region PrivateMethods

      protected override void BindFields(uint developmentVersion)
      {
         // Runs the version-2 and version-3 bindings first, then rebinds every field, so these
         // offsets are the ones used. Reading the arguments as byte, starting bit and width, the
         // slope's 16 bits start at byte 6 bit 4 and end in byte 8 before DesignGroupID's bit 6.
         // FFU status takes bits 4 and 5 of byte 22, which moves CustomerName to 23,
         // PairStarcomAddress to 63, and firmware major through build to 67 to 69.
         base.BindFields(developmentVersion);
         this._version = new BitMaskField("Version", 0, 0, 8, true, this.ByteBuffer);
         this._productFamilyId = new BitMaskField("ProductFamilyID", 1, 4, 10, true, this.ByteBuffer);
         this._productLineId = new BitMaskField("ProductLine", 2, 6, 15, true, this.ByteBuffer);
         this._matrixPeakOutput = new BitMaskField("PeakOutput", 4, 5, 8, true, this.ByteBuffer);
         this._matrixGain = new BitMaskField("MatrixGain", 5, 5, 7, true, this.ByteBuffer);
         this._matrixSlope = new BitMaskField("Slope", 6, 4, 2 * 8, true, this.ByteBuffer);
         this._designGroupId = new BitMaskField("DesignGroupID", 8, 6, 13, true, this.ByteBuffer);
         this._styleId = new BitMaskField("Style", 10, 3, 6, true, this.ByteBuffer);
         this._circuitFeaturePackageId = new BitMaskField("CFP", 11, 1, 8, true, this.ByteBuffer);
         this._serialNumberLength = new BitMaskField("SerialNumberLength", 12, 1, 4, true, this.ByteBuffer);
         this._serialNumber = new BitMaskField("SerialNumber", 12, 5, 40, true, this.ByteBuffer);
         this._circuitFeaturePackageId_MSBits = new BitMaskField("CircuitFeaturePackageId_MSBits", 18, 1, 2, true, this.ByteBuffer);
         this._fittingFormulaID = new BitMaskField("FittingFormulaID", 19, 4, 6, true, this.ByteBuffer);
         this._side = new BitMaskField("Side", 20, 6, 1, true, this.ByteBuffer);
         this._showAutoPathUI = new BitMaskField("ShowAutoPathUI", 21, 3, 1, true, this.ByteBuffer);
         this._allowedToBeReadByAnyZenrovioInspire = new BitMaskField("AllowedToBeReadByAnyZenrovioInspire", 21, 4, 1, true, this.ByteBuffer);
         this._ffuStatus = new BitMaskField("FFUStatus", 22, 4, 2, true, this.ByteBuffer);
         this._customerName = new BitMaskField("CustomerName", 23, 2, 40 * 8, true, this.ByteBuffer);
         this._pairStarcomAddress = new BitMaskField("PairStarcomAddress", 63, 2, 22, true, this.ByteBuffer);
         this._firmwareVersionMajor = new BitMaskField("FirmwareVersionMajor", 67, 0, 8, true, this.ByteBuffer);
         this._firmwareVersionMinor = new BitMaskField("FirmwareVersionMinor", 68, 0, 8, true, this.ByteBuffer);
         // The inherited FirmwareVersionBuild getter checks the buffer only against 24 bytes, so
         // it reads this byte 69 whenever the buffer exceeds 24 bytes.
         this._firmwareVersionBuild = new BitMaskField("FirmwareVersionBuild", 69, 0, 8, true, this.ByteBuffer);
         this._firmwareVersionRevision = new BitMaskField("FirmwareVersionRevision", 70, 0, 8, true, this.ByteBuffer);
         this._platformID = new BitMaskField("PlatformID", 71, 0, 8, true, this.ByteBuffer);
         this._platformVersion = new BitMaskField("PlatformVersion", 72, 0, 3, true, this.ByteBuffer);
         this._firmwareID = new BitMaskField("FirmwareID", 72, 3, 5, true, this.ByteBuffer);
         this._fittingBreakingVersion = new BitMaskField("FittingBreakingVersion", 73, 0, 8, true, this.ByteBuffer);
         this._fittingCompatibleVersion = new BitMaskField("FittingCompatibleVersion", 74, 0, 8, true, this.ByteBuffer);
      }

      #endregion PrivateMethods
   }
}
