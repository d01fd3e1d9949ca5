/*
 * Maps a fixed-size identity record onto a byte buffer through one BitMaskField per value, and
 * converts it to and from XML. The constructor attaches a buffer, binds the fields over it,
 * switches to Initialize access mode and then loads defaults; that order matters because the
 * fields read the attached buffer and the gated setters reject writes outside that mode. Setters
 * for CircuitFeaturePackageId and SerialNumber write only while Initializing or in Initialize mode
 * and call ThrowAccessViolation otherwise. Two extension methods report whether a configuration
 * supports the V2 and V3 layouts, and both are switched off by one shared app setting.
 */
using System;
using System.Xml;
using Zenrovio.Framework.IO;
using Zenrovio.Dormerex.Audiology.Definition;

namespace Zenrovio.Dormerex.Audiology.Instrument
{
   /// <summary>
   /// Audiology Identity Mda V2
   /// </summary>
   [System.Reflection.ObfuscationAttribute(Exclude = true, ApplyToMembers = false)]
   public class AudiologyIdentityMdaV2 : AudiologyIdentityMdaV1, IAudiologyIdentityMdaV2
   {
      /// <summary>
      /// Written into the record as the release version by LoadDefaultValues.
      /// </summary>
      private const uint CURRENTRELEASEVERSION = 2;
      /// <summary>
      /// Passed to AttachToInternalBuffer and BindFields, and written as the development version by
      /// LoadDefaultValues; BindFields and GetMdaSize reject 0.
      /// </summary>
      private const uint CURRENTDEVELOPMENTVERSION = 1;

      #region Constructor(s)

      /// <summary>
      /// Creates an Audiology Identity Mda.
      /// </summary>
      public AudiologyIdentityMdaV2()
      {
      }

      /// <summary>
      /// Creates an Audiology Identity Mda.
      /// </summary>
      /// <param name="byteBuffer">The byte buffer to read from.</param>
      public AudiologyIdentityMdaV2( IByteBuffer byteBuffer )
      {
         // With no buffer supplied, an internal one is attached for the current development
         // version; otherwise the caller's buffer is used as given.
         if ( byteBuffer == null )
         {
            AttachToInternalBuffer( CURRENTDEVELOPMENTVERSION );
         }
         else
         {
            AttachToBuffer( byteBuffer );
         }
         // Must follow the attach step, because every field is constructed over ByteBuffer.
         BindFields( CURRENTDEVELOPMENTVERSION );

         // Set before LoadDefaultValues so the gated setters accept the default writes; the
         // instance is left in this mode afterwards.
         AccessMode = AudiologyIdentityMdaAccessMode.Initialize;
         LoadDefaultValues();
      }

      #endregion

      #region Instrument Extension Overrides

      /// <summary>
      /// Each value is looked up by its V2 definition name and parsed with XmlConvert, and the
      /// values are assigned through the gated setters. SerialNumberLength is never read here; the
      /// SerialNumber setter derives the length from the text's character count. OnChanged is
      /// raised once at the end, in addition to the call the SerialNumber setter makes.
      /// </summary>
      protected override void ReadXml( XmlElement mdaElement )
      {
         SetDevelopmentVersion( XmlConvert.ToUInt32( ManufacturerDataAreaBase.GetElementText( mdaElement, MdaDefinitionsAudiologyIdentityV2.DevelopmentVersion.Name ) ) );
         SetReleaseVersion( XmlConvert.ToUInt32( ManufacturerDataAreaBase.GetElementText( mdaElement, MdaDefinitionsAudiologyIdentityV2.ReleaseVersion.Name ) ) );
         ProductFamilyId = XmlConvert.ToInt32( ManufacturerDataAreaBase.GetElementText( mdaElement, MdaDefinitionsAudiologyIdentityV2.ProductFamilyId.Name ) );
         ProductLineId = XmlConvert.ToInt32( ManufacturerDataAreaBase.GetElementText( mdaElement, MdaDefinitionsAudiologyIdentityV2.ProductLineId.Name ) );
         MatrixPeakOutput = XmlConvert.ToInt32( ManufacturerDataAreaBase.GetElementText( mdaElement, MdaDefinitionsAudiologyIdentityV2.MatrixPeakOutput.Name ) );
         MatrixGain = XmlConvert.ToInt32( ManufacturerDataAreaBase.GetElementText( mdaElement, MdaDefinitionsAudiologyIdentityV2.MatrixGain.Name ) );
         DesignGroupId = XmlConvert.ToInt32( ManufacturerDataAreaBase.GetElementText( mdaElement, MdaDefinitionsAudiologyIdentityV2.DesignGroupId.Name ) );
         StyleId = XmlConvert.ToInt32( ManufacturerDataAreaBase.GetElementText( mdaElement, MdaDefinitionsAudiologyIdentityV2.StyleId.Name ) );
         CircuitFeaturePackageId = XmlConvert.ToInt32( ManufacturerDataAreaBase.GetElementText( mdaElement, MdaDefinitionsAudiologyIdentityV2.CircuitFeaturePackageId.Name ) );
         SerialNumber = ManufacturerDataAreaBase.GetElementText( mdaElement, MdaDefinitionsAudiologyIdentityV2.SerialNumber.Name );
         // The text is parsed as UTC, but WriteXml writes only the date, so any time of day is
         // lost in a round trip.
         BrandTime = XmlConvert.ToDateTime( ManufacturerDataAreaBase.GetElementText( mdaElement, MdaDefinitionsAudiologyIdentityV2.BrandTime.Name ), XmlDateTimeSerializationMode.Utc );
         AidState = (AidStateEnum)XmlConvert.ToInt32( ManufacturerDataAreaBase.GetElementText( mdaElement, MdaDefinitionsAudiologyIdentityV2.AidState.Name ) );
         FitDepthId = XmlConvert.ToInt32( ManufacturerDataAreaBase.GetElementText( mdaElement, MdaDefinitionsAudiologyIdentityV2.FitDepthId.Name ) );
         OnChanged();
      }

      /// <summary>
      /// Writes audiologyIdentityMda out to a XML file useing the writer
      /// </summary>
      /// <param name="writer">The writer to write to</param>
      public override void WriteXml( XmlWriter writer )
      {
         //if parameter not valid throw exeption
         if ( writer == null )
            throw new ArgumentException( "argument 'writer' cannot be null.", "writer" );

         // The null check sits outside this block, so that ArgumentException reaches the caller
         // unwrapped. Any failure inside, from the writer or a conversion, is rethrown as
         // MdaFormatException with the original as the inner exception.
         try
         {
            //write mda and version
            writer.WriteStartElement( "AudiologyIdentityMDA" );
            // The version elements come from the inherited WriteVersions and are placed directly
            // after the opening element.
            WriteVersions( writer );

            //write other data
            writer.WriteElementString( MdaDefinitionsAudiologyIdentityV2.ProductFamilyId.Name, XmlConvert.ToString( ProductFamilyId ) );
            writer.WriteElementString( MdaDefinitionsAudiologyIdentityV2.ProductLineId.Name, XmlConvert.ToString( ProductLineId ) );
            writer.WriteElementString( MdaDefinitionsAudiologyIdentityV2.MatrixPeakOutput.Name, XmlConvert.ToString( MatrixPeakOutput ) );
            writer.WriteElementString( MdaDefinitionsAudiologyIdentityV2.MatrixGain.Name, XmlConvert.ToString( MatrixGain ) );
            writer.WriteElementString( MdaDefinitionsAudiologyIdentityV2.DesignGroupId.Name, XmlConvert.ToString( DesignGroupId ) );
            writer.WriteElementString( MdaDefinitionsAudiologyIdentityV2.StyleId.Name, XmlConvert.ToString( StyleId ) );
            writer.WriteElementString( MdaDefinitionsAudiologyIdentityV2.CircuitFeaturePackageId.Name, XmlConvert.ToString( CircuitFeaturePackageId ) );
            // The raw stored length is written so that the zero-padded width of the serial number
            // is recorded next to its text.
            writer.WriteElementString( MdaDefinitionsAudiologyIdentityV2.SerialNumberLength.Name, XmlConvert.ToString( _serialNumberLength.ValueAsUInt ) );
            writer.WriteElementString( MdaDefinitionsAudiologyIdentityV2.SerialNumber.Name, SerialNumber );
            // Date-only format, matching the loss of time of day noted in ReadXml.
            writer.WriteElementString( MdaDefinitionsAudiologyIdentityV2.BrandTime.Name, XmlConvert.ToString( BrandTime, "yyyy-MM-dd" ) );
            writer.WriteElementString( MdaDefinitionsAudiologyIdentityV2.AidState.Name, XmlConvert.ToString( (int)AidState ) );
            writer.WriteElementString( MdaDefinitionsAudiologyIdentityV2.FitDepthId.Name, XmlConvert.ToString( FitDepthId ) );
            writer.WriteEndElement();
         }
         catch ( Exception ex )
         {
            throw new MdaFormatException( "Unable to write the Audiology Identity MDA to XML.", ex );
         }
      }

      #endregion

      #region Fields for Audiology Identity Mda

      /// <summary>
      /// Stored unsigned: the getter casts to int and the setter casts to uint, so -1 is passed on
      /// as 4294967295, and how much of it is kept depends on the field's bit width. Writes are
      /// allowed only while Initializing or in Initialize mode.
      /// </summary>
      public override int CircuitFeaturePackageId
      {
         get { return (int)_circuitFeaturePackageId.ValueAsUInt; }
         set
         {
            if ( Initializing || AccessMode == AudiologyIdentityMdaAccessMode.Initialize )
            {
               _circuitFeaturePackageId.ValueAsUInt = (uint)value;
            }
            else
            {
               ThrowAccessViolation();
            }
         }
      }

      /// <summary>
      /// Reading always throws, while assignments are accepted and silently discarded.
      /// </summary>
      public override string MatrixSlope
      {
         get { throw new MdaAccessViolationException( "MatrixSlope is no longer supported" ); }
         set { }
      }

      /// <summary>
      /// Builds a field for every value from the V2 definitions over the current ByteBuffer,
      /// replacing any earlier field objects. Only 0 is rejected, so every nonzero development
      /// version gets the same layout.
      /// </summary>
      protected override void BindFields( uint developmentVersion )
      {
         if ( developmentVersion == 0 )
         {
            throw new MdaHasInvalidDevelopmentVersionException( "AudiologyIdentityMda[AudiologyIdentityMdaV2] has invalid Development Version: 0" );
         }

         _releaseVersionField = new BitMaskField( MdaDefinitionsAudiologyIdentityV2.ReleaseVersion, ByteBuffer );
         _developmentVersionField = new BitMaskField( MdaDefinitionsAudiologyIdentityV2.DevelopmentVersion, ByteBuffer );
         _productFamilyId = new BitMaskField( MdaDefinitionsAudiologyIdentityV2.ProductFamilyId, ByteBuffer );
         _productLineId = new BitMaskField( MdaDefinitionsAudiologyIdentityV2.ProductLineId, ByteBuffer );
         _matrixPeakOutput = new BitMaskField( MdaDefinitionsAudiologyIdentityV2.MatrixPeakOutput, ByteBuffer );
         _matrixGain = new BitMaskField( MdaDefinitionsAudiologyIdentityV2.MatrixGain, ByteBuffer );
         _designGroupId = new BitMaskField( MdaDefinitionsAudiologyIdentityV2.DesignGroupId, ByteBuffer );
         _serialNumberLength = new BitMaskField( MdaDefinitionsAudiologyIdentityV2.SerialNumberLength, ByteBuffer );
         _serialNumber = new BitMaskField( MdaDefinitionsAudiologyIdentityV2.SerialNumber, ByteBuffer );
         _circuitFeaturePackageId = new BitMaskField( MdaDefinitionsAudiologyIdentityV2.CircuitFeaturePackageId, ByteBuffer );
         _styleId = new BitMaskField( MdaDefinitionsAudiologyIdentityV2.StyleId, ByteBuffer );
         _aidState = new BitMaskField( MdaDefinitionsAudiologyIdentityV2.AidState, ByteBuffer );
         _fitDepthId = new BitMaskField( MdaDefinitionsAudiologyIdentityV2.FitDepthId, ByteBuffer );
         _brandTime = new BitMaskField( MdaDefinitionsAudiologyIdentityV2.BrandTime, ByteBuffer );
      }

      #endregion

      /// <summary>
      /// Routes the instance lookup to the static V2 size below.
      /// </summary>
      protected override int GetMdaSizeInstance( uint developmentVersion )
      {
         return GetMdaSize( developmentVersion );
      }

      /// <summary>
      /// Hides the base static method. Every nonzero development version gives 30, and 0 throws.
      /// </summary>
      public static new int GetMdaSize( uint developmentVersion )
      {
         if ( developmentVersion == 0 )
         {
            throw new MdaHasInvalidDevelopmentVersionException( "AudiologyIdentityMda[AudiologyMdaV2] has invalid Development Version: 0" );
         }

         return 30;
      }

      /// <summary>
      /// Base defaults run first, then release 2 and development 1 are written, so these values win
      /// over anything the base wrote to the version fields.
      /// </summary>
      protected override void LoadDefaultValues()
      {
         base.LoadDefaultValues();
         SetReleaseVersion( CURRENTRELEASEVERSION );
         SetDevelopmentVersion( CURRENTDEVELOPMENTVERSION );
      }

      /// <summary>
      /// Builds the version field from the V2 definition over the buffer passed in, not over
      /// ByteBuffer.
      /// </summary>
      protected override BitMaskField GetDevelopmentVersionFieldInstance( IByteBuffer byteBuffer )
      {
         return new BitMaskField( MdaDefinitionsAudiologyIdentityV2.DevelopmentVersion, byteBuffer );
      }

      /// <summary>
      /// Same as the development version factory, but for the release version field.
      /// </summary>
      protected override BitMaskField GetReleaseVersionFieldInstance( IByteBuffer byteBuffer )
      {
         return new BitMaskField( MdaDefinitionsAudiologyIdentityV2.ReleaseVersion, byteBuffer );
      }

      /// <summary>
      /// Returns the SerialNunber as string, padded with leading zeros to its stored length.
      /// </summary>
      public override string SerialNumber
      {
         // Formats the stored number in invariant culture, left-pads it with '0' to the stored
         // length, then cuts it to that length. For example, 4521 with length 6 gives "004521",
         // 123456 with length 4 gives "1234", and length 0 gives "".
         get
         {
            char padChar = '0';
            ulong length = _serialNumberLength.ValueAsUInt64;
            return _serialNumber.ValueAsUInt64.ToString( System.Globalization.CultureInfo.InvariantCulture ).PadLeft( (int)length, padChar ).Substring( 0, (int)length );
         }
         set
         {
            if ( Initializing || AccessMode == AudiologyIdentityMdaAccessMode.Initialize )
            {
               // The length counts characters including leading zeros, so "007" is stored as 7
               // with length 3 and reads back as "007".
               ulong length = (ulong)value.Length;
               // More than 11 characters is rejected before any parse is attempted.
               if ( length > 11 )
               {
                  throw new ArgumentException( "serial number longer than " + 11.ToString( System.Globalization.CultureInfo.InvariantCulture ) + " digits" );
               }

               ulong mdaValue;

               // An empty string stores 0 with length 0, which reads back as "".
               if ( value == string.Empty )
               {
                  mdaValue = 0;
               }
               else
               {
                  // Parse failures are rethrown as ArgumentException named "serial number", with
                  // the original exception as the inner exception.
                  try
                  {
                     mdaValue = ulong.Parse( value, System.Globalization.CultureInfo.InvariantCulture );
                  }
                  catch ( FormatException exception )
                  {
                     throw new ArgumentException( "not numeric", "serial number", exception );
                  }
                  catch ( OverflowException exception )
                  {
                     throw new ArgumentException( "out of range", "serial number", exception );
                  }
                  catch ( ArgumentNullException exception )
                  {
                     throw new ArgumentException( "null value", "serial number", exception );
                  }
               }

               // The value and its length are written as a pair, so the getter's padding stays
               // consistent with what was set.
               _serialNumber.ValueAsUInt64 = mdaValue;
               _serialNumberLength.ValueAsUInt64 = length;
               OnChanged();
            }
            else
            {
               ThrowAccessViolation();
            }
         }
      }
   }

   /// <summary>
   /// Both checks return false whenever the "DisableMDAv16Support" setting reads true; otherwise
   /// the product family decides.
   /// </summary>
   public static class AudiologyInstrumentConfigExtensions
   {
      /// <summary>
      /// Mda version supported by Koala and up.
      /// </summary>
      /// <param name="config"></param>
      /// <returns></returns>
      public static bool SupportsAudiologyIdentityV2( this AudiologyInstrumentConfig config )
      {
         // Since we're starting to deploy code in a way that will make it difficult to go
         // back to pre-Koala firmware (aka FirmwareVersion2 based instruments) we've added
         // an app setting to turn off MDAv16 support as an precautionary backup plan.
         if ( SDKAppSettings.GetAppSettingBool( "DisableMDAv16Support" ) == true )
         {
            return false;
         }
         // Support depends only on the product family check.
         return config.ProductFamily.IsKoalaOrNewerProductFamily();
      }
      /// <summary>
      /// Mda version supported by Narwhals and up.
      /// </summary>
      /// <param name="config"></param>
      /// <returns></returns>
      public static bool SupportsAudiologyIdentityV3( this AudiologyInstrumentConfig config )
      {
         if ( SDKAppSettings.GetAppSettingBool( "DisableMDAv16Support" ) == true )
         {
            return false;
         }
         // Same gate as V2, but a different product family check decides.
         return config.ProductFamily.IsNarwhalOrNewerProductFamily();
      }
   }
}
