/*
 * Writes a fixed set of default parameter values into an instrument for a transmitter setup: first
 * global values, then the same values into every memory, then a branch on whether the definition
 * supports spatial bandwidening, and finally a remap of the user-control values. Those
 * user-control values are read back after all the defaults are written. Other helpers in this file
 * list memory environments and memory block IDs, decide whether spatial hearing applies to a
 * memory or environment, and fill a run of tone slots with one frequency and its DSP channel.
 */
using Zenrovio.Dormerex.Audiology.BestFit;
using Zenrovio.Dormerex.Audiology.Data;
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Engineering.Data;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Data;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;
using Zenrovio.Dormerex.Engineering.Firmware.Specification;
using Zenrovio.Dormerex.Engineering.Instrument;
using System.Collections.Generic;
using static Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.IndicatorPlayer;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
    public partial class CommonAdjustmentFunctions
    {
        public static partial class Tesla
      {
        /// <summary>
        /// Every write uses fixed parameter IDs and values, so calling this twice leaves the
        /// instrument in the same state. The order matters only at the end: SetUserControlParams
        /// runs last and reads global values that the earlier steps leave in place.
        /// </summary>
        public static void SetDefaultParamForTransmitter(HIAInstrument hiaInstrument)
        {
          var ei = (EngineeringInstrument)hiaInstrument;
          hiaInstrument.SetParamValue(MemoryTypeID.GlobalMemory, 10087, 0);

          foreach (IMemory memory in hiaInstrument.Memories)
          {
            // Each memory's index is mapped to its firmware memory, and the same values are
            // written into every one. As a result, all memories start from identical settings
            // regardless of how many the instrument has.
            var fwMem = GetFirmwareMemory(memory.MemoryIndex);
            hiaInstrument.SetParamValue(fwMem, 9235, 0);
            hiaInstrument.SetParamValue(fwMem, 10016, 0);
            hiaInstrument.SetParamValue(fwMem, 10485, 5);
            hiaInstrument.SetParamValue(fwMem, 128, 0);
            hiaInstrument.SetParamValue(fwMem, 129, 0);
            hiaInstrument.SetParamValue(fwMem, 8930, 0);
            hiaInstrument.SetParamValue(fwMem, 8944, 2);
            // Parameters 1115 to 1120 receive a falling series, 10, 10, 9, 8, 7, 7, in ID order.
            hiaInstrument.SetParamValue(fwMem, 1115, 10);
            hiaInstrument.SetParamValue(fwMem, 1116, 10);
            hiaInstrument.SetParamValue(fwMem, 1117, 9);
            hiaInstrument.SetParamValue(fwMem, 1118, 8);
            hiaInstrument.SetParamValue(fwMem, 1119, 7);
            hiaInstrument.SetParamValue(fwMem, 1120, 7);

          }
          // The definition is looked up first, so instruments that do not define parameter 10488
          // are skipped instead of written.
          if (hiaInstrument.GetParamDefinition(MemoryTypeID.GlobalMemory, 10488, 0) != null)
          {
            hiaInstrument.SetParamValue(MemoryTypeID.GlobalMemory, 10488, 1);
          }

          // Indexes 0 to 10 of parameter 10537 receive index minus 5, giving a symmetric table.
          // Index 0 gets -5, index 5 gets 0 and index 10 gets 5.
          hiaInstrument.SetParamValue(MemoryTypeID.GlobalMemory, 10537, 0, -5, false);
          hiaInstrument.SetParamValue(MemoryTypeID.GlobalMemory, 10537, 1, -4, false);
          hiaInstrument.SetParamValue(MemoryTypeID.GlobalMemory, 10537, 2, -3, false);
          hiaInstrument.SetParamValue(MemoryTypeID.GlobalMemory, 10537, 3, -2, false);
          hiaInstrument.SetParamValue(MemoryTypeID.GlobalMemory, 10537, 4, -1, false);
          hiaInstrument.SetParamValue(MemoryTypeID.GlobalMemory, 10537, 5, 0, false);
          hiaInstrument.SetParamValue(MemoryTypeID.GlobalMemory, 10537, 6, 1, false);
          hiaInstrument.SetParamValue(MemoryTypeID.GlobalMemory, 10537, 7, 2, false);
          hiaInstrument.SetParamValue(MemoryTypeID.GlobalMemory, 10537, 8, 3, false);
          hiaInstrument.SetParamValue(MemoryTypeID.GlobalMemory, 10537, 9, 4, false);
          hiaInstrument.SetParamValue(MemoryTypeID.GlobalMemory, 10537, 10, 5, false);

          hiaInstrument.SetParamValue(MemoryTypeID.GlobalMemory, 307, 0);
          hiaInstrument.SetParamValue(MemoryTypeID.GlobalMemory, 329, 0);
          hiaInstrument.SetParamValue(MemoryTypeID.GlobalMemory, 9245, 1);
          hiaInstrument.SetParamValue(MemoryTypeID.GlobalMemory, 1610, 0);
          hiaInstrument.SetParamValue(MemoryTypeID.GlobalMemory, 10112, 0);
          hiaInstrument.SetParamValue(MemoryTypeID.GlobalMemory, 9244, 0);
          hiaInstrument.SetParamValue(MemoryTypeID.GlobalMemory, 10121, 0);
          hiaInstrument.SetParamValue(MemoryTypeID.GlobalMemory, 10122, 0);

          // With spatial bandwidening, parameter 10828 and parameter 10826 are zeroed across the
          // spatial memory blocks. Without it, a set of global parameters is zeroed instead, so
          // exactly one of the two groups is written.
          if (hiaInstrument.Definition.SupportsAudiologyFeature(AudiologyFeature.SpatialBandwidening))
          {
            hiaInstrument.SetParamValue(MemoryTypeID.SpatialHearingBandwideningHI1Memory, 10828, 0);
            hiaInstrument.SetParamValue(MemoryTypeID.SpatialHearingBandwideningHI2Memory, 10828, 0);
            hiaInstrument.SetParamValue(MemoryTypeID.SpatialHearingBandwideningHI3Memory, 10828, 0);
            hiaInstrument.SetParamValue(MemoryTypeID.SpatialHearingBandwideningProgram4Memory, 10828, 0);

            hiaInstrument.SetParamValue(MemoryTypeID.SpatialFixedRoutingBand0Memory, 10826, 0, 0, false);
            hiaInstrument.SetParamValue(MemoryTypeID.SpatialFixedRoutingBand1Memory, 10826, 0, 0, false);
            hiaInstrument.SetParamValue(MemoryTypeID.SpatialFixedRoutingBand2Memory, 10826, 0);
            hiaInstrument.SetParamValue(MemoryTypeID.SpatialFixedRoutingBand3Memory, 10826, 0);
            // Some firmware has a single band-4 routing block and some has separate left and right
            // blocks. MemoryBlockExists picks whichever layout is present, so the write targets a
            // block that exists.
            if (hiaInstrument.EngineeringInstrument.FirmwareData.MemoryBlockExists(MemoryTypeID.SpatialFixedRoutingBand4Memory))
              hiaInstrument.SetParamValue(MemoryTypeID.SpatialFixedRoutingBand4Memory, 10826, 0);
            else
            {
              hiaInstrument.SetParamValue(MemoryTypeID.SpatialFixedRoutingBand4MemoryLeft, 10826, 0);
              hiaInstrument.SetParamValue(MemoryTypeID.SpatialFixedRoutingBand4MemoryRight, 10826, 0);
            }
            hiaInstrument.SetParamValue(MemoryTypeID.SpatialBandwideningProgram0Memory, 10826, 0);
            hiaInstrument.SetParamValue(MemoryTypeID.SpatialBandwideningProgramHI1Memory, 10826, 0);
            hiaInstrument.SetParamValue(MemoryTypeID.SpatialBandwideningProgramHI2Memory, 10826, 0);
            // The same single-versus-left/right choice is made here for the HI3 bandwidening
            // block.
            if (hiaInstrument.EngineeringInstrument.FirmwareData.MemoryBlockExists(MemoryTypeID.SpatialBandwideningProgramHI3Memory))
              hiaInstrument.SetParamValue(MemoryTypeID.SpatialBandwideningProgramHI3Memory, 10826, 0, 0, false);
            else
            {
              hiaInstrument.SetParamValue(MemoryTypeID.SpatialBandwideningProgramHI3MemoryLeft, 10826, 0, 0, false);
              hiaInstrument.SetParamValue(MemoryTypeID.SpatialBandwideningProgramHI3MemoryRight, 10826, 0, 0, false);
            }
            hiaInstrument.SetParamValue(MemoryTypeID.SpatialBandwideningProgram3Memory, 10826, 0, 0, false);
            hiaInstrument.SetParamValue(MemoryTypeID.SpatialBandwideningProgram4Memory, 10826, 0, 0, false);
            hiaInstrument.SetParamValue(MemoryTypeID.SpatialBandwideningProgram5Memory, 10826, 0, 0, false);
            hiaInstrument.SetParamValue(MemoryTypeID.SpatialBandwideningProgramUserMemoryLeft, 10826, 0);
            hiaInstrument.SetParamValue(MemoryTypeID.SpatialBandwideningProgramUserMemoryRight, 10826, 0);
          }
          else
          {
            // Indexes 0 to 3 of parameter 1515 are each set to 0.00.
            hiaInstrument.SetParamValue(MemoryTypeID.GlobalMemory, 1515, 0, 0.00, false);
            hiaInstrument.SetParamValue(MemoryTypeID.GlobalMemory, 1515, 1, 0.00, false);
            hiaInstrument.SetParamValue(MemoryTypeID.GlobalMemory, 1515, 2, 0.00, false);
            hiaInstrument.SetParamValue(MemoryTypeID.GlobalMemory, 1515, 3, 0.00, false);

            hiaInstrument.SetParamValue(MemoryTypeID.GlobalMemory, 1623, 0, 0, false);
            hiaInstrument.SetParamValue(MemoryTypeID.GlobalMemory, 1371, 0, 0, false);
            hiaInstrument.SetParamValue(MemoryTypeID.GlobalMemory, 1593, 0);
            hiaInstrument.SetParamValue(MemoryTypeID.GlobalMemory, 10494, 0);
            hiaInstrument.SetParamValue(MemoryTypeID.GlobalMemory, 10516, 0);
            hiaInstrument.SetParamValue(MemoryTypeID.GlobalMemory, 10527, 0);
            hiaInstrument.SetParamValue(MemoryTypeID.GlobalMemory, 10505, 0);
            hiaInstrument.SetParamValue(MemoryTypeID.GlobalMemory, 636, 0, 0, false);
            hiaInstrument.SetParamValue(MemoryTypeID.GlobalMemory, 10128, 0, 0, false);
            hiaInstrument.SetParamValue(MemoryTypeID.GlobalMemory, 10136, 0, 0, false);
            hiaInstrument.SetParamValue(MemoryTypeID.GlobalMemory, 93, 0, 0, false);
            hiaInstrument.SetParamValue(MemoryTypeID.GlobalMemory, 10566, 0);
            hiaInstrument.SetParamValue(MemoryTypeID.GlobalMemory, 10578, 0);
          }
          SetUserControlParams(hiaInstrument);

        }
        
        /// <summary>
        /// All three values are captured before any write, so both checks below test the original
        /// values and not the results of the first remap. For example, with mode 18, multi-function
        /// 33 and volume 1, parameter 9340 becomes 54, then 9338 becomes 17 and 9339 becomes 0.
        /// </summary>
        private static void SetUserControlParams(HIAInstrument hiaInstrument)
        {
          int userControlMode = (int)hiaInstrument.GetParamValue(MemoryTypeID.GlobalMemory, 9340, 0);
          int volumeInfo = (int)hiaInstrument.GetParamValue(MemoryTypeID.GlobalMemory, 9338, 0);
          int multiFuncInfo = (int)hiaInstrument.GetParamValue(MemoryTypeID.GlobalMemory, 9339, 0);
          if (userControlMode == 18)
          {
            hiaInstrument.SetParamValue(MemoryTypeID.GlobalMemory, 9340, 54);
            // Because userControlMode is already known to be 18 here, this test is true only when
            // 9339 also held 18. In that case both parameters move to 54 together.
            if (userControlMode == multiFuncInfo)
            {
              hiaInstrument.SetParamValue(MemoryTypeID.GlobalMemory, 9339, 54);
            }

          }

          // This check uses the values captured at the top, not anything written by the block
          // above.
          if (volumeInfo == 1 && multiFuncInfo == 33)
          {
            hiaInstrument.SetParamValue(MemoryTypeID.GlobalMemory, 9338, 17);
            hiaInstrument.SetParamValue(MemoryTypeID.GlobalMemory, 9339, 0);
          }
        }

        /// <summary>
        /// Retrieves the valid memory environments that the Zenrovio Target & Fitting Screens support.  This also reflects
        /// the list of memory environments that would be supported by the Gen3 streaming solution.
        /// </summary>
        public static IEnumerable<MemoryEnvironment> HearingAidOnlyEnvironments => new List<MemoryEnvironment>
        {
          MemoryEnvironment.DeviceScreening,
          MemoryEnvironment.HearingHealthTHLimiting,
          MemoryEnvironment.Tinnitus,
          MemoryEnvironment.TinnitusStreaming,
          MemoryEnvironment.AdvancedTinnitusStreaming,
          MemoryEnvironment.AdvancedTinnitus,
          MemoryEnvironment.HA,
          MemoryEnvironment.HAStreaming
        };

        /// <summary>
        /// Retrieves all the memory types that need to be set when creating a Gen3 stream.  This is effectively the list
        /// of all feature blocks that we use when streaming and allows us to reset them back to default before we set specific 
        /// features.
        /// </summary>
        public static IEnumerable<MemoryTypeID> GetGen3IndicatorBlocks()
        {
          // The sequence is lazy: nothing runs until it is enumerated, and each enumeration yields
          // the same 48 IDs in this fixed, unsorted order. Several blocks appear both as a
          // combined ID and as Left/Right IDs.
          yield return MemoryTypeID.RemoteControlSwitch;
          yield return MemoryTypeID.TonebankHI4Memory;
          yield return MemoryTypeID.ProgramButtonsHolding;
          yield return MemoryTypeID.ProgramButtonsSimpleReject;
          yield return MemoryTypeID.TonebankHI1Memory;
          yield return MemoryTypeID.TonebankHI2Memory;
          yield return MemoryTypeID.TonebankHI3Memory;
          yield return MemoryTypeID.RecorderEchoCancellerMemory;
          yield return MemoryTypeID.SpatialFixedRoutingBand2Memory;
          yield return MemoryTypeID.TonebankProgram0Memory;
          yield return MemoryTypeID.TonebankProgram1Memory;
          yield return MemoryTypeID.SpatialHearingBandwideningHI1Memory;
          yield return MemoryTypeID.SpatialHearingBandwideningHI2Memory;
          yield return MemoryTypeID.SpatialHearingBandwideningHI3Memory;
          yield return MemoryTypeID.SpatialHearingBandwideningProgram4Memory;
          yield return MemoryTypeID.TonebankProgram2Memory;
          yield return MemoryTypeID.TonebankProgram3Memory;
          yield return MemoryTypeID.SpatialFixedRoutingBand1Memory;
          yield return MemoryTypeID.TonebankProgram4Memory;
          yield return MemoryTypeID.TonebankProgram5Memory;
          yield return MemoryTypeID.TonebankUserMemory;
          yield return MemoryTypeID.TonebankProgram0WithMediumBassArrayMemory;
          yield return MemoryTypeID.SpatialBandwideningProgram3Memory;
          yield return MemoryTypeID.SpatialBandwideningProgram4Memory;
          yield return MemoryTypeID.SpatialBandwideningProgram5Memory;
          yield return MemoryTypeID.TonebankProgram1WithMediumBassArrayMemory;
          yield return MemoryTypeID.TonebankProgram2WithMediumBassArrayMemory;
          yield return MemoryTypeID.TonebankProgram3WithMediumBassArrayMemory;
          yield return MemoryTypeID.TonebankProgram4WithMediumBassArrayMemory;
          yield return MemoryTypeID.TonebankProgram5WithMediumBassArrayMemory;
          yield return MemoryTypeID.TonebankProgram6WithMediumBassArrayMemory;
          yield return MemoryTypeID.SpatialBandwideningProgramHI3Memory;
          yield return MemoryTypeID.SpatialBandwideningProgram0Memory;
          yield return MemoryTypeID.SpatialFixedRoutingBand4MemoryLeft;
          yield return MemoryTypeID.SpatialFixedRoutingBand4MemoryRight;
          yield return MemoryTypeID.SpatialBandwideningProgramHI2Memory;
          yield return MemoryTypeID.SpatialBandwideningProgramHI1Memory;
          yield return MemoryTypeID.SpatialFixedRoutingBand3Memory;
          yield return MemoryTypeID.OneShotTriggerMemory;
          yield return MemoryTypeID.SpatialBandwideningProgramUserMemory;
          yield return MemoryTypeID.SpatialFixedRoutingBand0Memory;
          yield return MemoryTypeID.SpatialBandwideningProgramUserMemoryLeft;
          yield return MemoryTypeID.SpatialBandwideningProgramUserMemoryRight;
          yield return MemoryTypeID.SpatialBandwideningProgramHI3MemoryLeft;
          yield return MemoryTypeID.SpatialBandwideningProgramHI3MemoryRight;
          yield return MemoryTypeID.SpatialFixedRoutingBand0MemoryLeft;
          yield return MemoryTypeID.SpatialFixedRoutingBand0MemoryRight;
          yield return MemoryTypeID.AudiologyFeatureControlMemory;
        }

        /// <summary>
        /// The memory is looked up by index, and an index with no memory gives false. Otherwise the
        /// decision is made from that memory's TargetMemoryEnvironment by the overload below.
        /// </summary>
        public static bool DoesCurrentInstrumentStateSupportSpatialHearing(IAudiologyInstrument ai, int memoryIndex)
        {
          IMemory memory = ai.GetMemory(memoryIndex);
          if (memory == null)
            return false;

          return DoesCurrentInstrumentStateSupportSpatialHearing(ai, memory.TargetMemoryEnvironment);
        }

        /// <summary>
        /// All three conditions must hold: the instrument has SpatialHearing, the environment
        /// supports it, and the fitting formula supports it. The feature check comes first, so
        /// FittingMDA is not touched when the feature is absent.
        /// </summary>
        public static bool DoesCurrentInstrumentStateSupportSpatialHearing(IAudiologyInstrument ai, MemoryEnvironment memoryEnvironment)
        {
          if (!ai.Has(AudiologyFeature.SpatialHearing))
            return false;

          // This is an explicit cast, so a FittingMDA that is not an IFittingMdaV1 throws
          // InvalidCastException rather than returning false.
          FittingFormula ff = ((IFittingMdaV1)(ai.FittingMDA)).FittingFormula;
          return memoryEnvironment.IsSpatialHearingSupported() && ff.IsSpatialHearingSupported();
        }

        /// <summary>
        /// The first slot comes from parameter 10706 and the number of slots from the indicator's
        /// Normal-presentation tone count. Each slot from start to start + count - 1 then gets
        /// taperValue in 10710 and its DSP channel in 10708. For example, start 4 and count 3 fill
        /// slots 4, 5 and 6 with the same frequency and channel. A count of 0 writes nothing.
        /// </summary>
        public static void SetFrequencyParametersForPolyphonicPureToneIndicators(HIAInstrument hiaInstrument, IndicatorID indicatorID, MemoryTypeID memoryTypeID, double taperValue)
        {
          int toneStartIndex = (int)hiaInstrument.GetParamValue(memoryTypeID, 10706, 0);
          int toneCount = CommonAdjustmentFunctions.GetToneCountInTST(indicatorID, IndicatorPresentationType.Normal);
          for (int i = 0; i < toneCount; i++)
          {
            // Slots are written into the memoryTypeID that is passed in.
            hiaInstrument.SetParamValue(memoryTypeID, 10710, toneStartIndex + i, taperValue, false);
            // taperValue is truncated toward zero before the channel lookup, so 1000.7 is looked
            // up as 1000. The stored frequency in 10710 keeps the fraction.
            int channel = hiaInstrument.GetDSPChannelFromFrequency((int)taperValue);
            hiaInstrument.SetParamValue(memoryTypeID, 10708, toneStartIndex + i, channel, false);

          }
        }
      }
    }
}
