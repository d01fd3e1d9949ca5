using System;
using System.Collections.Generic;
using System.Linq;

using Zenrovio.Framework;
using Zenrovio.Framework.Collections;
using Zenrovio.Framework.Logging;
using Zenrovio.Dormerex.Audiology;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments;
using Zenrovio.Dormerex.Engineering;
using Zenrovio.Dormerex.Engineering.Firmware.Interfaces;
using Zenrovio.Dormerex.Engineering.Instrument;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia
{
    /// <summary>
    /// Platform independent base class of a hearing instrument
    /// (Supports non-thread-safe access)
    /// </summary>
    public abstract partial class HIAInstrument : AudiologyInstrumentBase
    {
        private static bool _mfgSettingsMessageHasBeenShown = false;
        protected static readonly ILog m_log = BasicLogManager.GetLogger(typeof(HIAInstrument)); // for logging

        /// <summary>
        /// Gets the Force Outputs firing rates.
        /// </summary>
        /// <param name="memoryIndex">Index of the memory.</param>
        /// <returns></returns>
        protected Curve GetFOG50(int memoryIndex)
        {
            IMemory memory = GetMemory(memoryIndex);

            // Event suppression is ended in the outer finally block, so it is always released even
            // if forcing the settings fails.
            BeginModelChangedAndAdjPosChangedEventSuppression(memoryIndex);
            FireUndoTransactionBegin("THIS WILL BE ROLLEDBACK");
            try
            {
                // A new adjustment transaction is opened only if none is active; otherwise the
                // using statement receives null and disposes nothing.
                using (CurrentlyInAdjustmentChangeTransaction ? null : BeginAdjustmentChangeTransaction(true))
                using (memory.GetGainControlConstraintSuppressor().BeginSuppressionScope())
                {
                    List<int> gLoudBefore = new List<int>();
                    List<int> mclBefore = new List<int>();
                    List<int> gainBefore = new List<int>();

                    foreach (IChannel ch in memory.Channels)
                    {
                        IChannelAdjustment gLoud = ch.Adjustments["GLoud"];
                        IChannelAdjustment mcl = ch.Adjustments["MaxOutput"];
                        IAdjustment gain = memory.Bands[ch.ChannelIndex].Adjustment;

                        gLoudBefore.Add(gLoud.Position);
                        mclBefore.Add(mcl.Position);
                        gainBefore.Add(gain.Position);

                        // Force Output Rates are to be computed with the outputs force to specific limits,
                        // and gain forced to zero dB.
                        mcl.SetToMax();
                        // gLoud is set to the current gain first so it moves together with gain on
                        // its way to zero rather than being set independently.
                        gLoud.Position = gain.Position;
                        gain.Position = 0; //to v5 spec, gain forced to 0
                        gLoud.Position = 0;
                    }

                    // Force Noise Management off
                    // (This is a workaround because endIntenseELCSchedulerActivated events
                    // are being sent by the fitting software even when the feature is off
                    // so therefore MCL will be changed in the Model based on that).

                    IAdjustment noiseMgt = memory.Adjustments["QuietGainReduction"]
                                        ?? memory.Adjustments["Expansion"];
                    // Stays zero when neither noise management adjustment exists; it is only
                    // written back when noiseMgt was found.
                    int noiseMgtBefore = 0;

                    if (noiseMgt != null)
                    {
                        noiseMgtBefore = noiseMgt.Position;
                        noiseMgt.Position = 0;
                    }

                    HIAAdjustmentBase volumeControlGainAdjustment = VolumeControlManager.GainAdjustment as HIAAdjustmentBase;
                    int volumeControlPosition = 0;

                    if (volumeControlGainAdjustment != null)
                    {
                        volumeControlPosition = volumeControlGainAdjustment.Position;
                        //	NO EVENT TO UPDATE THE MODEL
                        volumeControlGainAdjustment.SetPositionInternally(0);
                    }

                    // Coupler and stimulus are saved here and put back in the finally block after
                    // the curve is read with fixed values.
                    Coupler coupler = Model.Coupler;
                    InputStimulus inputStimulus = Model.InputStimulus;

                    Model.Coupler = Coupler.I0cm;
                    Model.InputStimulus = InputStimulus.Isn65;

                    // The try/finally restores every forced setting even when the model read
                    // throws, so the memory is always left as it was before the call.
                    try
                    {
                        // The flag is cleared in the finally block, so it stays true only while
                        // the forced settings are in place.
                        _fog50CalcInProgress = true;
                        Curve fog50 = Model.GetAcousticOutput(memory.MemoryIndex, ModelConsumerType.HAToReal, 50d);
                        // Resampling to the provider's frequencies gives the model curve and the
                        // HearClear offset the same frequency points before they are subtracted.
                        fog50 = Curve.SpectralConvert(fog50, Model.FrequencySetProvider.CurveFrequencies);

                        Curve hc = this.GetHearClearOffset(this.EngineeringInstrument);
                        if (hc != null)
                        {
                            hc = Curve.SpectralConvert(hc, Model.FrequencySetProvider.CurveFrequencies);
                            // The HearClear offset is removed only when the model data holds that
                            // component; otherwise the curve is left untouched.
                            fog50 = fog50.SubtractCurve(hc);
                        }

                        // Subtracting the 50 dB input turns output into gain; for example an
                        // output of 80 dB at a frequency gives 30 dB.
                        fog50 = fog50.SubtractCurve(50);

                        return fog50;
                    }
                    finally
                    {
                        _fog50CalcInProgress = false;

                        foreach (IChannel ch in memory.Channels)
                        {
                            IChannelAdjustment gLoud = ch.Adjustments["GLoud"];
                            IChannelAdjustment mcl = ch.Adjustments["MaxOutput"];
                            IAdjustment gain = memory.Bands[ch.ChannelIndex].Adjustment;

                            // Restore runs in reverse order of forcing: gain before GLoud, then
                            // MaxOutput last. The before lists are indexed by ChannelIndex, which
                            // assumes channels are enumerated in index order starting at zero.
                            gain.Position = gainBefore[ch.ChannelIndex];
                            gLoud.Position = gLoudBefore[ch.ChannelIndex];
                            mcl.Position = mclBefore[ch.ChannelIndex];
                        }

                        // Restore Noise Mgt
                        if (noiseMgt != null)
                        {
                            noiseMgt.Position = noiseMgtBefore;
                        }

                        if (volumeControlGainAdjustment != null)
                        {
                            volumeControlGainAdjustment.SetPositionInternally(volumeControlPosition);
                        }

                        Model.Coupler = coupler;
                        Model.InputStimulus = inputStimulus;
                    }
                }
            }
            finally
            {
                // Aborting the undo transaction discards the undo entries produced by the forced
                // positions, so the temporary changes never appear as a user action.
                FireUndoTransactionAbort();  // Tool gets confused when gain is set to Max!
                EndModelChangedAndAdjPosChangedEventSuppression(memoryIndex);
            }
        }

        private Curve GetHearClearOffset(EngineeringInstrument ei)
        {
            // Returns null when the model has no HearClear data; the caller skips the offset in
            // that case.
            if (!ei.Model.ModelData.Contains(ModelDataComponent.HearClear))
                return null;
            return new Curve(ei.Model.ModelData.GetValueSet(ModelDataComponent.HearClear));
        }

        //! Values should never change!  They MUST match their corresponding ARS "current_psocObjects" enum Must match what is in aceUsbC5.h
        [Flags]
        protected enum FeatureOfAI
        {
            None = 0x0000,
            MultiMemory2 = 0x0002,  //  2 memories (1=HA, 2=T)
            MultiMemory4 = 0x0004,  //  4 memories (1=HA, 2=T, 3=HA+T, 4=AUC)
            SingleMemory = 0x0008,  //  1 memories (1=HA)

            Directional = 0x0010,               //  Required to select AI3-Ax and AI3_Bx

            AutomaticTelephoneResponse = 0x0020, //  Required to select AIATx
            InductionCoil = 0x0040,  // Require to select AI--x, AIC-x, AICYx, AIC-A, AICYB 
            AutomaticTelecoil = 0x0080, // Required to select AI--A, AIC-A, AICYA 
            ProgrammableTelecoil = 0x0100, // Required to select AI--B, AIC-B, AICYB, ATR-B 

            /// <summary>
            /// Combined values use + on distinct single bits, which gives the same result as a
            /// bitwise OR.
            /// </summary>
            MultiMemory4WithInductionCoil = MultiMemory4 + InductionCoil,                  //  Nova XBT & Entour XT
            /// <summary>
            /// 0x0100 is the ProgrammableTelecoil bit, so this value equals MultiMemory4 plus
            /// ProgrammableTelecoil.
            /// </summary>
            MultiMemory4WithInductionCoilNoGMR = MultiMemory4 + 0x0100,   //  LP
            PDIMultiMemory4WithInductionCoilNoGMR = MultiMemory4WithInductionCoilNoGMR + 0x0010,    //  LP LF 

            MultiMemory4WithATR = MultiMemory4 + AutomaticTelephoneResponse,                //  Explorer ATE
            PDIMultiMemory4 = Directional + MultiMemory4,                                   //  Ion

            PDIMultiMemory4WithInductionCoil = PDIMultiMemory4 + InductionCoil,                            //  Lucia
            PDIMultiMemory4WithATR = PDIMultiMemory4 + AutomaticTelephoneResponse,                         //  Lightspeed ATR
            MultiMemory2WithATR = MultiMemory2 + AutomaticTelephoneResponse,
            PDIMultiMemory2WithATR = Directional + MultiMemory2WithATR,                   //  Lucia ATR

            MultiMemory2WithAUC = MultiMemory2 + AutomaticTelecoil,
            PDIMultiMemory2WithAUC = Directional + MultiMemory2WithAUC,

            // The Tatra manufacturing offsets name these features (single bits after the ones above).
            ReceiverOverheating = 0x0200,
            LinearOnly = 0x0400,
            NonKnowlesFeedbackRiskImmunity = 0x0800,
            DirectionalHearingAssistance = 0x1000,
            MicDegradationDecompEasyDirectionality = 0x2000,
            WDRCandLimiting = 0x4000,
            FullFeedbackRiskImmunity = 0x8000
        }
    }
}
