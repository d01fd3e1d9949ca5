using System;
using System.Collections.Generic;
using System.Linq;
using Zenrovio.Dormerex.Engineering.Firmware;

namespace Zenrovio.Dormerex.Audiology.Instrument
{
    /// <summary>
    /// Excluded from renaming so the type and its marked events keep their names when resolved by
    /// name.
    /// </summary>
    [System.Reflection.ObfuscationAttribute(Exclude = true, ApplyToMembers=false)]
    public interface IMemory
    {
        //Simulator has to override these dependent adjustment events to do its state bus -- on a
        //real aid, through firmware -- at the proper time. The events here replace the dependent adjustment
        //constructors, but refresh stages are called separately in refresh order.
        [System.Reflection.ObfuscationAttribute(Exclude = true)]
        event EventHandler EnabledChanged;
        /// <summary>
        /// Changing is raised before the environment is applied, PartiallyChanged partway through,
        /// and Changed after.
        /// </summary>
        [System.Reflection.ObfuscationAttribute(Exclude = true)]
        event MemoryEnvironmentChangeEventHandler MemoryEnvironmentChanging;
        [System.Reflection.ObfuscationAttribute(Exclude = true)]
        event MemoryEnvironmentChangeEventHandler MemoryEnvironmentPartiallyChanged;
        [System.Reflection.ObfuscationAttribute(Exclude = true)]
        event MemoryEnvironmentChangeEventHandler MemoryEnvironmentChanged;
        [System.Reflection.ObfuscationAttribute(Exclude = true)]
        event EventHandler FeedbackCancellationStateChanged;
        [System.Reflection.ObfuscationAttribute(Exclude = true)]
        event EventHandler DirectivityIndexesChanged;

        /// <summary>
        /// Enabled and Visible are separate; a memory can be in one state without the other.
        /// </summary>
        bool Enabled { get; }

        bool Visible { get; }

        /// <summary>
        /// Indicates the memory's base memory index -- the index in the AudiologyMda's Memories list collection.
        /// </summary>
        int MemoryIndex { get; }

        /// <summary>
        /// Gets or sets the memory mode.
        /// </summary>
        MemoryEnvironment MemoryEnvironment { get; set; }

        /// <summary>
        /// Kind of the current environment.
        /// </summary>
        MemoryEnvironmentType MemoryEnvironmentType { get; }

        /// <summary>
        /// Returns the memory mode last sent to the instrument.
        /// </summary>
        MemoryEnvironment TargetMemoryEnvironment { get; set; }
		/// <summary>
		/// Builds the starting environment state; run it before other environment operations.
		/// </summary>
		void CreateInitialMemoryEnvironmentState();
        /// <summary>
        /// Attempts to find a valid memory environment based on the disabled or enabled state, and what the
        /// given environment matches to. If the incoming environment is valid, it is returned.
        /// </summary>
        /// <param name="environment">The environment to test for validity (and/or resyncing)</param>
        /// <returns>A valid MemoryEnvironment that is equivalent to that given (or matched in a sensible way)</returns>
        MemoryEnvironment EnsureValidMemoryEnvironment(MemoryEnvironment environment);

        /// <summary>
        /// Returns the thermometer value of the memory's current keymar DI setting.
        /// </summary>
        double DirectivityIndexKeymar { get; }

        /// <summary>
        /// Returns the thermometer value of the memory's current freefield DI setting.
        /// </summary>
        double DirectivityIndexFreefield { get; }

        /// <summary>
        /// Instrument that owns this memory.
        /// </summary>
        IAudiologyInstrument ParentInstrument { get; }

        /// <summary>
        /// Per-memory groups of channels, adjustments, multi-adjustments, bands and frequency
        /// translation.
        /// </summary>
        Channels Channels { get; }

        MemoryAdjustments Adjustments { get; }

        MultiAdjustments MultiAdjustments { get; }

        Bands Bands { get; }
        IFrequencyTranslation FrequencyTranslation { get; }

        /// <summary>
        /// Returns the amount of reserve gain in whole dB that is available before affecting the response curve shape.
        /// </summary>
        float VirtualVolumeControlReserveGain { get; }
		
		/// <summary>
		/// Text summary of the current settings.
		/// </summary>
		string CurrentSettings { get; }
        
		/// <summary>
		/// Changes raise FeedbackCancellationStateChanged.
		/// </summary>
		FeedbackCancellationState FeedbackCancellationState { get; }

        /// <summary>
        /// Copies all settings from the memory to the destination memory (regardless of whether it's the same or 
        /// different memory environment settings).
        /// </summary>
        /// <param name="destMemory">The memory index to copy to..</param>
        void CopyTo(int destMemory);

        /// <summary>
        /// Copies the memory's parameters plus the listed additional parameters to the destination
        /// memory.
        /// </summary>
        void CopyParametersTo(int destMemory, IEnumerable<ParameterState> additionalParameters);

        /// <summary>
        /// Applies the given parameter states to this memory.
        /// </summary>
        void LoadParameters(IEnumerable<ParameterState> parametersToLoad);

        /// <summary>
        /// Sets the memory's environment, managing synchronization between other memories, the links
        /// between volume and gesture control, and applying transformations between the new 
        /// environment and old.
        /// </summary>
        /// <param name="memoryEnvironment">The environment to apply.</param>
        /// <param name="sourceMemoryIndex">The source memory (which is used in the case that the
        /// memory environment for a memory currently disabled needs to match what it could be, rather
        /// than an internal environment change)</param>
        void SetEnvironment(MemoryEnvironment memoryEnvironment, int sourceMemoryIndex);

        /// <summary>
        /// Sets the memory's environment, managing synchronization between other memories, the links
        /// between volume and gesture control, and applying transformations between the new 
        /// environment and old.
        /// </summary>
        /// <param name="memoryEnvironment">The environment to apply.</param>
        /// <param name="sourceMemoryIndex">The source memory (which is used in the case that the
        /// memory environment for a memory currently disabled needs to match what it could be, rather
        /// than an internal environment change)</param>
        /// <param name="targetMatch">Whether or not a target match will be executed on the memory (which may
        /// indicate that it's okay to eat a little bit of bursty reset).</param>
        void SetEnvironment(MemoryEnvironment memoryEnvironment, int sourceMemoryIndex, bool targetMatch);

        /// <summary>
        /// Adds isBinauralOperation, which marks a change made for both ears at once.
        /// </summary>
        void SetEnvironment(MemoryEnvironment memoryEnvironment, int sourceMemoryIndex, bool targetMatch, bool isBinauralOperation );

        /// <summary>
        /// Tells whether the given environment is a music environment.
        /// </summary>
        bool IsMusicMemoryEnvironment(MemoryEnvironment memoryEnvironment);

        /// <summary>
        /// Moves settings from the given memory index to another memory, managing synchronization between other memories.
        /// </summary>
        /// <param name="destMemory">The memory index to move to.</param>
        void MoveTo(int destMemory);

        /// <summary>
        /// Copies all settings from the memory to the destination memory (regardless of whether it's the same or 
        /// different memory environment settings).
        /// </summary>
        /// <param name="destMemory">The memory index to copy to..</param>
        void CopyToExternalInstrument(IMemory destMemory);

        /// <summary>
        /// Returns the name of the current memory environment,
        /// using the setting (if applicable), for use in UI.
        /// </summary>
        string CurrentEnvironmentName { get; }

        /// <summary>
        /// Returns a sequence of current audiology environment items, counting enabled settings for sound/DAI.
        /// </summary>
        /// <returns>A sequence of environment items.</returns>
        EnvironmentItem[] GetEnvironmentList();

        /// <summary>
        /// Adjustments that this memory supports for its acoustic signature.
        /// </summary>
        IAdjustment[] GetSupportedAcousticSignatureAdjustments();

        /// <summary>
        /// True when this memory supports a kneepoint.
        /// </summary>
        bool SupportsKneepoint();

        /// <summary>
        /// Self-learning data for this memory, which may be replaced.
        /// </summary>
        ISelfLearning SelfLearning { get; set; }

        /// <summary>
        /// Update all channel thresholds for a given memory, taking hearing level adjust into account.
        /// </summary>
        void UpdateThresholds(MemoryEnvironment memoryEnvironment);

        /// <summary>
        /// Applies corrections to the channel thresholds.
        /// </summary>
        void CorrectThresholds();

        /// <summary>
        /// Returns whether the memory alert is flagged on in this instrument.
        /// </summary>
        bool MemoryHasAlert(MemoryAlert alert);

        /// <summary>
        /// Returns whether the memory is a custom (client-defined) Streaming/Wireless Accessory or Twin Mic memory.
        /// </summary>
        bool IsCustomMemory { get; }

        /// <summary>
        /// Indicates whether this is an auto streaming related memory.
        /// </summary>
        bool IsAutoStreamingMemory { get; }

        /// <summary>
        /// True when this memory uses the music MECO configuration.
        /// </summary>
        bool IsMusicMECOMemory();

        /// <summary>
        /// True when set to the ear-to-ear phone streaming configuration.
        /// </summary>
        bool IsSetToE2EPhoneStreamingConfiguration();

        /// <summary>
        /// Gives the suppressor for this memory's gain constraints; balance its begin and end
        /// calls.
        /// </summary>
        IGainControlConstraintSuppressor GetGainControlConstraintSuppressor();

        /// <summary>
        /// Set to true when the ACAudiogram has been changed, and changed back to false when the
        /// gain target graphic knows to recalculate. See the Music MECO adjustment for more details.
        /// </summary>
        bool DoGainTargetsNeedUpdate { get; set; }

        /// <summary>
        /// Recomputes the music MECO gain targets; see DoGainTargetsNeedUpdate.
        /// </summary>
        void UpdateMusicMECOGainTargets();

        /// <summary>
        /// Returns the parameters describing the gototransient threshold setting in this memory (which might be env in AI).
        /// </summary>
        BestFitGroup GetBestFitGroup(bool isTargetMatch);

        /// <summary>
        /// Calls ApplyAdjacentChannelConstraint on fine tuning adjustments Tatra and 
        /// above to loosen noise band constraints when the input compressor attack 
        /// is faster than a certain value. This only checks static fast-slow input 
        /// compressors (and not dynamic).
        /// </summary>
        void ApplyAdjacentChannelConstraint();

        /// <summary>
        /// Returns true if the target match state suggests that the memory will be target matched as it gets set.
        /// </summary>
        bool IsTargetMatchedOnSetEnvironment(MemoryEnvironment targetMemoryEnvironment);

        /// <summary>
        /// Refreshes the memory after the matrix changes.
        /// </summary>
        void MatrixChangeRefresh();

        /// <summary>
        /// Clears any of the memory's data caches. Right now this will just clear the target match parameter cache.
        /// </summary>
        void ClearDataCache();

        /// <summary>
        /// Microphone mode; Binaural is one of the values.
        /// </summary>
        MicMode MicMode { get; set; }

        /// <summary>
        /// True when tinnitus is enabled in this memory.
        /// </summary>
        bool IsTinnitusEnabled { get; }

        /// <summary>
        /// Handles directionality for this memory.
        /// </summary>
        IDirectionalityManager DirectionalityManager { get; }

        /// <summary>
        /// Prepares the memory for indicator playback; check
        /// NeedsToBeConfiguredForIndicatorPlayback first.
        /// </summary>
        void ConfigureForIndicatorPlayback();
        bool NeedsToBeConfiguredForIndicatorPlayback { get; }
    }
}
