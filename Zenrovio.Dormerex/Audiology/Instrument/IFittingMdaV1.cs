using System;
using Zenrovio.Dormerex.Audiology.Definition;


namespace Zenrovio.Dormerex.Audiology.Instrument
{
    /// <summary>
    /// Fitting MDA v1 interface
    /// </summary>
    public interface IFittingMdaV1 : IFittingMda
    {
        #region Properties

        /// <summary>
        /// Source recorded for each stored audiogram curve: thresholds, UCL and BCL.
        /// </summary>
        AudiogramSource AudiogramThresholdSource { get; set; }
        AudiogramSource AudiogramUCLSource { get; set; }
        AudiogramSource AudiogramBCLSource { get; set; }

        /// <summary>
        /// Returns the memory crossover for a given memory and crossover index
        /// </summary>
        int GetMemoryCrossover(int memoryIndex, int crossoverIndex);

        /// <summary>
        /// Sets the memory crossover for a given memory and crossover index
        /// </summary>
        void SetMemoryCrossover(int memoryIndex, int crossoverIndex, int memoryCrossoverValue);

        /// <summary>
        /// Returns the memory environment for a given memory 
        /// </summary>
        MemoryEnvironment GetMemoryEnvironment(int memoryIndex);

        /// <summary>
        /// Sets the memory envirnoment for a given memory
        /// </summary>
        void SetMemoryEnvironment(int memoryIndex, MemoryEnvironment value);

        /// <summary>
        /// Returns the memory expansion mode for a given memory
        /// </summary>
        int GetMemoryExpansionMode(int memoryIndex);

        /// <summary>
        /// Sets the memry expansion mode for a given memory
        /// </summary>
        void SetMemoryExpansionMode(int memoryIndex, int value);

        /// <summary>
        /// Returns the memory threshold spectrum type for a given memory
        /// </summary>
        int GetMemoryThresholdSpectrumType(int memoryIndex);

        /// <summary>
        /// Sets the memory threshold spectrum type for a given memory
        /// </summary>
        void SetMemoryThresholdSpectrumType(int memoryIndex, int value);

        /// <summary>
        /// Get whether or not to tie the G Soft and G Average values together for a given memory
        /// </summary>
        bool GetTieGSoftAndGAvergeTogether(int memoryIndex);

        /// <summary>
        /// Sets whether or not to tie the G Soft and G Average values together for a given memory
        /// </summary>
        void SetTieGSoftAndGAvergeTogether(int memoryIndex, bool value);

        /// <summary>
        /// Suspends the FittingMDAChanged event
        /// </summary>
        void SuspendFittingMDAChangedEvent();

        /// <summary>
        /// Resumes the FittingMDAChanged event
        /// </summary>
        void ResumeFittingMDAChangedEvent();
        
        /// <summary>
        /// Suspends the AcousticPlumbingItemChanged event
        /// </summary>
        void SuspendAcousticPlumbingItemChanged();

        /// <summary>
        /// Resumes the AcousticPlumbingItemChanged event
        /// </summary>
        void ResumeAcousticPlumbingItemChanged();

        /// <summary>
        /// Suspends the AudiogramChanged event
        /// </summary>
        void SuspendAudiogramChangedEvent();

        /// <summary>
        /// Resumes the AudiogramChanged event
        /// </summary>
        void ResumeAudiogramChangedEvent();

        /// <summary>
        /// Raised when the matching setting below changes; the Suspend/Resume pairs above cover the
        /// events they name.
        /// </summary>
        event EventHandler UseMeasuredRECDChanged;
        event EventHandler UseAdvancedRealEarModelErrorChanged;
		event EventHandler AcousticPlumbingItemChanged;
        event EventHandler TwoStateOutputModeUpdateNeeded;
        event EventHandler<ACAudiogramChangedEventArgs> AudiogramChanged;


		/// <summary>
		/// Formula used for the stored fit.
		/// </summary>
		FittingFormula FittingFormula { get; set; }
		
		/// <summary>
		/// Time of the fit; FitTimeHasBeenSetThisSession tracks whether it was already written
		/// during the current session.
		/// </summary>
		DateTime FitTime { get; set; }
		
		bool FitTimeHasBeenSetThisSession { get; set; }

        bool ShouldShowExperienceManagerDialog { get; set; }

		/// <summary>
		/// Time the data log was cleared, kept in UTC.
		/// </summary>
		DateTime DataLogClearedTimeInUTC { get; set; }

		/// <summary>
		/// Ear this record belongs to; FittedAsBinaural records whether both ears were fitted
		/// together.
		/// </summary>
		Side Side { get; set; }
		
		bool FittedAsBinaural { get; set; }
		
		/// <summary>
		/// Reserve gain setting as shown in the UI.
		/// </summary>
		int UIReserveGainControlSetting { get; set; }
		
		/// <summary>
		/// AidInTestMode and UserTestMode are separate flags and can be set independently.
		/// </summary>
		bool AidInTestMode { get; set; }
		
		bool UserTestMode { get; set; }
		
		// ------ HA Firmware Upgrade
		bool HAFirmwareUpgradeInProgress { get; }

		/// <summary>
		/// Upgrade progress state; HAFirmwareUpgradeInProgress is read-only and is reported
		/// alongside it.
		/// </summary>
		HAFirmwareUpgradeState HAFirmwareUpgradeStatus { get; set; }
        // ------ /HA Firmware Upgrade
        
		int SessionID { get; set; }
		
		/// <summary>
		/// Id of the selected acoustic plumbing item; changes raise AcousticPlumbingItemChanged.
		/// </summary>
		uint AcousticPlumbingItemId { get; set; }
		
		bool AFIStateIsValid { get; set; }
		
		/// <summary>
		/// Version of the best fit parameter set used for this fit.
		/// </summary>
		int BestFitParameterSetVersion { get; set; }
		
		/// <summary>
		/// When set, the measured RECD is used; changes raise UseMeasuredRECDChanged.
		/// </summary>
		bool UseMeasuredRECD { get; set; }
		
		/// <summary>
		/// When set, the advanced real ear model error is used; changes raise
		/// UseAdvancedRealEarModelErrorChanged.
		/// </summary>
		bool UseAdvancedRealEarModelError { get; set; }
		
		/// <summary>
		/// Flags recording whether each one-time step has already happened for this fit.
		/// </summary>
		bool AutoFitHasRun { get; set; }
		
		bool ProcessedAutoPathCondition { get; set; }
		
		bool ReceiverChangePromptOccurred { get; set; }
		
		bool ReceiverChangeInProgress { get; set; }

        /// <summary>
        /// indicates whether i was REM capable at some point in the past
        /// </summary>
        bool IsRealEarCapable { get; set; }

        /// <summary>
        /// Flag used in the software to track whether or not the parametser is set for Adult or Pediatric
        /// </summary>
        bool IsTestREMToneLevelSetToPediatric { get; set; }
		
		/// <summary>
		/// Experience manager level stored with the fit.
		/// </summary>
		uint ExperienceManagerLevel { get; set; }
		
		int ReminderDateInterval { get; set; }
		#endregion

        /// <summary>
        /// Returns a copy, so edits to the result do not touch the MDA; performProcessing defaults
        /// to true.
        /// </summary>
        Audiogram GetAudiogramCopy(bool performProcessing = true);

        /// <summary>
        /// Stores the given audiogram, taken from sourceSide, into this MDA.
        /// </summary>
        void PutAudiogramIntoMDA(Audiogram sourceAudiogram, Side sourceSide);

        /// <summary>
        /// Takes the audiogram from another MDA.
        /// </summary>
        void CopyAudiogramFrom(IFittingMdaV1 sourceMda);

        /// <summary>
        /// Soft input level from AR database
        /// </summary>
        int SoftAREInputLevel { get; set; }

        /// <summary>
        /// Average input level from AR database
        /// </summary>
        int AverageAREInputLevel { get; set; }

        /// <summary>
        /// Loud Input level from AR database
        /// </summary>
        int LoudAREInputLevel { get; }

        /// <summary>
        /// Maps an InputLevel to the matching soft, average or loud AR input level.
        /// </summary>
        int GetAREInputLevelFromEnum(InputLevel inputLevel);

        /// <summary>
        /// Position that enables the telephone beep tones.
        /// </summary>
        int TatraTelephoneBeepTonesEnabledPosition { get; set; }

        /// <summary>
        /// Telephone Beep Tone Level range is Channels.LOW_PASS_2050(-7, -1, 5) dB with adjustment bins of 2dB between Min and Max (-7 and 5), and a zero-position at -3 dB.
        /// This then represents the software-computed offset from the "normal" value of 60dB. This extra offset has been added so that the aid will adjust the beep tone level based on 
        /// 1) handling noise and 2) whether the noise classifier was active. Because the MDA is being changed here, make sure that the change is also pushed into firmware,
        /// which this setter does.
        /// </summary>
        int TatraTelephoneBeepTonesLevelOffsetFrom60dB { get; set; }

        /// <summary>
        /// Telephone Beep Tone Level position when the aid was fit with firmware prior to Evanston
        /// Evanston changed the position of 0 in this parameter to be 60dB SPL instead of 63dB SPL (Tatra), 
        /// so this variable may be used for any calculations involving this parameter for pre-Evanston aids.
        /// </summary>
        int PreEvanstonTatraTelephoneBeepTonesLevelPosition { get; }

        /// <summary>
        /// Records whether the touch memory and volume control configuration prompt has already
        /// been shown.
        /// </summary>
        bool TouchMemoryAndVolumeControlConfigurationPromptOccurred { get; set; }

        bool ChangedByBestFitPro { get; set; }

        PediatricGroup PediatricGroup { get; set; }

        bool SubscriptionEnabled { get; set; }

        /// <summary>
        /// Vent id; VentSetByInspire records whether it was set by that source.
        /// </summary>
        int VentID { get; set; }

        bool VentSetByInspire { get; set; }

        /// <summary>
        /// False until TelephoneBeepToneLevelSyncedUp is called; call that once the beep tone level
        /// is in sync.
        /// </summary>
        bool IsTelephoneBeepToneLevelSyncedUp { get; }

        void TelephoneBeepToneLevelSyncedUp();

        /// <summary>
        /// True while the music genre memory environment is out of sync;
        /// MusicGenreMemoryEnvSynchedUp clears it.
        /// </summary>
        bool IsMusicGenreMemoryEnvOutOfSynch { get; }

        void MusicGenreMemoryEnvSynchedUp();

        /// <summary>
        /// Backup for HaLockCode Parameter to support Mega Rev-Up Lock Request functionality
        /// </summary>
        int HaLockCode { get; set; }


        #region TAT RIC receiver type
        /// <summary>
        /// RIC receiver type stored with the fit.
        /// </summary>
        RICReceiverTypeEnum RICReceiverType { get; set; }
        bool AllowedToBeReadByAnyZenrovioInspire { get; set; }
        #endregion // TAT RIC receiver type

        /// <summary>
        /// Initial value is false, and will never be set to false after that.
        /// Can't go back from true to false. 
        /// Whenever any of the adaptive expansion parameters (Environmental Sound Reduction (ESR), Volume Control Minimum Gain (VC Min Gain), 
        /// Weak Voice Floor Expansion (WVF Min Gain), Weak Voice Bypass Per Memory (WVF), or Expansion Gain Per Memory (Expansion Gain)) are adjusted, 
        /// this field should be set to true to indicate that we chaged adaptive expansion parameters once in this session.
        /// 
        /// The Mmory enviroment destination should use the Active Channel Mask bit field and Expansion Mode bit field to determine how
        /// what values it should use. But when the field is set to false (initial status), the priority order is Channel Mask first first, Expansion Mode second.
        /// 
        /// Channel Mask shows what channels are share memory source. If channel mask equal to -1, segment channels identify setting values. If channel masks not -1, we deem that other settings have been synchronized w/ other channel(s).
        /// Expansion Mode bit field shows whether channels will be linked. If all active channels' Expansion Mode bit masks are not 0, we deem that other settings have been synchronized w/ other channel(s).
        /// </summary>
        bool AdaptiveExpansionApplied { get; set; }

        /// <summary>
        /// MDA used to indicate whether fitting formula has been changed by some best fit marker file or if 
        /// it has been persisted to some PDR by another TPHA database
        /// </summary>
        bool CheckForFittingFormulaConflict { get; set; }
    }

}
