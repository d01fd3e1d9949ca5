using Zenrovio.Dormerex.Audiology.Instrument;
using System;
using System.Threading;
using evlaLio.Common;

namespace evlaLio.Audiology
{
    /// <summary>
    /// Indicator tones that can be played on an instrument.
    /// </summary>
    public enum IndicatorTone
    {
        Phone,
        Social,
        Schedule,
        Email
    }

    /// <summary>
    /// Enum for memory indicating whether or not auto stream is on, off, unknown or inconsistent
    /// </summary>
    public enum AutoStreamState
    {
        /// <summary>
        /// On and Off are what the Tesla provider returns. Unknown and Inconsistent are the other
        /// states an IFitting implementation can report, for example when sides disagree.
        /// </summary>
        On,
        Off,
        Unknown,
        Inconsistent
    };

    /// <summary>
    /// Types for noise management.
    /// </summary>
    public enum NoiseManagementType
    {
        SpeechAndNoise,
        WindNoise,
        MachineNoise,
        Directionality,
        Restaurant = SpeechAndNoise,
        SpeechInNoise = SpeechAndNoise,
        Wind = WindNoise,
        Noise = MachineNoise,
        Tv = Directionality
    }

    /// <summary>
    /// Describes the user interface needed to manipulate the a fitting session (sound point) 
    /// </summary>
    public interface IFitting
    {
        /// <summary>
        /// Gets the Sides created.  Only valid after OnCreated has fired
        /// </summary>
        FittingSide CreatedSides { get; }

        /// <summary>
        /// Gets the SoundPoint for this fitting session.  Only valid after OnCreated has fired
        /// </summary>
        ISoundpoint SoundPoint { get; }

        /// <summary>
        /// Returns the IAudiologyInstrument object for the given side of this sound point
        /// </summary>
        /// <param name="side">For which side</param>
        /// <returns>The IAudiologyInstrument for the requested side</returns>
        IAudiologyInstrument Instrument(FittingSide side);

        /// <summary>
        /// Writes a footprint, in the JSON form produced by MemoryFootprint, as the custom memory
        /// on one side, with parentIndex naming the base memory.
        /// </summary>
        void WriteCustomMemory(string footprint, int parentIndex, FittingSide side);

        /// <summary>
        /// Asynchronously pushes a custom memory to all side (in parallel) with the provided cancellation token.
        /// </summary>
        /// <param name="cancellationToken">Cancellation token</param>
        void PushCustomMemory(CancellationToken cancellationToken);

        /// <summary>
        /// Asynchronously pushes a custom memory to a single side with the provided cancellation token.
        /// </summary>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <param name="side">Side.</param>
        void PushCustomStreamingMemory(CancellationToken cancellationToken, FittingSide side);

        /// <summary>
        /// Load the parameters to the stream parameters
        /// </summary>
        /// <param name="footprint">The footprint with the stream parameters</param>
        /// <param name="parentIndex">The index of the parent memory</param>
        /// <param name="side">The hearing aid to write it to</param>
        void WriteCustomStreamingMemory(string footprint, int parentIndex, FittingSide side);

        /// <summary>
        /// Toggles the auto stream state.
        /// </summary>
        /// <param name="enable">Should enable or disable</param>
        void ToggleAutoStreamState(bool enable);

        /// <summary>
        /// Gets the AutoStreamState
        /// </summary>
        /// <param name="side">Side to check.</param>
        /// <returns>AutoStreamState</returns>
        AutoStreamState AutoStreamEnabledState(FittingSide side);

        /// <summary>
        /// Fired when this sound point is fully loaded
        /// </summary>
        event EventHandler OnCreated;

        /// <summary>
        /// Get the power on gain percentage to be used for setting power-on gain.
        /// </summary>
        /// <param name="side">Side which to check.</param>
        /// <returns>Power on gain percentage</returns>
        double GetPowerOnGainPercentage(FittingSide side);

        /// <summary>
        /// Gets the memory footprint.
        /// </summary>
        /// <param name="side">Side which to retrieve the memory from.</param>
        /// <param name="presetMemoryIndex">Index of memory to use.</param>
        /// <returns>Serialized string representing the memory.</returns>
        string GetMemoryFootprint(FittingSide side, int presetMemoryIndex);

        /// <summary>
        /// Gets the memory footprint of the using parameter comparison of selected memory index and parent index.
        /// </summary>
        /// <param name="side">Side which to retrieve memory from.</param>
        /// <param name="presetMemoryIndex">Selected memory to use.</param>
        /// <param name="parentMemoryIndex">Parent memory to use.</param>
        /// <returns>Serialized string representing the memory.</returns>
        string GetMemoryFootprintFromParameterComparison(FittingSide side, int presetMemoryIndex, int parentMemoryIndex);
        /// <summary>
        /// a function to get name of the hearing aid (MobileCore does not directly have an hia object)
        /// </summary>
        string GetHearingAidStyle(FittingSide side);

        /// <summary>
        /// Gets the appropriate parent index for the provided footprint.  Only useful for memories with customizable core parameters.
        /// </summary>
        /// <param name="side">Side to use.</param>
        /// <param name="footprint">Memory footprint to use to find the parent.</param>
        /// <returns>Parent index for the provided memory.</returns>
        int FindParentIndex(FittingSide side, string footprint);

        /// <summary>
        /// Gets the tinnitus selected speed.
        /// </summary>
        /// <param name="side">Which hearing aid.</param>
        /// <param name="memoryIndex">Selected memory index to set.</param>
        /// <returns>The position of the selected option.</returns>
        int GetTinnitusSelectedSpeed(FittingSide side, int memoryIndex);

        /// <summary>
        /// Sets the tinnitus selected speed.
        /// </summary>
        /// <param name="side">Which hearing aid.</param>
        /// <param name="memoryIndex">Selected memory index to set.</param>
        /// <param name="speed">Selected speed to set.</param>
        void SetTinnitusSelectedSpeed(FittingSide side, int memoryIndex, int speed);

        /// <summary>
        /// Writes the tinnitus speed.
        /// </summary>
        /// <param name="side">Which hearing aid.</param>
        /// <param name="memoryIndex">Selected memory index to wrie.</param>
        void WriteTinnitusSpeed(FittingSide side, int memoryIndex);

        /// <summary>
        /// Sets the tinnitus enabled for custom memory write.
        /// </summary>
        /// <param name="side">Which hearing aid.</param>
        /// <param name="enable">Enable or disable.</param>
        void SetTinnitusEnabledForCustomMemoryWrite(FittingSide side, bool enable);

        /// <summary>
        /// Enables the ancs beep notifications.
        /// </summary>
        /// <param name="enable">Enable or disable.</param>
        void EnableANCSNotifications(bool enable);

        /// <summary>
        /// Is ANCS notification enabled.
        /// </summary>
        /// <returns>True or false value.</returns>
        bool IsANCSNotificationsEnabled();

        /// <summary>
        /// Plays a tone on the specified side.
        /// </summary>
        /// <param name="side">Which Side</param>
        /// <param name="tone">Which Tone</param>
        /// <param name="playRepeat">Should it repeat.</param>
        void PlayTone(FittingSide side, IndicatorTone tone, bool playRepeat);

        /// <summary>
        /// Sets the noise management adjustment at the selected type to the given position for the memory at the memory index.
        /// </summary>
        /// <param name="side">Which side.</param>
        /// <param name="type">Which noise management to adjust.</param>
        /// <param name="memoryIndex">Which memory to adjust.</param>
        /// <param name="position">Which position to adjust to.</param>
        void SetNoiseManagementAdjustment(FittingSide side, NoiseManagementType type, int memoryIndex, int position);
        /// <summary>
        /// Sends to the instrument the noise management positions set earlier with
        /// SetNoiseManagementAdjustment for this memory and side.
        /// </summary>
        void WriteNoiseManagementAdjustment(FittingSide side, int memoryIndex);

        /// <summary>
        /// Gets the position of the given noise management type for the selected memory index.
        /// </summary>
        /// <param name="side">Which side.</param>
        /// <param name="type">Which noise management to adjust.</param>
        /// <param name="memoryIndex">Which memory to adjust.</param>
        /// <returns>Selected memory position of the noise management.</returns>
        int GetNoiseManagementAdjustment(FittingSide side, NoiseManagementType type, int memoryIndex);

        /// <summary>
        /// Gets the maximum position that the noise management adjustment is able to set to.
        /// </summary>
        /// <param name="side">Which side.</param>
        /// <param name="type">Which noise management to adjust.</param>
        /// <param name="memoryIndex">Which memory to adjust.</param>
        /// <returns>Maximum position value of the noise management.</returns>
        int GetNoiseManagementAdjustmentMaxPosition(FittingSide side, NoiseManagementType type, int memoryIndex);

        /// <summary>
        /// Initialize the sound point tables in case user creates a custom memory.
        /// </summary>
        /// <param name="includesAutostreamingMemory">True or False value.</param>
        void InitializeSoundPointIsAvailable(bool includesAutostreamingMemory);
    }
}
