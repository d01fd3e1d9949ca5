using Zenrovio.Dormerex.Audiology.Definition;
using System.Collections.Generic;
using Zenrovio.Dormerex.Engineering.Firmware.Interfaces;

namespace Zenrovio.Dormerex.Audiology.Communications
{
    /// <summary>
    /// Carries data across the steps of a factory restore. As a struct it is copied on assignment.
    /// Its reference fields (lists, arrays, dictionaries, strings) are null and its bools are false
    /// until they are set, so readers must allow for null.
    /// </summary>
    public struct RestoreFactorySettingsStateObject
    {
        public Matrix newMatrix;
        public RestoreFactorySettingsProcessType processType;
        // Can skip much of the work if there is not a change in the matrix
        public bool bMatrixChange;
        // For certain matrices, the Balance Control level is dependent on the site at the time of
        // Rebranding.  To get the most accurate Balance Control level when a matrix change is detected,
        // we save off the Balance control table to use after we detect the site (reboot the instrument)
        // for certain matrices
        public IList<double> balanceControlTable;
        //Added to task for saving data log data between Rebrand and Final.
        // Takes too long for dialog to be up.
        public Dictionary<IParamDefinition, double> dataLogData;
        //Save off into a list - very similar to above for data log
        public double[] wirelessConfigData;
        /// <summary>
        /// These arrays hold wireless values that are saved so they can be written back to the
        /// instrument later in the restore. They are null when nothing was saved.
        /// </summary>
        public double[] wirelessInformationData;
        public string displayPairAddress;
        public int defaultVoiceLanguagePosition;
        public double[] wirelessPrivateData;
        public RICReceiverMatrix sessionMatrix;
        public WirelessRemoteStyle wirelessRemoteStyle;
        public WirelessRemoteType wirelessRemoteType;
        public int pushButtonMixed;
        public bool functionsLikeDigitalRotaryVC;
        public bool bSwapFit;
        public string tubeSize;
        public string patientName;
        public double[] dtmfUnlockIndicatorEnable;
        /// <summary>
        /// These maps are null until they are filled. Changes made through one copy of the struct
        /// are seen by every other copy, because the copies share the same dictionary.
        /// </summary>
        public Dictionary<int, int> QuietGainReductionPositions;
        public IDictionary<string, int> IndicatorPositions;
        public int voiceLanguagePosition;
        public double voiceLanguageValue;
        public bool bAcousticOptionChange;
        public bool AllowedToBeReadByAnyZenrovioInspire;

        // Set to true if any HML file in T2.0 had the Rechargeable Battery option selected and therefore shouldn't ship when Rebranding
        public bool rechargeableBatteryHasBeenUsed;
        
        public bool FirstTargetMatchAppliedToMem6;

        public CrosBiCrosDeviceType CrosBiCrosDeviceType;

        //Added to task for knowing whether or not to bring up ExperienceManager dialogs during final
        public bool shouldShowExperienceManagerDialog;
    }
}
