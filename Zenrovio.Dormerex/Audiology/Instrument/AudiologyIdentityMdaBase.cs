/*
 * Builds version-specific identity data-area objects from a raw byte buffer or from XML, and
 * judges whether two instruments' identities are compatible. The static factories either read the
 * release and development version fields straight from the buffer or load the XML root element.
 * They then hand off to the ManufacturerDataAreaBase factories together with a base type name
 * built from this namespace. Once an instance exists, BindFields attaches both version fields to
 * its own buffer, and the version properties, the byte length and the version setters all go
 * through those bound fields.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Reflection;
using System.Xml;
using Zenrovio.Framework.IO;
using Zenrovio.Dormerex.Audiology.Definition;

namespace Zenrovio.Dormerex.Audiology.Instrument
{
    /// <summary>
    /// This class provides the ability to interact with the Audiology Identity Mda
    /// in an abstract fashion.
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = false)]
    public abstract class AudiologyIdentityMdaBase : ManufacturerDataAreaBase, IAudiologyIdentityMda
    {
        #region Private Fields
        /// <summary>
        /// Joined to this class's namespace by GetFullyQualifiedBaseTypeName to form the base type
        /// name passed to the ManufacturerDataAreaBase factories.
        /// </summary>
        private static readonly string _classBaseName = @"AudiologyIdentityMdaV";
        protected BitMaskField _releaseVersionField;
        protected BitMaskField _developmentVersionField;
        private BitMaskField _checksum;
        private AudiologyIdentityMdaAccessMode _audiologyIdentityMdaAccessMode = AudiologyIdentityMdaAccessMode.ReadWrite;

        #endregion // Private Fields


        #region Constructors

        protected AudiologyIdentityMdaBase() : base()
        {
        }

        #endregion // Constructors


        #region Static Methods

        /// <summary>
        /// Reads the version fields from byteBuffer before any instance exists, so it uses the
        /// static field builders rather than the instance overrides; both build the fields with
        /// identical arguments.
        /// </summary>
        public static IAudiologyIdentityMda CreateFromBuffer(IByteBuffer byteBuffer)
        {
            if (byteBuffer == null)
            {
                throw new ArgumentNullException(@"byteBuffer");
            }

            IAudiologyIdentityMda instance = null;
            BitMaskField developmentVersionField = GetDevelopmentVersionField(byteBuffer);
            BitMaskField releaseVersionField = GetReleaseVersionField(byteBuffer);

            // A zero in either version is rejected before the factory is called; for example,
            // release 3 with development 0 throws, and the message names both values.
            if(releaseVersionField.ValueAsUInt == 0 || developmentVersionField.ValueAsUInt == 0)
            {
                throw new NotImplementedException(string.Format(CultureInfo.CurrentCulture, "Release Version: {0} or Development Version: {1} is invalid. Please re-brand your Hearing Aid using a valid Release or Development Version.", releaseVersionField.ValueAsUInt, developmentVersionField.ValueAsUInt));
            }
            string fullyQualifiedBaseTypeName = GetFullyQualifiedBaseTypeName();
            // Only the release version is passed to the factory; the development version is read
            // here just for the zero check above.
            instance = (IAudiologyIdentityMda)ManufacturerDataAreaBase.CreateFromBuffer(Assembly.GetExecutingAssembly(), fullyQualifiedBaseTypeName, byteBuffer, releaseVersionField.ValueAsUInt);

            return instance;
        }


        public static IAudiologyIdentityMda CreateFromXml(XmlReader reader)
        {
            // The cast picks the two-argument overload and passes no buffer.
            return CreateFromXml(reader, (IByteBuffer)null);
        }

        public static IAudiologyIdentityMda CreateFromXml(XmlReader reader, IByteBuffer byteBuffer)
        {
            // The whole reader is loaded into a document, and only its root element is handed to
            // the factory.
            XmlDocument doc = new XmlDocument();
            doc.Load(reader);
            XmlElement mdaElement = doc.DocumentElement;
            string fullyQualifiedBaseTypeName = GetFullyQualifiedBaseTypeName();
            return (IAudiologyIdentityMda)ManufacturerDataAreaBase.CreateFromXml(Assembly.GetExecutingAssembly(), fullyQualifiedBaseTypeName, mdaElement, byteBuffer);
        }
        #endregion // Static Methods
        #region Public Methods

        public override void WriteXml(XmlWriter writer)
        {
        }

        #endregion Public Methods

        #region Public Properties
        public override uint DevelopmentVersion
        {
            get 
            {
                return _developmentVersionField.ValueAsUInt;
            }
        }

        public override uint MdaByteLength
        {
            get
            {                                
                // The byte length is not stored; it is looked up from the current development
                // version each time it is read.
                return (uint)GetMdaSizeInstance(_developmentVersionField.ValueAsUInt);
            }
        }

        public override uint ReleaseVersion
        {
            get 
            {
                return _releaseVersionField.ValueAsUInt;
            }
        }

        public AudiologyIdentityMdaAccessMode AccessMode
        {
            get 
            {
                return _audiologyIdentityMdaAccessMode ;
            }
            set 
            {
                _audiologyIdentityMdaAccessMode = value ;
                // OnChanged runs on every set, even when the same mode is assigned again.
                OnChanged();
            }
        }
        #endregion



        /// <summary>
        /// Returns true when either of two independent rule sets passes: the standard rules or the
        /// product upgrade rules. Several checks look only at this instance's values, or compare
        /// this package against the other's in one direction, so a.IsIdentityCompatible(b) can
        /// differ from b.IsIdentityCompatible(a).
        /// </summary>
        public bool IsIdentityCompatible(IAudiologyIdentityMda otherInstrumentMda)
        {
            bool result = false;
            IAudiologyIdentityMdaV1 a = (IAudiologyIdentityMdaV1)this;
            IAudiologyIdentityMdaV1 b = (IAudiologyIdentityMdaV1)otherInstrumentMda;

            if (a != null && b != null)
            {
                //IAIMDA standard compatibility rules
                if (a.ProductFamilyId == b.ProductFamilyId && a.StyleId == b.StyleId  &&  a.FitDepthId == b.FitDepthId && a.MatrixPeakOutput == b.MatrixPeakOutput && a.MatrixGain == b.MatrixGain)
                {
                    //Is Design Group Compatible?                    
                    if(a.DesignGroupId == b.DesignGroupId && a.CircuitFeaturePackageId == b.CircuitFeaturePackageId)
                    {                    
                        // Same design group and same circuit feature package is the plain standard
                        // match.
                        result = true;
                    }
                    //Is Design Group COMPATIBILITY SET COMPATIBLE?
                    else
                    {
                        // is circuit feature package compatible?                            
                        bool isCircuitFeaturePackageCompatible = ((a.CircuitFeaturePackageId == (uint)CircuitFeaturePackageID._DualPspDualMic  
                                                                || a.CircuitFeaturePackageId == (uint)CircuitFeaturePackageID._DualPspSingleMic) && 
                                                                (b.CircuitFeaturePackageId == (uint)CircuitFeaturePackageID._OpusDirectDualMic  
                                                                || b.CircuitFeaturePackageId == (uint)CircuitFeaturePackageID._OpusDirectSingleMic));

                        // Without an exact design group match, any one of three cases is enough.
                        // The first is when a's package is one of the two _DualPsp ids and b's is
                        // one of the two _OpusDirect ids, with a in either tested family group and
                        // a style whose shell code is _105. The second is when a is in either of
                        // the two product families named below and the package comparison passes.
                        // The third is when a is in either tested family group with style id 15.
                        ProductFamily pg = ((ProductFamily)a.ProductFamilyId);
                        bool isAxiomProductFamilyGroup = (pg.GetProductFamilyGroup() == ProductFamilyGroup.Iros3 ||
                                                         pg.GetProductFamilyGroup() == ProductFamilyGroup.Iros2);
                        bool is105 =(((Style)a.StyleId).StyleToShellCode() == ShellCode._105);
                        bool isMaracasOrCobra = (a.ProductFamilyId == (uint)ProductFamily.Maracas || a.ProductFamilyId == (uint)ProductFamily.Cobra);
                        bool isMaracasCobraCircuitPackageCompatible =CommonFunctions.ConvertandCompareCircuitFeaturePackages((ProductFamily)a.ProductFamilyId, (CircuitFeaturePackageID)b.CircuitFeaturePackageId, (CircuitFeaturePackageID)a.CircuitFeaturePackageId);
                        bool isAxiomStyle15 = isAxiomProductFamilyGroup && a.StyleId == 15;
                        //Check if both Iros and 105 and DeltaCircuit features
                        if( (isCircuitFeaturePackageCompatible & isAxiomProductFamilyGroup & is105) | (isMaracasOrCobra & isMaracasCobraCircuitPackageCompatible) | isAxiomStyle15)
                        {
                            result = true;
                        }
                    }
                }                
                // IAIMDA product upgrade rules
                // Check here for product upgrade rule
                if (CommonFunctions.CompareProductFamiliesForProductUpgrade( (ProductFamily) a.ProductFamilyId, (ProductFamily) b.ProductFamilyId) && a.StyleId == b.StyleId && a.FitDepthId == b.FitDepthId && a.MatrixPeakOutput == b.MatrixPeakOutput && a.MatrixGain == b.MatrixGain)
                {
                   // This check runs whatever the standard result was: a family pair accepted for
                   // product upgrade, with equal style, fit depth, matrix peak output and matrix
                   // gain, also counts as compatible even when the families differ.
                   result = true;
                }
            }
            return result;
        }

        /// <summary>
        /// Adjustments carry over between two instruments whose identities are compatible.
        /// </summary>
        public bool IsInstrumentAdjustmentCompatible(IAudiologyIdentityMda otherInstrumentMda)
        {
            return IsIdentityCompatible(otherInstrumentMda);
        }

        #region Protected Methods
        /// <summary>
        /// Instances get this field through the GetDevelopmentVersionFieldInstance override, which
        /// builds it identically; changing the arguments in only one place would make the factory's
        /// zero check and the instance disagree.
        /// </summary>
        protected static BitMaskField GetDevelopmentVersionField(IByteBuffer byteBuffer)
        {
            return new BitMaskField(@"DevelopmentVersion", 0, 6, 6, true, byteBuffer);        
        }

        protected static BitMaskField GetReleaseVersionField(IByteBuffer byteBuffer)
        {
            return new BitMaskField(@"ReleaseVersion", 0, 0, 6, true, byteBuffer);
        }

        protected static string GetFullyQualifiedBaseTypeName()
        {
            // For example, this yields
            // Zenrovio.Dormerex.Audiology.Instrument.AudiologyIdentityMdaV.
            return typeof(Zenrovio.Dormerex.Audiology.Instrument.AudiologyIdentityMdaBase).Namespace + "." + _classBaseName;
        }

        /// <summary>
        /// Both fields are rebound to the instance's own buffer; DevelopmentVersion,
        /// ReleaseVersion, MdaByteLength and the two version setters read these fields, so they
        /// depend on this having run first.
        /// </summary>
        protected override void BindFields(uint developmentVersion)
        {
            _developmentVersionField = GetDevelopmentVersionField(base.ByteBuffer);
            _releaseVersionField = GetReleaseVersionField(base.ByteBuffer);

        }

        protected override int Checksum
        {
            get 
            { 
                return (int)_checksum.ValueAsUInt;  
            }
        }

        protected override Zenrovio.Framework.IO.BitMaskField GetDevelopmentVersionFieldInstance(Zenrovio.Framework.IO.IByteBuffer byteBuffer)
        {
            return new BitMaskField(@"DevelopmentVersion", 0, 6, 6, true, byteBuffer);           
        }

        protected override Zenrovio.Framework.IO.BitMaskField GetReleaseVersionFieldInstance(Zenrovio.Framework.IO.IByteBuffer byteBuffer)
        {
            return new BitMaskField(@"ReleaseVersion", 0, 0, 6, true, byteBuffer);
        }

        protected override void LoadDefaultValues()
        {
            base.LoadDefaultValues();
        }

        protected override void ReadXml(XmlElement mdaElement)
        {
            base.ReadXml(mdaElement);
        }

        protected override void SetDevelopmentVersion(uint developmentVersion)
        {
            _developmentVersionField.ValueAsUInt = developmentVersion;
        }

        protected override void SetReleaseVersion(uint releaseVersion)
        {
            _releaseVersionField.ValueAsUInt = releaseVersion;
        }
        #endregion Protected Methods
    }
}
