using System.Linq;
using Zenrovio.Framework;
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Engineering.Instrument;

namespace Zenrovio.Dormerex.Audiology.Instrument
{
    /// <summary>
    /// Builder interface for audiology instruments
    /// </summary>
    public interface IInstrumentBuilder
    {
        /// <summary>
        /// Create an instrument
        /// </summary>
        IAudiologyInstrument CreateInstrument(AudiologyInstrumentConfig audiologyInstrumentConfig);

        /// <summary>
        /// Create instrument and also load config firmware  for new instance
        /// extra processing needed for Dash and Chestnut series for factory mode
        /// </summary>
        IAudiologyInstrument CreateInstrumentWithFirmwareData(AudiologyInstrumentConfig audiologyInstrumentConfig);

        /// <summary>
        /// Create an instrument with Engineering additition to optimize for min config reads
        /// </summary>
        IAudiologyInstrument CreateInstrument(AudiologyInstrumentConfig audiologyInstrumentConfig, IFirmwareConfiguration firmwareConfig);

        /// <summary>
        /// Creates an instrument from a read operation
        /// </summary>
        IAudiologyInstrument CreateInstrumentFromRead(AudiologyInstrumentConfig audiologyInstrumentConfig, IAudiologyIdentityMda identity, object innerInstrument);

        /// <summary>
        /// Create DSP instrument using family, model and Matrix with Engineering additition to optimize for min config reads
        /// </summary>
        IAudiologyInstrument CreateInstrument(IAudiologyIdentityMda identity, IFittingMda fittingMda, AudiologyInstrumentConfig audiologyInstrumentConfig, IFirmwareConfiguration firmwareConfig);

        /// <summary>
        /// Deserialize the identity mda from the given string
        /// </summary>
        IAudiologyIdentityMda DeserializeIdentityMDA(string serializedData);

        /// <summary>
        /// Deserialize the fitting mda given the serialized contents
        /// </summary>
        IFittingMda DeserializeFittingMDA(string serializedData);

        /// <summary>
        /// Rebuilds a firmware configuration from its serialized form.
        /// </summary>
        IFirmwareConfiguration DeserializeFirmwareConfig(string serializedData);

        /// <summary>
        /// Deserialize the given audiology instrument
        /// </summary>
        IAudiologyInstrument DeserializeInstrument(string serializedData, FirmwareDefinitionType firmwareDefinitionType = FirmwareDefinitionType.Unknown);

		/// <summary>
		/// Deserialize the given audiology instrument
		/// </summary>
        IAudiologyInstrument DeserializeInstrument(byte[] serializedData);

        /// <summary>
        /// Deserialize the given audiology instrument using extra data to optimize to avoid min config reads and to work to support a better
        /// FineTuningAdjustmentFactory heuristic for FT calculations
        /// </summary>
        IAudiologyInstrument DeserializeInstrument(string serializedData, IFirmwareConfiguration fwConfig, FirmwareDefinitionType firmwareDefinitionType = FirmwareDefinitionType.Unknown);

        /// <summary>
        /// Handle logging and firing an event when a change to the instrument is made
        /// 
        /// There was a tight dependency between project file and firmware config so this was refactored again to 
        /// serve two purposes
        /// 1) accomody a mandarin project file situation where the new instrument has the right attributes like 
        /// family, model etc. but the projectfile mda we got passed has stale intermediate stuff like matrix
        /// association. In this case the new identity has data, but we don't want to contaminate the PDR web
        /// 2) handle the engineering ID stuff
        /// </summary>
        void ChangeInstrument(IAudiologyInstrument ai, IAudiologyIdentityMda newIdentity, IEngineeringIdentityMda newEngineeringIdentity);
    }
}
