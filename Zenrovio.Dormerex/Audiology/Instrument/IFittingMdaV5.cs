using System;
using Zenrovio.Dormerex.Audiology.Definition;

namespace Zenrovio.Dormerex.Audiology.Instrument
{
    /// <summary>
    /// a fitting mda with experience corrections etc.
    /// </summary>
    public interface IFittingMdaV5 : IFittingMdaV2
    {
        /// <summary>
        /// Gets the Music Adaptation Level
        /// </summary>
        int GetMusicAdaptationLevel( int memoryIndex );

        /// <summary>
        /// Sets the Music Adaptation Level in the xml
        /// </summary>
        void SetMusicAdaptationLevel( int memoryIndex, int value );

        /// <summary>
        /// E2E - flag wether E2E Memory feature is enabled in the storage
        /// </summary>
        bool E2EMemoryEnabled { get; set; }
        /// <summary>
        /// E2E - flag wether E2E Volume Control feature is enabled in the storage
        /// </summary>
        bool E2EVolumeControlEnabled { get; set; }
        /// <summary>
        /// E2E - flag wether E2E Mute feature is enabled in the storage
        /// </summary>
        bool E2EMuteEnabled { get; set; }
        /// <summary>
        /// E2E - flag wether E2E Tinnitus feature is enabled in the storage
        /// </summary>
        bool E2ETinnitusEnabled { get; set; }
    }
}
