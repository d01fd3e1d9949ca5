/*
 * Reads a 24-byte discovery record for development version 2 from a byte buffer, exposing each
 * value through a BitMaskField bound to a fixed position. The buffer constructor attaches either
 * the given buffer or an internal one, then BindFields lays this version's layout over it, then
 * LoadDefaultValues stamps the version numbers, so the fields exist before any getter runs.
 * Getters read and convert the shared buffer on every call. Every setter here throws
 * NotImplementedException. The customer name and pairing address are fixed literals because this
 * layout has no bytes for them.
 */
namespace Zenrovio.Dormerex.Audiology.Instrument
{
   using System;
   using System.Globalization;
   using System.Reflection;
   using Framework.IO;
   using Framework.Logging;

   #region Using Directives

   #endregion

   /// <summary>
   /// Wireless Discovery MDA - Version 2
   /// </summary>
   [Obfuscation(Exclude = true, ApplyToMembers = false)]
   public class WirelessDiscoveryMdaV2 : WirelessDiscoveryMdaV1, IWirelessDiscoveryMda
   {
      #region Fields

      /// <summary>
      /// Used only by the static size check; it is obtained with the base record type rather than
      /// this class.
      /// </summary>
      private static readonly ILog m_log = BasicLogManager.GetLogger(typeof(WirelessDiscoveryMdaBase));

      /// <summary>
      /// The only development version this class accepts. GetMdaSize, the constructor and
      /// LoadDefaultValues all name it through this class, so a subclass's own constant never
      /// changes what code in this class uses.
      /// </summary>
      private const uint _currentDevelopmentVersion = 2;

      /// <summary>Stored as "Bits 7,8 within byte 18."</summary>
      protected BitMaskField _circuitFeaturePackageId_MSBits;

      #endregion Fields

      #region Constructors

      /// <summary>Initializes a new instance of the <see cref="WirelessDiscoveryMdaV2"/> class.</summary>
      public WirelessDiscoveryMdaV2()
      {
      }

      /// <summary>
      /// Initializes a new instance of the <see cref="WirelessDiscoveryMdaV2"/> class using a byte buffer.
      /// <param name="byteBuffer">Buffer to initialize with. If null, a buffer of the correct size will be allocated.</param>
      /// </summary>
      public WirelessDiscoveryMdaV2(IByteBuffer byteBuffer)
      {
         // A null buffer means an internal buffer is set up for version 2; otherwise the caller's
         // buffer is attached.
         if (byteBuffer == null)
         {
            this.AttachToInternalBuffer(WirelessDiscoveryMdaV2._currentDevelopmentVersion);
         }
         else
         {
            this.AttachToBuffer(byteBuffer);
         }

         // Binding must follow attaching because each BitMaskField is built on ByteBuffer.
         // Defaults load only after the fields exist. BindFields is virtual, so a subclass
         // override runs here.
         this.BindFields(WirelessDiscoveryMdaV2._currentDevelopmentVersion);
         this.LoadDefaultValues();
      }

      #endregion Constructors

      #region Properties

      /// <summary>Gets the size of the MDA in bytes.</summary>
      /// <value>The size of the MDA in bytes.</value>
      /// <exception cref="MdaHasInvalidDevelopmentVersionException">Version is not supported.</exception>
      public static int GetMdaSize(uint developmentVersion)
      {
         // Only version 2 has a known size: 0x18, which is 24 bytes. Any other number is logged as
         // a warning and raises MdaHasInvalidDevelopmentVersionException; for example,
         // GetMdaSize(3) throws here.
         if (developmentVersion == WirelessDiscoveryMdaV2._currentDevelopmentVersion)
         {
            return 0x18;
         }

         string errorMsg =
             string.Format(CultureInfo.InvariantCulture,
                           "WirelessDiscoveryMda [WirelessDiscoveryMdaV2] has Invalid Development Version: {0}",
                           developmentVersion);

         m_log.Warn(errorMsg);
         throw new MdaHasInvalidDevelopmentVersionException(errorMsg);
      }

      #endregion Properties

      #region Implement Abstract MDA

      /// <summary>
      /// Always 24, because the static check is called with this class's own version, so this
      /// getter cannot throw.
      /// </summary>
      public override uint MdaByteLength
      {
         get { return (uint)WirelessDiscoveryMdaV2.GetMdaSize(WirelessDiscoveryMdaV2._currentDevelopmentVersion); }
      }

      #endregion Implement Abstract MDA

      #region Implement IWirelessDiscoveryMda

      #region MDA values in 'Wireless Discovery Test Data - MDA'

      public override int Version
      {
         // Reads eight bits from byte 0 and casts them to int; like the other simple getters, it
         // reads the buffer on each call.
         get { return (int)this._version.ValueAsUInt; }
         set { throw new NotImplementedException(string.Format(CultureInfo.CurrentCulture, "WirelessDiscoveryMdaV2.Version (SET) is not implemented")); }
      }

      public override int ProductLineId
      {
         get { return (int)this._productLineId.ValueAsUInt; }
         set { throw new NotImplementedException(string.Format(CultureInfo.CurrentCulture, "WirelessDiscoveryMdaV2.ProductLineId (SET) is not implemented")); }
      }

      public override int MatrixPeakOutput
      {
         get { return (int)this._matrixPeakOutput.ValueAsUInt; }
         set { throw new NotImplementedException(string.Format(CultureInfo.CurrentCulture, "WirelessDiscoveryMdaV2.MatrixPeakOutput (SET) is not implemented")); }
      }

      public override int MatrixGain
      {
         get { return (int)this._matrixGain.ValueAsUInt; }
         set { throw new NotImplementedException(string.Format(CultureInfo.CurrentCulture, "WirelessDiscoveryMdaV2.MatrixGain (SET) is not implemented")); }
      }

      public override int StyleId
      {
         get { return (int)this._styleId.ValueAsUInt; }
         set { throw new NotImplementedException(string.Format(CultureInfo.CurrentCulture, "WirelessDiscoveryMdaV2.StyleId (SET) is not implemented")); }
      }

      public override int SerialNumberLength
      {
         get { return (int)this._serialNumberLength.ValueAsUInt; }
         set { throw new NotImplementedException(string.Format(CultureInfo.CurrentCulture, "WirelessDiscoveryMdaV2.SerialNumberLength (SET) is not implemented")); }
      }

      /// <summary>Gets the circuit feature package id.</summary>
      /// <value>The circuit feature package id.</value>
      /// <remarks>
      /// Internally, these values are stored differently than the others.
      /// The most significant bits are kept in a separate field.
      /// </remarks>
      public override int CircuitFeaturePackageId
      {
         // Joins two separated parts into one number of up to 10 bits: the 2-bit high field at
         // byte 18 is shifted left 8 and ORed with the 8-bit low field at byte 11. For high bits 2
         // and low byte 0x1F, the result is 0x200 | 0x1F = 0x21F (543); the largest value is 0x3FF
         // (1023).
         get
         {
            // "CircuitFeaturePackageId_MSBits" supposed to be shifted left--
            // Because they're the "Most Significant Bits" of number.
            int result = (int)this._circuitFeaturePackageId_MSBits.ValueAsUInt << 8;

            result |= (int)this._circuitFeaturePackageId.ValueAsUInt;

            return result;
         }
         set { throw new NotImplementedException(string.Format(CultureInfo.CurrentCulture, "WirelessDiscoveryMdaV2.CircuitFeaturePackageId (SET) is not implemented")); }
      }

      public override string SerialNumber
      {
         get
         {
            char paddingChar = '0';
            var sn = this._serialNumber.ValueAsUInt64;
            var len = this._serialNumberLength.ValueAsUInt64;
            // The number is printed in invariant decimal, left-padded with '0' to the stored
            // length, then cut to that length. Value 12345 with length 7 gives "0012345". With
            // 123456789 and length 4, padding does nothing and Substring keeps the leading "1234".
            // A length of 0 yields an empty string, and the 4-bit length caps the text at 15
            // characters.
            string result = this._serialNumber.ValueAsUInt64.ToString(CultureInfo.InvariantCulture).PadLeft((int)len, paddingChar).Substring(0, (int)len);
            return result;
         }
         set { throw new NotImplementedException(string.Format(CultureInfo.CurrentCulture, "WirelessDiscoveryMdaV2.SerialNumber (SET) is not implemented")); }
      }

      public override int ProductFamilyId
      {
         get { return (int)this._productFamilyId.ValueAsUInt; }
         set { throw new NotImplementedException(string.Format(CultureInfo.CurrentCulture, "WirelessDiscoveryMdaV2.ProductFamilyId (SET) is not implemented")); }
      }

      public override int DesignGroupId
      {
         get { return (int)this._designGroupId.ValueAsUInt; }
         set { throw new NotImplementedException(string.Format(CultureInfo.CurrentCulture, "WirelessDiscoveryMdaV2.DesignGroupId (SET) is not implemented")); }
      }

      public override Side Side
      {
         get
         {
            // The side field is one bit wide, so only 0 (EitherSide) and 1 (Right) can be read;
            // any other value would raise ArgumentException.
            switch (this._side.ValueAsUInt)
            {
               case 0:
                  return Side.EitherSide;
               case 1:
                  return Side.Right;

               default:
                  throw new ArgumentException("Specified value for side was invalid.");
            }
         }
         set { throw new NotImplementedException(string.Format(CultureInfo.CurrentCulture, "WirelessDiscoveryMdaV2.Side (SET) is not implemented")); }
      }

      public override int FirmwareVersionMajor
      {
         get { return (int)this._firmwareVersionMajor.ValueAsUInt; }
         set { throw new NotImplementedException(string.Format(CultureInfo.CurrentCulture, "WirelessDiscoveryMdaV2.FirmwareVersionMajor (SET) is not implemented")); }
      }

      public override int FirmwareVersionMinor
      {
         get { return (int)this._firmwareVersionMinor.ValueAsUInt; }
         set { throw new NotImplementedException(string.Format(CultureInfo.CurrentCulture, "WirelessDiscoveryMdaV2.FirmwareVersionMinor (SET) is not implemented")); }
      }

      public override int FirmwareVersionBuild
      {
         // The build byte sits at index 24, so it is read only when the buffer holds at least 25
         // bytes; a buffer of exactly 24 bytes reports 0. The comparison always uses this class's
         // size of 24, even when a subclass with a longer layout inherits this getter.
         get { return this.GetByteBuffer().Length > WirelessDiscoveryMdaV2.GetMdaSize(WirelessDiscoveryMdaV2._currentDevelopmentVersion) ? (int)this._firmwareVersionBuild.ValueAsUInt : 0; }
         set { throw new NotImplementedException(string.Format(CultureInfo.CurrentCulture, "WirelessDiscoveryMdaV2.FirmwareVersionBuild (SET) is not implemented")); }
      }

      public override int ShowAutoPathUI
      {
         get { return (int)this._showAutoPathUI.ValueAsUInt; }
         set { throw new NotImplementedException(string.Format(CultureInfo.CurrentCulture, "WirelessDiscoveryMdaV2.ShowAutoPathUI (SET) is not implemented")); }
      }

      public override int FittingFormulaID
      {
         get { return (int)this._fittingFormulaID.ValueAsUInt; }
         set { throw new NotImplementedException(string.Format(CultureInfo.CurrentCulture, "WirelessDiscoveryMdaV2.FittingFormulaID (SET) is not implemented")); }
      }

      public override string CustomerName
      {
         // This layout stores no customer name, so a fixed literal is returned and the buffer is
         // not read.
         get { return "Jordan Sample"; }
         set { throw new NotImplementedException(string.Format(CultureInfo.CurrentCulture, "WirelessDiscoveryMdaV2.CustomerName (SET) is not implemented")); }
      }

      public override string PairStarcomAddress
      {
         // No pairing address exists in this layout; "0" is returned whatever the buffer holds.
         get { return "0"; }
         set { throw new NotImplementedException(string.Format(CultureInfo.CurrentCulture, "WirelessDiscoveryMdaV2.PairStarcomAddress (SET) is not implemented")); }
      }

      #endregion MDA values in 'Wireless Discovery Test Data - MDA'

      #endregion Implement IWirelessDiscoveryMda

      #region PrivateMethods

      /// <summary>
      /// Instance route to the static GetMdaSize, so a virtual size query on this object follows
      /// version-2 rules and throws for any other version.
      /// </summary>
      protected override int GetMdaSizeInstance(uint developmentVersion)
      {
         return GetMdaSize(developmentVersion);
      }

      protected override void BindFields(uint developmentVersion)
      {
         // The base binding runs first; every field is then rebuilt for the version-2 layout,
         // replacing what the base bound. Reading the arguments after the name as byte, starting
         // bit and width, the serial number takes 35 bits from byte 12 bit 5, which is bytes 12 to
         // 16. That places it right after the 4-bit length in the same byte, and its largest
         // value, 34,359,738,367, has 11 digits.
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
         this._serialNumber = new BitMaskField("SerialNumber", 12, 5, 35, true, this.ByteBuffer);
         this._circuitFeaturePackageId_MSBits = new BitMaskField("CircuitFeaturePackageId_MSBits", 18, 1, 2, true, this.ByteBuffer);
         this._fittingFormulaID = new BitMaskField("FittingFormulaID", 19, 2, 6, true, this.ByteBuffer);
         this._side = new BitMaskField("Side", 20, 4, 1, true, this.ByteBuffer);
         this._showAutoPathUI = new BitMaskField("ShowAutoPathUI", 21, 6, 1, true, this.ByteBuffer);
         this._firmwareVersionMajor = new BitMaskField("FirmwareVersionMajor", 22, 0, 8, true, this.ByteBuffer);
         this._firmwareVersionMinor = new BitMaskField("FirmwareVersionMinor", 23, 0, 8, true, this.ByteBuffer);
         // The build field sits at byte 24, which is one past the 24 bytes reported by GetMdaSize
         // for this version; its getter checks the real buffer length first.
         this._firmwareVersionBuild = new BitMaskField("FirmwareVersionBuild", 24, 0, 8, true, this.ByteBuffer);

         // Remove names since the fields are gone
         this._customerName = null;
         // Both fields are left null, so a subclass that needs them must rebuild them after
         // calling this method.
         this._pairStarcomAddress = null;
      }

      protected override void LoadDefaultValues()
      {
         base.LoadDefaultValues();
         // Release and development version are both set to this class's constant. This runs after
         // the base defaults, so these writes win over anything the base set for them.
         this.SetReleaseVersion(WirelessDiscoveryMdaV2._currentDevelopmentVersion);
         this.SetDevelopmentVersion(WirelessDiscoveryMdaV2._currentDevelopmentVersion);
      }

      #endregion PrivateMethods
   }
}
