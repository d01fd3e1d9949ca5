/*
 * Holds the tinnitus level step size and writes the full 35-entry table around an anchor index:
 * the values rise by the step up to the reserve-output limit and fall below the anchor to the
 * attenuation limit. It reads the positions of the reserve-output and attenuation-limit
 * adjustments by name, so both must be registered on the instrument.
 * CalculateMyValueBasedOnParameters recovers the step size from the stored table. Whether the
 * adjustment is enabled and which taper name it uses depend on the same circuit feature and, for
 * enabling, on a V6 fitting MDA.
 */
using System;
using System.Globalization;
using Zenrovio.Dormerex.Audiology.Feature.Adjustment.Common;
using Zenrovio.Dormerex.Audiology.Feature.Providers.Tatra.TinnitusUserControl;
using Zenrovio.Dormerex.Audiology.Feature.Providers.Tatra.TinnitusUserControl.Adjustments;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;
using Zenrovio.Dormerex.Audiology.Definition;

namespace Zenrovio.Dormerex.Audiology.Feature.Providers.Tesla.TinnitusUserControl.Adjustments
{
    public class TeslaTinnitusLevelControlStepSize : TinnitusLevelControlStepSize, IFunctionLikeDRUC
    {
        protected const int TinnitusParamCount = 35;
        protected override int ParameterCount { get { return TinnitusParamCount; } }

        public TeslaTinnitusLevelControlStepSize(ITaperLookup<TinnitusLevelControlStepSize> taperLookup) : base(taperLookup)
        {
        }

        protected override void OnParentSet()
        {
            m_taper = TaperLookup.GetNamedAdjustmentTaper(this, AdjustmentTaperName);
            UpdateEnabledState();
        }

        /// <summary>
        /// When the feature is supported, "_DigitalRotary" is appended; if the result equals
        /// "TinnitusLevelControlStepSize_DigitalRotary", the Tesla taper lookup returns the
        /// single-step {2} taper instead of {2, 4}.
        /// </summary>
        protected override string AdjustmentTaperName
        {
            get
            {
                string name = base.m_name;
                if (base.m_parentInstrument.Definition.SupportsCircuitFeature(CircuitFeatures.TakeCtlPlcBlkStpSizTaperFromCapp))
                    name += "_DigitalRotary";

                return name;
            }
        }

        public override void SetTinnitusLevelControlRangeParameters()
        {
            var parentInstrument = (HIAInstrument)ParentInstrument;
            int reserveOutputPosition = ParentInstrument.Adjustments["TinnitusLevelControlReserveOutput"].Position;
            int attenuationLimitPosition = ParentInstrument.Adjustments["TinnitusLevelControlAttenuationLimit"].Position;

            parentInstrument.SetParamValue(MemoryTypeID.ActiveMemory, ParamIdentifier.Instrument12, 18);
            int paramPosition = (int)parentInstrument.GetParamValue(MemoryTypeID.ActiveMemory, ParamIdentifier.Instrument12);

            // The upward half matches the reserve-output class: every entry above the anchor
            // climbs by the step value until it reaches step times reserve position.
            int stepSizeValue = (int)Taper[Position];
            int val = stepSizeValue * reserveOutputPosition;

            int val2 = 0;
            parentInstrument.SetParamValue(MemoryTypeID.ActiveMemory, ParamIdentifier.Instrument2, paramPosition, val2, false);
            for (int i = paramPosition + 1; i < ParameterCount; i++)
            {
                if (val2 == val)
                    val2 = val;
                else
                    val2 += stepSizeValue;

                parentInstrument.SetParamValue(MemoryTypeID.ActiveMemory, ParamIdentifier.Instrument2, i, val2, false);
            }

            // Downward limit example: step 2 and attenuation position 2 give -6, so indices 17, 16
            // and 15 get -2, -4 and -6, and indices 14 to 0 stay at -6.
            val = stepSizeValue * ((attenuationLimitPosition + 1) * -1);

            val2 = 0;
            for (int i = paramPosition - 1; i >= 0; i--)
            {
                if (val2 == val)
                    val2 = val;
                else
                    val2 -= stepSizeValue;

                parentInstrument.SetParamValue(MemoryTypeID.ActiveMemory, ParamIdentifier.Instrument2, i, val2, false);
            }
        }

        /// <summary>
        /// Recovers the step size as the first positive rise between neighbouring entries. In the
        /// table above, index 16 (-4) minus index 15 (-6) returns 2.
        /// </summary>
        protected override int CalculateMyValueBasedOnParameters()
        {
            var parentInstrument = (HIAInstrument)ParentInstrument;
            var paramPosition = (int)parentInstrument.GetParamValue(MemoryTypeID.ActiveMemory, ParamIdentifier.Instrument12);

            double[] arr = new double[ParameterCount];
            for (int index = 0; index < ParameterCount; index++)
            {
                arr[index] = parentInstrument.GetParamValue(MemoryTypeID.ActiveMemory, ParamIdentifier.Instrument2, index);

                if (index > 0 && arr[index] - arr[index - 1] > 0)
                    return Convert.ToInt32(Math.Abs(arr[index] - arr[index - 1]), CultureInfo.InvariantCulture);
            }

            // This is reached only if no entry rises over the one before it; the result is then
            // the absolute gap across the anchor.
            return Convert.ToInt32(Math.Abs(arr[paramPosition] - arr[paramPosition - 1]), CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Steps up equal the reserve-output position. Steps down are the attenuation-limit
        /// position plus one, or 1 when that adjustment is missing.
        /// </summary>
        public override StepsUpAndDownBasedOnStepSizeAndReserveOutput GetStepUpAndDownForStepSizeAndReserveOutput(int stepSizePosition, int reserveOutputPosition)
        {
            int maxReserveOutputPosition = 0;
            if (ParentInstrument.Adjustments["TinnitusLevelControlAttenuationLimit"] != null)
                maxReserveOutputPosition = ParentInstrument.Adjustments["TinnitusLevelControlAttenuationLimit"].Position;

            var stepsUpAndDown = new StepsUpAndDownBasedOnStepSizeAndReserveOutput
            {
                NumberOfStepsUpFromUseOutput = reserveOutputPosition,
                NumberOfStepsDownFromUseOutput = maxReserveOutputPosition + 1
            };

            return stepsUpAndDown;
        }

        public void StartFunctioningLikeDRUC(int newPosition)
        {
            // This calls the base OnParentSet, not the override above, so the named-taper lookup
            // and the enable check in this class are skipped here.
            base.OnParentSet();
            m_position = newPosition;
            m_performanceListFilled = false;
            CalculateAndSetPerformanceString(m_position);
            OnTaperChanged(EventArgs.Empty);
        }

        public void StopFunctioningLikeDRUC(int newPosition)
        {
            StartFunctioningLikeDRUC(newPosition);
        }

        private void UpdateEnabledState()
        {
            var fittingMDAv6 = base.ParentInstrument.FittingMDA as IFittingMdaV6;

            // The && binds first: the adjustment is disabled when a V6 MDA reports digital-rotary
            // behaviour, or whenever the circuit feature is supported.
            if (fittingMDAv6 != null && fittingMDAv6.FunctionsLikeDigitalRotaryTinnitus || base.ParentInstrument.Definition.SupportsCircuitFeature(CircuitFeatures.TakeCtlPlcBlkStpSizTaperFromCapp))
                SetEnabled(false);
        }

        public override void Enable(bool enable)
        {
            var fittingMDAv6 = ParentInstrument.FittingMDA as IFittingMdaV6;

            // The same condition as UpdateEnabledState wins over the caller, so enable(true) still
            // leaves the adjustment disabled when it holds.
            if (fittingMDAv6 != null && fittingMDAv6.FunctionsLikeDigitalRotaryTinnitus ||
            base.ParentInstrument.Definition.SupportsCircuitFeature(CircuitFeatures.TakeCtlPlcBlkStpSizTaperFromCapp))
            {
                SetEnabled(false);
                return;
            }
            
            SetEnabled(enable);
        }
    }
}
