using Zenrovio.Dormerex.Audiology.Feature.SoundPoint.Interfaces;
using System;
using System.Threading;

using evlaLio.Common;
using evlaLio.Data;

namespace evlaLio.Audiology
{
    /// <summary>
    /// Responsible for creating MobileCore sound point objects and tying.
    /// </summary>
    public interface ISoundpoint
    {
        /// <summary>
        /// Initializes the sound point.
        /// </summary>
        /// <param name="side">Side to use.</param>
        /// <param name="memoryProvider">Which memory does the soundpoint represent.</param>
        /// <param name="cancellationToken">Cancellation token.  We want to cancel in case the user presses the Commit Later button.</param>
        /// <param name="progress">Progress use for loading progress bar.</param>
        void Initialize(FittingSide side, ISoundpointMemoryProvider memoryProvider, CancellationToken cancellationToken, IProgress<SoundPointInitializationProgress> progress = null);

        /// <summary>
        /// Initializes the sound point tables in background thread.
        /// </summary>
        /// <param name="side">Side to initialize.</param>
        /// <param name="memory">Memory used for initialization, generally the custom memory.</param>
        /// <param name="cancellationToken">Cancellation token.  We want to cancel in case the user commits later.</param>
        void InitializeSoundPointTablesBackground(FittingSide side, ISoundpointMemoryProvider memory, CancellationToken cancellationToken);

        /// <summary>
        /// Commits the sound point.  This will save all data back to the hearing instrument and prepare it for re-fitting
        /// </summary>
        /// <returns>A soundPointResultData property that provides summary data from this fitting</returns>
        ISoundpointResults CommitSoundpoint();

        /// <summary>
        /// Cancels the sound point.  This call is generally used when the custom memory takes too long to fit.
        /// </summary>
        /// <remarks>Cancel caused the instrument to no load the custom memory fit and destory any data in this fit.</remarks>
        void CancelSoundpoint();

        /// <summary>
        /// Warn the users that certain hearing aids shouldn't use a custom memory in certain circumstances.
        /// </summary>
        /// <param name="side">Side to use.</param>
        /// <param name="memoryProvider">Memory Provider to use for memory and hearingaids to check.</param>
        /// <returns>True if allowed</returns>
        bool SoundpointIsAllowed(FittingSide side, ISoundpointMemoryProvider memoryProvider);

        /// <summary>
        /// Interpolates the sound point data based on the x and y given.
        /// </summary>
        /// <param name="x">x coordinate.</param>
        /// <param name="y">y coordinate.</param>
        /// <param name="writeCancellationTokenSource">Cancellation token for write.</param>
        void DoInterpolation(float x, float y, CancellationTokenSource writeCancellationTokenSource);

        /// <summary>
        /// Dependant parameters in the ParameterViewlistWrapper that are dependant on side.
        /// </summary>
        Pair<ParameterViewListWrapper> Parameters { get; }

        /// <summary>
        /// Gets the subjectivespace service.
        /// </summary>
        /// <param name="side">Side to use.</param>
        /// <returns>Subjective space service.</returns>
        ISoundPointMobileFeature SubjectiveSpaceService(FittingSide side);

        /// <summary>
        /// Indicates whether the instrument has been created or not.
        /// </summary>
        bool Created { get; }

        /// <summary>
        /// Fired when this sound point is fully loaded.
        /// </summary>
        event EventHandler OnCreated;

        /// <summary>
        /// Initializes the SoundPoint.  Required to use true if autostreaming memory is to be edited.
        /// </summary>
        /// <param name="side">Which sides will be used.</param>
        /// <param name="includesAutostreamingMemory">True if autostreaming memory is to be edited.</param>
        void InitializeSoundPointIsAvailable(FittingSide side, bool includesAutostreamingMemory);
    }

    /// <summary>
    /// Provider for the soundpoint to use.
    /// </summary>
    public interface ISoundpointMemoryProvider
    {
        /// <summary>
        /// Gets the footprint using the side.
        /// </summary>
        /// <param name="side">Side to create footprint for.</param>
        string GetFootprint(FittingSide side);

        /// <summary>
        /// Gets the memory index.
        /// </summary>
        int MemoryIndex { get; }

        /// <summary>
        /// Gets the parent index.
        /// </summary>
        int ParentIndex { get; }

        /// <summary>
        /// Gets if it is an user created memory.
        /// </summary>
        bool IsUserCreated { get; }
    }

    /// <summary>
    /// Provider for settings and getting the tinnitus speed for xf.
    /// </summary>
    public interface ITinnitusSpeedControlProvider
    {
        /// <summary>
        /// Gets the tinnitus selected speed.
        /// </summary>
        /// <param name="memoryIndex">Selected memory index.</param>
        /// <returns>Selected speed.</returns>
        int GetSelectedSpeed(int memoryIndex);

        /// <summary>
        /// Sets the tinnitus selected speed given the memoryIndex.
        /// </summary>
        /// <param name="memoryIndex">Selected memory index.</param>
        /// <param name="speed">Speed to change to.</param>
        void SetSelectedSpeed(int memoryIndex, int speed);

        /// <summary>
        /// Toggles the stimulus enabled for the custom memory.
        /// </summary>
        void SetTinnitusStimulusEnabledForCustomMemory(bool enable);
    }
}
