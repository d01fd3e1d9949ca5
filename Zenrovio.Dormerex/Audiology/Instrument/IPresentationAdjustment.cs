using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Engineering.Firmware;

namespace Zenrovio.Dormerex.Audiology.Instrument
{
    /// <summary>
    /// A specific adjustment that knows its presentation state -- the presentation adjustment
    /// is exposed on the IAudiologyInstrument.
    /// </summary>
    public interface IPresentationAdjustment
    {
        /// <summary>
        /// How the indicator is currently presented.
        /// </summary>
        IndicatorPresentationType CurrentPresentationType { get; }
         
        /// <summary>
        /// True when speech indicators can be used.
        /// </summary>
        bool IsSpeechAvailable { get; }
    }
}
