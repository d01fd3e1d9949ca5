using Zenrovio.Dormerex.Audiology.Feature.Common;
using Zenrovio.Dormerex.Audiology.Feature.Tinnitus.Interfaces;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100.Public;
using evlaLio.Common;
using evlaLio.Data;

namespace evlaLio.Audiology
{
    /// <summary>
    /// Reads and writes the tinnitus fluctuation speed for each memory. On firmware below
    /// TeslaFirmware, the feature is never fetched and every call does nothing or returns -1.
    /// </summary>
    public class TinnitusSpeedControlProvider : ITinnitusSpeedControlProvider
    {
        #region Members

        private ITinnitusFeature _tinnitusFeature;

        #endregion Members
        #region Contructor

        /// <summary>
        /// _tinnitusFeature stays null unless the platform is TeslaFirmware or newer. Every method
        /// checks for null first.
        /// </summary>
        public TinnitusSpeedControlProvider(IAudiologyInstrument audInst)
        {
            var hia = (HIAInstrument)audInst;
            // Because this is the speed control for user created sound points, the instrument must support ITinnitusFeature
            if (hia.FirmwareConfig.PlatformID >= Common.Constants.TeslaFirmware)
            {
                _tinnitusFeature = hia.GetFeature<ITinnitusFeature>();
            }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Toggles the stimulus enabled for the custom memory controller.
        /// </summary>
        /// <param name="enable">Enable or disable.</param>
        public void SetTinnitusStimulusEnabledForCustomMemory(bool enable)
        {
            if (_tinnitusFeature == null)
                return;

            ITinnitusMemoryController controller = _tinnitusFeature.GetMemoryController(Constants.CustomMemoryIndex);
            if (controller == null)
                return;

            controller.StimulusEnabled = enable;
        }

        /// <summary>
        /// Gets the tinnitus selected speed.
        /// </summary>
        /// <param name="memoryIndex">Selected memory index.</param>
        /// <returns>Selected speed.</returns>
        public int GetSelectedSpeed(int memoryIndex)
        {
            // Check to see if tinnitus is active for this memory index
            if (_tinnitusFeature == null || _tinnitusFeature.GetMemoryController(memoryIndex).StimulusEnabled == false)
            {
                // -1 means tinnitus is unavailable or its stimulus is off for this memory. The
                // check assumes GetMemoryController returns a controller for this index.
                return -1;
            }

            // If it is active get the selected speed
            ITinnitusFluctuationController fluctuationController = _tinnitusFeature.GetFluctuationController(memoryIndex);
            if (fluctuationController == null)
                return -1;

            return fluctuationController.SelectedFluctuationOption.Position;
        }

        /// <summary>
        /// Sets the tinnitus selected speed.
        /// </summary>
        /// <param name="memoryIndex">Selected memory index.</param>
        /// <param name="speed">Selected speed.</param>
        public void SetSelectedSpeed(int memoryIndex, int speed)
        {
            if (_tinnitusFeature == null)
                return;

            ITinnitusFluctuationController fluctuationController = _tinnitusFeature.GetFluctuationController(memoryIndex);
            if (fluctuationController == null)
                return;

            // Selects the option whose Position equals speed. If none matches, the current
            // selection is kept; if several match, the last one wins.
            foreach (AudiologyAdjustmentOption option in fluctuationController.FluctuationOptions)
            {
                if (option.Position == speed)
                    fluctuationController.SelectedFluctuationOption = option;
            }
        }

        #endregion Methods
    }
}
