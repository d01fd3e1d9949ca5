/*
 * Models the maximum output curve for one memory. It starts from the receiver saturation data in
 * the model, subtracts a per-channel reduction derived from the peak modeled OCL values and the
 * OutputAdjustA parameters, and adds acoustic plumbing. For some product families it also adds
 * Hear Clear 2. Both the interface entry point and GetPointsForMaxOutputCurveSmoothing feed into
 * the same private calculation, which replaces the result of the curve calculation it is given.
 * InterpolateToAllFrequencies then resamples that result onto the model's full curve frequency
 * set, while display smoothing and model modifications do nothing and no gain-conversion input is
 * produced.
 */
using System;
using System.Linq;
using Zenrovio.Framework;
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments;
using Zenrovio.Dormerex.Engineering;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;
using Zenrovio.Dormerex.Engineering.Instrument;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100.ModelCalculations
{
    public class MaxOutputTatraModelCalculation : ITatraModelCalculation
    {
        /// <summary>
        /// Channel center frequencies, one per channel; each index pairs with the same index in the
        /// peak OCL values and in the per-channel OutputAdjustA reads.
        /// </summary>
        private readonly int[] _channelCenterFrequencies;
        /// <summary>
        /// Edge frequencies that receive copies of the first and last channel reductions, so the
        /// reduction curve reaches them.
        /// </summary>
        private readonly int _startingMaxOutputFrequency;
        private readonly int _endingMaxOutputFrequency;
        private readonly HIAInstrument _mHiaInstrument;

        public MaxOutputTatraModelCalculation(HIAInstrument hiaInstrument, int[] channelCenterFrequencies, int startingFrequency, int endingFrequency)
        {
            _mHiaInstrument = hiaInstrument;
            _channelCenterFrequencies = channelCenterFrequencies;
            _startingMaxOutputFrequency = startingFrequency;
            _endingMaxOutputFrequency = endingFrequency;
        }

        public void CalculateToInstrumentOutput(CurveCalculation outputCalculation, ModelCalculation modelCalculation, AudiologyMetadata metadata)
        {
            // Only the memory index of the model calculation is used; the metadata is ignored.
            CalculateToInstrumentOutput(outputCalculation, modelCalculation.MemoryIndex);
        }

        public FixedFrequencySetCurve GetInputForDirectPath(int[] frequencies)
        {
            // Direct-path input is a flat curve with the value 90 at every requested frequency,
            // independent of memory or instrument state.
            Curve curve = new Curve(frequencies);
            curve.SetAllTo(90);
            return new FixedFrequencySetCurve(curve);
        }

        public void InterpolateToAllFrequencies(CurveCalculation outputCalculation, int[] frequencies)
        {
            Curve resultCurve = outputCalculation.GetResult();
            Curve interpolatedCurve = new Curve(_mHiaInstrument.Model.FrequencySetProvider.CurveFrequencies);
            // Akima interpolation resamples the result onto the model's full curve frequency set,
            // extending linearly below the first and above the last result frequency.
            double[] value = SpectralConverter.ConvertFrequencySet(resultCurve.Keys.ToArray(),
                resultCurve.Values.ToArray(), interpolatedCurve.Keys.ToArray(), InterpolationMethod.Akima,
                ExtensionMethod.Linearly, ExtensionMethod.Linearly);

            // Converted values come back in the order of the target keys, so value i is written to
            // the i-th interpolated frequency.
            for (int index = 0; index < value.Length; index++)
            {
                int key = interpolatedCurve.Keys[index];
                interpolatedCurve[key] = value[index];
            }

            // The interpolated curve is restricted to the caller's frequencies and replaces the
            // result.
            FixedFrequencySetCurve interpolatedTestResults = new FixedFrequencySetCurve(interpolatedCurve, frequencies);
            outputCalculation.SetResult(
                new FixedFrequencySetCurveCalculation(interpolatedTestResults, "Apply Model Smoothing", string.Empty));
        }

        public void ApplyDisplaySmoothing(CurveCalculation outputCalculation, ModelCalculation modelCalculation) { }

        public void ApplyModelModifications(CurveCalculation outputCalculation, ModelCalculation modelCalculation, AudiologyMetadata metadata) { }

        public CurveCalculation CreateInputCalculationForConversionToGain(ModelCalculation modelCalculation, AudiologyMetadata metadata)
        {
            // Max output provides no gain-conversion input, so callers receive null.
            return null;
        }

        public CurveCalculation GetPointsForMaxOutputCurveSmoothing(int currentMemoryIndex)
        {
            // Builds a broadband response calculation and fills it with the max output curve for
            // the given memory.
            CurveCalculation outputCalculation = FixedFrequencySetCurveCalculation.CreateResponseCalculation(110, InputStimulus.Broadband);
            CalculateToInstrumentOutput(outputCalculation, currentMemoryIndex);
            return outputCalculation;
        }

        private void CalculateToInstrumentOutput(CurveCalculation outputCalculation, int currentMemoryIndex)
        {
            EngineeringInstrument engrInstrument = (EngineeringInstrument)_mHiaInstrument;
            if (engrInstrument == null)
            {
                throw new NullReferenceException(
                    "Casting the audiology instrument to an engineering instrument failed.");
            }

            // Peak OCL values come from the MaxOutput adjustment on channel 0 and must hold at
            // least one value per channel center frequency.
            double[] peakModeledOCLsValues =
                ((((_mHiaInstrument.GetMemory(currentMemoryIndex).Channels)[0].Adjustments["MaxOutput"]) as
                    HIAMaxOutputAdjustment)).PeakModeledOCLValues;
            // Firmware memory type used for the per-channel OutputAdjustA reads below.
            var memType = _mHiaInstrument.GetMemoryType(CommonAdjustmentFunctions.GetFirmwareMemory(currentMemoryIndex));


            Curve spectrumReductionCurve = new Curve(_channelCenterFrequencies.Length);
            for (int index = 0; index < _channelCenterFrequencies.Length; ++index)
            {
                double outputAdjustADatapointValue = engrInstrument.GetParamValue(memType,
                    FirmwareParameters.OutputAdjustA, index);
                // The reduction is clamped at zero. A peak of 112 with OutputAdjustA 105 gives 7,
                // while a peak of 100 with OutputAdjustA 105 gives 0 rather than -5.
                double spectrumReductionValue = Math.Max(0, peakModeledOCLsValues[index] - outputAdjustADatapointValue);
                spectrumReductionCurve.Add(_channelCenterFrequencies[index], spectrumReductionValue);
            }
            // Copies the values of the first and last entries to the starting and ending
            // frequencies, so the reduction holds flat out to them.
            spectrumReductionCurve.Add(_startingMaxOutputFrequency, spectrumReductionCurve.Values.First());
            spectrumReductionCurve.Add(_endingMaxOutputFrequency, spectrumReductionCurve.Values.Last());
            int[] frequencies = spectrumReductionCurve.Keys.ToArray();
            var modelComponent = ModelDataComponent.Output150dB90dB;
            // Output150dB70dB replaces the default Output150dB90dB only when ADRCActive is defined
            // on Memory3, equals 1 and the model carries that component. ADRCActive is read from
            // Memory3 whatever memory is being calculated, and the definition check runs first so
            // an undefined parameter is not read.
            if (_mHiaInstrument.GetParamDefinition(MemoryTypeID.Memory3, FirmwareParameters.ADRCActive, 0) != null && _mHiaInstrument.GetParamValue(MemoryTypeID.Memory3, FirmwareParameters.ADRCActive, 0) == 1.0)
            {
                if (engrInstrument.Model.ModelData.Contains(ModelDataComponent.Output150dB70dB))
                {
                    modelComponent = ModelDataComponent.Output150dB70dB;
                }
            }
            FixedFrequencySetCurve receiverSaturationCurve =
                new FixedFrequencySetCurve(new Curve(engrInstrument.Model.ModelData.GetValueSet(modelComponent)),
                    frequencies);
            FixedFrequencySetCurve tympCRCurve;
            // Without TympCR data, the plumbing term falls back to a curve built only on the
            // frequency set.
            if (!engrInstrument.Model.ModelData.Contains(ModelDataComponent.TympCR))
            {
                tympCRCurve = new FixedFrequencySetCurve(frequencies);
            }
            else
            {
                tympCRCurve =
                    new FixedFrequencySetCurve(engrInstrument.Model.ModelData.GetValueSet(ModelDataComponent.TympCR),
                        frequencies);
            }

            FixedFrequencySetCurveCalculation staticCalculation =
                new FixedFrequencySetCurveCalculation(receiverSaturationCurve, "Receiver Saturation", string.Empty);
            // The result is built in order: receiver saturation, minus the OCL reduction, plus
            // acoustic plumbing.
            outputCalculation.SetResult(staticCalculation);
            outputCalculation.Subtract(new FixedFrequencySetCurveCalculation(
                spectrumReductionCurve, "OCL Threshold Reduction", string.Empty));
            outputCalculation.Add(new FixedFrequencySetCurveCalculation(tympCRCurve, "Acoustic Plumbing", string.Empty));

            // Hear Clear 2 is added only for product families older than Koala whose model data
            // contains it.
            if (!_mHiaInstrument.Definition.AudiologyInstrumentConfig.ProductFamily.IsKoalaOrNewerProductFamily() &&
                engrInstrument.Model.ModelData.Contains(ModelDataComponent.HearClear2))
            {
                FixedFrequencySetCurve hearClear2Curve =
                    new FixedFrequencySetCurve(engrInstrument.Model.ModelData.GetValueSet(ModelDataComponent.HearClear2), frequencies);
                outputCalculation.Add(new FixedFrequencySetCurveCalculation(hearClear2Curve, "Hear Clear 2",
                    string.Empty));
            }
        }
    }
}
