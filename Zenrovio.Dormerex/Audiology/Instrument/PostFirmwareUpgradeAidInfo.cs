/*
 * Bundles the audiology identity, the instrument and the firmware configuration so they can be
 * passed on together after a firmware upgrade. The constructor and setters store the given
 * references as they are, without checks.
 */
using Zenrovio.Dormerex.Audiology.Definition;

namespace Zenrovio.Dormerex.Audiology.Instrument
{
    public class PostFirmwareUpgradeAidInfo
    {
        private IAudiologyIdentityMda _audiologyIdentity;
        private IAudiologyInstrument _audiologyInstrument;
        private Zenrovio.Dormerex.Audiology.Definition.IFirmwareConfiguration _firmwareConfig;

        public PostFirmwareUpgradeAidInfo(IAudiologyIdentityMda audiologyIdentity, IAudiologyInstrument audiologyInstrument,
            Zenrovio.Dormerex.Audiology.Definition.IFirmwareConfiguration firmwareConfig)
        {
            // Null arguments are kept as null; nothing here validates them.
            _audiologyIdentity = audiologyIdentity;
            _audiologyInstrument = audiologyInstrument;
            _firmwareConfig = firmwareConfig;
        }

        public IAudiologyIdentityMda AudiologyIdentity
        {
            get { return _audiologyIdentity; }
            set { _audiologyIdentity = value; }
        }

        public IAudiologyInstrument AudiologyInstrument
        {
            get { return _audiologyInstrument; }
            set { _audiologyInstrument = value; }
        }

        public Zenrovio.Dormerex.Audiology.Definition.IFirmwareConfiguration FirmwareConfig
        {
            get { return _firmwareConfig; }
            set { _firmwareConfig = value; }
        }
    }
}
