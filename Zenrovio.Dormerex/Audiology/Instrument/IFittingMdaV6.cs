using Zenrovio.Dormerex.Audiology.Definition;


namespace Zenrovio.Dormerex.Audiology.Instrument
{
    /// <summary>
    /// Fitting MDA v6 interface
    /// </summary>
    public interface IFittingMdaV6 : IFittingMdaV5
    {
        /// <summary>
        /// returns the currently selected receiver ID as stored in the MDA.
        /// </summary>
        uint ReceiverModelId { get; set; }

        /// <summary>
        /// CROS/BICROS
        /// </summary>
        CrosBiCrosDeviceType CrosBiCrosDeviceType { get; set; }

        /// <summary>
        /// earpiece type for the current instrument. used for filtering in the 2000
        /// freq range.
        /// </summary>
        EarpieceType EarpieceType { get; set; }

        /// <summary>
        /// Earbud type used with the earpiece settings above.
        /// </summary>
        EarbudType EarbudType { get; set; }

        /// <summary>
        /// Second-generation experience level; the TechToolbox value is a separate int and
        /// InitialFitExperienceLevel holds the level used at first fit.
        /// </summary>
        ExperienceLevelGeneration2 ExperienceLevelGeneration2 { set; get; }
        int ExperienceLevelGeneration2TechToolbox { set; get; }
        InitialFitExperienceLevel InitialFitExperienceLevel { set; get; }

        /// <summary>
        /// Readonly flag to compute whether the memory env of memory 1 and 
        /// 2 have the same due to receive signal behavior or not. This is set
        /// when the memory environment of memory 1 or 2 changes, and reset when
        /// synched up. Should only be needed by memory env out of sync for che
        /// receive signal method of synching them.
        /// </summary>
        bool IsReceiveSignalMemoryEnvOutOfSync { get; }

        /// <summary>
        /// Method called when memory envs are in synced state 
        /// </summary>
        void ReceiveSignalMemoryEnvSyncedUp();

        /// <summary>
        /// Flag to indicate whether tinnitus is enabled in any memory 
        /// </summary>
        bool IsTinnitusEnabledInAnyMemory { get; set; }

        /// <summary>
        /// Flag to indicate whether reset settings is in progress.
        /// </summary>
        bool IsResetSettingsInProgress { get; set; }

        /// <summary>
        /// Makes the tinnitus control behave like a digital rotary control.
        /// </summary>
        bool FunctionsLikeDigitalRotaryTinnitus { get; set; }


        /// <summary>
        /// E2E - flag which is True, when the settings for ACCESSORY or BLUETOOTH STREAMING were sent to instrument; and False, when SWITCH MODE was selected
        /// </summary>
        bool E2EAccessoryStreamEnabled { get; set; }
    }
}
