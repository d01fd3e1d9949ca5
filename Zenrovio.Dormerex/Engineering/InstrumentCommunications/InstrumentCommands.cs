using System;

using Zenrovio.Dormerex.Engineering.FirmwareCommunications;
using Zenrovio.Dormerex.Engineering.Instrument;

namespace Zenrovio.Dormerex.Engineering.InstrumentCommunications
{
    #region Instrument Command Classes
    /// <summary>
    /// Specialized Instrument Command class for all devices.
    /// </summary>
    /// <remarks>
    /// This 'class fragment' (Roxo, Tatra, etc..) supports mapping of constructor parameters to variables that 
    /// shared between the generic class and the derived classes.
    /// </remarks>
    public abstract class InstrumentCommands
    {
        // Member Variables
        protected IFirmwareCommands _IFirmwareCommands;
        /// <summary>
        /// The base class stores both references as given and checks neither, so derived classes
        /// must cope with whatever the factory passed in.
        /// </summary>
        protected EngineeringInstrument _engInstrument;

        /// <summary>
        /// Constructor for derived classes.
        /// </summary>
        /// <param name="iFirmwareCommands">Firmware Command Object.</param>
        /// <param name="engInstrument">Engineering Instrument Object.</param>
        internal InstrumentCommands(IFirmwareCommands iFirmwareCommands, EngineeringInstrument engInstrument)
        {
            this._IFirmwareCommands = iFirmwareCommands;
            this._engInstrument = engInstrument;
        }

        /// <summary>
        /// Gets the acoustic sensitivity.
        /// Since this has to be defined at this level, GetAcousticSensitivity has to be abstract.  It is not at the
        /// FirmwareProgrammer level because not all platforms can define this value.
        /// </summary>
        /// <param name="frequency">The frequency.</param>
        /// <returns></returns>
        public abstract double GetAcousticSensitivity(double frequency);

        #region Tone Command Methods

        /// <summary>
        /// Tones the generator command factory.
        /// </summary>
        /// <returns></returns>
        public IToneGeneratorCommandData ToneGeneratorCommandFactory()
        {
            // The factory returns an empty sequence object shaped for this firmware; callers fill
            // it and hand it back to StartAcousticToneSequence.
            return _IFirmwareCommands.ToneGeneratorCommandFactory();
        }

        /// <summary>
        /// Starts the acoustic tone sequence.
        /// </summary>
        /// <param name="sequence">The tone generator sequence.</param>
        /// <exception cref="System.ArgumentNullException">Sequence;Sequence specifcation can not be null.</exception>
        public void StartAcousticToneSequence(IToneGeneratorCommandData sequence)
        {
            // The null check runs before the support check, so a null sequence always throws, even
            // on firmware that cannot play tones.
            if (sequence == null)
            {
                throw new ArgumentNullException("Sequence", "Sequence specifcation can not be null.");
            }
            // When StartTone is unsupported the call returns quietly without touching the
            // sequence; callers get no signal that nothing was played.
            if (_IFirmwareCommands.IsCommandSupported(FirmwareCommand.StartTone))
            {
                // Since GetAcousticSensitivity is abstract at this level, need to set these values here.
                foreach (IToneGeneratorFreqLevelData freqLevel in sequence.ToneGeneratorFreqLevelData)
                {
                    // Sensitivity is written into each entry in place, so the caller's sequence
                    // object is changed and keeps these values after the call.
                    freqLevel.AcousticSensitivity = GetAcousticSensitivity(freqLevel.Frequency);
                }
                _IFirmwareCommands.StartToneSequence(sequence);
            }
        }

        /// <summary>
        /// Stops the acoustic tone sequence.
        /// </summary>
        public void StopAcousticToneSequence()
        {
            // Like start, stop is a silent no-op when the firmware lacks StopTone.
            if (_IFirmwareCommands.IsCommandSupported(FirmwareCommand.StopTone))
            {
                _IFirmwareCommands.StopToneSequence();
            }
        }

        #endregion
    }
    #endregion
}
