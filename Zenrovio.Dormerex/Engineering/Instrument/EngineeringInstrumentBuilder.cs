using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using Zenrovio.Dormerex.Engineering.Data;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Data;
using Zenrovio.Dormerex.Engineering.Firmware.Interfaces;
using Zenrovio.Framework;

namespace Zenrovio.Dormerex.Engineering.Instrument
{
    /// <summary>
    /// Builds engineering instruments from the engineering product catalog: the firmware data of
    /// the instrument's firmware configuration, its identity, its parts (by part type) and its
    /// model data, with as many memories as the firmware has.
    /// </summary>
    public static class EngineeringInstrumentBuilder
    {
        /// <summary>
        /// Builds the engineering instrument of a manufacturable acoustic model on the firmware
        /// its catalog entry names as current for production.
        /// </summary>
        public static EngineeringInstrument Construct(ConsumerApplicationType applicationType, EngineeringInstrumentConfigManufacturableAcousticModel config, FirmwareDefinitionType firmwareDefinitionType)
        {
            return Construct(applicationType, config, firmwareDefinitionType, -1);
        }

        /// <summary>
        /// As Construct(applicationType, config, firmwareDefinitionType), with the fitting
        /// breaking version of the firmware configuration given; -1 takes the catalog's.
        /// </summary>
        public static EngineeringInstrument Construct(ConsumerApplicationType applicationType, EngineeringInstrumentConfigManufacturableAcousticModel config, FirmwareDefinitionType firmwareDefinitionType, int fittingBreakingVersion)
        {
            if (config == null)
            {
                throw new ArgumentNullException("config");
            }
            return Construct(applicationType, config, GetFirmwareConfig(config.EngineeringInstrumentId, fittingBreakingVersion), firmwareDefinitionType);
        }

        /// <summary>
        /// Builds the engineering instrument of a manufacturable acoustic model on the given
        /// firmware configuration. The kinds that ask for firmware data (FirmwareData, Extended,
        /// BTEOrDTE_FirmwareData) get the extended FirmwareData; the others the standard
        /// FirmwareDefinition. The instrument's identity names its engineering instrument id.
        /// </summary>
        public static EngineeringInstrument Construct(ConsumerApplicationType applicationType, EngineeringInstrumentConfigManufacturableAcousticModel config, FirmwareConfig firmwareConfig, FirmwareDefinitionType firmwareDefinitionType)
        {
            if (config == null)
            {
                throw new ArgumentNullException("config");
            }

            IFirmwareData firmwareData = FirmwareDataBuilder.CreateFirmwareData(applicationType, firmwareConfig, KindOfFirmwareData(firmwareDefinitionType));

            var identity = (ManufacturableEngineeringIdentityMdaV1)EngineeringIdentityMdaBase.Create(typeof(ManufacturableEngineeringIdentityMdaV1));
            identity.AccessMode = EngineeringIdentityMdaAccessMode.Write;
            identity.EngineeringInstrumentID = config.EngineeringInstrumentId;
            identity.AccessMode = EngineeringIdentityMdaAccessMode.Read;

            return Build(firmwareData, identity, config);
        }

        /// <summary>
        /// Builds an engineering instrument on firmware data that exists already (read from an
        /// instrument, or kept from another engineering instrument) with the given identity. An
        /// identity that names its engineering instrument brings the catalog's parts and model
        /// data; another gets neither.
        /// </summary>
        /// <param name="enablePrivateParameters">True to give write access to the firmware's
        /// private parameters as well.</param>
        public static EngineeringInstrument Construct(IFirmwareData firmwareData, IEngineeringIdentityMda identity, bool enablePrivateParameters)
        {
            if (firmwareData == null)
            {
                throw new ArgumentNullException("firmwareData");
            }

            EngineeringInstrumentConfigManufacturableAcousticModel config = null;
            var manufacturable = identity as IManufacturableEngineeringIdentityMdaV1;
            if (manufacturable != null)
            {
                config = new EngineeringInstrumentConfigManufacturableAcousticModel
                {
                    EngineeringInstrumentId = manufacturable.EngineeringInstrumentID,
                    ShellCode = BuilderData.LocateShellCode(manufacturable.EngineeringInstrumentID)
                };
            }

            EngineeringInstrument instrument = Build(firmwareData, identity, config);
            if (enablePrivateParameters)
            {
                EnablePrivateParameters(instrument);
            }
            return instrument;
        }

        /// <summary>
        /// Appends the firmware's private parameter definitions, which gives write access to the
        /// private parameters.
        /// </summary>
        public static void EnablePrivateParameters(EngineeringInstrument instrument)
        {
            if (instrument == null)
            {
                throw new ArgumentNullException("instrument");
            }
            FirmwareDataBuilder.EnablePrivateParameters(instrument.FirmwareData);
        }

        /// <summary>
        /// The firmware configuration of an engineering instrument: the platform, platform
        /// revision and firmware of the build current for production (or else the highest build
        /// the catalog offers), with that build's fitting breaking and compatible versions.
        /// </summary>
        /// <param name="fittingBreakingVersion">The breaking version to use; -1 takes the build's.</param>
        /// <exception cref="EngineeringException">The catalog offers no firmware for the instrument.</exception>
        public static FirmwareConfig GetFirmwareConfig(int engineeringInstrumentId, int fittingBreakingVersion)
        {
            var firmwareCatalog = (IEngineeringFirmwareData)new EngineeringDataFactory().Create(typeof(IEngineeringFirmwareData).Name);
            List<FirmwareVersionInfo> versions = firmwareCatalog.GetFirmwareVersions(engineeringInstrumentId).ToList();
            FirmwareVersionInfo version = versions.FirstOrDefault(v => v.CurrentForProduction)
                ?? versions.OrderByDescending(v => (Version)v).FirstOrDefault();
            if (version == null)
            {
                throw new EngineeringException(string.Format(CultureInfo.InvariantCulture,
                    "EngineeringInstrumentBuilder: the catalog offers no firmware for engineering instrument {0}.", engineeringInstrumentId));
            }

            FirmwareDefinitionVersionDTO definition = firmwareCatalog.GetFirmwareDefinitionVersion(version);
            PlatformVersionDTO platform = firmwareCatalog.GetPlatformForFirmware(version);
            return new FirmwareConfig
            {
                PlatformID = platform.PlatformID,
                PlatformVersion = platform.PlatformRevisionID,
                FirmwareID = platform.FirmwareVersionID,
                FittingBreakingVersion = fittingBreakingVersion >= 0 ? fittingBreakingVersion : definition.BreakingVersion,
                FittingCompatibleVersion = definition.CompatibleVersion
            };
        }

        private static EngineeringInstrument Build(IFirmwareData firmwareData, IEngineeringIdentityMda identity, EngineeringInstrumentConfigManufacturableAcousticModel config)
        {
            var parts = new Dictionary<string, string>();
            ModelData modelData;
            int memoryCount = 0;
            if (config != null)
            {
                IEngineeringBuilderData builderData = BuilderData;
                using (IDataReader reader = builderData.GetPartsByInstrumentID(config.EngineeringInstrumentId))
                {
                    while (reader != null && reader.Read())
                    {
                        parts[Convert.ToString(reader["PARTTYPENAME"], CultureInfo.InvariantCulture).Trim()] =
                            Convert.ToString(reader["NAME"], CultureInfo.InvariantCulture).Trim();
                    }
                }

                int firmwareId = 0, firmwareRevision = 0, platformId = 0, modelRevision = 0, hardwareConfiguration = 0;
                if (builderData.EngineeringIDToIdentityFields(config.EngineeringInstrumentId, ref firmwareId, ref firmwareRevision, ref platformId, ref modelRevision, ref hardwareConfiguration))
                {
                    memoryCount = builderData.GetFirmwareMemoryCount(firmwareId, firmwareRevision, platformId,
                        firmwareData.FirmwareConfig != null ? firmwareData.FirmwareConfig.PlatformVersion : 0);
                }

                var modelFactory = (IModelFactoryData)new EngineeringDataFactory().Create(typeof(IModelFactoryData).Name);
                modelData = new ModelData(modelFactory, config.EngineeringInstrumentId, FWConfigString(firmwareData.FirmwareConfig));
            }
            else
            {
                modelData = new ModelData();
            }

            return new EngineeringInstrument(firmwareData, new EngineeringModel(modelData, memoryCount), identity, config, parts);
        }

        private static string FWConfigString(FirmwareConfig config)
        {
            return config == null ? string.Empty : string.Format(CultureInfo.InvariantCulture, "{0}.{1:00}.{2:00}.{3:00}.{4:00}",
                config.PlatformID, config.PlatformVersion, config.FirmwareID, config.FittingBreakingVersion, config.FittingCompatibleVersion);
        }

        private static FirmwareDefinitionType KindOfFirmwareData(FirmwareDefinitionType firmwareDefinitionType)
        {
            switch (firmwareDefinitionType)
            {
                case FirmwareDefinitionType.FirmwareData:
                case FirmwareDefinitionType.Extended:
                case FirmwareDefinitionType.BTEOrDTE_FirmwareData:
                case FirmwareDefinitionType.FirmwareDataOnly:
                    return FirmwareDefinitionType.FirmwareData;
                default:
                    return FirmwareDefinitionType.FirmwareDefinition;
            }
        }

        private static IEngineeringBuilderData BuilderData
        {
            get { return (IEngineeringBuilderData)new EngineeringDataFactory().Create(typeof(IEngineeringBuilderData).Name); }
        }
    }
}
