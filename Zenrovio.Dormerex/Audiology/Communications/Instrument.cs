/*
 * Holds the per-side state of one instrument for a CommunicationAgent: connection status, read
 * progress, firmware definition, identity and configuration data. Setting ConnectionStatus or
 * WirelessAidLevels calls back into the agent so its listeners are notified. FirmwareUpgradeInfo
 * is fetched lazily through the agent's feature command agent for this side and cached until
 * AudiologyInstrument is reassigned. FirmwareDefinitionHandle has to be set before
 * AudiologyInstrument, because that setter reads FirmwareDefinitionSupport from the handle and
 * silently drops the value while it is null.
 */
using System;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia;

namespace Zenrovio.Dormerex.Audiology.Communications
{
    public class Instrument
    {
        private Side _side;
        private InstrumentConnectionStatus _cnxStatus;
        private WirelessAidLevels _WirelessAidLevels;
        private HybridIdNotFoundException _exceptionDuringDetect;
        private CommunicationAgent _agent;
        private IAudiologyIdentityMda _audiologyIdentity;
        private IAudiologyInstrument _audiologyInstrument;
        private IFirmwareConfiguration _firmwareConfig;
        private System.Version _versionInfo;
        private IFittingMda _fittingMda;
        private InstrumentContentTypes _blocksRead;
        private int _voiceLanguageInEEPROM;
        private bool _forceDisconnectOnWirelessIfProtocolException;
        private HAFirmwareFieldUpgradeInfo _FirmwareUpgradeInfo;
        private IFirmwareDefinitionHandle _FirmwareDefinitionHandle;

        /// <summary>
        /// The agent is dereferenced by the ConnectionStatus and WirelessAidLevels setters and by
        /// FirmwareUpgradeInfo, so a null agent surfaces there, not here.
        /// </summary>
        public Instrument(Side side, CommunicationAgent agent)
        {
            _agent = agent;
            _side = side;
        }

        public Side Side
        {
            get { return _side; }
        }

        public IFittingMda FittingMda
        {
            get { return _fittingMda;}
            set { _fittingMda = value; }
        }

        public bool InSharcSession { get; set; } = false;

        public InstrumentConnectionStatus ConnectionStatus
        {
            get { return _cnxStatus; }
            set
            {
                // The changed notification fires only when the status really differs, while the
                // updated notification below fires on every assignment; assigning the same status
                // twice raises two updates and at most one change.
                if (value != _cnxStatus)
                {
                    _cnxStatus = value;
                    _agent.OnInstrumentConnectionStatusChanged(new InstrumentConnectionStatusEventArgs(this.Side, ConnectionStatus));
                }
                _agent.OnInstrumentConnectionStatusUpdated(new InstrumentConnectionStatusEventArgs(this.Side, ConnectionStatus));
            }
        }

        public HAFirmwareFieldUpgradeInfo FirmwareUpgradeInfo
        {
            get
            {
                // Cached after the first fetch and cleared by the AudiologyInstrument setter so
                // the next read refetches; a null result is not cached, so each read calls the
                // agent again.
                if (_FirmwareUpgradeInfo is null)
                {
                    _FirmwareUpgradeInfo = _agent.GetFeatureCommandAgent(Side).GetHAFirmwareFieldUpgradeInfo();
                }

                return _FirmwareUpgradeInfo;
            }
        }

        public WirelessAidLevels WirelessAidLevels
        {
            get { return _WirelessAidLevels; }
            set
            {
                _WirelessAidLevels = value;
                // Raised on every assignment, even when the levels are unchanged.
                _agent.OnWirelessAidLevelsUpdated(this.Side, _WirelessAidLevels);
            }
        }

        public HybridIdNotFoundException ExceptionDuringDetect
        {
            get { return _exceptionDuringDetect; }
            set { _exceptionDuringDetect = value; }
        }
        

        public IAudiologyInstrumentHandle HiaAudiologyInstrumentHandle
        {
            // Returns the firmware definition handle itself, seen through
            // IAudiologyInstrumentHandle, so it is null until that handle is set.
            get { return FirmwareDefinitionHandle; }
        }

        public IFirmwareDefinitionSupport FirmwareDefinitionSupport
        {
            get
            {
                // With no handle yet, callers get null instead of an exception.
                if (FirmwareDefinitionHandle != null)
                    return FirmwareDefinitionHandle.FirmwareDefinitionSupport;
                else
                    return null;
            }
        }

        public IFirmwareDefinitionHandle FirmwareDefinitionHandle
        {
            get { return _FirmwareDefinitionHandle; }
            set { _FirmwareDefinitionHandle = value; }
        }

        public IAudiologyIdentityMda AudiologyIdentity
        {
            get { return _audiologyIdentity; }
            set { _audiologyIdentity = value; }
        }

        public IAudiologyInstrument AudiologyInstrument
        {
            get { return _audiologyInstrument; }
            set
            {
                // Without firmware definition support the new value is discarded and the getter
                // keeps returning the previous instrument.
                if (FirmwareDefinitionSupport == null) return;
                _audiologyInstrument = value;
                // Dropping the cached upgrade info makes FirmwareUpgradeInfo fetch it again for
                // the new instrument.
                _FirmwareUpgradeInfo = null;
                // Keeps the definition support pointing at the same instrument as this object.
                FirmwareDefinitionSupport.AudiologyInstrument = value;
            }
        }

        public IFirmwareConfiguration FirmwareConfig
        {
            get { return _firmwareConfig; }
            set { _firmwareConfig = value; }
        }

        public System.Version FirmwareVersionInfo
        {
            get { return _versionInfo; }
            set { _versionInfo = value; }
        }

        public InstrumentContentTypes BlocksRead
        {
            get { return _blocksRead; }
            set { _blocksRead = value; }

        }

        public bool IsInstrumentCompletelyRead { get; set; }

        public bool IsReadComplete { get; set; }

        public int VoiceLanguageInEEPROM
        {
            get { return _voiceLanguageInEEPROM; }
            set { _voiceLanguageInEEPROM = value; }
        }

        public string Hybrid { get; set; }

        public bool InitialMuteState { get; set; }

        public bool ForceDisconnectOnWirelessIfProtocolException
        {
            get => _forceDisconnectOnWirelessIfProtocolException;
            set => _forceDisconnectOnWirelessIfProtocolException = value;
        }
    }
}
