using System.Collections.Generic;
using Zenrovio.Dormerex.Audiology.Definition;

namespace Zenrovio.Dormerex.Audiology.TargetGeneration
{
    /// <summary>
    /// What TargetManager.GetTarget needs to build the target of one side: the instrument's style,
    /// family, acoustics and memory environment. A new instance targets the Normal environment with
    /// no receiver part name and no 2cc gain caps.
    /// </summary>
    public class TargetCreationParameters
    {
        public TargetCreationParameters()
        {
            MemoryEnvironment = MemoryEnvironment.Normal;
            ReceiverPartName = string.Empty;
        }

        public Side Side { get; set; }

        public bool UseBinauralCorrection { get; set; }

        public int NumberOfChannels { get; set; }

        public Style Style { get; set; }

        public FitDepth FitDepth { get; set; }

        public ProductFamily ProductFamily { get; set; }

        public AcousticPlumbingItem AcousticPlumbingItem { get; set; }

        public Transducer_Type TransducerType { get; set; }

        public IAcousticOption AcousticOptionWithVent { get; set; }

        public MemoryEnvironment MemoryEnvironment { get; set; }

        public string ReceiverPartName { get; set; }

        public IFrequencySetProvider FrequencySetProvider { get; set; }

        /// <summary>
        /// The largest 2cc gain per hardware platform that stays out of the output compression
        /// limiter; null when no caps apply.
        /// </summary>
        public IDictionary<string, double[]> Max2CCGainAllowed { get; set; }

        public bool ApplySpatialHearingOffsets { get; set; }

        public bool IsWidebandOCL { get; set; }

        public bool ApplySteepHighFrequencyRollOff { get; set; }
    }
}
