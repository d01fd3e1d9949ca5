using System.Collections.Generic;

namespace Zenrovio.Dormerex.Engineering.Instrument
{
    /// <summary>
    /// A model that gives the response of the instrument to an input spectrum.
    /// </summary>
    public interface IModelCalculation
    {
        /// <summary>
        /// The response of the given calculation to the input spectrum (frequency in Hz to
        /// level in dB) for one memory, at the input's frequencies.
        /// </summary>
        SortedList<int, double> CalculateResponse(ModelCalculationType calculationType, StimulisMode stimulusMode, int memoryIndex, SortedList<int, double> input);
    }
}
