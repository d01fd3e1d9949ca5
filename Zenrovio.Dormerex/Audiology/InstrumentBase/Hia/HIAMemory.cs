using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia
{
    using System.Diagnostics;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using System.Text;

    using Audiology;
    using Audiology.BestFit;

    using Zenrovio.Dormerex.Audiology.Definition;
    using Zenrovio.Dormerex.Audiology.Instrument;
    using Zenrovio.Dormerex.Audiology.Instrument.Services;
    using Zenrovio.Dormerex.Engineering.Firmware;
    using Zenrovio.Dormerex.Engineering.Firmware.Memory;
    using Zenrovio.Dormerex.Engineering.Instrument;

    [DebuggerDisplay("[{m_memoryIndex}], Enabled:{m_enabled}, {MemoryEnvironment}, {MemoryEnvironmentType}")]
#pragma warning disable CA1001 // Types that own disposable fields should be disposable
    public abstract class HIAMemory : MemoryBase
#pragma warning restore CA1001 // Types that own disposable fields should be disposable
    {
        private const string MDA_SEPARATOR = "~MDA_SEPARATOR~";

        /// <summary>
        /// Recalculates the directivity indexes based on the current state of the memory.
        /// This is separated out since we don't want to recalc a visible memories
        /// directivity in the non-visible view
        /// </summary>
        /// <param name="index">The index.</param>
        protected internal abstract void RecalculateDirectivityIndexes(int index);

        /// <summary>
        /// Gets the DSP channel count.
        /// </summary>
        /// <value>The DSP channel count.</value>
        public abstract int DSPChannelCount { get; }

        protected internal abstract void SyncTelecoilAndDirectionalAdjustmentsAndSetInputParameters(bool trusted);

        protected internal abstract void TurnCoilParametersOnOrOff(bool turnCoilOn);

        protected internal abstract void TurnTelephoneSwitchParametersOnOrOff(bool turnSwitchOn);

        protected internal abstract void TurnTelephoneBeepToneParametersOnOrOff(bool turnSwitchOn);

        // ReSharper disable once UnusedMember.Global
        // ReSharper disable once MemberCanBePrivate.Global
        internal void SetParentInstrument(IAudiologyInstrument parentInstrument)
        {
            // The old parent is kept so the hook receives both the new and the previous
            // instrument.
            var oldinstrument = m_parentInstrument;
            m_parentInstrument = parentInstrument;

            OnParentSet(parentInstrument, oldinstrument);
        }

        /// <summary>
        /// Called when [parent set].
        /// </summary>
        /// <param name="newParentInstrument">Parent instrument.</param>
        /// <param name="oldParentInstrument">The old parent instrument.</param>
        protected virtual void OnParentSet(IAudiologyInstrument newParentInstrument, IAudiologyInstrument oldParentInstrument)
        {
            // NOOP
        }

        // ReSharper disable once UnusedMember.Global
        // ReSharper disable once MemberCanBePrivate.Global
        /// <summary>
        /// Sets the index of the memory.
        /// </summary>
        /// <param name="memoryIndex">Index of the memory.</param>
        internal void SetMemoryIndex(int memoryIndex)
        {
            m_memoryIndex = memoryIndex;
        }

        internal void SetIsCustomMemory(bool isCustom)
        {
            _isCustomMemory = isCustom;
            // Custom memories are forced hidden. Clearing the flag does not make the memory
            // visible again.
            if (isCustom)
            {
                Visible = false;
            }
        }

        // ReSharper disable once UnusedMember.Global
        internal void SetIsAutoStreamingMemory(bool isAutoStreaming)
        {
            _isAutoStreamingMemory = isAutoStreaming;
        }

        internal void OnSetFrequencyTranslation(FrequencyTranslation frequencyTranslation)
        {
            SetFrequencyTranslation(frequencyTranslation);
        }

        internal void SyncMemoryEnvironment()
        {
            base.SyncMemoryEnvironment();
        }

        public void SyncAllMemoryEnvironmentsAtOnce()
        {
            base.SyncAllMemoryEnvironmentsAtOnce();
        }

        internal void SetMemoryEnvironment(MemoryEnvironment environment)
        {
            SetMemoryEnvironmentWithoutFiringOffsettingCode_ForSubclassesOnly(environment);
        }

        internal void SetFeedbackCancellationState(FeedbackCancellationState fbcState)
        {
            SetFeedbackCancellationStateAndFireEvent(fbcState);
        }

        protected override void UpdateEarToEarEnableAdjustments(IAudiologyInstrument inst)
        {
            CommonAdjustmentFunctions.UpdateEarToEarMemoriesEnableAdjustment(inst);
            CommonAdjustmentFunctions.UpdateEarToEarGMRActiveEnabledAdjustment(inst);
        }

        public override void LoadParameters(IEnumerable<ParameterState> parametersToLoad)
        {
            var hiaInstrument = (HIAInstrument)ParentInstrument;
            var memory = hiaInstrument.GetMemoryType(CommonAdjustmentFunctions.GetFirmwareMemory(MemoryIndex));

            foreach (ParameterState parameterState in parametersToLoad)
            {
                // Values are written without the final flag set, and the model change is then
                // fired once for the whole batch.
                hiaInstrument.SetParamValue(memory, parameterState.ParamIdentifier, parameterState.ChannelIndex, parameterState.Value, false);
            }

            ((HIAModelAdapter)m_parentInstrument.Model.ModelAdapter).ManuallyFireModelChangedEvent(MemoryIndex);
            HIAInstrumentBuilder.ReflectMemoryAdjustments(this, false);
        }

        protected override void OnCopyParametersToMemoryIndex(int destMemoryIndex, IEnumerable<ParameterState> additionalParameters)
        {
            var hiaInstrument = (HIAInstrument)ParentInstrument;

            // copy parameters into an xml stream using an internal engineering instrument.
            string serialization = hiaInstrument.EngineeringInstrument.SerializeParametersByMemoryType(hiaInstrument.GetMemoryType(CommonAdjustmentFunctions.GetFirmwareMemory(m_memoryIndex)));

            // hi jack that stream and attach it back to the 
            // destination memory within the engineering instrument.
            MemoryTypeID destMemory = hiaInstrument.GetMemoryType(CommonAdjustmentFunctions.GetFirmwareMemory(destMemoryIndex));

            // Convert the serialized version to acceptable mem versions
            string convertedSerialization = EngineeringInstrument.ConvertSerializationToMemoryType(destMemory, serialization);

            // The destination is taken from the converted serialization itself, not from an
            // argument.
            hiaInstrument.EngineeringInstrument.DeserializeParameters(convertedSerialization, false, null);

            // Additional parameters are applied after deserialization so that they override the
            // copied values.
            if (additionalParameters != null)
            {
                foreach (ParameterState parameterState in additionalParameters)
                {
                    hiaInstrument.SetParamValue(destMemory, parameterState.ParamIdentifier, parameterState.ChannelIndex, parameterState.Value, false);
                }
            }

            ((HIAModelAdapter)m_parentInstrument.Model.ModelAdapter).ManuallyFireModelChangedEvent(destMemoryIndex);

            double existingDRCMemory = hiaInstrument.GetParamValue(MemoryTypeID.DigitalSystemControl, ParamIdentifier.DrcCopyToMemory);
            // A copy into memory 0 never clears the setting. Clearing it also resets
            // GMRActiveInactive to position 0 when that adjustment exists.
            if (destMemoryIndex != 0 && existingDRCMemory == destMemoryIndex)
            {
                hiaInstrument.SetParamValue(MemoryTypeID.DigitalSystemControl, ParamIdentifier.DrcCopyToMemory, 0);
                IInstrumentAdjustment dso7cdrcSetting = hiaInstrument.Adjustments["GMRActiveInactive"];
                if (dso7cdrcSetting != null)
                {
                    dso7cdrcSetting.Position = 0;
                }
            }

            // The destination memory is reflected, not this one, because only the destination's
            // parameters changed.
            HIAInstrumentBuilder.ReflectMemoryAdjustments(m_parentInstrument.GetMemory(destMemoryIndex), false);
        }

        protected override void OnCopyTo(int destMemoryIndex)
        {
            var hiaInstrument = (HIAInstrument)ParentInstrument;
            IList<int> backedUpPediatricAgeGroup = GetFittingMDAMemorySpecificFields(m_memoryIndex);

            // We are going to save the MDA data before the copy occurs.
            SetFittingMDAMemorySpecificFields(destMemoryIndex, backedUpPediatricAgeGroup);

            OnCopyParametersToMemoryIndex(destMemoryIndex, null);

            CopyMemoryFinalActions(destMemoryIndex);

            // Indicators 0 and 1 are recalculated only when present, using the current pediatric
            // group.
            UpdateIndicatorsFromCopy(hiaInstrument, destMemoryIndex);
            RefreshAllMemoryNames();
        }

        protected virtual void UpdateIndicatorsFromCopy(HIAInstrument hiaInstrument, int destMemoryIndex)
        {
            if (hiaInstrument.IndicatorMgr.Indicators.ContainsKey(IndicatorID.Indicator0))
            {
                ((IndicatorBase)hiaInstrument.IndicatorMgr.Indicators[IndicatorID.Indicator0]).CalculateAvailableStateAndEnabledPosition(((IFittingMdaV1)ParentInstrument.FittingMDA).PediatricGroup);
            }

            if (hiaInstrument.IndicatorMgr.Indicators.ContainsKey(IndicatorID.Indicator1))
            {
                ((IndicatorBase)hiaInstrument.IndicatorMgr.Indicators[IndicatorID.Indicator1]).CalculateAvailableStateAndEnabledPosition(((IFittingMdaV1)ParentInstrument.FittingMDA).PediatricGroup);
            }
        }

        protected virtual void CopyMemoryFinalActions(int destMemoryIndex)
        {
            var destinationMemory = ParentInstrument.GetMemory(destMemoryIndex);

            foreach (string adjToCopy in AdjustmentsToExplicitlyCopy)
            {
                // A position is copied only when both memories have the adjustment.
                if (Adjustments[adjToCopy] != null && destinationMemory.Adjustments[adjToCopy] != null)
                {
                    destinationMemory.Adjustments[adjToCopy].Position = Adjustments[adjToCopy].Position;
                }
            }
        }

        protected override string GetSerializedMemoryDataForCopyFrom()
        {
            // Both serialization directions need the parent for the engineering instrument and the
            // fitting data.
            if (m_parentInstrument == null)
            {
                throw new AudiologyException("Parent instrument must not be null during a memory copy");
            }

            var serializationBuilder = new StringBuilder();
            IList<int> backedUpPediatricAgeGroup = GetFittingMDAMemorySpecificFields(m_memoryIndex);
            foreach (int value in backedUpPediatricAgeGroup)
            {
                // Invariant culture keeps the text independent of the machine's locale, so the
                // receiving side can parse it back.
                serializationBuilder.Append(value.ToString(CultureInfo.InvariantCulture));
                serializationBuilder.Append("^");
            }

            // We need a separator so we can split the right data on the receiving side.
            serializationBuilder.Append(MDA_SEPARATOR);

            // Serialize the parameters.
            var hiaInstrument = (HIAInstrument)m_parentInstrument;
            EngineeringInstrument instrument = hiaInstrument.EngineeringInstrument;
            MemoryTypeID memoryType = hiaInstrument.GetMemoryType(CommonAdjustmentFunctions.GetFirmwareMemory(m_memoryIndex));

            serializationBuilder.Append(instrument.SerializeParametersByMemoryType(memoryType));

            return serializationBuilder.ToString();
        }

        // incoming serializationData contains the serialized memory and parameters of the source memory
        protected override void SetSerializedMemoryDataForCopyTo(string serializationData)
        {
            if (m_parentInstrument == null)
            {
                throw new AudiologyException("Parent instrument must not be null during a memory copy");
            }

            if (serializationData == null)
            {
                throw new ArgumentNullException("serializationData");
            }

            // The structure of the serialized memory is ... MDA_DATA data data data ...MDA_SEPARATOR MemoryData MemoryData MemoryData....
            // So, we first need to split the pediatric data and apply it to the MDA memory slot.
            int separatorIndex = serializationData.IndexOf(MDA_SEPARATOR, StringComparison.Ordinal);
            if (separatorIndex == -1)
            {
                throw new AudiologyException("Could not find the MDA SEPARATOR token when copying memories.");
            }

            var pediatricData = serializationData.Substring(0, separatorIndex);
            // Everything after the separator token goes to the engineering instrument unchanged,
            // apart from the memory-type conversion below.
            var memoryData = serializationData.Substring(separatorIndex + MDA_SEPARATOR.Length);
            var pediatricAgeGroup = pediatricData.Split('^');
            // Splitting on '^' leaves an empty last element because every value is written with a
            // trailing '^'; the loop stops one short of it. For example, "3^7^" splits into "3",
            // "7" and "", giving two integers. With no values the prefix is empty, the split
            // yields one empty element and the array has length zero.
            var intData = new int[pediatricAgeGroup.Length - 1]; // We add an extra '^' when serializing.

            for (int i = 0; i < pediatricAgeGroup.Length - 1; i++)
            {
                // Values were written with the invariant culture, so they are parsed with it too.
                // A non-numeric piece throws before any parameter is deserialized.
                intData[i] = Convert.ToInt32(pediatricAgeGroup[i], CultureInfo.InvariantCulture);
            }

            // The fitting data is applied before the parameters, matching the order used in copy
            // and write.
            SetFittingMDAMemorySpecificFields(m_memoryIndex, intData);

            var hiaInstrument = (HIAInstrument)m_parentInstrument;
            EngineeringInstrument instrument = hiaInstrument.EngineeringInstrument;
            MemoryTypeID memoryType = hiaInstrument.GetMemoryType(CommonAdjustmentFunctions.GetFirmwareMemory(m_memoryIndex));

            // After we have done this, we need to be able to pipe the rest of the serialized stream (memoryData) to the engineering instrument.
            // (Note that the memory data is generally expected to be preformatted to the correct memory).
            instrument.DeserializeParameters(EngineeringInstrument.ConvertSerializationToMemoryType(memoryType, memoryData), false, null);

            // We need to have the model sync with the new parameters, then propigate that
            // Into the entire memory model
            ((HIAModelAdapter)m_parentInstrument.Model.ModelAdapter).ModelChangeSequenceStarting();
            // The start and finish calls bracket the reflection so model change events are
            // grouped. The finally block ensures the sequence is always closed, even if reflection
            // throws.
            try
            {
                HIAInstrumentBuilder.ReflectAllMemoryAdjustments(m_parentInstrument as HIAInstrument, true, false);
                HIAInstrumentBuilder.ReflectInstrumentAdjustments(m_parentInstrument as HIAInstrument, true);
            }
            finally
            {
                ((HIAModelAdapter)m_parentInstrument.Model.ModelAdapter).ModelChangeSequenceFinished(true, false);
            }
        }

        private void MoveMemory(HIAInstrument hiaInstrument, int sourceMemoryIndex, int destMemoryIndex)
        {
            // copy parameters into an xml stream using an internal engineering instrument.
            string serialization = hiaInstrument.EngineeringInstrument.SerializeParametersByMemoryType(hiaInstrument.GetMemoryType(CommonAdjustmentFunctions.GetFirmwareMemory(sourceMemoryIndex)));
            IList<int> backedUpPediatricAgeGroup = GetFittingMDAMemorySpecificFields(sourceMemoryIndex);

            WriteMemory(hiaInstrument, serialization, backedUpPediatricAgeGroup, destMemoryIndex);
        }

        private void WriteMemory(HIAInstrument hiaInstrument, string serializedMemory, IList<int> fittingMDAData, int destMemoryIndex)
        {
            // We are going to save the MDA data before the copy occurs.
            SetFittingMDAMemorySpecificFields(destMemoryIndex, fittingMDAData);

            MemoryTypeID destMemory = hiaInstrument.GetMemoryType(CommonAdjustmentFunctions.GetFirmwareMemory(destMemoryIndex));

            // Convert the serialized version to acceptable mem versions
            string convertedSerialization = EngineeringInstrument.ConvertSerializationToMemoryType(destMemory, serializedMemory);

            hiaInstrument.EngineeringInstrument.DeserializeParameters(convertedSerialization, false, null);

            ((HIAModelAdapter)m_parentInstrument.Model.ModelAdapter).ManuallyFireModelChangedEvent(destMemoryIndex);
        }

        protected override void OnMoveTo(int destMemoryIndex)
        {
            var hiaInstrument = (HIAInstrument)this.ParentInstrument;

            // Copy the parameters into an xml stream using an internal engineering instrument.
            string serialization = hiaInstrument.EngineeringInstrument.SerializeParametersByMemoryType(hiaInstrument.GetMemoryType(CommonAdjustmentFunctions.GetFirmwareMemory(m_memoryIndex)));

            // save the source MDA specific data. 
            IList<int> backedUpPediatricAgeGroup = GetFittingMDAMemorySpecificFields(m_memoryIndex);

            // find index with "Star Normal"
            int starNormalIndex = m_parentInstrument.FindStarNormalMemoryIndex();

            // if Star Normal is between source and dest memory, we need to recalculate it 
            // after doing the memory movement operation, in case its data has changed
            int smallerMemoryIndex = Math.Min(m_memoryIndex, destMemoryIndex);
            int largerMemoryIndex = Math.Max(m_memoryIndex, destMemoryIndex);
            bool recalculateStarNormalIndex = starNormalIndex >= smallerMemoryIndex && starNormalIndex <= largerMemoryIndex;

            // Record memory environments
            var memoryEnvironments = new MemoryEnvironment[ParentInstrument.BaseMemories.Count()];
            var newMemoryEnvironments = new MemoryEnvironment[ParentInstrument.BaseMemories.Count()];
            foreach (IMemory memory in ParentInstrument.BaseMemories)
            {
                memoryEnvironments[memory.MemoryIndex] = ((IFittingMdaV1)ParentInstrument.FittingMDA).GetMemoryEnvironment(memory.MemoryIndex);
            }

            // The source's environment lands at the destination. Each shifted memory's environment
            // is filled in while the moves below run.
            newMemoryEnvironments[destMemoryIndex] = memoryEnvironments[MemoryIndex];

            // Decide how memories from source to destination should be shuffled
            bool incrementMemories = m_memoryIndex > destMemoryIndex;

            // Move the memories between source and destination
            List<int> movedMemoryIndexes = GetMoveMemoryEnumerator(destMemoryIndex, incrementMemories).ToList();

            // The affected set is the source plus every shifted index. Because the shifted range
            // ends at the destination, the destination is always included.
            List<int> affectedMemoryIndexes = new List<int>() { m_memoryIndex }.Union(movedMemoryIndexes).ToList();

            // Record adjustment states in source and dest memory (yes, currently we also do this for the dest memory, even though it will get overwritten)
            var affectedMemoryAdjustmentStates = new List<Tuple<int, string, int>>();

            // Positions are captured before any parameters are overwritten, because the moves
            // below would otherwise lose them.
            foreach (int movedIndex in affectedMemoryIndexes)
            {
                foreach (string memoryAdjName in AdjustmentsToExplicitlyCopy)
                {
                    if (m_parentInstrument.GetMemory(movedIndex).Adjustments[memoryAdjName] != null)
                    {
                        affectedMemoryAdjustmentStates.Add(new Tuple<int, string, int>(movedIndex, memoryAdjName, m_parentInstrument.GetMemory(movedIndex).Adjustments[memoryAdjName].Position));
                    }
                }
            }

            // Start moving the memories...
            foreach (int movedMemoryIndex in movedMemoryIndexes)
            {
                var nextMemoryIndexForMoveMemoryOperation = this.GetNextMemoryIndexForMoveMemoryOperation(movedMemoryIndex, incrementMemories);
                this.MoveMemory(hiaInstrument, movedMemoryIndex, nextMemoryIndexForMoveMemoryOperation);
                newMemoryEnvironments[nextMemoryIndexForMoveMemoryOperation] = memoryEnvironments[movedMemoryIndex];
            }

            // Write to destMemoryIndex after movements to reduce memory overwrites (and therefore write efficiency)
            WriteMemory(hiaInstrument, serialization, backedUpPediatricAgeGroup, destMemoryIndex);

            // Set telecoil settings
            foreach (var movedIndex in affectedMemoryIndexes)
            {
                // Internal DSP and external telephone must have matching freqresp settings.. syncing the telephone DSO here.
                if (newMemoryEnvironments[movedIndex] == MemoryEnvironment.Telephone || newMemoryEnvironments[movedIndex] == MemoryEnvironment.TelephoneWithBeepTone)
                {
                    ((HIAMemory)hiaInstrument.GetMemory(movedIndex)).TurnTelephoneBeepToneParametersOnOrOff(true);
                    ((HIAMemory)hiaInstrument.GetMemory(movedIndex)).TurnTelephoneSwitchParametersOnOrOff(true);
                }
                else if (newMemoryEnvironments[movedIndex] == MemoryEnvironment.BluetoothTelephone || newMemoryEnvironments[movedIndex] == MemoryEnvironment.BluetoothTelephoneWithBeepTone || newMemoryEnvironments[movedIndex] == MemoryEnvironment.BluetoothHDTelephone)
                {
                    ((HIAMemory)hiaInstrument.GetMemory(movedIndex)).TurnTelephoneBeepToneParametersOnOrOff(true);
                }
                else
                {
                    ((HIAMemory)hiaInstrument.GetMemory(movedIndex)).TurnTelephoneBeepToneParametersOnOrOff(false);
                }
            }

            // Ensure memory adjustment Position is updated
            foreach (var movedIndex in affectedMemoryIndexes)
            {
                // If we're dealing with the starNormalIndex, we need to recalc it after all other memories.
                if (starNormalIndex != movedIndex)
                {
                    HIAInstrumentBuilder.ReflectMemoryAdjustments(m_parentInstrument.GetMemory(movedIndex), false);
                }
            }

            if (recalculateStarNormalIndex)
            {
                HIAInstrumentBuilder.ReflectMemoryAdjustments(m_parentInstrument.GetMemory(starNormalIndex), false);
            }

            foreach (int movedIndex in affectedMemoryIndexes)
            {
                if (newMemoryEnvironments[movedIndex] != MemoryEnvironment.External)
                {
                    // The setting will have to move through the stack to look for valid memory environment copies.
                    int sourceMemoryIndex = this.GetNextMemoryIndexForMoveMemoryOperation(movedIndex, !incrementMemories);

                    // However, if the index equals the dest, we need to use our original memory index, since that contains the real memory adjustment settings.
                    // This only requires that we explicitly save settings that we want to keep between swapped memories.
                    if (movedIndex == destMemoryIndex)
                    {
                        // The destination's data came from the source, and the source's own index
                        // holds the positions captured before the move.
                        sourceMemoryIndex = m_memoryIndex;
                    }

                    // This is the destination memory for these settings
                    var adjustmentsToRestoreToDestMemory = affectedMemoryAdjustmentStates.Where(sAdj => sAdj.Item1 == sourceMemoryIndex).Select(sAdj => new Tuple<string, int>(sAdj.Item2, sAdj.Item3));

                    // Set saved settings, if they exist... moved memories don't have saved settings
                    foreach (string adjToSave in AdjustmentsToExplicitlyCopy)
                    {
                        // External memories are skipped. A position is restored only when the
                        // memory has that adjustment and a state was captured for the source
                        // index.
                        if (m_parentInstrument.GetMemory(movedIndex).Adjustments[adjToSave] != null && adjustmentsToRestoreToDestMemory.Any(adj => adj.Item1 == adjToSave))
                        {
                            Tuple<string, int> adjSettingToRestore = adjustmentsToRestoreToDestMemory.Where(adj => adj.Item1 == adjToSave).First();
                            m_parentInstrument.GetMemory(movedIndex).Adjustments[adjToSave].Position = adjSettingToRestore.Item2;
                        }
                    }
                }
            }

            if (ParentInstrument.Has(AudiologyFeature.MemoryIndicators))
            {
                // Swap memory indicators
                // Record destMemory's current indicator state
                IIndicator destIndicator = ParentInstrument.IndicatorMgr.Indicators[IndicatorIDExtensions.FromMemoryIndex(MemoryIndex)];
                // These are read from the source's indicator before the swaps overwrite it.
                // Afterwards they are written to the destination indicator, which completes the
                // rotation.
                int freqIndex = destIndicator.Frequency.Position;
                int levelIndex = destIndicator.Level.Position;
                bool enable = destIndicator.Alert.Enabled;
                int alertIndex = destIndicator.Alert.Position;

                // Each step swaps neighbouring indicators, so the chain carries the indicator
                // states along in the same order as the parameters.
                foreach (int movedMemoryIndex in movedMemoryIndexes)
                {
                    SwapMemoryIndicator(movedMemoryIndex, GetNextMemoryIndexForMoveMemoryOperation(movedMemoryIndex, incrementMemories));
                }

                // Move destMemory's indicator state in the same fashion
                IIndicator destDestIndicator = ParentInstrument.IndicatorMgr.Indicators[IndicatorIDExtensions.FromMemoryIndex(destMemoryIndex)];
                ((HIABeepTonesFrequencyAdjustmentBase)destDestIndicator.Frequency).SetPositionInternally(freqIndex);
                ((HIABeepTonesLevelAdjustmentBase)destDestIndicator.Level).SetPositionInternally(levelIndex);
                ((HIABeepTonesAlertAdjustmentBase)destDestIndicator.Alert).SetEnabledInternal(enable);
                ((HIABeepTonesAlertAdjustmentBase)destDestIndicator.Alert).SetPositionInternally(alertIndex);
            }

            // always retrim music adaptation after a move memory operation
            foreach (var memory in ParentInstrument.BaseMemories.Where(memory => memory.IsMusicMECOMemory()))
            {
                // Memories using music adaptation are resynced from untrusted parameters after
                // every move.
                hiaInstrument.SyncAdjustmentsWithUntrustedParametersPerMemory(memory.MemoryIndex);
            }

            RefreshAllMemoryNames();
        }

        private IEnumerable<int> GetMoveMemoryEnumerator(int destMemoryIndex, bool incrementMemories)
        {
            if (incrementMemories)
            {
                // The range runs from one past the source toward the destination, ending at the
                // destination itself. When the source equals the destination, nothing is yielded.
                for (int memoryIndex = this.m_memoryIndex - 1; memoryIndex >= destMemoryIndex; memoryIndex--)
                {
                    yield return memoryIndex;
                }
            }
            else
            {
                for (int memoryIndex = this.m_memoryIndex + 1; memoryIndex <= destMemoryIndex; memoryIndex++)
                {
                    yield return memoryIndex;
                }
            }
        }

        /// <summary>
        /// This gives the index a memory's data moves to. Passing the negated flag gives the index
        /// it came from.
        /// </summary>
        private int GetNextMemoryIndexForMoveMemoryOperation(int memoryIndex, bool incrementMemories)
        {
            if (!incrementMemories)
            {
                return memoryIndex - 1;
            }
            else
            {
                return memoryIndex + 1;
            }
        }

        /// <summary>
        /// Swap memory indicators when swapping memories
        /// </summary>
        /// <param name="sourceIndex">Memory to copy indicator state</param>
        /// <param name="destinationIndex">Memory to copy indicator state</param>
        private void SwapMemoryIndicator(int sourceIndex, int destinationIndex)
        {
            if (ParentInstrument.Has(AudiologyFeature.MemoryIndicators))
            {
                var candidateIndicator = ParentInstrument.IndicatorMgr.Indicators;

                IndicatorID sourceID = IndicatorIDExtensions.FromMemoryIndex(sourceIndex);
                IndicatorID destID = IndicatorIDExtensions.FromMemoryIndex(destinationIndex);

                // Each indicator whose Enable position was 0 before the swap gets Enable set back
                // to 0 at the end. The recalculation below may otherwise change it.
                bool enableSource = false;
                bool enableDestination = false;

                if (((IndicatorBase)candidateIndicator[sourceID]).Enable.Position == 0 && ((IndicatorBase)candidateIndicator[destID]).Enable.Position == 0)
                {
                    enableSource = true;
                    enableDestination = true;
                }
                else if (((IndicatorBase)candidateIndicator[sourceID]).Enable.Position == 0 && ((IndicatorBase)candidateIndicator[destID]).Enable.Position != 0)
                {
                    enableDestination = true;
                }
                else if (((IndicatorBase)candidateIndicator[sourceID]).Enable.Position != 0 && ((IndicatorBase)candidateIndicator[destID]).Enable.Position == 0)
                {
                    enableSource = true;
                }

                ((IndicatorBase)candidateIndicator[sourceID]).CalculateAvailableStateAndEnabledPosition(((IFittingMdaV1)ParentInstrument.FittingMDA).PediatricGroup);
                ((IndicatorBase)candidateIndicator[destID]).CalculateAvailableStateAndEnabledPosition(((IFittingMdaV1)ParentInstrument.FittingMDA).PediatricGroup);

                // The destination's values are captured before they are overwritten with the
                // source's. The alert index is kept separate from the frequency index.
                int destFreqIndex = candidateIndicator[destID].Frequency.Position;
                int destLevelIndex = candidateIndicator[destID].Level.Position;
                bool destAlertEnabled = candidateIndicator[destID].Alert.Enabled;

                // we need to save and restore the destination alert index independently from the destination freq index
                int destAlertIndex = candidateIndicator[destID].Alert.Position;

                // available phrases depend on preceding phrase.  Since dest index was not recently calc'd, we need to recalc available
                // to ensure that the reference is valid
                ((IMemoryVoicePhraseAdjustment)candidateIndicator[destID].Frequency).RefreshAvailableIndicators();

                // This prevents the indicator from hard failing if we have an unconventional indicator
                ((HIABeepTonesFrequencyAdjustmentBase)candidateIndicator[destID].Frequency).SetPositionInternally(candidateIndicator[sourceID].Frequency.Position);
                ((HIABeepTonesLevelAdjustmentBase)candidateIndicator[destID].Level).SetPositionInternally(candidateIndicator[sourceID].Level.Position);
                ((HIABeepTonesAlertAdjustmentBase)candidateIndicator[destID].Alert).SetEnabledInternal(candidateIndicator[sourceID].Alert.Enabled);
                ((HIABeepTonesAlertAdjustmentBase)candidateIndicator[destID].Alert).SetPositionInternally(candidateIndicator[sourceID].Alert.Position);

                ((IMemoryVoicePhraseAdjustment)candidateIndicator[sourceID].Frequency).RefreshAvailableIndicators();
                ((HIABeepTonesFrequencyAdjustmentBase)candidateIndicator[sourceID].Frequency).SetPositionInternally(destFreqIndex);
                ((HIABeepTonesLevelAdjustmentBase)candidateIndicator[sourceID].Level).SetPositionInternally(destLevelIndex);
                ((HIABeepTonesAlertAdjustmentBase)candidateIndicator[sourceID].Alert).SetEnabledInternal(destAlertEnabled);
                ((HIABeepTonesAlertAdjustmentBase)candidateIndicator[sourceID].Alert).SetPositionInternally(destAlertIndex);
                if (enableSource)
                {
                    ((IndicatorBase)candidateIndicator[sourceID]).Enable.Position = 0;
                }

                if (enableDestination)
                {
                    ((IndicatorBase)candidateIndicator[destID]).Enable.Position = 0;
                }
            }
        }

        public override string CurrentSettings
        {
            get
            {
                if (m_parentInstrument == null)
                {
                    throw new AudiologyException("Instrument for this memory is null!");
                }

                Curve originalCurve = m_parentInstrument.Model.GetInputResolutionCurve();

                double gainat500Hz = 0;
                double MPO = 0;

                // we will stack the model with some worst case inputs, for which zero gain won't be needed even if set
                var originalViewMode = m_parentInstrument.Model.ViewMode;
                // The gain is computed in Real view mode, and the caller's mode is restored right
                // after without firing events.
                m_parentInstrument.Model.SetViewModeWithNoEvents(ViewMode.Real);

                m_parentInstrument.Model.GetAcousticGain(m_memoryIndex, ModelConsumerType.ProgrammingModel, InputLevel.Input55, originalCurve);

                m_parentInstrument.Model.SetViewModeWithNoEvents(originalViewMode);

                // The curve is cast to a sorted list keyed by frequency. It must contain a 500
                // key, or the indexer throws.
                gainat500Hz = ((SortedList<int, double>)originalCurve)[500];

                MPO = Corrections.SmartRound(originalCurve.GetMaxValue());

                // The same curve object is reused, so the gain values are overwritten here. Both
                // the 500 Hz gain and the maximum were read before this call.
                m_parentInstrument.Model.GetAcousticOutput(m_memoryIndex, ModelConsumerType.ProgrammingModel, 200.0, originalCurve);

                double MLV = Corrections.SmartRound(originalCurve.GetMaxValue());

                // For example, a maximum of 110 and a 500 Hz gain of 30 give 80. The result string
                // is MLV/MPO/USL55, such as "120/110/80".
                double USL55 = Corrections.SmartRound(MPO - gainat500Hz);

                // Casting to int truncates toward zero after rounding. The current culture formats
                // the numbers for display.
                return ((int)MLV).ToString(CultureInfo.CurrentCulture) + "/" + ((int)MPO).ToString(CultureInfo.CurrentCulture) + "/" + ((int)USL55).ToString(CultureInfo.CurrentCulture);
            }
        }

        /// <summary>
        /// Applies the adjacent channel constraint.
        /// </summary>
        public override void ApplyAdjacentChannelConstraint()
        {
            // NO-OP
        }

        public override IGainControlConstraintSuppressor GetGainControlConstraintSuppressor()
        {
            return HIAGainControlConstraintSuppressor.Default;
        }

        internal void SetEnabledProperty(bool newValue)
        {
            SetEnabled(newValue);
        }

        protected override void SetEnviromentFinalActions(MemoryEnvironment memoryEnvironment, int sourceMemoryIndex, bool isTargetMatchInProgress)
        {
            // We need to get the maxoutputadjustments, since those are used for telecoil offsets
            IEnumerable<HIAChannel> channels = Channels.OfType<HIAChannel>();

            foreach (HIAChannel dstChan in channels)
            {
                // The source memory's channels are cast to Collection and indexed by this memory's
                // channel index, so both memories need the same channel count.
                var srcMaxOutputAdjustment = ((Collection<IChannel>)ParentInstrument.GetMemory(sourceMemoryIndex).Channels)[dstChan.ChannelIndex].Adjustments["MaxOutput"] as HIAMaxOutputAdjustment;

                ((HIAMaxOutputAdjustment)dstChan.Adjustments["MaxOutput"]).CopyOCLOffSetsFromExternalMemory(srcMaxOutputAdjustment);
            }
        }

        protected override void SetTelephoneBeepToneParametersOnOrOff(bool turnSwitchOn)
        {
            TurnTelephoneBeepToneParametersOnOrOff(turnSwitchOn);
        }

        // We need this since only these classes have access to these methods
        // ReSharper disable once MemberCanBeProtected.Global
        // ReSharper disable once MemberCanBePrivate.Global
        protected static void SetAdjustmentEnabledStateOnBehalfOfSubclasses(HIAAdjustmentBase adjustment, bool newEnabledState)
        {
            adjustment?.SetEnabledInternal(newEnabledState);
        }

        // We need this since only these classes have access to these methods
        // ReSharper disable once MemberCanBeProtected.Global
        // ReSharper disable once MemberCanBePrivate.Global
        protected void SyncAdjustmentOnBehalfOfSubclasses(HIAAdjustmentBase adjustment, bool trusted)
        {
            adjustment?.SyncPositionWithParameters(trusted);
        }

        protected void RefreshAllMemoryNames()
        {
            var svc = ParentInstrument.ExternalServices.GetService<IMemoryEnvironmentNamingService>();
            svc?.RefreshMemoryNames();
        }

        protected override MicMode ReflectMicMode()
        {
            HIAInstrument instrument = Instrument;
            MemoryTypeID firmwareMemoryType = CommonAdjustmentFunctions.GetFirmwareMemory(MemoryIndex);
            var monomic = instrument.GetParamValue(firmwareMemoryType, ParamIdentifier.Monomic, 0);
            var omni = instrument.GetParamValue(firmwareMemoryType, ParamIdentifier.Omnidirectional, 0);

            var micMode = MicMode.Directional;
            // Monomic 1 with omni 1 means Omni. Monomic 0 with omni 1 means Monomic. Every other
            // combination is reported as Directional.
            if (monomic == 1 && omni == 1)
            {
                micMode = MicMode.Omni;
            }
            else if (monomic == 0 && omni == 1)
            {
                micMode = MicMode.Monomic;
            }

            return micMode;
        }

        protected override void DoMicModeChanged(MicMode micMode)
        {
            HIAInstrument instrument = Instrument;
            MemoryTypeID firmwareMemoryType = CommonAdjustmentFunctions.GetFirmwareMemory(MemoryIndex);

            // Directional clears the omnidirectional flag. Any value outside the three modes throws.
            switch (micMode)
            {
                case MicMode.Omni:
                    instrument.SetParamValue(firmwareMemoryType, ParamIdentifier.Monomic, 0, 1, false);
                    instrument.SetParamValue(firmwareMemoryType, ParamIdentifier.Omnidirectional, 0, 1, false);
                    break;
                case MicMode.Monomic:
                    instrument.SetParamValue(firmwareMemoryType, ParamIdentifier.Monomic, 0, 0, false);
                    instrument.SetParamValue(firmwareMemoryType, ParamIdentifier.Omnidirectional, 0, 1, false);
                    break;
                case MicMode.Directional:
                    instrument.SetParamValue(firmwareMemoryType, ParamIdentifier.Omnidirectional, 0, 0, false);
                    break;
                default:
                    string message = string.Format(CultureInfo.InvariantCulture, "Value of {0} ({1}) is not handled.", micMode, (int)micMode);
                    throw new ArgumentOutOfRangeException("micMode", message);
            }
        }

        private HIAInstrument Instrument { get { return (HIAInstrument)ParentInstrument; } }

        // We always copy some things, just because we semi want to preserve user experience.
        private string[] AdjustmentsToExplicitlyCopy = new[] { "MusicAdaptation", "FeedbackCancellation", "DirectionalLowFrequencyRollOff" };
    }
}
