/*
 * Validates an audiology configuration, maps it to an engineering instrument ID and a shell code,
 * and builds an EngineeringInstrument from the result through
 * EngineeringInstrumentBuilder.Construct. Every builder method starts with
 * ConvertAudiologyInstrumentConfigToEngineeringInstrumentConfig, so a bad or unmatched
 * configuration throws before anything is built or attached. The consumer application type comes
 * from the "ConsumerAppType" setting, and the firmware definition type and optional FirmwareConfig
 * depend on which method is called. The CreateAndSet methods then pass the new instrument to
 * SetEngineeringInstrument. That method attaches it to the HIAInstrument first and wires the model
 * adapter second.
 */
using Zenrovio.Framework;
using Zenrovio.Dormerex.Audiology;
using Zenrovio.Dormerex.Engineering.Instrument;
using Zenrovio.Dormerex.Engineering;
using Zenrovio.Dormerex.Engineering.Firmware;
using System;
using Zenrovio.Dormerex.Audiology.InstrumentBase;
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.Data;
using Zenrovio.Dormerex.Audiology.Instrument;
using System.Globalization;
using ShellCode = Zenrovio.Dormerex.Engineering.ShellCode;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia
{
    /// <summary>
    /// Turns an audiology configuration into an engineering instrument and attaches it to an HIA
    /// instrument.
    /// </summary>
    public class HIABuilderAdapter
    {
        /// <summary>
        /// Builds the engineering instrument without firmware data and returns it without attaching
        /// it to any HIA instrument.
        /// </summary>
        internal EngineeringInstrument CreateEngineeringInstrument(AudiologyInstrumentConfig audiologyInstrumentConfig)
        {
            // Validation and ID lookup run before the setting is read, so an invalid configuration
            // throws an AudiologyException or a not-supported exception here, never from the
            // builder.
            EngineeringInstrumentConfigManufacturableAcousticModel engineeringInstrumentConfig = ConvertAudiologyInstrumentConfigToEngineeringInstrumentConfig(audiologyInstrumentConfig);
            // An empty or missing ConsumerAppType setting falls back to NONE. Otherwise the
            // setting must name an enum member, or Enum.Parse throws.
            if (string.IsNullOrEmpty(ConfigurationManagerProxy.GetConfigurationValue("ConsumerAppType")))
            {
                return EngineeringInstrumentBuilder.Construct
                (
                    ConsumerApplicationType.NONE,
                    engineeringInstrumentConfig,
                    FirmwareDefinitionType.BTEOrDTE_NoFirmwareData
                );
            }
            else
            {
                // Enum.Parse in this form is case-sensitive and must match a member name exactly.
                // It also accepts a numeric string, even one that matches no defined member.
                return EngineeringInstrumentBuilder.Construct
                (
                    (ConsumerApplicationType)Enum.Parse(typeof(ConsumerApplicationType), ConfigurationManagerProxy.GetConfigurationValue("ConsumerAppType")),
                    engineeringInstrumentConfig,
                    FirmwareDefinitionType.BTEOrDTE_NoFirmwareData
                );
            }
        }

        /// <summary>
        /// Same flow as CreateEngineeringInstrument, but the instrument is built with
        /// BTEOrDTE_FirmwareData instead of BTEOrDTE_NoFirmwareData.
        /// </summary>
        internal EngineeringInstrument CreateEngineeringInstrumentWithFirmwareData(AudiologyInstrumentConfig audiologyInstrumentConfig)
        {
            EngineeringInstrumentConfigManufacturableAcousticModel engineeringInstrumentConfig = ConvertAudiologyInstrumentConfigToEngineeringInstrumentConfig(audiologyInstrumentConfig);
            // This value is computed but not passed to the builder in this overload.
            int fittingBreakingVersionToUseForLoadingFirmwareConfig = audiologyInstrumentConfig.FittingBreakingVersionToUseForLoadingFirmwareConfig();
            // The empty-or-null test matches CreateEngineeringInstrument, so an empty setting also
            // gives NONE here.
            if (string.IsNullOrEmpty(ConfigurationManagerProxy.GetConfigurationValue("ConsumerAppType")))
            {
                return EngineeringInstrumentBuilder.Construct
                (
                    ConsumerApplicationType.NONE,
                    engineeringInstrumentConfig,
                    FirmwareDefinitionType.BTEOrDTE_FirmwareData
                );
            }
            else
            {
                return EngineeringInstrumentBuilder.Construct
                (
                    (ConsumerApplicationType)Enum.Parse(typeof(ConsumerApplicationType), ConfigurationManagerProxy.GetConfigurationValue("ConsumerAppType")),
                    engineeringInstrumentConfig,
                    FirmwareDefinitionType.BTEOrDTE_FirmwareData
                );
            }
        }

        /// <summary>
        /// Builds without firmware data and attaches the result to the HIA instrument. It is the
        /// only builder here that passes the fitting breaking version to Construct.
        /// </summary>
        public void CreateAndSetEngineeringInstrument(HIAInstrument hiaInstrument, AudiologyInstrumentConfig audiologyInstrumentConfig, HIAModelAdapter hiaModelAdaptor)
        {
            EngineeringInstrumentConfigManufacturableAcousticModel engineeringInstrumentConfig = ConvertAudiologyInstrumentConfigToEngineeringInstrumentConfig(audiologyInstrumentConfig);
            // The version is derived from the audiology configuration and goes to Construct as the
            // fourth argument in both branches below.
            int fittingBreakingVersionToUseForLoadingFirmwareConfig = audiologyInstrumentConfig.FittingBreakingVersionToUseForLoadingFirmwareConfig();
            EngineeringInstrument engineeringInstrument;
            // These overloads test only for null, so an empty setting goes to Enum.Parse and
            // throws, unlike the IsNullOrEmpty checks above.
            if (ConfigurationManagerProxy.GetConfigurationValue("ConsumerAppType") != null)
            {
                // The setting is read twice, once for the null test and once for parsing, so both
                // reads must return the same value for the branch to match what is parsed.
                engineeringInstrument = EngineeringInstrumentBuilder.Construct
                    (
                      (ConsumerApplicationType)Enum.Parse(typeof(ConsumerApplicationType), ConfigurationManagerProxy.GetConfigurationValue("ConsumerAppType")),
                      engineeringInstrumentConfig,
                      FirmwareDefinitionType.BTEOrDTE_NoFirmwareData,
                      fittingBreakingVersionToUseForLoadingFirmwareConfig
                    );
            }
            else
            {
                engineeringInstrument = EngineeringInstrumentBuilder.Construct
                    (
                    ConsumerApplicationType.NONE,
                    engineeringInstrumentConfig,
                    FirmwareDefinitionType.BTEOrDTE_NoFirmwareData,
                    fittingBreakingVersionToUseForLoadingFirmwareConfig
                    );
            }

            // Attaching is the last step, so a throw from conversion, parsing or construction
            // leaves the HIA instrument unchanged.
            SetEngineeringInstrument(hiaInstrument, engineeringInstrument, hiaModelAdaptor);
        }

        /// <summary>
        /// Firmware-data counterpart of the method above. Construct receives only the consumer
        /// type, the configuration and BTEOrDTE_FirmwareData.
        /// </summary>
        public void CreateAndSetEngineeringInstrumentWithFirmwareData(HIAInstrument hiaInstrument, AudiologyInstrumentConfig audiologyInstrumentConfig, HIAModelAdapter hiaModelAdaptor)
        {
            EngineeringInstrumentConfigManufacturableAcousticModel engineeringInstrumentConfig = ConvertAudiologyInstrumentConfigToEngineeringInstrumentConfig(audiologyInstrumentConfig);
            int fittingBreakingVersionToUseForLoadingFirmwareConfig = audiologyInstrumentConfig.FittingBreakingVersionToUseForLoadingFirmwareConfig();
            EngineeringInstrument engineeringInstrument;
            if (ConfigurationManagerProxy.GetConfigurationValue("ConsumerAppType") != null)
            {
                engineeringInstrument = EngineeringInstrumentBuilder.Construct
                (
                  (ConsumerApplicationType)Enum.Parse(typeof(ConsumerApplicationType), ConfigurationManagerProxy.GetConfigurationValue("ConsumerAppType")),
                  engineeringInstrumentConfig,
                  FirmwareDefinitionType.BTEOrDTE_FirmwareData
                );
            }
            else
            {
                engineeringInstrument = EngineeringInstrumentBuilder.Construct
                (
                    ConsumerApplicationType.NONE,
                    engineeringInstrumentConfig,
                    FirmwareDefinitionType.BTEOrDTE_FirmwareData
                );
            }

            SetEngineeringInstrument(hiaInstrument, engineeringInstrument, hiaModelAdaptor);
        }

        /// <summary>
        /// Takes a firmware configuration supplied by the caller and passes its FirmwareConfig to
        /// Construct. The firmware definition type is BTEOrDTE_FirmwareData even though the method
        /// name does not say so.
        /// </summary>
        public void CreateAndSetEngineeringInstrument(HIAInstrument hiaInstrument, AudiologyInstrumentConfig audiologyInstrumentConfig, HIAModelAdapter hiaModelAdaptor, IFirmwareConfiguration firmwareConfiguration)
        {
            EngineeringInstrumentConfigManufacturableAcousticModel engineeringInstrumentConfig = ConvertAudiologyInstrumentConfigToEngineeringInstrumentConfig(audiologyInstrumentConfig);
            // If the configuration is not a HiaFirmwareConfiguration, the cast gives null and
            // reading FirmwareConfig throws.
            FirmwareConfig firmwareConfig = (firmwareConfiguration as HiaFirmwareConfiguration).FirmwareConfig;
            EngineeringInstrument engineeringInstrument;
            if (ConfigurationManagerProxy.GetConfigurationValue("ConsumerAppType") != null)
            {
                // The FirmwareConfig goes in as the third argument, between the engineering
                // configuration and the firmware definition type.
                engineeringInstrument = EngineeringInstrumentBuilder.Construct
                    (
                      (ConsumerApplicationType)Enum.Parse(typeof(ConsumerApplicationType), ConfigurationManagerProxy.GetConfigurationValue("ConsumerAppType")),
                      engineeringInstrumentConfig,
                      firmwareConfig,
                      FirmwareDefinitionType.BTEOrDTE_FirmwareData
                    );
            }
            else
            {
                engineeringInstrument = EngineeringInstrumentBuilder.Construct
                    (
                    ConsumerApplicationType.NONE,
                    engineeringInstrumentConfig,
                    firmwareConfig,
                    FirmwareDefinitionType.BTEOrDTE_FirmwareData
                    );
            }

            SetEngineeringInstrument(hiaInstrument, engineeringInstrument, hiaModelAdaptor);
        }

        /// <summary>
        /// Builds exactly as the overload above it does, with the same four Construct arguments in
        /// each branch, and then attaches the result.
        /// </summary>
        public void CreateAndSetEngineeringInstrumentWithFirmwareData(HIAInstrument hiaInstrument, AudiologyInstrumentConfig audiologyInstrumentConfig, HIAModelAdapter hiaModelAdaptor, IFirmwareConfiguration firmwareConfiguration)
        {
            EngineeringInstrumentConfigManufacturableAcousticModel engineeringInstrumentConfig = ConvertAudiologyInstrumentConfigToEngineeringInstrumentConfig(audiologyInstrumentConfig);
            FirmwareConfig firmwareConfig = (firmwareConfiguration as HiaFirmwareConfiguration).FirmwareConfig;
            EngineeringInstrument engineeringInstrument;
            if (ConfigurationManagerProxy.GetConfigurationValue("ConsumerAppType") != null)
            {
                engineeringInstrument = EngineeringInstrumentBuilder.Construct
                (
                  (ConsumerApplicationType)Enum.Parse(typeof(ConsumerApplicationType), ConfigurationManagerProxy.GetConfigurationValue("ConsumerAppType")),
                   engineeringInstrumentConfig,
                   firmwareConfig,
                   FirmwareDefinitionType.BTEOrDTE_FirmwareData
                );
            }
            else
            {
                engineeringInstrument = EngineeringInstrumentBuilder.Construct
                (
                    ConsumerApplicationType.NONE,
                    engineeringInstrumentConfig,
                    firmwareConfig,
                    FirmwareDefinitionType.BTEOrDTE_FirmwareData
                );
            }

            SetEngineeringInstrument(hiaInstrument, engineeringInstrument, hiaModelAdaptor);
        }

        /// <summary>
        /// Checks these rules: ProductFamilyID, DesignGroupID and CircuitFeaturePackageID above
        /// zero; StyleID, Matrix.Output and Matrix.Gain zero or more; Matrix present; Output at
        /// least Gain. Because the || chain short-circuits, the Matrix null test runs before any
        /// Output or Gain read.
        /// </summary>
        public EngineeringInstrumentConfigManufacturableAcousticModel ConvertAudiologyInstrumentConfigToEngineeringInstrumentConfig(AudiologyInstrumentConfig audiologyInstrumentConfig)
        {
            // This is the first opportunity in the flow that we have the audiology config to check the matrixOutput and matrixGain to ensure it is valid.
            // So do the check while we are here
            if (audiologyInstrumentConfig.ProductFamilyID <= 0 || audiologyInstrumentConfig.StyleID < 0 || audiologyInstrumentConfig.Matrix == null || audiologyInstrumentConfig.Matrix.Output < 0 || audiologyInstrumentConfig.Matrix.Gain < 0 || audiologyInstrumentConfig.DesignGroupID <= 0 || audiologyInstrumentConfig.CircuitFeaturePackageID <= 0 || audiologyInstrumentConfig.Matrix.Output < audiologyInstrumentConfig.Matrix.Gain)
            {
                // Example: Output 40 with Gain 45 fails the last test and throws, while Output 45
                // with Gain 45 passes. Matrix.Slope is not checked here.
                throw new AudiologyException("AudiologyInstrumentConfig is missing or has invalid data");
            }

            // The factory resolves the adapter data by string name. If Create returns something
            // that is not IAudiologyAdapterData, the as-cast gives null and the lookup call throws
            // a NullReferenceException.
            AudiologyDataFactory audiologyDataFactory = new AudiologyDataFactory();

            // The lookup key is seven values: family, style, the three matrix values including
            // Slope, design group and circuit feature package. ProductLineIncludeID is not part of
            // the key, though it appears in the error message.
            int engineeringInstrumentID = (audiologyDataFactory.Create("IAudiologyAdapterData") as IAudiologyAdapterData).AudiologyConfigToEngineeringInstrumentID
                (
                audiologyInstrumentConfig.ProductFamilyID,
                audiologyInstrumentConfig.StyleID,
                audiologyInstrumentConfig.Matrix.Output,
                audiologyInstrumentConfig.Matrix.Gain,
                audiologyInstrumentConfig.Matrix.Slope,
                audiologyInstrumentConfig.DesignGroupID,
                audiologyInstrumentConfig.CircuitFeaturePackageID
                );

            // A negative ID means the lookup found no match. The message lists every key field,
            // with readable names where they exist, to help find the missing combination.
            if (engineeringInstrumentID < 0)
            {
                // ProductLineIncludeID is formatted with the invariant culture and the rest of the
                // string with the current culture. Casting CircuitFeaturePackageID to its enum
                // prints the member name when one is defined and the bare number otherwise.
                throw new AudiologyInstrumentConfigurationNotSupportedException(string.Format(CultureInfo.CurrentCulture,
                    "The AudiologyInstrumentConfig provided is either not valid, or a matching EngineeringInstrumentID was not found.\r\n" +
                    "Family={0}, Product Line ={1}, Style={2}, PeakOutput={3}, Gain={4}, Slope={5}, DesignGroup={6}, CircuitFeaturePackage={7}",
                                                                                     audiologyInstrumentConfig.ProductFamilyID,
                                                                                     audiologyInstrumentConfig.ProductLineIncludeID.ToString(CultureInfo.InvariantCulture)
                                                                                     + "[" + Naming.GetMasterProductLineName_FromProductLineIncludeID(audiologyInstrumentConfig.ProductLineIncludeID, audiologyInstrumentConfig.Style) + "]",
                                                                                     audiologyInstrumentConfig.StyleID
                                                                                     + "[" + Naming.GetStyleNameForProductLineAndCircuitFeaturePackage(audiologyInstrumentConfig.StyleID, audiologyInstrumentConfig.ProductLineIncludeID, audiologyInstrumentConfig.CircuitFeaturePackageID) + "]",
                                                                                     audiologyInstrumentConfig.Matrix.Output,
                                                                                     audiologyInstrumentConfig.Matrix.Gain,
                                                                                     audiologyInstrumentConfig.Matrix.Slope,
                                                                                     audiologyInstrumentConfig.DesignGroupID,
                                                                                     audiologyInstrumentConfig.CircuitFeaturePackageID + "["
                                                                                     + (CircuitFeaturePackageID)audiologyInstrumentConfig.CircuitFeaturePackageID + "]"));
            }

            // The result holds only the engineering ID and the shell code. StyleToShellCode runs
            // after the lookup succeeds, so a style that has an engineering ID can still throw
            // here if the switch does not list it.
            var modelConfig = new EngineeringInstrumentConfigManufacturableAcousticModel()
            {
                EngineeringInstrumentId = engineeringInstrumentID,
                ShellCode = StyleToShellCode(audiologyInstrumentConfig.StyleID)
            };
            return modelConfig;
        }

        /// <summary>
        /// Final step shared by all four CreateAndSet methods. It can also be called directly with
        /// an engineering instrument built elsewhere.
        /// </summary>
        public void SetEngineeringInstrument(HIAInstrument hiaInstrument, EngineeringInstrument engineeringInstrument, HIAModelAdapter hiaModelAdaptor)
        {
            // The null check comes before any change to the HIA instrument, so a null argument
            // throws without leaving the instrument half set up.
            if (engineeringInstrument == null)
            {
                throw new AudiologyException("Engineering Instument can NOT be null when hooking up the model");
            }

            // The engineering instrument is attached before the adapter is wired, so the adapter
            // always receives the one now held by the instrument.
            hiaInstrument.SetEngineeringInstrument(engineeringInstrument);

            // Add Model Adaptor..
            // In the case of deserializing an instrument that has already defined
            // the model adaptor, we do not want to accidentally loose that adaptor
            if (hiaInstrument.Model.ModelAdapter == null)
            {
                // No model adaptor exists, this is a new instrument
                hiaInstrument.SetModelAdaptor(hiaModelAdaptor);
                // A new instrument takes the adapter that was passed in. An instrument that
                // already has an adapter keeps its own, and the argument is ignored.
                hiaModelAdaptor.UseNewEngineeringInstrument(engineeringInstrument);
            }
            else
            {
                // A model adaptor exists, this instrument is likely coming in through a deserialize and therefore already has a model adapter associated with it.
                // In this case we still need to call the Model Adapter's UseNewEngineeringInstrument, however cast the variable as the ModelAdapter
                // rather than use that hiaModelAdaptor we have locally.
                (hiaInstrument.Model.ModelAdapter as HIAModelAdapter).UseNewEngineeringInstrument(engineeringInstrument);
            }
        }

        private static ShellCode StyleToShellCode(int styleID)
        {
            // Each new StyleID must be added here, or building the configuration throws for that
            // style.
            switch (styleID)
            {
                // Several StyleIDs share one ShellCode. For example, BTE, MiniBTE and ITC all give
                // Vertical, while ITE and CIC give Vertical_OpenFit.
                case (int)StyleID.BTE:
                case (int)StyleID.MiniBTE:
                case (int)StyleID.ITC:
                    return ShellCode.Vertical;

                case (int)StyleID.ITE:
                case (int)StyleID.CIC:
                    return ShellCode.Vertical_OpenFit;

                // Canal, IIC and MiniCanal share Minicanal, while CustomIIC is mapped separately
                // in the next group.
                case (int)StyleID.Canal:
                case (int)StyleID.IIC:
                case (int)StyleID.MiniCanal:
                    return ShellCode.Minicanal;

                case (int)StyleID.MicroCanal:
                case (int)StyleID.SlimFit2:
                case (int)StyleID.MicroRIC:                    
                case (int)StyleID.CustomIIC:
                    return ShellCode.Microcanal_MicroRIC_CustomIIC;

                // Example: StyleID.RIC312 falls through to the same return as RIC and gives
                // ShellCode.RIC, which is separate from the RITE group below.
                case (int)StyleID.RIC:
                case (int)StyleID.RIC312:
                    return ShellCode.RIC;

                case (int)StyleID.MicroRITE:
                case (int)StyleID.MiniRITE:
                case (int)StyleID.RITE:
                    return ShellCode.RITE;
                // Any styleID that no case lists, including negative values that passed validation
                // as below zero is rejected only for StyleID under zero, ends here.
                default:
                    // The message puts in the raw numeric ID rather than a name, since an unlisted
                    // value may have no StyleID member.
                    throw new AudiologyException("Can't convert the Style to Engineering ShellCode because the StyleID of " + styleID + " is unknown.");
            }
        }
    }
}
