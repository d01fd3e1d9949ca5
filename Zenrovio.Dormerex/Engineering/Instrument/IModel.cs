using System.Collections.Generic;
using System;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;

namespace Zenrovio.Dormerex.Engineering.Instrument
{
    /// <summary>
    /// The engineering model of an instrument: the measurement data its acoustic responses are
    /// calculated from. ModelChanged tells, per memory index, that responses must be calculated
    /// again.
    /// </summary>
    public interface IModel : IModelCalculation
    {
        event EventHandler<ModelChangedEventArgs> ModelChanged;

        ModelData ModelData { get; }

        /// <summary>
        /// The value of a model calculation at a frequency (Hz) for a memory.
        /// </summary>
        double GetResultValue(ModelCalculationType calculationType, MemoryTypeID memoryType, int frequency);

        /// <summary>
        /// The value of a model calculation at the frequency of the given element, for a memory
        /// by its index; the element passed in is left as it is.
        /// </summary>
        ModelElement CalculateResponsePoint(ModelCalculationType calculationType, int memoryIndex, ModelElement element);

        /// <summary>
        /// The model calculation at each frequency (Hz) of the input curve, for a memory by its
        /// index, a stimulus and an input level (dB SPL).
        /// </summary>
        SortedList<int, double> CalculateResponse(ModelCalculationType calculationType, StimulisMode stimulisMode, int memoryIndex,
            SortedList<int, double> input, int inputLevel = 0, bool cacheResult = false);

        /// <summary>
        /// Collects the curves of the calculations while it runs.
        /// </summary>
        ModelCurveCache ModelCurveCache { get; }
    }
}
