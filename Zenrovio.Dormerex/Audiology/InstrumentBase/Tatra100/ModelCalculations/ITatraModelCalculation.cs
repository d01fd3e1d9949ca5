/*
 * Contract for the steps of a Tatra model curve calculation. It builds an input curve for
 * conversion to gain, reads input for the direct path at given frequencies, and applies model
 * modifications and display smoothing. It also interpolates to all frequencies and produces the
 * instrument output.
 */
using Zenrovio.Dormerex.Audiology.Instrument;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100.ModelCalculations
{
    public interface ITatraModelCalculation
    {
        void CalculateToInstrumentOutput(CurveCalculation outputCalculation, ModelCalculation modelCalculation,
            AudiologyMetadata metadata);

        FixedFrequencySetCurve GetInputForDirectPath(int[] frequencies);

        void InterpolateToAllFrequencies(CurveCalculation outputCalculation, int[] frequencies);

        void ApplyDisplaySmoothing(CurveCalculation outputCalculation, ModelCalculation modelCalculation);

        void ApplyModelModifications(CurveCalculation outputCalculation, ModelCalculation modelCalculation,
            AudiologyMetadata metadata);

        CurveCalculation CreateInputCalculationForConversionToGain(ModelCalculation modelCalculation,
            AudiologyMetadata metadata);
    }
}
