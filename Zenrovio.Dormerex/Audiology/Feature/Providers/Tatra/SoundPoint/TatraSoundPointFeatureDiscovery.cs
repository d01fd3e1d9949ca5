namespace Zenrovio.Dormerex.Audiology.Feature.Providers.Tatra.SoundPoint
{
    using System;
    using System.ComponentModel.Composition;
    using System.Linq;
    using Zenrovio.Dormerex.Audiology.Feature.SoundPoint.ExternalProviders;
    using Zenrovio.Dormerex.Audiology.Feature.SoundPoint.Interfaces;
    using Zenrovio.Dormerex.Audiology.Instrument;
    using Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100;

    /// <summary>
    /// Finds the sound map of a Tatra instrument for the feature builder. It is supported only
    /// where the builder composed in the SoundPoint support token (the definition supports
    /// SubjectiveSpace). The memory is the host's current one (ISoundPointCurrentFittingVariableProvider),
    /// else the instrument's custom memory; each GetFeature gives a new feature for it.
    /// </summary>
    [Export(typeof(IFeatureDiscovery<IShortRunningFeature>))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class TatraSoundPointFeatureDiscovery : IFeatureDiscovery<IShortRunningFeature>, IFeatureCreator<ISoundPointMobileFeature>
    {
        [Import(AllowDefault = true)]
        private TatraInstrument Instrument { get; set; }

        [Import(AllowDefault = true)]
        private SoundPointFeatureSupportToken SupportToken { get; set; }

        [Import(AllowDefault = true, AllowRecomposition = true)]
        private ISoundPointCurrentFittingVariableProvider CurrentFitting { get; set; }

        [Import(AllowDefault = true, AllowRecomposition = true)]
        private ISoundPointTargetVariableProvider TargetVariables { get; set; }

        public bool IsFeatureSupported
        {
            get { return Instrument != null && SupportToken != null; }
        }

        public bool IsFeatureUsable
        {
            get { return Instrument != null && Instrument.GetMemory(MemoryIndex) != null; }
        }

        public IDisposable Lifetime
        {
            get { return null; }
        }

        public Lazy<ISoundPointMobileFeature> Feature
        {
            get
            {
                TatraInstrument instrument = Instrument;
                int memoryIndex = MemoryIndex;
                ISoundPointTargetVariableProvider targetVariables = TargetVariables;
                return new Lazy<ISoundPointMobileFeature>(() => new TatraSoundPointFeature(instrument, memoryIndex, targetVariables));
            }
        }

        private int MemoryIndex
        {
            get
            {
                if (CurrentFitting != null)
                {
                    return CurrentFitting.CurrentMemoryIndex;
                }
                IMemory custom = Instrument.GetAllMemories().FirstOrDefault(memory => memory.IsCustomMemory);
                return custom != null ? custom.MemoryIndex : 0;
            }
        }
    }
}
