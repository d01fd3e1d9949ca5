namespace Zenrovio.Dormerex.Audiology.Definition
{
    using System;
    using System.Globalization;

    /// <summary>
    /// Audiology Instrument Configuration
    /// </summary>
    public struct AudiologyInstrumentConfig
    {
        /// <summary>
        /// The default fit depth function
        /// </summary>
        public static Func<FitDepth> DefaultFitDepth = () => FitDepth.SecondBend;

        /// <summary>
        /// The backing for StyleID
        /// </summary>
        private int _styleID;

        /// <summary>
        /// The backing for FitDepthID
        /// </summary>
        private int _fitDepthID;

        /// <summary>
        /// RIC receiver type
        /// </summary>
        private RICReceiverTypeEnum _ricRcvrType;

        /// <summary>
        /// The instrument config list is the table in the database where each row is a unique combination of everything that defines a device.
        /// </summary>
        public int CircuitFeaturePackageID;

        /// <summary>
        /// The Design Group ID
        /// </summary>
        public int DesignGroupID;

        /// <summary>
        /// The matrix ID (output, gain & slope)
        /// </summary>
        public Matrix Matrix;

        /// <summary>
        /// The peak for the Matrix. Fill it from the technology and style.
        /// </summary>
        private uint matrixPeak;

        /// <summary>
        /// The gain for the Matrix. Fill it from the technology and style.
        /// </summary>
        private uint matrixGain;

        /// <summary>
        /// The slope for the matrix. Fill it from the technology and style
        /// </summary>
        private string matrixSlope;

        /// <summary>
        /// The product family
        /// </summary>
        public int ProductFamilyID;

        /// <summary>
        /// Needed to pull in the correct instrument config list
        /// </summary>
        public int ProductLineIncludeID;

        /// <summary>
        /// Initializes a new instance of the <see cref="AudiologyInstrumentConfig"/> struct.
        /// </summary>
        /// <param name="productFamilyId">The product family id.</param>
        /// <param name="styleId">The style id (Aka 'shell style').</param>
        /// <param name="matrix">The matrix.</param>
        /// <param name="designGroupId">The design group id.</param>
        /// <param name="circuitFeaturePackageId">The circuit feature package id.</param>
        /// <param name="fitDepthId">The fit depth id.</param>
        /// <param name="productLineId">The product line id.</param>
        /// <param name="ricType">The RIC receiver type.</param>
        public AudiologyInstrumentConfig(
            ProductFamily productFamilyId,
            Style styleId,
            Matrix matrix,
            uint designGroupId,
            uint circuitFeaturePackageId,
            FitDepth fitDepthId,
            uint productLineId,
            RICReceiverTypeEnum ricType = RICReceiverTypeEnum.Unknown)
        {
            // Only the caller's values are copied into a new Matrix, so later changes to the
            // caller's Matrix do not change this config. matrix must not be null.
            this.ProductFamilyID = (int)productFamilyId;
            // Written to the field rather than through StyleID, so an IIC style here does not
            // reset the fit depth to DefaultFitDepth.
            this._styleID = (int)styleId;

            this.matrixPeak = (uint)matrix.Output;
            this.matrixGain = (uint)matrix.Gain;
            this.matrixSlope = matrix.Slope;
            this.Matrix = new Matrix((int)this.matrixPeak, (int)this.matrixGain, this.matrixSlope);

            this.DesignGroupID = (int)designGroupId;
            this.CircuitFeaturePackageID = (int)circuitFeaturePackageId;
            // Stored directly, bypassing the FitDepthID setter check, so any fit depth is accepted
            // here whatever the style.
            this._fitDepthID = (int)fitDepthId;
            this.ProductLineIncludeID = (int)productLineId;
            this._ricRcvrType = ricType;
        }

        /// <summary>
        /// Gets or sets the style id (Also known as the 'shell style').
        /// </summary>
        /// <value>The style id.</value>
        public int StyleID
        {
            get
            {
                // Zero, as in a default struct or Empty, reads as BTE13. Equality goes through
                // this getter, so a stored 0 and a stored BTE13 compare equal.
                if (this._styleID == 0)
                {
                    return (int)Style.BTE13;
                }

                return this._styleID;
            }

            set
            {
                // The field must be set before FitDepthID is assigned below, because that setter
                // checks StyleID is IIC and would otherwise throw for any depth but Aperture.
                this._styleID = value;

                if (value == (int)Style.IIC)
                {
                    // Each switch to IIC replaces the fit depth with the current result of
                    // DefaultFitDepth, which is shared by all instances and may be reassigned.
                    // Switching away from IIC leaves the stored depth unchanged.
                    FitDepthID = (int)DefaultFitDepth();
                }
            }
        }

        /// <summary>
        /// Gets or sets the fit depth id (Ignored for any style, except for IIC devices, where it matters).
        /// </summary>
        /// <value>The fit depth id.</value>
        /// <exception cref="System.InvalidOperationException">Must set StyleID to Style.IIC prior to setting FitDepth to something other that FitDepth.Aperture</exception>
        public int FitDepthID
        {
            get
            {
                return this._fitDepthID;
            }

            set
            {
                // A non-IIC style accepts only Aperture. Set StyleID to IIC first, then the depth.
                if (StyleID != (int)Style.IIC && value != (int)FitDepth.Aperture)
                {
                    throw new InvalidOperationException(
                        "Must set StyleID to Style.IIC prior to setting FitDepth to something other that FitDepth.Aperture");
                }

                this._fitDepthID = value;
            }
        }

        /// <summary>
        /// Gets the product type inferred from the Shell Style/Code
        /// </summary>
        /// <value>The type of the product.</value>
        public ProductType ProductType
        {
            get
            {
                // Derived from Style on every read, so it follows StyleID, including the BTE13
                // fallback for 0.
                return this.Style.ConvertToProductType();
            }
        }

        /// <summary>
        /// Gets the style.
        /// </summary>
        /// <value>The style.</value>
        public Style Style
        {
            get
            {
                return (Style)this.StyleID;
            }
        }

        /// <summary>
        /// Gets the product's hearing aid shell size.
        /// </summary>
        /// <value>The product's hearing aid shell size.</value>
        public ShellCode ShellCode
        {
            get
            {
                return this.Style.StyleToShellCode();
            }
        }

        /// <summary>
        /// Gets the fit depth.
        /// </summary>
        /// <value>The fit depth.</value>
        public FitDepth FitDepth
        {
            get
            {
                return (FitDepth)this.FitDepthID;
            }
        }

        /// <summary>
        /// Gets the product family.
        /// </summary>
        /// <value>The product family.</value>
        public ProductFamily ProductFamily
        {
            get
            {
                return (ProductFamily)this.ProductFamilyID;
            }
        }

        /// <summary>
        /// Gets the product family group.
        /// </summary>
        /// <value>The product family group.</value>
        public ProductFamilyGroup ProductFamilyGroup
        {
            get
            {
                return this.ProductFamily.GetProductFamilyGroup();
            }
        }

        /// <summary>
        /// Gets or sets the RIC receiver type.
        /// </summary>
        /// <value>The RIC type.</value>
        public RICReceiverTypeEnum RICReceiverType
        {
            get
            {
                return this._ricRcvrType;
            }

            set
            {
                this._ricRcvrType = value;
            }
        }

        /// <summary>
        /// Gets the firmware.
        /// </summary>
        /// <value>The firmware.</value>
        public Firmware Firmware
        {
            get
            {
                return this.ProductFamily.ToFirmware();
            }
        }

        /// <summary>Operator Equals</summary>
        /// <param name="a">Audiology Config A</param>
        /// <param name="b">Audiology Config B</param>
        /// <returns>True if both configs are the same.</returns>
        public static bool operator ==(AudiologyInstrumentConfig a, AudiologyInstrumentConfig b)
        {
            // Matrix is compared by value through the Matrix operator, which treats two null
            // matrices as equal. FitDepthID is compared even for non-IIC styles.
            return a.ProductLineIncludeID == b.ProductLineIncludeID &&
                   a.ProductFamilyID == b.ProductFamilyID &&
                   a.StyleID == b.StyleID &&
                   a.FitDepthID == b.FitDepthID &&
                   a.DesignGroupID == b.DesignGroupID &&
                   a.CircuitFeaturePackageID == b.CircuitFeaturePackageID &&
                   a.Matrix == b.Matrix &&
                   a.RICReceiverType == b.RICReceiverType;
        }

        /// <summary>Operator Not Equals</summary>
        /// <param name="a">Audiology Config A</param>
        /// <param name="b">Audiology Config B</param>
        /// <returns>True if the configs are different.</returns>
        public static bool operator !=(AudiologyInstrumentConfig a, AudiologyInstrumentConfig b)
        {
            return !(a == b);
        }

        /// <summary>
        /// Returns a value indicating whether this instance is equal to a specified object.
        /// </summary>
        /// <param name="obj">An object to compare with this instance.</param>
        /// <returns>true if obj is an instance of AudiologyInstrumentConfig and equals the value of this instance; otherwise, false.</returns>
        public override bool Equals(object obj)
        {
            if (obj == null || obj.GetType() != this.GetType())
            {
                return false;
            }

            // The type check above makes this unboxing cast succeed. It compares a copy.
            return this == (AudiologyInstrumentConfig)obj;
        }

        /// <summary>
        /// Returns the hash code for this instance.
        /// </summary>
        /// <returns>A 32-bit signed integer that is the hash code for this instance.</returns>
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>Converts this instance to a string.</summary>
        /// <returns>this instance as a string.</returns>
        public override string ToString()
        {
            // Empty has a null Matrix, which string.Format writes as an empty string. The derived
            // values come from the BTE13 fallback style.
            return string.Format(
                CultureInfo.InvariantCulture,
                "CircuitFeaturePackageID={0},DesignGroupID={1},Matrix={2},ProductFamilyID={3},ProductFamily={4},ProductLineIncludeID={5},StyleID={6},Style={7},FitDepthID={8},ProductType={9},ShellCode={10},ProductFamilyGroup={11},Firmware={12},RICRcvrType={13}",
                this.CircuitFeaturePackageID,
                this.DesignGroupID,
                this.Matrix,
                this.ProductFamilyID,
                this.ProductFamily,
                this.ProductLineIncludeID,
                this.StyleID,
                this.Style,
                this.FitDepthID,
                this.ProductType,
                this.ShellCode.ToString(),
                this.ProductFamilyGroup,
                this.Firmware,
                RICReceiverType.ToString());
        }

        /// <summary>
        /// Empty AIC
        /// </summary>
        public static readonly AudiologyInstrumentConfig Empty = new AudiologyInstrumentConfig();
    }
}
