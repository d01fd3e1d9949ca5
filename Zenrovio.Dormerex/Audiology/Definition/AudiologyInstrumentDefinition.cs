namespace Zenrovio.Dormerex.Audiology.Definition
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Audiology Instrument Definition
    /// </summary>
    public class AudiologyInstrumentDefinition
    {
        /// <summary>
        /// Catalog to which this latest firmware config belongs
        /// </summary>
        private readonly Catalog _catalog;

        /// <summary>
        /// List of audiology features for the instrument definition
        /// </summary>
        private HashSet<AudiologyFeature> features;

        /// <summary>
        /// The handler for exceptional audiology feature cases
        /// </summary>
        private Func<AudiologyFeature, bool?> exceptionalCaseHandler = DefaultExceptionalCaseHandler;

        /// <summary>Initializes a new instance of the <see cref="AudiologyInstrumentDefinition"/> class.</summary>
        /// <param name="instrumentConfig">Audiology instrument config</param>
        /// <param name="firmwareConfig">Firmware config</param>
        /// <param name="circuitDefinition">Circuit definition</param>
        /// <param name="catalog">The catalog to use for this instrument definition.</param>
        public AudiologyInstrumentDefinition(AudiologyInstrumentConfig instrumentConfig, IFirmwareConfiguration firmwareConfig, CircuitDefinition circuitDefinition, Catalog catalog)
        {
            // The config is a struct, so a copy is kept. Later changes go through SetFitDepth or
            // SetAudiologyInstrumentConfig.
            this.AudiologyInstrumentConfig = instrumentConfig;
            this.FirmwareConfig = firmwareConfig;
            this.CircuitDefinition = circuitDefinition;
            this._catalog = catalog;
        }

        /// <summary>
        /// Gets the audiology instrument configuration.
        /// </summary>
        /// <value>The audiology instrument configuration.</value>
        public AudiologyInstrumentConfig AudiologyInstrumentConfig { get; private set; }

        /// <summary>
        /// Gets the catalog to use for creating this instrument definition.
        /// </summary>
        public Catalog Catalog
        {
            get { return this._catalog; }
        }

        /// <summary>
        /// Gets the firmware configuration.
        /// </summary>
        public IFirmwareConfiguration FirmwareConfig { get; protected set; }

        /// <summary>
        /// Gets the circuit definition.
        /// </summary>
        public CircuitDefinition CircuitDefinition { get; private set; }

        /// <summary>
        /// Gets the band count based on the product family and style.
        /// </summary>
        public virtual int BandCount
        {
            // Recomputed from the current config on every read, so it reflects later config
            // changes.
            get { return ProductFeatures.BandCountFor(this.AudiologyInstrumentConfig); }
        }

        /// <summary>
        /// Gets the channel count based on the product family and style.
        /// </summary>
        public virtual int ChannelCount
        {
            get { return ProductFeatures.ChannelCountFor(this.AudiologyInstrumentConfig); }
        }

        /// <summary>Default function called by ExceptionalAudiologyFeatureHook</summary>
        /// <param name="feature">
        /// The feature used for the hook argument
        /// </param>
        /// <returns>A nullable boolean result that answer to whether some feature is supported by some device</returns>
        private static bool? DefaultExceptionalCaseHandler(AudiologyFeature feature)
        {
            return null;
        }

        /// <summary>
        /// Gets the exceptional audiology feature hook.
        /// </summary>
        /// <value>The exceptional audiology feature hook.</value>
        public Func<AudiologyFeature, bool?> ExceptionalAudiologyFeatureHook
        {
            private get { return this.exceptionalCaseHandler; }
            set
            {
                // Delegates compare by target and method, so a fresh delegate for the static
                // default equals the stored one. Only the first assignment of a non-default
                // handler succeeds, and every later assignment throws.
                if (this.exceptionalCaseHandler != new Func<AudiologyFeature, bool?>(DefaultExceptionalCaseHandler))
                {
                    throw new InvalidOperationException(
                        "The ExceptionalAudiologyFeatureHook may not be reset once assigned.");
                }

                this.exceptionalCaseHandler = value;
            }
        }

        /// <summary>
        /// Determines if the AudiologyFeature is supported by all instrument definitions based on product features.
        /// </summary>
        /// <remarks>Exceptional cases can be handled by the class which build the instrument definition</remarks>
        /// <param name="feature">The AudiologyFeature enumeration feature desired. (Such as AudiologyFeature.Balanced)</param>
        /// <returns>True if feature supported</returns>
        public virtual bool SupportsAudiologyFeature(AudiologyFeature feature)
        {
            // Built on the first query and kept for the life of the object. A config set later
            // through SetFitDepth or SetAudiologyInstrumentConfig does not rebuild it.
            if (this.features == null)
            {
                this.features = new HashSet<AudiologyFeature>(ProductFeatures.ForDefinition(this));
            }

            // give client opportunity to override result by returning from the lambda
            bool? exceptionalResult = this.ExceptionalAudiologyFeatureHook(feature);
            // A true or false from the hook overrides the cached set, and null falls back to it.
            // The set is still built even when the hook answers.
            return exceptionalResult ?? this.features.Contains(feature);
        }

        /// <summary>
        /// Determines if the CircuitFeatures is supported by all instrument definitions based on product features
        /// </summary>
        /// <param name="feature">The CircuitFeatures enumeration feature desired. (Such as CircuitFeatures.MusicProgram)</param>
        /// <returns>True if feature supported</returns>
        public bool SupportsCircuitFeature(CircuitFeatures feature)
        {
            // Delegates to the CircuitDefinition given at construction, which must be non-null
            // here.
            return this.CircuitDefinition.SupportsCircuitFeature(feature);
        }

        /// <summary>
        /// Gets the calibrations supported per instrument definition product features
        /// </summary>
        public CalibrationType CalibrationsSupported
        {
            // Recomputed on every read, unlike the cached audiology feature set.
            get { return ProductFeatures.CalibrationsFor(this); }
        }

        /// <summary>Sets the fit depth.</summary>
        /// <param name="depth">The depth.</param>
        public void SetFitDepth(FitDepth depth)
        {
            // The property returns a copy of the struct, so the copy is changed and written back.
            // The setter throws InvalidOperationException for a non-IIC style unless depth is
            // Aperture, and the stored config then stays unchanged.
            var config = this.AudiologyInstrumentConfig;
            config.FitDepthID = (int)depth;
            this.AudiologyInstrumentConfig = config;
        }

        /// <summary>Sets the AIC</summary>
        /// <param name="config">Audiology instrument config</param>
        public void SetAudiologyInstrumentConfig(AudiologyInstrumentConfig config)
        {
            this.AudiologyInstrumentConfig = config;
        }
    }
}
