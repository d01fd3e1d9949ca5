/*
 * Keeps instrument-specific state intact across a fitting copy, refreshes adjustments from
 * parameters, and restores an instrument from a bracket-tagged serialization string or a binary
 * container. DoPreCopyFitting saves these private fields: the hybrid ID, algorithm version, AFI
 * validity, two adjustment positions and the vent acoustic option. DoPostCopyFitting writes them
 * back after the copied data is in place, so the two must be called in that order on the same
 * object. Deserialization first reads the version from the text between the version tag and the
 * receiver-linearity tag. It then cuts the string into sections between known tags and hands each
 * section to the engineering instrument, data log, self diagnostics, model or reminder date.
 * TaperLookup and InstrumentBuilder throw when read before a builder has assigned them.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Zenrovio.Dormerex.Audiology.Data;
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.SynonymResolution;
using Zenrovio.Dormerex.Engineering.Instrument;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;
using Spec = Zenrovio.Dormerex.Engineering.Firmware.Specification;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia
{
   public abstract partial class HIAInstrument : AudiologyInstrumentBase
   {
      /// <summary>
      /// Hybrid ID captured before a copy; it is valid only while _preCopyHybridIDSet is true.
      /// </summary>
      private HybridID _preCopyHybridID;
      /// <summary>
      /// Set by the first pre-copy call and cleared in the post-copy finally block, so a second
      /// pre-copy call with no post-copy in between keeps the first captured ID.
      /// </summary>
      private bool _preCopyHybridIDSet;
      /// <summary>
      /// Serialized algorithm version taken before the copy and deserialized back into the
      /// engineering instrument afterwards, so the copy does not change the target's firmware
      /// configuration.
      /// </summary>
      private string _preCopySerializedFirmwareVersion;
      /// <summary>
      /// Null until a pre-copy finds an IFittingMdaV1; post-copy writes it back only when it has a
      /// value.
      /// </summary>
      private bool? _AFIStateIsValid;
      /// <summary>
      /// Saved position of the ReminderDateInterval adjustment; stays 0 when the adjustment does
      /// not exist.
      /// </summary>
      private int reminderDateIntervalAdjustementPosition;
      /// <summary>
      /// Saved position of the SelfDiagEnable adjustment; stays 0 when the adjustment does not
      /// exist.
      /// </summary>
      private int selfDiagnosticsEnableAdjustmentPosition;
      /// <summary>
      /// Captured only for custom products that support acoustic options, and restored under the
      /// same condition.
      /// </summary>
      private IAcousticOption _originalAOV;
      protected int m_maximumDigitalGain;
      protected int m_maximumCrossoverFreqs;
      protected EngineeringInstrument m_engineeringInstrument;
      private SynonymLookup synonymLookup;
      protected HIATaperLookup m_taperLookup;
      protected HIAInstrumentBuilder m_instrumentBuilder;
      /// <summary>
      /// Starts true; while false, volume-control enable changes do not trigger the reserve gain
      /// adjustment.
      /// </summary>
      private bool _allowVolumeControlChangeHandling = true;

      /// <summary>
      /// Picks the remote-control behaviour from the Solo feature and hooks volume-control changes
      /// to reserve gain recalculation.
      /// </summary>
      protected internal HIAInstrument(AudiologyInstrumentDefinition definition) : base(definition)
      {
         m_indicatorMgr.InitializeCommonAdjustmentFunctions(CommonAdjustmentFunctions.UpdateStateofIndicators);
         // Only Solo-capable definitions get the instrument's own remote-control behaviour; all
         // others share the incapable behaviour object.
         if (Definition.SupportsAudiologyFeature(AudiologyFeature.Solo))
         {
            InstrumentRemoteControlFeature = DefaultHIAInstrumentRemoteControlBehaviorForThisInstrument();
         }
         else
         {
            InstrumentRemoteControlFeature = IncapableInstrumentRemoteControlBehavior.Common;
         }

         // No handler is attached when there is no volume control manager, so reserve gain is then
         // never adjusted through this path.
         if (this.VolumeControlManager != null)
         {
            // The lambda captures this instance and reads the flag each time it runs, so changing
            // the flag later takes effect without resubscribing.
            this.VolumeControlManager.IsAnyVolumeControlEnabledChanged += (s, e) =>
            {
               if (_allowVolumeControlChangeHandling)
               {
                  CommonAdjustmentFunctions.AdjustReserveGainForVolumeControlChange(this);
               }
            };
         }
      }

      protected abstract string GetFFUPostProcessingFilename();

      protected abstract string Serialize(bool serializingFromUndo);

      protected abstract string Reserialize(string serializedData);

      public abstract void GetRawPlayableRangesForInSituByInstrumentConfig(out Curve upperLimit, out Curve lowerLimit);

      protected abstract void SetThresholdsToDefault(int memoryIndex);

      /// <summary>
      /// Null until SetEngineeringInstrument runs; copy and deserialization methods use it without
      /// a null check.
      /// </summary>
      public EngineeringInstrument EngineeringInstrument 
      { 
         get 
         {
            return m_engineeringInstrument;
         } 
      }

      internal void SetEngineeringInstrument(EngineeringInstrument engInst)
      {
         m_engineeringInstrument = engInst;
      }

      /// <summary>
      /// Saves target-specific state before the source fitting is copied over it; DoPostCopyFitting
      /// consumes every value saved here.
      /// </summary>
      protected override void DoPreCopyFitting(IAudiologyInstrument sourceInstrument)
      {
         var engInstrument = this.EngineeringInstrument;

         // Only the first pre-copy since the last post-copy records the ID, so the value saved is
         // the target's own ID and not one already overwritten.
         if (!_preCopyHybridIDSet)
         {
            HybridID hybridID = engInstrument.EngineeringInstrumentIdentity.HybridId;
            // A new HybridID is built from the three parts so the saved value is a separate object
            // from the identity's own.
            _preCopyHybridID = new HybridID(hybridID.PartA, hybridID.PartB, hybridID.PartC);
            _preCopyHybridIDSet = true;
         }

         // Captured every call, unlike the hybrid ID.
         _preCopySerializedFirmwareVersion = SerializeAlgorithmVersion(engInstrument);

         IFittingMdaV1 fittingMdaV1 = this.FittingMDA as IFittingMdaV1;
         if (fittingMdaV1 != null)
         {
            _AFIStateIsValid = fittingMdaV1.AFIStateIsValid;
         }

         // the date returned from GetReminderDate() would not be correct
         // so instead save the position so that after it gets recalculated we can use it.
         reminderDateIntervalAdjustementPosition = 0;
         // The indexer returns null for an adjustment the instrument does not have, which leaves
         // the default 0 in place.
         IAdjustment adjust = this.Adjustments["ReminderDateInterval"];
         if (adjust != null)
         {
            var positionAdjustment = adjust as IPositionAdjustment;
            reminderDateIntervalAdjustementPosition = positionAdjustment.Position;
         }

         ////Get the position for self Diagnostics
         selfDiagnosticsEnableAdjustmentPosition = 0;
         IAdjustment adjust2 = this.Adjustments["SelfDiagEnable"];
         if (adjust2 != null)
         {
            var positionAdjustment = adjust2 as IPositionAdjustment;
            selfDiagnosticsEnableAdjustmentPosition = positionAdjustment.Position;
         }

         // The vent option is saved only under the same condition that post-copy uses to restore
         // it.
         if (IsCustomProductWithVentSupport())
         {
            _originalAOV = this.Model.AcousticOptionWithVent;
         }

         // Runs after all state is saved, with the source instrument available for comparison.
         HandleCertainDisabledVoiceLanguages(sourceInstrument);

         HandleDRVCPlusNonDRVCFittings(sourceInstrument);
      }

      #region HandleDRVCPlusNonDRVCFittings

      /// <summary>
      /// Synchronizes only when both the target and the source belong to the Cruz product family
      /// group; any other pairing does nothing here.
      /// </summary>
      private void HandleDRVCPlusNonDRVCFittings(IAudiologyInstrument sourceInstrument)
      {
         bool copyingToDRVCPlus = this.Definition.AudiologyInstrumentConfig.ProductFamilyGroup == ProductFamilyGroup.Cruz;
         bool copyingFromDRVCPlus = sourceInstrument.Definition.AudiologyInstrumentConfig.ProductFamilyGroup == ProductFamilyGroup.Cruz;
         if (copyingToDRVCPlus && copyingFromDRVCPlus)
         {
            E2ESynchronizer.HandleDRVCPlusNonDRVCFittings(sourceInstrument, this, true);
         }
      }

      #endregion HandleDRVCPlusNonDRVCFittings

      /// <summary>
      /// Restores what DoPreCopyFitting saved and then reconciles a few settings with the source;
      /// the finally block clears the hybrid ID flag even when a step throws.
      /// </summary>
      protected override void DoPostCopyFitting(IAudiologyInstrument sourceInstrument)
      {
         try
         {
            var engInstrument = this.EngineeringInstrument;

            // Skipped when no pre-copy captured an ID, so the copied ID is left as is.
            if (_preCopyHybridIDSet)
            {
               // The identity is switched to Write access only for this assignment and then set
               // back to its earlier mode.
               var origAccessMode = engInstrument.EngineeringInstrumentIdentity.AccessMode;
               engInstrument.EngineeringInstrumentIdentity.AccessMode = EngineeringIdentityMdaAccessMode.Write;
               engInstrument.EngineeringInstrumentIdentity.HybridId = new HybridID(this._preCopyHybridID.PartA,
                                                                                   this._preCopyHybridID.PartB,
                                                                                   this._preCopyHybridID.PartC);
               engInstrument.EngineeringInstrumentIdentity.AccessMode = origAccessMode;
            }

            // Runs even when no pre-copy happened, in which case the saved version string is null.
            DeserializeAlgorithmVersionInto(engInstrument, _preCopySerializedFirmwareVersion);

            IFittingMdaV1 fittingMdaV1 = this.FittingMDA as IFittingMdaV1;
            if (fittingMdaV1 != null)
            {
               if (_AFIStateIsValid.HasValue)
               {
                  fittingMdaV1.AFIStateIsValid = _AFIStateIsValid.Value;
               }

               // these should always be true for a copy
               fittingMdaV1.AutoFitHasRun = true;
               fittingMdaV1.ReceiverChangePromptOccurred = true;
               fittingMdaV1.TouchMemoryAndVolumeControlConfigurationPromptOccurred = true;
            }

            // With E2E support, SelfDiagEnable is enabled or disabled according to whether a
            // self-diagnostics baseline has been captured.
            if (Definition.SupportsAudiologyFeature(AudiologyFeature.E2E))
            {
               RefreshSelfDiagnosticAdjustments(SelfDiagnostics.BaselineCaptured);
            }

            // restore the date
            IAdjustment adjust = this.Adjustments["ReminderDateInterval"];
            // Writes back the position saved before the copy, so the reminder date is recalculated
            // from the target's interval.
            if (adjust != null)
            {
               var positionAdjustment = adjust as IPositionAdjustment;
               positionAdjustment.Position = reminderDateIntervalAdjustementPosition;
            }

            // restore the selfDiagnostics position. 
            IAdjustment adjust2 = this.Adjustments["SelfDiagEnable"];
            if (adjust2 != null)
            {
               var positionAdjustment = adjust2 as IPositionAdjustment;
               positionAdjustment.Position = selfDiagnosticsEnableAdjustmentPosition;
            }

            // Puts back the target's own vent acoustic option, which the copy would otherwise
            // replace.
            if (IsCustomProductWithVentSupport())
            {
               this.Model.AcousticOptionWithVent = _originalAOV;
            }

            // When the target has no acoustic options support, the source plumbing item is taken
            // over unless the source has none.
            if (!Definition.SupportsAudiologyFeature(AudiologyFeature.AcousticOptions))
            {
               if (sourceInstrument.Model.AcousticPlumbingItem != null)
               {
                  Model.AcousticPlumbingItem = sourceInstrument.Model.AcousticPlumbingItem;
               }
            }

            // Only do the following if both instruments support feature MemoryFTSupports
            if (sourceInstrument.Definition.SupportsAudiologyFeature(AudiologyFeature.MemoryFTSupports) &&
                Definition.SupportsAudiologyFeature(AudiologyFeature.MemoryFTSupports))
            {
               // Only do iff the target memories are both frequency translation enabled.
               foreach (IMemory memory in this.GetAllMemories())
               {
                  // Source and target memories are paired by the same memory index.
                  IMemory sourceMemory = sourceInstrument.GetMemory(memory.MemoryIndex);
                  var targetEnabled = (IPositionAdjustment)memory.Adjustments["FrequencyTranslationEnabled"];
                  var sourceEnabled = (IPositionAdjustment)sourceMemory.Adjustments["FrequencyTranslationEnabled"];
                  // Example: target enabled 1, source enabled 1, target range 2 and source range 3
                  // gives a target range of 3; if either enabled position is not 1, the range
                  // stays as it is.
                  if ((targetEnabled.Position == 1) && (sourceEnabled.Position == 1))
                  {
                     var targetRange = (IPositionAdjustment)memory.Adjustments["FrequencyTranslationRange"];
                     var sourceRange = (IPositionAdjustment)sourceMemory.Adjustments["FrequencyTranslationRange"];
                     // Assigning only when the positions differ avoids a change notification that
                     // would have no effect.
                     if (targetRange.Position != sourceRange.Position)
                     {
                        targetRange.Position = sourceRange.Position;
                     }
                  }
               }
            }
         }
         finally
         {
            // Clearing the flag here makes the next copy capture a fresh hybrid ID.
            _preCopyHybridIDSet = false;
         }
      }

      /// <summary>
      /// True only when the definition supports acoustic options and the product type is Custom.
      /// </summary>
      private bool IsCustomProductWithVentSupport()
      {
         if (Definition.SupportsAudiologyFeature(AudiologyFeature.AcousticOptions))
         {
            return Definition.AudiologyInstrumentConfig.ProductType == ProductType.Custom;
         }
         return false;
      }

      /// <summary>
      /// Without a captured baseline, self-diagnostics and the E2E self-check initialization are
      /// switched off; in either case SelfDiagEnable is then enabled only when a baseline exists.
      /// </summary>
      public void RefreshSelfDiagnosticAdjustments(bool baselineCaptured)
      {
         if (!baselineCaptured)
         {
            // SelfDiagEnable is indexed here with no null check, unlike the optional E2E
            // self-check adjustment below.
            Adjustments["SelfDiagEnable"].Position = 0;
            if (Adjustments["E2ESelfCheckInitializationEnabled"] != null)
            {
               Adjustments["E2ESelfCheckInitializationEnabled"].Position = 0;
            }
         }

         if (Adjustments["SelfDiagEnable"] != null)
         {
            ((HIAAdjustmentBase)Adjustments["SelfDiagEnable"]).SetEnabledInternal(baselineCaptured);
         }
      }

      /// <summary>
      /// Resyncs the remote-control adjustment with its parameters, then recalculates indicator and
      /// alert state for the None, Touch and TouchBoost indicators.
      /// </summary>
      public void RefreshRemoteControlAdjustment()
      {
         string key = "RemoteControlEnabled";
         if (Adjustments[key] != null)
         {
            ((HIAAdjustmentBase)Adjustments[key]).SyncPositionWithParameters(false);
         }

         CommonAdjustmentFunctions.CalculateAvailableIndicatorAndAlertState(this, true, new List<IndicatorID> { IndicatorID.None, IndicatorID.Touch, IndicatorID.TouchBoost });
      }

      /// <summary>
      /// Resyncs the volume-control direction adjustment with its parameters when that adjustment
      /// exists.
      /// </summary>
      public void RefreshVolumeControlDirectionAdjustment()
      {
         string key = "VolumeControlDirection";
         if (Adjustments[key] != null)
         {
            ((HIAAdjustmentBase)Adjustments[key]).SyncPositionWithParameters(false);
         }
      }

      /// <summary>
      /// Resyncs each voice and beep-tone frequency adjustment that exists; missing ones are
      /// skipped one by one.
      /// </summary>
      public void RefreshVoiceNotificationAdjustments()
      {
         string key = "LowBatteryBeepTonesFrequency";
         if (Adjustments[key] != null)
         {
            ((HIAAdjustmentBase)Adjustments[key]).SyncPositionWithParameters(false);
         }

         key = "MemoryChangeBeepTonesFrequency";
         if (Adjustments[key] != null)
         {
            ((HIAAdjustmentBase)Adjustments[key]).SyncPositionWithParameters(false);
         }

         key = "SelfDiagPassBeepToneFrequency";
         if (Adjustments[key] != null)
         {
            ((HIAAdjustmentBase)Adjustments[key]).SyncPositionWithParameters(false);
         }

         key = "SelfDiagFailAndReminderBeepToneFrequency";
         if (Adjustments[key] != null)
         {
            ((HIAAdjustmentBase)Adjustments[key]).SyncPositionWithParameters(false);
         }

         key = "SelfDiagFailBeepToneFrequency";
         if (Adjustments[key] != null)
         {
            ((HIAAdjustmentBase)Adjustments[key]).SyncPositionWithParameters(false);
         }
      }

      /// <summary>
      /// Resyncs the memory-based E2E feature toggles that exist with their parameters.
      /// </summary>
      public void RefreshMemoryBasedE2E()
      {
         string key = "E2EDynamicDirectionalityEnabled";
         if (Adjustments[key] != null)
         {
            ((HIAAdjustmentBase)Adjustments[key]).SyncPositionWithParameters(false);
         }

         key = "E2EMachineNoiseEnabled";
         if (Adjustments[key] != null)
         {
            ((HIAAdjustmentBase)Adjustments[key]).SyncPositionWithParameters(false);
         }

         key = "E2EWindNoiseManagementEnabled";
         if (Adjustments[key] != null)
         {
            ((HIAAdjustmentBase)Adjustments[key]).SyncPositionWithParameters(false);
         }
      }

      /// <summary>
      /// Returns an empty string when there is no engineering instrument, no parts dictionary, or
      /// no Receiver entry.
      /// </summary>
      public override string GetReceiverPartName()
      {
         if (m_engineeringInstrument == null)
            return string.Empty;

         Dictionary<string, string> parts = m_engineeringInstrument.Parts;

         if (parts == null || !parts.ContainsKey("Receiver"))
            return string.Empty;

         return m_engineeringInstrument.Parts["Receiver"];
      }

      /// <summary>
      /// Stores the date directly; the V2 deserializer uses this to apply the ReminderDate section.
      /// </summary>
      public void SetReminderDate(DateTime reminderDate)
      {
         m_reminderDateInterval = reminderDate;
      }

      internal void SetModelAdaptor(HIAModelAdapter hiaModelAdapter)
      {
         Model.ModelAdapter = hiaModelAdapter;
      }

      internal void OnSetFittingMDA(IFittingMda fittingMDA)
      {
         SetFittingMDA(fittingMDA);
      }

      internal void OnSetIdentityMDA(IAudiologyIdentityMda identityMDA)
      {
         SetIdentityMDA(identityMDA);
      }

      /// <summary>
      /// Every memory's self-learning receives the whole string and reads its own state from it.
      /// </summary>
      internal void DeserializeSelfLearningWithNoMDAsInto(string dataWithNoAudMDAs)
      {
         if (Definition.SupportsAudiologyFeature(AudiologyFeature.SelfLearning))
         {
            foreach (var memory in this.GetAllMemories())
            {
               memory.SelfLearning.DeserializeStateData(dataWithNoAudMDAs);
            }
         }
      }

      /// <summary>
      /// Each stored self-learning state goes to the memory with its MemoryIndex, so memories with
      /// no stored state keep their current data.
      /// </summary>
      internal void DeserializeSelfLearningWithNoMDAsInto(IContainerForFastSerialization dataWithNoAudMDAs)
      {
         if (Definition.SupportsAudiologyFeature(AudiologyFeature.SelfLearning))
         {
            foreach (ISelfLearning slstateData in dataWithNoAudMDAs.SelfLearningStates)
            {
               this.GetMemory(slstateData.MemoryIndex).SelfLearning.DeserializeStateData(slstateData);
            }
         }
      }

      /// <summary>
      /// Order inside the transaction: load parameters, raise the model-changed event for this
      /// memory, then rebuild that memory's adjustments from the new parameters.
      /// </summary>
      public void DeserializeParametersIntoMemoryIndex(string xmlSerialization, int memoryIndex)
      {
         // the transaction is used to suppress the change firing 
         // chain until the adjustment update occurs 
         using (this.BeginAdjustmentChangeTransaction())
         {
            // The parameter text is applied whole; memoryIndex selects only the memory whose event
            // is raised and whose adjustments are reflected.
            this.EngineeringInstrument.DeserializeParameters(xmlSerialization);

            ((HIAModelAdapter)Model.ModelAdapter).ManuallyFireModelChangedEvent(memoryIndex);

            // The updateAdjustments param needs to be false ONLY for build reflection. 
            // On the focus engineering side we need the additional ADVANCED EDT data to
            // be reconciled into the HIA adjustments.
            HIAInstrumentBuilder.ReflectMemoryAdjustments(GetMemory(memoryIndex), false);
         }
      }

      /// <summary>
      /// Reads the first channel of the first memory and assumes both exist.
      /// </summary>
      public double GetGainAtCompressionThresholdLimit()
      {
         return ((HIAChannel)Memories[0].Channels[0]).MaxChannelGain;
      }

      /// <summary>
      /// String form without the aid-data flag; the flag defaults to false.
      /// </summary>
      internal void DeserializeDataWithNoMDAsInto(string dataWithNoAudMDAs)
      {
         DeserializeDataWithNoMDAsInto(dataWithNoAudMDAs, false);
      }

      /// <summary>
      /// Empty by default; subclasses that keep state in the binary container override it.
      /// </summary>
      protected virtual void DeserializeDataWithNoMDAsInto(IContainerForFastSerialization serializedData, bool skipAidIsKingData)
      {
      }

      /// <summary>
      /// Loads the data log state when the instrument has a data log, then the model state; the
      /// container's data log state must be a DataLogState or the cast throws.
      /// </summary>
      public virtual void DeserializeDataWithNoMDAsInto(IContainerForFastSerialization stateData)
      {
         var dataLogStateData = (DataLogState)stateData.DataLogState;
         IDataLog dataLog = GetDataLog();
         if (dataLog != null)
         {
            dataLog.SetStateData(dataLogStateData);
         }

         Model.DeserializeInto(stateData.ModelState);
      }

      internal void DeserializeCalReceiverLinearityData(string dataWithNoAudMDAs)
      {
         DeserializeCalReceiverLinearityData(dataWithNoAudMDAs, false);
      }

      internal void DeserializeCalReceiverLinearityData(IContainerForFastSerialization stateData)
      {
         DeserializeCalReceiverLinearityData(stateData, false);
      }

      /// <summary>
      /// Version text lies between the version tag and the receiver-linearity tag. Example:
      /// "[SerializedVersion]2[SerializeReceiverLinearity]" gives "2" and the V2-and-later path
      /// with version 2. If either tag is missing, the text is empty and V1 parsing is used.
      /// Non-numeric text makes Convert.ToInt32 throw a FormatException.
      /// </summary>
      protected virtual void DeserializeDataWithNoMDAsInto(string dataWithNoAudMDAs, bool skipAidIsKingData)
      {
         // Try to detect the serialization version: 
         int serVerIdx = dataWithNoAudMDAs.IndexOf("[SerializedVersion]", StringComparison.Ordinal);
         int calRecvIdx = dataWithNoAudMDAs.IndexOf(CalReceiverLinTag, StringComparison.Ordinal);
         String serVer = String.Empty;

         // The receiver-linearity tag must come after the version tag, or the computed length is
         // negative and Substring throws.
         if (serVerIdx != -1 && calRecvIdx != -1)
         {
            serVer = dataWithNoAudMDAs.Substring(serVerIdx + "[SerializedVersion]".Length, calRecvIdx - (serVerIdx + "[SerializedVersion]".Length));
         }

         switch (serVer)
         {
            case "":
            case "1":
               DeserializeDataWithNoMDAsIntoV1(dataWithNoAudMDAs);
               break;
            default:
               DeserializeDataWithNoMDAsIntoV2AndLater(dataWithNoAudMDAs, Convert.ToInt32(serVer, CultureInfo.InvariantCulture), skipAidIsKingData);
               break;
         }
      }

      /// <summary>
      /// Detects the version the same way; empty or "1" have no linearity section, so nothing is
      /// restored.
      /// </summary>
      protected virtual void DeserializeCalReceiverLinearityData(string dataWithNoAudMDAs, bool skipAidIsKingData)
      {
         // Try to detect the serialization version: 
         int serVerIdx = dataWithNoAudMDAs.IndexOf("[SerializedVersion]", StringComparison.Ordinal);
         int calRecvIdx = dataWithNoAudMDAs.IndexOf(CalReceiverLinTag, StringComparison.Ordinal);
         String serVer = String.Empty;

         if (serVerIdx != -1 && calRecvIdx != -1)
         {
            serVer = dataWithNoAudMDAs.Substring(serVerIdx + "[SerializedVersion]".Length, calRecvIdx - (serVerIdx + "[SerializedVersion]".Length));
         }

         switch (serVer)
         {
            case "":
            case "1":
               break;
            default:
               // Version 3 is rejected with an AudiologyException in the called method.
               DeserializeCalReceiverLinearityDataV2AndLater(dataWithNoAudMDAs, Convert.ToInt32(serVer, CultureInfo.InvariantCulture), skipAidIsKingData);
               break;
         }
      }

      /// <summary>
      /// The binary container carries the engineering instrument whole, the calibrated receiver
      /// linearity with it, so there is nothing more to restore here.
      /// </summary>
      protected virtual void DeserializeCalReceiverLinearityData(IContainerForFastSerialization stateData, bool skipAidIsKingData)
      {
      }

      /// <summary>
      /// This tag both ends the version text and starts the receiver-linearity section.
      /// </summary>
      private const string CalReceiverLinTag = "[SerializeReceiverLinearity]";

      /// <summary>
      /// Fixed V1 layout: memory 1 runs from the string start to [SerializeMemory2], each later
      /// memory ends at the next memory tag, and the globals end at the identity tag or, without
      /// it, at [LinkedMemories]. All these tags must be present and in this order, because a -1
      /// index makes Substring throw.
      /// </summary>
      private void DeserializeDataWithNoMDAsIntoV1(string dataWithNoAudMDAs)
      {
         List<string> parameterSerializedData = new List<string>(7);

         // Get the positions in the serialization string of each of the sections that should be rehydrated 
         int idxDataMemory2 = dataWithNoAudMDAs.IndexOf("[SerializeMemory2]", StringComparison.Ordinal);
         int idxDataMemory3 = dataWithNoAudMDAs.IndexOf("[SerializeMemory3]", StringComparison.Ordinal);
         int idxDataMemory4 = dataWithNoAudMDAs.IndexOf("[SerializeMemory4]", StringComparison.Ordinal);
         int idxDataGlobalParams = dataWithNoAudMDAs.IndexOf("[SerializeGlobalParameters]", StringComparison.Ordinal);
         int idxDataEngMda = dataWithNoAudMDAs.IndexOf("[SerializedEngineeringInstrumentIdentityMda]", StringComparison.Ordinal);
         int idxDataLinkedMemories = dataWithNoAudMDAs.IndexOf("[LinkedMemories]", StringComparison.Ordinal);
         int idxDataDataLog = dataWithNoAudMDAs.IndexOf("[DataLog]", StringComparison.Ordinal);
         int idxDataModel = dataWithNoAudMDAs.IndexOf("[ModelConfigurationData]", StringComparison.Ordinal);
         int idxFirmware = dataWithNoAudMDAs.IndexOf("[FirmwareConfiguration]", StringComparison.Ordinal);

         //Deserialize the string in pieces.   Strings to deserialize into must be given in this order
         parameterSerializedData.Add(dataWithNoAudMDAs.Substring(0, idxDataMemory2)); // Memory 1 
         parameterSerializedData.Add(dataWithNoAudMDAs.Substring(idxDataMemory2 + "[SerializeMemory2]".Length, idxDataMemory3 - (idxDataMemory2 + "[SerializeMemory2]".Length))); //Memory 2 
         parameterSerializedData.Add(dataWithNoAudMDAs.Substring(idxDataMemory3 + "[SerializeMemory3]".Length, idxDataMemory4 - (idxDataMemory3 + "[SerializeMemory3]".Length))); //Memory 3 
         parameterSerializedData.Add(dataWithNoAudMDAs.Substring(idxDataMemory4 + "[SerializeMemory4]".Length, idxDataGlobalParams - (idxDataMemory4 + "[SerializeMemory4]".Length)));//Memory 4 
         int idxEndOfGlobal = idxDataEngMda == -1 ? idxDataLinkedMemories : idxDataEngMda;
         parameterSerializedData.Add(dataWithNoAudMDAs.Substring(idxDataGlobalParams + "[SerializeGlobalParameters]".Length, idxEndOfGlobal - (idxDataGlobalParams + "[SerializeGlobalParameters]".Length)));
         // The data log ends at the model tag and the model ends at [FirmwareConfiguration]; V1
         // does not apply the firmware configuration.
         string dataLogSerial = dataWithNoAudMDAs.Substring(idxDataDataLog + "[DataLog]".Length, (idxDataModel - (idxDataDataLog + "[DataLog]".Length)));
         string modelSerial = dataWithNoAudMDAs.Substring(idxDataModel + "[ModelConfigurationData]".Length, (idxFirmware - (idxDataModel + "[ModelConfigurationData]".Length)));

         EngineeringInstrument engInstrument = this.EngineeringInstrument;

         // Memories are applied first and the global parameters last, in the order they were
         // added.
         foreach (string serializedDatum in parameterSerializedData)
         {
            engInstrument.DeserializeParameters(serializedDatum);
         }

         // The identity section is optional in V1 and ends at [LinkedMemories].
         if (idxDataEngMda > -1)
         {
            int idxEndOfEngMda = idxDataEngMda + "[SerializedEngineeringInstrumentIdentityMda]".Length;
            string idSerialize = dataWithNoAudMDAs.Substring(idxEndOfEngMda, idxDataLinkedMemories - idxEndOfEngMda);
            engInstrument.DeserializeIdentity(idSerialize);
         }

         IDataLog dataLog = GetDataLog();
         if (dataLog != null)
         {
            dataLog.DeserializeStateData(dataLogSerial);
         }
         Model.DeserializeInto(modelSerial);
      }

      /// <summary>
      /// Reads only section 0: from the receiver-linearity tag to whichever of [SerializeMemory1]
      /// or [FirmwareConfiguration] is found first.
      /// </summary>
      private void DeserializeCalReceiverLinearityDataV2AndLater(string dataWithNoAudMDAs, int version, bool skipSelfDiagnosis)
      {
         // Version 3 strings are refused outright with an AudiologyException.
         if (version == 3)
         {
            throw new AudiologyException("Invalid serialization.  Version 3 of the Instrument serialization was created temporarily during development.  It is no longer valid and never will be.  You should delete this session.");
         }

         //// This is not supposed to be exhaustive, it's just the tags that are specific to V2.
         int[,] serIdx = { {dataWithNoAudMDAs.IndexOf("[SerializeReceiverLinearity]", StringComparison.Ordinal), "[SerializeReceiverLinearity]".Length},
                           {dataWithNoAudMDAs.IndexOf("[SerializeMemory1]", StringComparison.Ordinal), "[SerializeMemory1]".Length},
                           {dataWithNoAudMDAs.IndexOf("[FirmwareConfiguration]", StringComparison.Ordinal), "[FirmwareConfiguration]".Length},
                           {0, 0} // Sentinel
                        };

         // A missing linearity tag or an empty section gives null, and then no parameters are
         // loaded.
         string linearitySerializedData = GetSerializedSubstring(0, serIdx, dataWithNoAudMDAs);

         EngineeringInstrument engInstrument = this.EngineeringInstrument;
         // Null means the section is missing or empty, and the engineering instrument is left as
         // it was.
         if (linearitySerializedData != null)
         {
            engInstrument.DeserializeParameters(linearitySerializedData);
         }
      }

      /// <summary>
      /// Every section is found by tag; rows of serIdx must follow the order of the tags in the
      /// string, since a section ends at the next row's tag that is present.
      /// </summary>
      private void DeserializeDataWithNoMDAsIntoV2AndLater(string dataWithNoAudMDAs, int version, bool skipSelfDiagnosis)
      {
         if (version == 3)
         {
            throw new AudiologyException("Invalid serialization.  Version 3 of the Instrument serialization was created temporarily during development.  It is no longer valid and never will be.  You should delete this session.");
         }

         // Row numbers used below: 1–4 memories, 5 global, 6 global ACS, 7 identity, 8 linked
         // memories (only a terminator), 9 data log, 10 model, 11 reminder date, 12 self
         // diagnostics, 13 firmware configuration.
         List<string> parameterSerializedData = new List<string>(10);

         //// This is not supposed to be exhaustive, it's just the tags that are specific to V2.
         int[,] serIdx = { {dataWithNoAudMDAs.IndexOf("[SerializeReceiverLinearity]", StringComparison.Ordinal), "[SerializeReceiverLinearity]".Length},  
                           {dataWithNoAudMDAs.IndexOf("[SerializeMemory1]", StringComparison.Ordinal), "[SerializeMemory1]".Length},
                           {dataWithNoAudMDAs.IndexOf("[SerializeMemory2]", StringComparison.Ordinal), "[SerializeMemory2]".Length},
                           {dataWithNoAudMDAs.IndexOf("[SerializeMemory3]", StringComparison.Ordinal), "[SerializeMemory3]".Length},
                           {dataWithNoAudMDAs.IndexOf("[SerializeMemory4]", StringComparison.Ordinal), "[SerializeMemory4]".Length},
                           {dataWithNoAudMDAs.IndexOf("[SerializeGlobalParameters]", StringComparison.Ordinal), "[SerializeGlobalParameters]".Length},
                           {dataWithNoAudMDAs.IndexOf("[SerializeGlobalACSParameters]", StringComparison.Ordinal), "[SerializeGlobalACSParameters]".Length},
                           {dataWithNoAudMDAs.IndexOf("[SerializedEngineeringInstrumentIdentityMda]", StringComparison.Ordinal), "[SerializedEngineeringInstrumentIdentityMda]".Length},
                           {dataWithNoAudMDAs.IndexOf("[LinkedMemories]", StringComparison.Ordinal), "[LinkedMemories]".Length},
                           {dataWithNoAudMDAs.IndexOf("[DataLog]", StringComparison.Ordinal), "[DataLog]".Length}, 
                           {dataWithNoAudMDAs.IndexOf("[ModelConfigurationData]", StringComparison.Ordinal), "[ModelConfigurationData]".Length},
                           {dataWithNoAudMDAs.IndexOf("[ReminderDate]", StringComparison.Ordinal), "[ReminderDate]".Length},
                           {dataWithNoAudMDAs.IndexOf("[SerializeSelfDiagnostic]", StringComparison.Ordinal), "[SerializeSelfDiagnostic]".Length},
                           {dataWithNoAudMDAs.IndexOf("[SerializeFittingSoftwareBlock]", StringComparison.Ordinal), "[SerializeFittingSoftwareBlock]".Length},
                           {dataWithNoAudMDAs.IndexOf("[FirmwareConfiguration]", StringComparison.Ordinal), "[FirmwareConfiguration]".Length},
                           {0, 0} // Sentinal
                        };

         // The calibrated receiver is deserialized in DeserializeCalReceiverLinearityDataV2AndLater.  Its tag is needed here to terminate the previous block.

         // Get the positions in the serialization string of each of the sections that should be rehydrated 
         parameterSerializedData.Add(GetSerializedSubstring(1, serIdx, dataWithNoAudMDAs));
         parameterSerializedData.Add(GetSerializedSubstring(2, serIdx, dataWithNoAudMDAs));
         parameterSerializedData.Add(GetSerializedSubstring(3, serIdx, dataWithNoAudMDAs));
         parameterSerializedData.Add(GetSerializedSubstring(4, serIdx, dataWithNoAudMDAs));
         parameterSerializedData.Add(GetSerializedSubstring(5, serIdx, dataWithNoAudMDAs));
         parameterSerializedData.Add(GetSerializedSubstring(6, serIdx, dataWithNoAudMDAs));

         //Get the Data Between Tags 
         string dataLogSerial = GetSerializedSubstring(9, serIdx, dataWithNoAudMDAs);
         string modelSerial = GetSerializedSubstring(10, serIdx, dataWithNoAudMDAs);
         string fogPrescription = GetSerializedSubstring(11, serIdx, dataWithNoAudMDAs);
         // Callers pass skipAidIsKingData as this flag; when true, the self-diagnostics section is
         // not read at all.
         string selfDiagnostics = null;
         if (!skipSelfDiagnosis)
         {
            selfDiagnostics = GetSerializedSubstring(12, serIdx, dataWithNoAudMDAs);
         }

         EngineeringInstrument engInstrument = this.EngineeringInstrument;

         // Firmware configuration goes by algorithm type.
         string firmConfig = GetSerializedSubstring(13, serIdx, dataWithNoAudMDAs);
         // The firmware configuration is applied before any parameter section is deserialized.
         DeserializeAlgorithmVersionInto(engInstrument, firmConfig);

         foreach (string serializedDatum in parameterSerializedData)
         {
            // Missing or empty sections come back as null and are skipped.
            if (serializedDatum != null)
            {
               engInstrument.DeserializeParameters(serializedDatum);
            }
         }

         string idSerialize = GetSerializedSubstring(7, serIdx, dataWithNoAudMDAs);
         // An identity section holding just "0" is treated as having no identity.
         if (idSerialize != null && idSerialize != "0")
         {
            engInstrument.DeserializeIdentity(idSerialize);
         }

         if (dataLogSerial == null)
         {
            // Without a data log section, this all-zero state is loaded in its place.
            dataLogSerial = "0,0,0,0|0,0,0,0";
         }

         IDataLog dataLog = GetDataLog();
         if (dataLog != null)
         {
            dataLog.DeserializeStateData(dataLogSerial);
         }

         // Self diagnostics are loaded only when the section was read and is not empty.
         if (selfDiagnostics != null)
         {
            this.SelfDiagnostics.DeserializeInto(selfDiagnostics);
         }

         if (modelSerial != null)
         {
            Model.DeserializeInto(modelSerial);
         }

         if (fogPrescription != null)
         {
            DateTime rd;
            // Parsing uses the current culture; text that does not parse sets the reminder date to
            // DateTime.MinValue.
            if (!DateTime.TryParse(fogPrescription, out rd))
            {
               rd = DateTime.MinValue;
            }

            this.SetReminderDate(rd);
         }
      }

      /// <summary>
      /// Given a list of indexes of serialized data from Instrument.Serialize, calculates 
      /// the starting and ending positions of each section and returns the part of the string 
      /// that contains the chunk of serialized data requested.
      /// </summary>
      /// <param name="idx">The section of the serialized array to retrieve.   This number maps to an 
      ///                   index pair in the first dimension of the indexArray parameter.  </param>
      /// <param name="indexArray">A two-dimensional array that contains the starting and ending 
      /// indexes of each serialized block.   The starting idx is in location 0,0 and the length of 
      /// each tag is in location 0,1. </param>
      /// <param name="SerialData">The complete Instrument serialization to search for the indexed blocks</param>
      private static String GetSerializedSubstring(int idx, int[,] indexArray, String SerialData)
      {
         // A missing tag returns null. Otherwise the section starts right after the tag and ends
         // at the next row whose tag was found, scanning up to the all-zero sentinel row. Example:
         // Memory1 at 100 (tag length 18), Memory2 at -1, Memory3 at 400 gives text from 118 with
         // length 282. At least one later tag must be found for the end position to be valid.
         if (indexArray[idx, 0] == -1) // Index isn't found, also terminator was not found.
            return null;

         int strStart = indexArray[idx, 0] + indexArray[idx, 1];
         int strLen = 0;

         // The loop stops at the sentinel row, whose start index is 0.
         for (int idxTemp = (idx + 1); indexArray[idxTemp, 0] != 0; idxTemp++)
         {
            if ((strLen = indexArray[idxTemp, 0]) != -1)
               break;
         }

         string dataString = SerialData.Substring(strStart, strLen - strStart);
         // An empty section returns null, so callers treat it like a missing one.
         if (dataString.Length == 0)
            return null;

         return dataString;
      }

      private bool m_bPrivateFirmwareAccessEnabled;

      /// <summary>
      /// Getter throws until a builder has set it; the setter accepts only one assignment and
      /// throws on any later one.
      /// </summary>
      public HIATaperLookup TaperLookup
      {
         get
         {
            if (m_taperLookup == null)
            {
               throw new AudiologyException("Subclass of HIAInstrumentBuilder must fill in taper m_taperLookup");
            }
            return m_taperLookup;
         }
         set
         {
            if (m_taperLookup != null)
            {
               throw new InvalidOperationException("TaperLookup may not be reset once set.");
            }
            m_taperLookup = value;
         }
      }

      private bool _privateFirmwareLoaded;

      /// <summary>
      /// Getter throws until set; the internal setter may replace the builder at any time.
      /// </summary>
      public HIAInstrumentBuilder InstrumentBuilder
      {
         get
         {
            if (m_instrumentBuilder == null)
            {
               throw new AudiologyException("HIAInstrumentBuilder not set.");
            }
            return m_instrumentBuilder;
         }
         internal set
         {
            m_instrumentBuilder = value;
         }
      }

      private bool _fog50CalcInProgress;
      private double _referenceTestGain;

      /// <summary>
      /// Returns the engineering instrument field, which may be null; converting a null
      /// HIAInstrument throws a NullReferenceException.
      /// </summary>
      public static explicit operator EngineeringInstrument(HIAInstrument instrument)
      {
         return instrument.m_engineeringInstrument;
      }
   }
}
