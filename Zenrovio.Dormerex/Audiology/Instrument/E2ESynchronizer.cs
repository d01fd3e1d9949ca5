/*
 * Reconciles the settings of two hearing instruments fitted as an ear-to-ear pair so that linked
 * features behave the same on both sides, and reports where the two disagree. ResolveDifferences
 * is the main entry point: after a feature gate it runs a fixed sequence of resolvers that copy or
 * merge streaming, memory environment, gesture, indicator, reserve gain and power-off settings,
 * mostly from the instrument passed as master to the one passed as slave. GetPairingConflicts and
 * the private conflict checks only read both instruments and return adjustment names or memory
 * indexes grouped by category, and ResolveDifferences can take that dictionary to decide which
 * gesture positions to copy. UpdateE2EAdjustmentsDuringPairing and
 * UpdateE2EAdjustmentsInMonauralFitting switch the ear-to-ear adjustments and sides-linked flags
 * on or off as an instrument gains or loses its partner. The class holds no state of its own;
 * every change goes into the instruments' adjustments, memories and managers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.Instrument.E2EAdjustments;
using Zenrovio.Dormerex.Audiology.Instrument.InstrumentServices;
using Zenrovio.Dormerex.Audiology.Instrument.Services;
using AdjustmentKey = Zenrovio.Dormerex.Audiology.Instrument.MemoryAdjustment;
using System.Globalization;

namespace Zenrovio.Dormerex.Audiology.Instrument
{
    /// <summary>
    /// This class contains methods for linking two instruments together ear to ear and resolving differences between the two instruments.
    /// </summary>
    public static class E2ESynchronizer
    {
        #region public methods

        /// <summary>
        /// Resolve Differences between 2 instruments (wireless fittings only).
        /// </summary>
        /// <param name="master">The master ear to sync with the slave ear.</param>
        /// <param name="slave">The slave ear to sync with the master ear.</param>
        /// <returns>True if differences were resolved; False if the method failed.</returns>
        public static bool ResolveDifferences(IAudiologyInstrument master, IAudiologyInstrument slave)
        {
            // Delegates with suppressAllEvents false and a null pairing-conflict dictionary. With
            // no dictionary, HandleUserControlDirection skips the step that copies gesture
            // positions listed as UserControlDirection conflicts, so only the composite-direction
            // and sprinkler rules run for gestures on this path.
            return ResolveDifferences(master, slave, false, null);
        }

        /// <summary>
        /// Resolve Differences between 2 instruments (wireless fittings only) with an option of event suppression.
        /// </summary>
        /// <param name="master">The master instrument to sync with the slave instrument.</param>
        /// <param name="slave">The slave instrument to sync with the master instrument.</param>
        /// <param name="suppressAllEvents">Specifies whether to do event suppression or not.</param>
        /// <param name="pairingConflicts">
        /// A dictionary containing the currently known pairing conflicts. In some cases, one instrument setting takes priority because that setting
        /// was already accepted/resolved by the user previously and thus E2ESynchronizer will take that priority.
        /// </param>
        /// <returns>True if differences were resolved, false on failure.</returns>
        public static bool ResolveDifferences(IAudiologyInstrument master, IAudiologyInstrument slave, bool suppressAllEvents, Dictionary<PairingConflictCategories, List<string>> pairingConflicts)
        {
            // The whole sequence runs only when both instruments share one of the three ear-to-ear
            // gesture or mute features, or both support StarUI. When neither holds, nothing on
            // either instrument is changed, yet the method still reaches the final return and
            // reports true.
            if (SupportsResolveDifferences(master, slave))
            {
                // Captured before any resolver runs, because later steps such as ResolvePushButton
                // and the digital rotary handlers touch volume control settings. The snapshot
                // picks the reserve gain strategy at the end: if either side was flagged out of
                // sync, both take the smaller values; otherwise the slave is made to copy the
                // master.
                bool isOutOfSyncForE2E = master.VolumeControlManager.IsOutOfSyncForE2E || slave.VolumeControlManager.IsOutOfSyncForE2E;

                // Runs first so each memory's microphone-while-streaming adjustment already has
                // the enabled state implied by tinnitus mic muting and the memory environment when
                // ResolveStreamingAdjustments later compares position and enabled state across the
                // two sides.
                ResolveAudioStreamingMicrophoneEnabledPerMemory(master, slave);
                // Both digital rotary handlers are called with fromSessionConnect false, so the
                // hardware DigitalRotaryVolumeControl feature on each side decides which
                // instrument is synchronized to the other and which loses its digital-rotary-like
                // behavior, before gestures and indicators are resolved below.
                HandleDRVCPlusNonDRVCFittings(master, slave);
                HandleDigitalRotaryPlusNonDigitalRotaryTinnitusFittings(master, slave);
                // Memory environments are aligned before the streaming resolvers, so per-memory
                // streaming adjustments are compared against environments that already match where
                // the sync service made them match.
                ResolveMemoryEnvironments(master, slave);
                // Copies the master's IncludeLastMemoryInRotation position to the slave when both
                // instruments have the adjustment; the BiCros/Cros swap inside
                // UpdateInstrumentAdjustmentPosition can reverse the direction.
                ResolveIncludeMemory4InRotation(master, slave);
                // Swaps master and slave for a BiCros master paired with a Cros slave, then
                // resolves TV streamer, remote control, remote mic, mini mobile, auto streaming
                // and microphone-while-streaming settings in that order.
                ResolveStreamingAdjustments(master, slave);
                ResolveSelfLearningAdjustment(master, slave);
                ResolvePushButton(master, slave);
                // Merges the ear-to-ear feature enables by taking the larger position of each
                // pair, copies the legacy gesture E2E flags from master to slave, and keeps the
                // self-check flag only if both sides report a child position above zero.
                ResolveEarToEar(master, slave);
                ResolveE2EDirectionalityDifferences(master, slave);
                // resolveDifferences true makes composite-direction gestures and any gestures the
                // caller listed under UserControlDirection take the master's positions;
                // pairingConflicts may be null, in which case only the composite and sprinkler
                // rules apply.
                HandleUserControlDirection(master, slave, true, pairingConflicts);
                UserControlSynchronizer.ResolveTinnitusIndicatorsForE2E(master, slave);
                // The volume, tinnitus, memory and mute resolvers below each OR the two sides'
                // E2E-enabled flags and write the result into both instruments' sides-linked flag,
                // refreshing the matching indicator group when a flag changes; they run after the
                // gesture steps so they read the enabled states those steps left.
                ResolveVCRangeControlsAndIndicators(master, slave);
                ResolveTinnitusRangeControlsAndIndicators(master, slave, false);
                ResolveMemoryIndicators(master, slave);
                ResolveMuteIndicators(master, slave);
                // Power-off on the extended press is resolved after the indicator steps: a master
                // that powers off pushes its position to the slave, while a slave that alone
                // powers off is set to Disabled.
                ResolvePowerOffUserControl(master, slave);
                // OR merge of IncludeCustomMemoryInRotation: if either side is at position 1 the
                // other side is set to 1 as well.
                ResolveIncludeCustomMemoryInRotation(master, slave);

                if (isOutOfSyncForE2E)
                {
                    // Both sides get the smaller step size and reserve gain and the larger
                    // attenuation limit, and the out-of-sync flags on both volume control managers
                    // are cleared so the next run takes the copying branch.
                    SynchronizeReserveGain(master, slave);
                }
                else
                {
                    // Copies step size, reserve gain and attenuation limit from master to slave;
                    // any value the slave cannot hold puts both sides back on the slave's original
                    // positions.
                    ResolveReserveGain(master, slave);
                }

                // Runs last so the slave's volume control indicator style, plus the enable and
                // frequency positions of the volume indicators, follow the master after every
                // volume change made above.
                ResolveNapaVCIndicatorStyleDifferences(master, slave);
            }

            // The result is true in every path, including when the gate above skipped all work.
            return true;
        }

        /// <summary>
        /// Resolves E2E conflicts automatically when no discrete conflicts exist.
        /// </summary>
        /// <param name="aidOne">The 1st hearing aid to sync.</param>
        /// <param name="aidTwo">The 2nd hearing aid to sync.</param>
        public static void ResolveE2EConflictsAutomaticallyWhenNoDiscreteConflictsExist(IAudiologyInstrument aidOne, IAudiologyInstrument aidTwo)
        {
            // Chooses a master by indicator style value before copying, then merges the
            // custom-memory rotation flag so that both sides end at 1 when either side was at 1.
            ResolveNapaVCIndicatorStyleDifferencesAutomatically(aidOne, aidTwo);
            ResolveIncludeCustomMemoryInRotation(aidOne, aidTwo);
        }

        private static void ResolveNapaVCIndicatorStyleDifferencesAutomatically(IAudiologyInstrument aidOne, IAudiologyInstrument aidTwo)
        {
            // Skipped unless both instruments have the indicator-style toggle feature; that check
            // also guards the two adjustment lookups below.
            if (aidOne.Has(AudiologyFeature.EarToEarVolumeControlIndicatorStyleToggle)
                && aidTwo.Has(AudiologyFeature.EarToEarVolumeControlIndicatorStyleToggle))
            {
                double valueOne = aidOne.Adjustments["VolumeControlIndicatorStyle"].Value;
                double valueTwo = aidTwo.Adjustments["VolumeControlIndicatorStyle"].Value;
                if (valueOne != valueTwo)
                {
                    // The side whose style value equals 1 becomes master. Values 1 and 0 make
                    // aidOne master; values 0 and 1, or 0 and 2, make aidTwo master, so aidTwo's
                    // value wins whenever aidOne's is anything other than 1.
                    IAudiologyInstrument master = valueOne == 1 ? aidOne : aidTwo;
                    IAudiologyInstrument slave = valueOne == 1 ? aidTwo : aidOne;
                    ResolveNapaVCIndicatorStyleDifferences(master, slave);
                }
            }
        }

        private static void ResolveNapaVCIndicatorStyleDifferences(IAudiologyInstrument master, IAudiologyInstrument slave)
        {
            if (master.Has(AudiologyFeature.EarToEarVolumeControlIndicatorStyleToggle)
                && slave.Has(AudiologyFeature.EarToEarVolumeControlIndicatorStyleToggle))
            {
                // The same named adjustment is read on both instruments; the feature check above
                // is the only guard before these lookups.
                IInstrumentAdjustment volumeControlIndicatorStyleMaster = master.Adjustments["VolumeControlIndicatorStyle"];
                IInstrumentAdjustment volumeControlIndicatorStyleSlave = slave.Adjustments["VolumeControlIndicatorStyle"];

                // Compares values but copies the taper position, so the slave ends up at the
                // master's position, and the indicator enable and frequency copy follows only when
                // the styles had differed.
                if (volumeControlIndicatorStyleMaster.Value != volumeControlIndicatorStyleSlave.Value)
                {
                    volumeControlIndicatorStyleSlave.Position = volumeControlIndicatorStyleMaster.Position;
                    CopyVCIndicatorsEnableAndFrequencyToDevice(master, slave);
                }
            }
        }

        /// <summary>
        /// Copies the enable position and frequency position from the master instrument to the slave instrument.
        /// </summary>
        /// <param name="master">The master instrument.</param>
        /// <param name="slave">The slave instrument.</param>
        public static void CopyVCIndicatorsEnableAndFrequencyToDevice(IAudiologyInstrument master, IAudiologyInstrument slave)
        {
            // Walks every indicator id related to the volume group and copies only those both
            // instruments define, so an indicator present on one side alone is left unchanged.
            foreach (var indicatorId in IndicatorGroupType.Volume.GetRelatedIndicators())
            {
                if (master.IndicatorMgr.Indicators.ContainsKey(indicatorId) && slave.IndicatorMgr.Indicators.ContainsKey(indicatorId))
                {
                    // Frequency is copied before Enable, both by taper position rather than value,
                    // from master to slave.
                    slave.IndicatorMgr.Indicators[indicatorId].Frequency.Position = master.IndicatorMgr.Indicators[indicatorId].Frequency.Position;
                    slave.IndicatorMgr.Indicators[indicatorId].Enable.Position = master.IndicatorMgr.Indicators[indicatorId].Enable.Position;
                }
            }
        }

        private static void ResolveMemoryIndicators(IAudiologyInstrument aidOne, IAudiologyInstrument aidTwo, bool setEnabledPositionAlso = true)
        {
            // Linking for memory is an OR: if either instrument has E2E memory enabled both are
            // marked linked, and both become unlinked only when neither has it enabled.
            bool masterIsE2EMemoryEnabled = aidOne.UserControlManager.IsE2EMemoryEnabled;
            bool slaveIsE2EMemoryEnabled = aidTwo.UserControlManager.IsE2EMemoryEnabled;
            bool sidesLinked = masterIsE2EMemoryEnabled || slaveIsE2EMemoryEnabled;
            // The second instrument is updated before the first; each update is skipped when that
            // side already holds the wanted flag, so an unchanged side gets no indicator refresh.
            UpdateSidesLinkedForMemory(aidTwo, sidesLinked, setEnabledPositionAlso);
            UpdateSidesLinkedForMemory(aidOne, sidesLinked, setEnabledPositionAlso);
        }

        private static void UpdateSidesLinkedForMemory(IAudiologyInstrument ai, bool sidesLinked, bool setEnabledPositionAlso)
        {
            // Guards both the flag write and the indicator refresh, so calling this with the
            // current value does no work.
            if (sidesLinked != ai.UserControlManager.SidesLinkedForE2EMemoryControl)
            {
                ai.UserControlManager.SidesLinkedForE2EMemoryControl = sidesLinked;
                // Refreshes only the Memory indicator group for this instrument;
                // setEnabledPositionAlso is passed through unchanged from the caller.
                ai.IndicatorMgr.CommonIndicatorUpdateFunction(ai, new List<string> { "Memory" }, setEnabledPositionAlso);
            }
        }

        private static void ResolveMuteIndicators(IAudiologyInstrument aidOne, IAudiologyInstrument aidTwo, bool setEnabledPositionAlso = true)
        {
            // Same OR rule as memory: E2E mute enabled on either side links both sides' mute
            // control, and both are unlinked only when neither side has it enabled.
            bool masterIsE2EMuteEnabled = aidOne.UserControlManager.IsE2EMuteEnabled;
            bool slaveIsE2EMuteEnabled = aidTwo.UserControlManager.IsE2EMuteEnabled;
            bool sidesLinked = masterIsE2EMuteEnabled || slaveIsE2EMuteEnabled;
            // Second instrument first, then the first; each side refreshes its Mute indicators
            // only when its own flag changes.
            UpdateSidesLinkedForMute(aidTwo, sidesLinked, setEnabledPositionAlso);
            UpdateSidesLinkedForMute(aidOne, sidesLinked, setEnabledPositionAlso);
        }

        private static void UpdateSidesLinkedForMute(IAudiologyInstrument ai, bool sidesLinked, bool setEnabledPositionAlso)
        {
            // Flag write and Mute indicator refresh happen together and only on an actual change.
            if (ai.UserControlManager.SidesLinkedForE2EMuteControl != sidesLinked)
            {
                ai.UserControlManager.SidesLinkedForE2EMuteControl = sidesLinked;
                ai.IndicatorMgr.CommonIndicatorUpdateFunction(ai, new List<string> { "Mute" }, setEnabledPositionAlso);
            }
        }

        private static void UpdateSidesLinkedForAccessoryStream(IAudiologyInstrument ai, bool sidesLinked)
        {
            // Unlike the other sides-linked helpers, no indicator group is refreshed after the
            // accessory stream flag changes.
            if (ai.UserControlManager.SidesLinkedForE2EAccessoryStream != sidesLinked)
            {
                ai.UserControlManager.SidesLinkedForE2EAccessoryStream = sidesLinked;
            }
        }

        private static void ResolveVCRangeControlsAndIndicators(IAudiologyInstrument aidOne, IAudiologyInstrument aidTwo, bool setEnabledPositionAlso = true)
        {
            bool masterIsE2EVCEnabled = aidOne.UserControlManager.IsE2EVolumeControlEnabled;
            bool slaveIsE2EVCEnabled = aidTwo.UserControlManager.IsE2EVolumeControlEnabled;
            // Volume uses the same OR of the two E2E-enabled flags as the other control groups.
            bool sidesLinked = masterIsE2EVCEnabled || slaveIsE2EVCEnabled;
            // The check is on the pair: if either side differs from the OR result, both sides are
            // rewritten and both receive a Volume indicator refresh, including the side that was
            // already correct.
            if (aidOne.UserControlManager.SidesLinkedForE2EVolumeControl != sidesLinked || aidTwo.UserControlManager.SidesLinkedForE2EVolumeControl != sidesLinked)
            {
                UpdateSidesLinkedForVolume(aidTwo, sidesLinked, setEnabledPositionAlso);
                UpdateSidesLinkedForVolume(aidOne, sidesLinked, setEnabledPositionAlso);
            }
            
        }

        private static void UpdateSidesLinkedForVolume(IAudiologyInstrument ai, bool sidesLinked, bool setEnabledPositionAlso)
        {
            // Writes the flag and refreshes the Volume indicators without comparing first;
            // ResolveVCRangeControlsAndIndicators and the monaural cleanup do the comparison
            // before calling.
            ai.UserControlManager.SidesLinkedForE2EVolumeControl = sidesLinked;
            ai.IndicatorMgr.CommonIndicatorUpdateFunction(ai, new List<string> { "Volume" }, setEnabledPositionAlso);
        }

        private static void ResolveTinnitusRangeControlsAndIndicators(IAudiologyInstrument aidOne, IAudiologyInstrument aidTwo, bool isNewSession, bool setEnabledPositionAlso = true)
        {
            bool masterIsE2ETinnitusEnabled = aidOne.UserControlManager.IsE2ETinnitusControlEnabled;
            bool slaveIsE2ETinnitusEnabled = aidTwo.UserControlManager.IsE2ETinnitusControlEnabled;
            // Tinnitus linking follows the same OR rule; both sides are checked independently, so
            // only a side whose flag changes gets a Tinnitus indicator refresh.
            bool sidesLinked = masterIsE2ETinnitusEnabled || slaveIsE2ETinnitusEnabled;
            UpdateSidesLinkedForTinnitus(aidTwo, sidesLinked, setEnabledPositionAlso);
            UpdateSidesLinkedForTinnitus(aidOne, sidesLinked, setEnabledPositionAlso);
        }

        private static void UpdateSidesLinkedForTinnitus(IAudiologyInstrument ai, bool sidesLinked, bool setEnabledPositionAlso)
        {
            // Flag write and Tinnitus indicator refresh happen only when the stored value differs
            // from the wanted one.
            if (ai.UserControlManager.SidesLinkedForE2ETinnitusControl != sidesLinked)
            {
                ai.UserControlManager.SidesLinkedForE2ETinnitusControl = sidesLinked;
                ai.IndicatorMgr.CommonIndicatorUpdateFunction(ai, new List<string> { "Tinnitus" }, setEnabledPositionAlso);
            }
        }

        private static bool SupportsResolveDifferences(IAudiologyInstrument instrument1, IAudiologyInstrument instrument2)
        {
            // StarUI must be supported by both definitions to count.
            bool supportsStarUI = instrument1.Definition.SupportsAudiologyFeature(AudiologyFeature.StarUI)
                    && instrument2.Definition.SupportsAudiologyFeature(AudiologyFeature.StarUI);

            // True for any pair sharing one of the three E2E features, or for a pair that both
            // support StarUI even without those features, so StarUI pairs still run the full
            // ResolveDifferences sequence.
            return SupportsE2E(instrument1, instrument2) || supportsStarUI;
        }

        /// <summary>
        /// Sets the memory environment for the memory index specified for the master and slave instruments.
        /// </summary>
        /// <param name="masterInstrument">The master instrument.</param>
        /// <param name="slaveInstrument">The slave instrument.</param>
        /// <param name="memoryIndex">The memory index.</param>
        /// <param name="newMemEnv">The new memory environment.</param>
        /// <param name="synch">Whether a sync is happening or not.</param>
        /// <param name="telephoneSupport">Whether telephone support is enabled.</param>
        /// <param name="isMasterStreamer">If true then this memory has Phone Streaming Enabled.</param>
        /// <returns>True if successful, false if failed.</returns>
        public static bool SetAndResolveMemoryEnvironments(IAudiologyInstrument masterInstrument, IAudiologyInstrument slaveInstrument, int memoryIndex, MemoryEnvironment newMemEnv, bool synch, bool telephoneSupport, bool isMasterStreamer)
        {
            // Returns false for a null instrument before any lookup; every other path returns true
            // or throws a CopyMoveMemoryException.
            if (masterInstrument == null || slaveInstrument == null)
            {
                return false;
            }

            // memoryIndex must exist on both instruments, since both memories are read below
            // without a further check.
            IMemory masterMemory = masterInstrument.GetMemory(memoryIndex);
            IMemory slaveMemory = slaveInstrument.GetMemory(memoryIndex);

            // Pairs where both support phone streaming from the other ear take the longer path
            // with streaming rules; any other pair only gets the plain environment change and the
            // transmit-only reset in the else branch.
            if (masterInstrument.Definition.SupportsAudiologyFeature(AudiologyFeature.E2ETelephoneStreamFrom) && slaveInstrument.Definition.SupportsAudiologyFeature(AudiologyFeature.E2ETelephoneStreamFrom))
            {
                // Other memories are inspected only when the new environment is a telephone type
                // and this memory is to become the phone streaming sender.
                if (newMemEnv.GetMemoryEnvironmentType() == MemoryEnvironmentType.Telephone && isMasterStreamer)
                {
                    // Can't have two phone streaming sender.
                    foreach (IMemory memory in masterInstrument.GetAllMemories())
                    {
                        // Another telephone memory on the master whose E2EPhoneStreamingMode is 1
                        // already sends, so the change is refused with a translated exception
                        // before anything has been written.
                        if (memory.MemoryIndex != memoryIndex && memory.MemoryEnvironment.GetMemoryEnvironmentType() == MemoryEnvironmentType.Telephone)
                        {
                            if (memory.Adjustments["E2EPhoneStreamingMode"].Position == 1)
                            {
                                throw new CopyMoveMemoryException(AudiologyTranslator.GetString(AudiologyStringKeys.CopyMoveMemoryException_OnlyOnePhoneStreaming));
                            }
                        }
                    }
                }

                // Reads the streaming mode as it stands before this call rewrites it at the end. A
                // nonzero mode is refused when this index belongs to an And-style linked group of
                // more than one memory on the slave.
                if (masterInstrument.GetMemory(memoryIndex).Adjustments["E2EPhoneStreamingMode"].Position != 0)
                {
                    if (slaveInstrument.Memories.LinkedMemories.Count > 1 &&
                    slaveInstrument.Memories.LinkedMemories.Any(memory => memory.MemoryIndex == memoryIndex) &&
                    slaveInstrument.Memories.LinkedMemories.ActiveMemoryLinkingStyle == MemoryLinkingStyle.And)
                    {
                        throw new CopyMoveMemoryException(AudiologyTranslator.GetString(AudiologyStringKeys.CopyMoveMemoryException_LinkedMemoryRule));
                    }
                }

                // The environment is written when it changes, and is also rewritten for the four
                // CM3T phone receive environments even when unchanged, so the slave-side
                // adjustment below runs again for those cases.
                if (masterMemory.MemoryEnvironment != newMemEnv
                    || newMemEnv == MemoryEnvironment.CM3TPhoneRecNormalCoil
                    || newMemEnv == MemoryEnvironment.CM3TPhoneRecNormalEarpiece
                    || newMemEnv == MemoryEnvironment.CM3TPhoneRecNormalEitherDevice
                    || newMemEnv == MemoryEnvironment.CM3TPhoneRecThreshEarpiece)
                {
                    masterMemory.MemoryEnvironment = newMemEnv;
                    
                    // The slave memory is adjusted unless it sits in an And-linked group of two or
                    // more memories that includes this index; for example with a two-memory And
                    // group containing this index, the slave environment is kept as is.
                    if (slaveInstrument.Memories.LinkedMemories.Count <= 1 ||
                        !slaveInstrument.Memories.LinkedMemories.Any(memory => memory.MemoryIndex == memoryIndex) ||
                        slaveInstrument.Memories.LinkedMemories.ActiveMemoryLinkingStyle != MemoryLinkingStyle.And)
                    {
                        MemoryEnvironment newSlaveMemoryEnv = slaveMemory.MemoryEnvironment;

                        // A CM3T slave memory becomes ReceiverSkiGoggles when the master is one of
                        // the NormalCoil or NormalEarpiece phone receive environments and
                        // ReceiverSkiCap for any other master environment; a transmit-only E2E
                        // slave memory falls back to NormalOffset; any other slave environment is
                        // written back unchanged.
                        if (slaveMemory.MemoryEnvironmentType == MemoryEnvironmentType.CM3T)
                        {
                            if (masterMemory.MemoryEnvironment == MemoryEnvironment.CM3TPhoneRecNormalCoil || masterMemory.MemoryEnvironment == MemoryEnvironment.CM3TPhoneRecNormalEarpiece)
                            {
                                newSlaveMemoryEnv = MemoryEnvironment.ReceiverSkiGoggles;
                            }
                            else
                            {
                                newSlaveMemoryEnv = MemoryEnvironment.ReceiverSkiCap;
                            }
                        }
                        else if (slaveMemory.MemoryEnvironmentType == MemoryEnvironmentType.TransmitOnlyEarToEar)
                        {
                            newSlaveMemoryEnv = MemoryEnvironment.NormalOffset;
                        }

                        slaveMemory.MemoryEnvironment = newSlaveMemoryEnv;
                    }
                }

                // Written after the environment steps, so the checks above saw the previous mode;
                // the memory ends at 1 when it is the streaming sender and 0 otherwise.
                masterInstrument.GetMemory(memoryIndex).Adjustments["E2EPhoneStreamingMode"].Position = isMasterStreamer ? 1 : 0;
            }
            else
            {
                // Without phone streaming support on both sides, nothing happens when the
                // environment is unchanged; a change resets a transmit-only E2E slave memory to
                // NormalOffset.
                if (masterMemory.MemoryEnvironment != newMemEnv)
                {
                    masterMemory.MemoryEnvironment = newMemEnv;

                    if (slaveMemory.MemoryEnvironmentType == MemoryEnvironmentType.TransmitOnlyEarToEar)
                    {
                        slaveMemory.MemoryEnvironment = MemoryEnvironment.NormalOffset;
                    }
                }
            }

            // Saved after the slave environment may have been rewritten above but before the sync
            // service runs, so the naming refresh below compares against the value the sync
            // service itself starts from.
            MemoryEnvironment oldSlaveMemoryEnvironment = slaveMemory.MemoryEnvironment;
            
            // These checks will make sure that environments are correctly linked.
            ResolveMemoryEnvironments(masterMemory, slaveMemory, synch, telephoneSupport);
            
            // This will handle if a user selects telephone 1, this will be syncd to telephone 2 and will reset any custom names.
            SyncCM3MemoryNameWithOtherAidIfNecessary(slaveMemory, oldSlaveMemoryEnvironment);
            // Finishes by merging the E2E feature enables and legacy gesture flags so the pair
            // stays consistent after the memory change.
            ResolveEarToEar(masterInstrument, slaveInstrument);

            return true;
        }

        /// <summary>
        /// Syncs the memory environments of two memories on each ear.
        /// </summary>
        /// <param name="masterMemory">The master memory.</param>
        /// <param name="slaveMemory">The slave memory.</param>
        /// <param name="synch">Whether a sync is happening or not.</param>
        /// <param name="telephoneSupport">Whether telephone support is enabled.</param>
        public static void ResolveMemoryEnvironments(IMemory masterMemory, IMemory slaveMemory, bool synch, bool telephoneSupport)
        {
            // The sync service is taken from the master memory's parent instrument; when none is
            // registered the environment sync is skipped, but the rotation flag and indicator
            // steps below still run.
            var memoryEnvironmentSyncService
                = masterMemory.ParentInstrument.GetInstrumentService<IE2EMemoryEnvironmentSyncService>();
            memoryEnvironmentSyncService?.SyncWithSlaveMemory(masterMemory, slaveMemory, synch, telephoneSupport);

            // When the memory at index 3 is synced, the IncludeLastMemoryInRotation flag is
            // re-merged from the master's instrument to the slave's as well.
            if (masterMemory.MemoryIndex == 3)
            {
                ResolveIncludeMemory4InRotation(masterMemory.ParentInstrument, slaveMemory.ParentInstrument);
            }

            // Indicator alignment comes last, after the environment has been synced.
            PullOverMemoryIndicators(masterMemory, slaveMemory);
        }

        private static void PullOverMemoryIndicators(IMemory masterMemory, IMemory slaveMemory)
        {
            var masterInstr = masterMemory.ParentInstrument;
            var slaveInstr = slaveMemory.ParentInstrument;

            // The binaural synchronizer is asked to resolve differences only when both instruments
            // have the UC indicators feature; the third argument is passed as true.
            bool supportsMemoryIndicators = masterInstr.Has(AudiologyFeature.UCIndicators)
                && slaveInstr.Has(AudiologyFeature.UCIndicators);
            if (supportsMemoryIndicators)
            {
                BinauralSynchronizer.ResolveDifferences(masterInstr, slaveInstr, true);
            }
        }


        /// <summary>
        /// Checks if instrument is a phone streaming sender.
        /// </summary>
        /// <param name="memory">Memory to check.</param>
        /// <returns>True if instrument IS a phone streaming sender.</returns>
        private static bool IsPhoneStreamingSender(IMemory memory)
        {
            // A null memory, or one without the streaming mode adjustment, counts as not sending;
            // only position 1 counts as a phone streaming sender.
            return memory?.Adjustments["E2EPhoneStreamingMode"] != null && memory.Adjustments["E2EPhoneStreamingMode"].Position == 1;
        }

        /// <summary>
        /// If one instrument has DRUC, the other will be changed to have functionality similar to DRUC
        /// meaning that both ears will control volume. If not, both ears will not.
        /// In the case where one or both instruments have hybrid functionality and the other has
        /// functionality similar to DRUC, the hybrid instrument will be changed to only control volume.
        /// </summary>
        /// <param name="aidOne">The first instrument</param>
        /// <param name="aidTwo">The second instrument</param>
        /// <returns>If a change was made, the side to focus the user interaction.</returns>
        public static Side AutoResolveDifferencesForDRUCPlusNonDRUC(IAudiologyInstrument aidOne, IAudiologyInstrument aidTwo)
        {
            // Right is returned on every path that makes no change. The early checks below leave
            // only one mixed case: one side has DigitalRotaryVolumeControl without
            // OnDeviceVolumeControl and the other has OnDeviceVolumeControl without
            // DigitalRotaryVolumeControl. Both sides rotary, equal on-device support, or an
            // on-device side facing a side with neither feature all return here unchanged.
            Side result = Side.Right; // default is not significant

            // If both instruments only have OTV, there's no need to change anything
            if (aidOne.Definition.SupportsCircuitFeature(CircuitFeatures.DigitalRotaryVolumeControl)
                && aidTwo.Definition.SupportsCircuitFeature(CircuitFeatures.DigitalRotaryVolumeControl))
            {
                return result;
            }

            // If both instruments have a similar style of function for OTV...
            if (aidOne.Definition.SupportsCircuitFeature(CircuitFeatures.OnDeviceVolumeControl)
                == aidTwo.Definition.SupportsCircuitFeature(CircuitFeatures.OnDeviceVolumeControl))
            {
                // ...they do not need to be changed
                return result;
            }

            // If one instrument has style-based function for OTV and the other doesn't
            // (meaning both instruments don't have style-based function for OTV)...
            if ((aidOne.Definition.SupportsCircuitFeature(CircuitFeatures.OnDeviceVolumeControl) ||
                aidOne.Definition.SupportsCircuitFeature(CircuitFeatures.DigitalRotaryVolumeControl)) &&
               (!aidTwo.Definition.SupportsCircuitFeature(CircuitFeatures.OnDeviceVolumeControl) &&
               !aidTwo.Definition.SupportsCircuitFeature(CircuitFeatures.DigitalRotaryVolumeControl)))
            {
                // ...they do not need to be changed
                return result;
            }
            else if ((aidTwo.Definition.SupportsCircuitFeature(CircuitFeatures.OnDeviceVolumeControl) ||
                aidTwo.Definition.SupportsCircuitFeature(CircuitFeatures.DigitalRotaryVolumeControl)) &&
               (!aidOne.Definition.SupportsCircuitFeature(CircuitFeatures.OnDeviceVolumeControl) &&
               !aidOne.Definition.SupportsCircuitFeature(CircuitFeatures.DigitalRotaryVolumeControl)))
            {
                // ...they do not need to be changed
                return result;
            }

            // The side with the digital rotary feature becomes primary and the other secondary; if
            // neither has it, the method returns before touching any gesture or enabled state.
            IAudiologyInstrument primaryInstrument = null;
            IAudiologyInstrument secondaryInstrument = null;
            if (aidOne.Definition.SupportsCircuitFeature(CircuitFeatures.DigitalRotaryVolumeControl))
            {
                primaryInstrument = aidOne;
                secondaryInstrument = aidTwo;
            }
            else if (aidTwo.Definition.SupportsCircuitFeature(CircuitFeatures.DigitalRotaryVolumeControl))
            {
                secondaryInstrument = aidOne;
                primaryInstrument = aidTwo;
            }

            if (primaryInstrument == null)
            {
                return result;
            }

            // When the rotary side uses its control for volume and the other side has on-device
            // volume, the secondary's short press goes to position 1 and an extended press that
            // also does volume goes to position 0; that side is then returned as the one to focus.
            if (primaryInstrument.UserControlManager.IsDigitalRotaryVolumeControlEnabled)
            {
                if (secondaryInstrument.UserControlManager.IsOnDeviceVolumeControlEnabled)
                {
                    secondaryInstrument.Adjustments["GestureShortPress"].Position = 1;
                    IGestureAdjustment gestureExtended = secondaryInstrument.Adjustments["GestureExtendedPress"] as IGestureAdjustment;
                    if (gestureExtended != null && gestureExtended.PositionAsUserControlFunction.IsVolumeControl())
                    {
                        gestureExtended.Position = 0;
                    }

                    result = secondaryInstrument.Side;
                }
            }
            else if (primaryInstrument.UserControlManager.IsDigitalRotaryTinnitusEnabled)
            {
                if (secondaryInstrument.UserControlManager.IsOnDeviceTinnitusLevelControlEnabled)
                {
                    secondaryInstrument.Adjustments["GestureShortPress"].Position = 1;
                    IGestureAdjustment gestureExtended = secondaryInstrument.Adjustments["GestureExtendedPress"] as IGestureAdjustment;
                    if (gestureExtended != null && gestureExtended.PositionAsUserControlFunction.IsTinnitusLevelControl())
                    {
                        gestureExtended.Position = 0;
                    }

                    result = secondaryInstrument.Side;
                }
            }

            // Reached whether or not a gesture changed, so the volume control enabled states of
            // the two instruments are brought into line on every path that gets this far.
            UserControlSynchronizer.ResolveVolumeControlEnabledStates(aidOne, aidTwo);

            return result;
        }

        #endregion public methods

        #region protected/private methods

        /// <summary>
        /// Resolves memory differences for Ear To Ear fittings.
        /// </summary>
        /// <param name="master">Master instrument. In the case of a memory conflict, memory settings will be copied from this instrument.</param>
        /// <param name="slave">Slave instrument.</param>
        private static void ResolveMemoryEnvironments(IAudiologyInstrument master, IAudiologyInstrument slave)
        {
            // For a BiCros master with a Cros slave the roles are swapped; the swap only affects
            // the local variables of this call.
            if (master.CrosBiCrosDeviceType == CrosBiCrosDeviceType.BiCros && slave.CrosBiCrosDeviceType == CrosBiCrosDeviceType.Cros)
            {
                // For CROS sessions, when the CROS is fit first, its digital selection decision is stored in standard memory.
                // When a bicros is paired, we want to be sure it's the bicros that should be the master instrument.
                var temp = slave;
                slave = master;
                master = temp;
            }

            // MemoryConflictExists fills adjNames with memory indexes as invariant-culture
            // strings, plus IncludeLastMemoryInRotation when that flag differs; nothing happens
            // when there is no conflict.
            List<string> adjNames = new List<string>();
            if (MemoryConflictExists(master, slave, out adjNames))
            {
                // The two star normal memory indexes may differ; a slave transmit-only memory
                // other than the slave's own star memory blocks the copy step below.
                int slaveStarMemIndex = slave.FindStarNormalMemoryIndex();
                int masterStarMemIndex = master.FindStarNormalMemoryIndex();
                bool slaveHasTelephoneMemory = false;
                foreach (var memory in slave.GetAllMemories())
                {
                    if (memory.MemoryEnvironment == MemoryEnvironment.TransmitOnly && memory.MemoryIndex != slaveStarMemIndex)
                    {
                        slaveHasTelephoneMemory = true;
                        break;
                    }
                }

                // When the slave's star index is in conflict, the master's is not, and no such
                // transmit memory exists on the slave, Memories.Copy is called on the slave with
                // the slave's star index first and the master's second, so the slave's star memory
                // lines up with the master's slot.
                if (adjNames.Contains(Convert.ToString(slaveStarMemIndex, CultureInfo.InvariantCulture)) && !adjNames.Contains(Convert.ToString(masterStarMemIndex, CultureInfo.InvariantCulture)) && !slaveHasTelephoneMemory)
                {
                    slave.Memories.Copy(slaveStarMemIndex, masterStarMemIndex);
                }

                // Re-read after the copy; the star memory is synced first, then every other
                // conflicting index, skipping the rotation flag name and the star index so no
                // memory is synced twice.
                int starMemIndex = master.FindStarNormalMemoryIndex();
                if (adjNames.Contains(Convert.ToString(starMemIndex, CultureInfo.InvariantCulture)))
                {
                    IMemory masterMemory = master.GetMemory(starMemIndex);
                    ResolveMemoryEnvironments(masterMemory, slave.GetMemory(masterMemory.MemoryIndex), false, false);
                }

                // Every remaining entry is parsed with Convert.ToInt16 under the invariant
                // culture, so anything other than IncludeLastMemoryInRotation in the list must be
                // a numeric index or the parse throws.
                foreach (string memoryIndexAsString in adjNames.Where(a => a != "IncludeLastMemoryInRotation"))
                {
                    if (memoryIndexAsString != Convert.ToString(starMemIndex, CultureInfo.InvariantCulture))
                    {
                        IMemory masterMemory = master.GetMemory(Convert.ToInt16(memoryIndexAsString, CultureInfo.InvariantCulture));
                        ResolveMemoryEnvironments(masterMemory, slave.GetMemory(masterMemory.MemoryIndex), false, false);
                    }
                }
            }
        }

        /// <summary>
        /// Gets the wireless configuration adjustments information (E2E adjustments).
        /// </summary>
        /// <param name="rightInstrument">The right instrument.</param>
        /// <param name="leftInstrument">The left instrument.</param>
        /// <returns>Returns the wireless configuration adjustments List</returns>
        public static E2EAdjustmentConfiguration[] GetWirelessConfigurationAdjustmentsInformation(IAudiologyInstrument rightInstrument, IAudiologyInstrument leftInstrument)
        {
            // Returns an empty array when the pair lacks all three E2E features; otherwise one
            // entry per listed E2E adjustment present on both sides, each carrying its child
            // adjustment's on state for each ear.
            List<E2EAdjustmentConfiguration> configurationAdjustments = new List<E2EAdjustmentConfiguration>();
            if (SupportsE2E(rightInstrument, leftInstrument))
            {
                string earToEarChildAdjName = "E2ESelfCheckInitializationEnabled";
                if (IsInstrumentAdjustmentValid(rightInstrument, leftInstrument, earToEarChildAdjName))
                {
                    E2EAdjustmentConfiguration earToEarAdjConfig = new E2EAdjustmentConfiguration(earToEarChildAdjName);
                    // The last argument is the child position treated as on: 2 for Directionality
                    // and 1 for the other children, so a Directionality child at position 1 is
                    // reported as off.
                    AddEarToEarChildInfo(rightInstrument, leftInstrument, earToEarAdjConfig, "SelfDiagEnable", 1);
                    configurationAdjustments.Add(earToEarAdjConfig);
                }

                earToEarChildAdjName = "E2EDynamicDirectionalityEnabled";
                if (IsInstrumentAdjustmentValid(rightInstrument, leftInstrument, earToEarChildAdjName))
                {
                    E2EAdjustmentConfiguration earToEarAdjConfig = new E2EAdjustmentConfiguration(earToEarChildAdjName);
                    AddEarToEarChildInfo(rightInstrument, leftInstrument, earToEarAdjConfig, "Directionality", 2);
                    configurationAdjustments.Add(earToEarAdjConfig);
                }

                earToEarChildAdjName = "E2EMachineNoiseEnabled";
                if (IsInstrumentAdjustmentValid(rightInstrument, leftInstrument, earToEarChildAdjName))
                {
                    E2EAdjustmentConfiguration earToEarAdjConfig = new E2EAdjustmentConfiguration(earToEarChildAdjName);
                    AddEarToEarChildInfo(rightInstrument, leftInstrument, earToEarAdjConfig, "MachineNoiseGainReduction", 1);
                    configurationAdjustments.Add(earToEarAdjConfig);
                }

                earToEarChildAdjName = "E2EWindNoiseManagementEnabled";
                if (IsInstrumentAdjustmentValid(rightInstrument, leftInstrument, earToEarChildAdjName))
                {
                    E2EAdjustmentConfiguration earToEarAdjConfig = new E2EAdjustmentConfiguration(earToEarChildAdjName);
                    AddEarToEarChildInfo(rightInstrument, leftInstrument, earToEarAdjConfig, "WindNoiseGainReduction", 1);
                    configurationAdjustments.Add(earToEarAdjConfig);
                }
            }

            return configurationAdjustments.ToArray();
        }

        /// <summary>
        /// Determines whether either instrument is a CROS device.
        /// </summary>
        /// <param name="ai1">The first instrument.</param>
        /// <param name="ai2">The second instrument.</param>
        /// <returns>True if either instrument is a CROS or BiCROS device.</returns>
        private static bool IsEitherInstrumentACrosDevice(IAudiologyInstrument ai1, IAudiologyInstrument ai2)
        {
            // True when either side's device type is anything other than Normal, covering Cros and
            // BiCros.
            return ai1.CrosBiCrosDeviceType != CrosBiCrosDeviceType.Normal || ai2.CrosBiCrosDeviceType != CrosBiCrosDeviceType.Normal;
        }

        /// <summary>
        /// Gets the pairing conflicts between the two hearing aids in a dictionary grouped by category.
        /// </summary>
        /// <param name="instrument1">Instrument1.</param>
        /// <param name="instrument2">Instrument2.</param>
        /// <returns>Dictionary representing categories and adjustments that are in conflict.</returns>
        public static Dictionary<PairingConflictCategories, List<string>> GetPairingConflicts(IAudiologyInstrument instrument1, IAudiologyInstrument instrument2)
        {
            // Categories without a conflict are left out rather than mapped to empty lists, so
            // callers test with ContainsKey.
            Dictionary<PairingConflictCategories, List<string>> pairingConflicts = new Dictionary<PairingConflictCategories, List<string>>();

            // The same variable is reassigned by each out call, and each check creates a new list,
            // so every category keeps its own list.
            List<string> adjNames = new List<string>();
            if (MemoryConflictExists(instrument1, instrument2, out adjNames))
            {
                pairingConflicts[PairingConflictCategories.Memories] = adjNames;
            }

            if (UserControlConflictExists(instrument1, instrument2, out adjNames))
            {
                pairingConflicts[PairingConflictCategories.UserControlDirection] = adjNames;
            }

            if (RemoteControlConflictExists(instrument1, instrument2, out adjNames))
            {
                pairingConflicts[PairingConflictCategories.RemoteControl] = adjNames;
            }

            if (RemoteMicConflictExists(instrument1, instrument2, out adjNames))
            {
                pairingConflicts[PairingConflictCategories.RemoteMic] = adjNames;
            }

            if (MiniMobileConflictExists(instrument1, instrument2, out adjNames))
            {
                pairingConflicts[PairingConflictCategories.MiniMobile] = adjNames;
            }

            if (TVStreamerConflictExists(instrument1, instrument2, out adjNames))
            {
                pairingConflicts[PairingConflictCategories.AudioStreaming] = adjNames;
            }

            if (AutoStreamingConflictExists(instrument1, instrument2, out adjNames))
            {
                pairingConflicts[PairingConflictCategories.AutoStreamingEnabled] = adjNames;
            }

            // Don't do microphone settings while streaming conflict when dealing with crossover CROS CM3
            // device since microphone settings applies to two CROS devices.
            if (!IsEitherInstrumentACrosDevice(instrument1, instrument2))
            {
                // The microphone-while-streaming check is skipped entirely for any pair with a
                // Cros or BiCros member.
                if (HAMicrophoneSettingsWhileStreamingConflictExists(instrument1, instrument2, out adjNames))
                {
                    pairingConflicts[PairingConflictCategories.MicrophoneSettingsPerMemory] = adjNames;
                }
            }

            if (SelfLearningConflictExists(instrument1, instrument2, out adjNames))
            {
                pairingConflicts[PairingConflictCategories.SelfLearning] = adjNames;
            }

            return pairingConflicts;
        }

        /// <summary>
        /// Default Ear to Ear environment for Normal memory.
        /// </summary>
        /// <returns>MemoryEnvironment.NormalOffset</returns>
        public static MemoryEnvironment DefaultNormalOffsetEnv()
        {
            return MemoryEnvironment.NormalOffset;
        }

        /// <summary>
        /// Default Ear to Ear environment for Receiver memory.
        /// </summary>
        /// <param name="isCoil">Whether the memory is coil.</param>
        /// <returns>MemoryEnvironment.ReceiverSkiGoggles or MemoryEnvironment.ReceiverSkiCap</returns>
        public static MemoryEnvironment DefaultReceiverOffsetEnv(bool isCoil = false)
        {
            // isCoil true gives ReceiverSkiCap and false gives ReceiverSkiGoggles; the parameter
            // defaults to false.
            return isCoil ? MemoryEnvironment.ReceiverSkiCap : MemoryEnvironment.ReceiverSkiGoggles;
        }

        private static bool IsTinnitusOnAndMicMuted(IAudiologyInstrument ai, int memoryIndex)
        {
            if (ai == null)
            {
                return false;
            }

            var memory = ai.GetMemory(memoryIndex);
            if (memory == null)
            {
                return false;
            }

            // Null-conditional reads make an absent adjustment count as off; both tinnitus enabled
            // and mic mute must be at position 1.
            if (memory.Adjustments["TinnitusEnabled"]?.Position == 1
                    && memory.Adjustments["TinnitusMuteMicEnabled"]?.Position == 1)
            {

                return true;
            }

            return false;
        }

        /// <summary>
        /// Does nothing unless the memory exists, has the microphone adjustment and that adjustment
        /// is currently enabled, so repeated calls leave an already disabled adjustment untouched.
        /// </summary>
        private static void DisableAudioStreamingMicrophoneEnabledPerMemory(IAudiologyInstrument ai, int memoryIndex)
        {
            if (ai == null)
            {
                return;
            }

            var memory = ai.GetMemory(memoryIndex);
            if (memory == null)
            {
                return;
            }

            var microphoneEnabledPerMemory = memory.Adjustments["AudioStreamingMicrophoneEnabledPerMemory"];
            if (microphoneEnabledPerMemory == null)
            {
                return;
            }

            if (!microphoneEnabledPerMemory.Enabled)
            {
                return;
            }

            // Position 4 is written first, then the adjustment is disabled through
            // ISetEnablePropertyExternally, which the adjustment must implement or the cast
            // throws.
            microphoneEnabledPerMemory.Position = 4;
            ((ISetEnablePropertyExternally)microphoneEnabledPerMemory).Enable(false);
        }

        private static void EnableAudioStreamingMicrophoneEnabledPerMemory(IAudiologyInstrument ai, int memoryIndex)
        {
            if (ai == null)
            {
                return;
            }

            var memory = ai.GetMemory(memoryIndex);
            if (memory == null)
            {
                return;
            }

            var microphoneEnabledPerMemory = memory.Adjustments["AudioStreamingMicrophoneEnabledPerMemory"];
            if (microphoneEnabledPerMemory == null)
            {
                return;
            }

            // Only a disabled adjustment is re-enabled and then reset to its default position; an
            // already enabled one keeps its current value.
            if (microphoneEnabledPerMemory.Enabled)
            {
                return;
            }

            ((ISetEnablePropertyExternally)microphoneEnabledPerMemory).Enable(true);
            ((ISetToDefaultPositionExternally)microphoneEnabledPerMemory).SetToDefaultPosition();
        }

        public static void ResolveAudioStreamingMicrophoneEnabledPerMemory(IAudiologyInstrument aidOne, IAudiologyInstrument aidTwo)
        {
            // Only memory indexes present on both instruments are visited; Intersect also drops
            // any duplicate index.
            var masterMemories = aidOne.Memories.Select(memory => memory.MemoryIndex);
            var slaveMemories = aidTwo.Memories.Select(memory => memory.MemoryIndex);

            var memoriesToSync = masterMemories.Intersect(slaveMemories);
            foreach (var memoryIndex in memoriesToSync)
            {
                var aidOneMemory = aidOne.GetMemory(memoryIndex);
                var aidTwoMemory = aidTwo.GetMemory(memoryIndex);

                // Tinnitus with muted mic on either side wins and disables both sides' microphone
                // adjustment. Otherwise both are re-enabled only when neither side's memory is any
                // telephone type or Duplex; telephone and Duplex memories keep their present
                // state.
                bool isTinnitusOn = IsTinnitusOnAndMicMuted(aidOne, memoryIndex) || IsTinnitusOnAndMicMuted(aidTwo, memoryIndex);
                bool isTelephone = aidOneMemory.MemoryEnvironment.IsAnyTypeOfTelephone() || aidTwoMemory.MemoryEnvironment.IsAnyTypeOfTelephone();
                bool isDuplex = aidOneMemory.MemoryEnvironment == MemoryEnvironment.Duplex
                                || aidTwoMemory.MemoryEnvironment == MemoryEnvironment.Duplex;

                if (isTinnitusOn)
                {
                    DisableAudioStreamingMicrophoneEnabledPerMemory(aidOne, memoryIndex);
                    DisableAudioStreamingMicrophoneEnabledPerMemory(aidTwo, memoryIndex);
                }
                else if (!isTelephone && !isDuplex)
                {
                    EnableAudioStreamingMicrophoneEnabledPerMemory(aidOne, memoryIndex);
                    EnableAudioStreamingMicrophoneEnabledPerMemory(aidTwo, memoryIndex);
                }
            }
        }

        /// <summary>
        /// Determines if conflicts of digitally rotary volume control fittings
        /// with a non-digitally rotary fitting exist and automatically resolves them.
        /// </summary>
        /// <param name="aidOne">The first instrument.</param>
        /// <param name="aidTwo">The second instrument.</param>
        public static void HandleDRVCPlusNonDRVCFittings(IAudiologyInstrument aidOne, IAudiologyInstrument aidTwo)
        {
            // Delegates with fromSessionConnect false, so the hardware feature checks decide the
            // outcome.
            HandleDRVCPlusNonDRVCFittings(aidOne, aidTwo, false);
        }

        /// <summary>
        /// Determines if conflicts of Digital Rotary Tinnitus fittings
        /// with a non-digitally rotary fitting exist and automatically resolves them.
        /// </summary>
        /// <param name="aidOne">The first instrument.</param>
        /// <param name="aidTwo">The second instrument.</param>
        public static void HandleDigitalRotaryPlusNonDigitalRotaryTinnitusFittings(IAudiologyInstrument aidOne, IAudiologyInstrument aidTwo)
        {
            // Delegates with fromSessionConnect false, so the hardware feature checks decide the
            // outcome.
            HandleDigitalRotaryPlusNonDigitalRotaryTinnitusFittings(aidOne, aidTwo, false);
        }

        /// <summary>
        /// Determines if conflicts of digitally rotary volume control fittings
        /// with a non-digitally rotary fitting exist and automatically resolves them.
        /// </summary>
        /// <param name="aidOne">The first instrument.</param>
        /// <param name="aidTwo">The second instrument.</param>
        /// <param name="fromSessionConnect">Whether the call comes from a session connect.</param>
        public static void HandleDRVCPlusNonDRVCFittings(IAudiologyInstrument aidOne, IAudiologyInstrument aidTwo, bool fromSessionConnect)
        {
            // On session connect only the functions-like-digital-rotary flags count: equal flags
            // need nothing; if aidOne has it, aidTwo is synchronized to aidOne, otherwise aidTwo's
            // digital-rotary-like behavior is discontinued. The hardware feature is not consulted
            // on this path.
            if (fromSessionConnect)
            {
                IAudiologyInstrument first = aidOne;
                IAudiologyInstrument second = aidTwo;
                if (((IFittingMdaV2)first.FittingMDA).FunctionsLikeDigitalRotaryVC == ((IFittingMdaV2)second.FittingMDA).FunctionsLikeDigitalRotaryVC)
                {
                    return;
                }

                if (((IFittingMdaV2)first.FittingMDA).FunctionsLikeDigitalRotaryVC)
                {
                    UserControlSynchronizer.SynchronizeVCIfOnlyOneSideHasDRVC(first, second);
                }
                else
                {
                    UserControlSynchronizer.DiscontinueDRVCLikeBehavior(second);
                }

                return;
            }

            // if both have function like DRVC then there's no work to be done
            if (((IFittingMdaV2)aidOne.FittingMDA).FunctionsLikeDigitalRotaryVC && ((IFittingMdaV2)aidTwo.FittingMDA).FunctionsLikeDigitalRotaryVC)
            {
                // Outside session connect the cases are checked in order: both behave like a
                // digital rotary control, both have the hardware feature, exactly one has it,
                // neither has it.
                return;
            }

            // if both instruments have a digital rotary control, we don't need to do anything
            if (aidOne.Definition.SupportsCircuitFeature(CircuitFeatures.DigitalRotaryVolumeControl) &&
                aidTwo.Definition.SupportsCircuitFeature(CircuitFeatures.DigitalRotaryVolumeControl))
            {
                // Both sides with the hardware feature need no change even if their behavior flags
                // differ.
                return;
            }

            // Exactly one side has the hardware feature here, since the both case returned above.
            if (aidOne.Definition.SupportsCircuitFeature(CircuitFeatures.DigitalRotaryVolumeControl) ||
                aidTwo.Definition.SupportsCircuitFeature(CircuitFeatures.DigitalRotaryVolumeControl))
            {
                IAudiologyInstrument inst1;
                IAudiologyInstrument inst2;

                // inst1 is the hardware side; inst2 is synchronized to it only when inst2 does not
                // already behave like a digital rotary control.
                if (aidOne.Definition.SupportsCircuitFeature(CircuitFeatures.DigitalRotaryVolumeControl))
                {
                    inst1 = aidOne;
                    inst2 = aidTwo;
                }
                else
                {
                    inst1 = aidTwo;
                    inst2 = aidOne;
                }

                // only the DRUC instrument has volume control. try to synchronize that volume control with
                // whatever inst2 has
                if (!((IFittingMdaV2)inst2.FittingMDA).FunctionsLikeDigitalRotaryVC)
                {
                    UserControlSynchronizer.SynchronizeVCIfOnlyOneSideHasDRVC(inst1, inst2);
                }
            }
            else
            {
                // neither one have DRUC, but we have some hybrid where one or both are faking
                if (((IFittingMdaV2)aidOne.FittingMDA).FunctionsLikeDigitalRotaryVC || ((IFittingMdaV2)aidTwo.FittingMDA).FunctionsLikeDigitalRotaryVC)
                {
                    // With no hardware control on either side, the side that only behaves like one
                    // has that behavior discontinued; aidOne is checked first, and the both case
                    // already returned above.
                    IAudiologyInstrument inst;
                    if (((IFittingMdaV2)aidOne.FittingMDA).FunctionsLikeDigitalRotaryVC)
                    {
                        inst = aidOne;
                    }
                    else
                    {
                        inst = aidTwo;
                    }

                    UserControlSynchronizer.DiscontinueDRVCLikeBehavior(inst);
                }
            }
        }

        /// <summary>
        /// Determines if conflicts of Digital Rotary Tinnitus fittings
        /// with a non-digitally rotary fitting exist and automatically resolves them.
        /// </summary>
        /// <param name="aidOne">The first instrument.</param>
        /// <param name="aidTwo">The second instrument.</param>
        /// <param name="fromSessionConnect">Whether the call comes from a session connect.</param>
        public static void HandleDigitalRotaryPlusNonDigitalRotaryTinnitusFittings(IAudiologyInstrument aidOne, IAudiologyInstrument aidTwo, bool fromSessionConnect)
        {
            // The tinnitus variant needs IFittingMdaV6 on both sides; otherwise it returns without
            // changes rather than throwing.
            var firstMa = aidOne.FittingMDA as IFittingMdaV6;
            var secondMa = aidTwo.FittingMDA as IFittingMdaV6;

            if (firstMa == null || secondMa == null)
            {
                return;
            }

            if (fromSessionConnect)
            {
                // Session connect compares only the tinnitus behavior flags; when aidOne has it
                // aidTwo is synchronized to aidOne, otherwise aidTwo's behavior is discontinued.
                if (firstMa.FunctionsLikeDigitalRotaryTinnitus == secondMa.FunctionsLikeDigitalRotaryTinnitus)
                {
                    return;
                }

                if (firstMa.FunctionsLikeDigitalRotaryTinnitus)
                {
                    UserControlSynchronizer.SynchronizeTinnitusIfOnlyOneSideHasDigitalRotary(aidOne, aidTwo);
                }
                else
                {
                    UserControlSynchronizer.DiscontinueDigitalRotaryTinnitusLikeBehavior(aidTwo);
                }

                return;
            }

            // if both have function like DigRotaryTinnitus then there's no work to be done
            if (firstMa.FunctionsLikeDigitalRotaryTinnitus && secondMa.FunctionsLikeDigitalRotaryTinnitus)
            {
                return;
            }

            // if both instruments have a digital rotary control, we don't need to do anything
            if (aidOne.Definition.SupportsCircuitFeature(CircuitFeatures.DigitalRotaryVolumeControl) &&
                aidTwo.Definition.SupportsCircuitFeature(CircuitFeatures.DigitalRotaryVolumeControl))
            {
                // The hardware test here is the DigitalRotaryVolumeControl circuit feature, the
                // same test the volume variant uses.
                return;
            }

            if (aidOne.Definition.SupportsCircuitFeature(CircuitFeatures.DigitalRotaryVolumeControl) ||
                aidTwo.Definition.SupportsCircuitFeature(CircuitFeatures.DigitalRotaryVolumeControl))
            {
                IAudiologyInstrument inst1;
                IAudiologyInstrument inst2;

                // inst1 is the hardware side; inst2 is synchronized to it only when inst2 does not
                // already behave like digital rotary tinnitus.
                if (aidOne.Definition.SupportsCircuitFeature(CircuitFeatures.DigitalRotaryVolumeControl))
                {
                    inst1 = aidOne;
                    inst2 = aidTwo;
                }
                else
                {
                    inst1 = aidTwo;
                    inst2 = aidOne;
                }

                // only the DRUC instrument has volume control. try to synchronize that volume control with
                // whatever inst2 has
                if (!((IFittingMdaV6)inst2.FittingMDA).FunctionsLikeDigitalRotaryTinnitus)
                {
                    UserControlSynchronizer.SynchronizeTinnitusIfOnlyOneSideHasDigitalRotary(inst1, inst2);
                }
            }
            // neither one have DRUC, but we have some hybrid where one or both are faking
            else if (firstMa.FunctionsLikeDigitalRotaryTinnitus || secondMa.FunctionsLikeDigitalRotaryTinnitus)
            {
                // With no hardware on either side, the side whose behavior flag is set is
                // discontinued, preferring aidOne; both set already returned above.
                var inst = firstMa.FunctionsLikeDigitalRotaryTinnitus ? aidOne : aidTwo;
                UserControlSynchronizer.DiscontinueDigitalRotaryTinnitusLikeBehavior(inst);
            }
        }

        /// <summary>
        /// When the aids are paired together synchronize the values, reserve gain, step size, and attenuation limit.
        /// This function assumes the aids are already paired together.
        /// </summary>
        /// <param name="aidOne">The master aid to sync with the slave aid.</param>
        /// <param name="aidTwo">The slave aid to sync with the master aid.</param>
        public static bool SynchronizeReserveGain(IAudiologyInstrument aidOne, IAudiologyInstrument aidTwo)
        {
            // Returns false without changes when reserve gain need not be kept in sync; returns
            // true after both sides are aligned and both out-of-sync flags are cleared.
            if (!ShouldKeepReserveGainInSync(aidOne, aidTwo))
            {
                return false;
            }

            // get the reserve gain for each instrument
            // get the step size for each instrument
            IAdjustment reserveGainMaster = aidOne.Adjustments["ReserveGain"];
            // Step size, reserve gain and attenuation limit are read from both sides; the
            // attenuation limit may be null on either side and is only used when both have it.
            IAdjustment reserveGainSlave = aidTwo.Adjustments["ReserveGain"];
            IAdjustment stepSizeMaster = aidOne.Adjustments["VolumeControlStepSize"];
            IAdjustment stepSizeSlave = aidTwo.Adjustments["VolumeControlStepSize"];
            IAdjustment limitAttenuationMaster = aidOne.Adjustments["VolumeControlAttenuationLimit"];
            IAdjustment limitAttenuationSlave = aidTwo.Adjustments["VolumeControlAttenuationLimit"];

            // pick the smallest step size
            int nSmallerStepSizePosition = (stepSizeMaster.Position < stepSizeSlave.Position) ? stepSizeMaster.Position : stepSizeSlave.Position;

            // pick the smallest reserve gain
            double nMasterReserveGain = (double)aidOne.InstrumentReserveGain;
            // Reserve gain is read from InstrumentReserveGain rather than the ReserveGain
            // adjustments, and the smaller of the two values is kept; the step size kept is the
            // smaller of the two positions.
            double nSlaveReserveGain = (double)aidTwo.InstrumentReserveGain;
            double nSmallerReserveGain = (nMasterReserveGain < nSlaveReserveGain) ? nMasterReserveGain : nSlaveReserveGain;

            // pick the biggest limit attenuation
            // This means the lower.
            double nLargestLimitAttenuation = 0;
            // The target stays 0 when either side lacks the attenuation limit, and in that case it
            // is never applied.
            if (limitAttenuationMaster != null && limitAttenuationSlave != null)
            {
                double nMasterLimitAttenuation = (double)limitAttenuationMaster.Value;
                double nSlaveLimitAttenuation = (double)limitAttenuationSlave.Value;
                // The larger attenuation value wins, for example 10 and 15 give 15 for both sides.
                nLargestLimitAttenuation = (nMasterLimitAttenuation > nSlaveLimitAttenuation) ? nMasterLimitAttenuation : nSlaveLimitAttenuation;
            }

            // set the step size on both instruments to be the pick of the step size picked above
            if (stepSizeMaster.Position != nSmallerStepSizePosition)
            {
                // Each side is written only when its position differs, so an unchanged side is not
                // rewritten.
                stepSizeMaster.Position = nSmallerStepSizePosition;
            }

            if (stepSizeSlave.Position != nSmallerStepSizePosition)
            {
                stepSizeSlave.Position = nSmallerStepSizePosition;
            }

            // find the nearest position on the tapper for that reserve gain.
            int nNearestReserveGainTapperPosition = aidOne.Adjustments["ReserveGain"].Taper.FindNearestPositionForValue(nSmallerReserveGain);
            // aidOne's taper is used for both instruments, so the same position is written to each
            // side. When the nearest taper value lies above the target the position steps back
            // one; for example a target of 7.5 on a taper reading 6 and 8 at positions 3 and 4
            // gives nearest position 4, which is above 7.5, so position 3 is used.
            if ((double)aidOne.Adjustments["ReserveGain"].Taper[nNearestReserveGainTapperPosition] > nSmallerReserveGain)
            {
                nNearestReserveGainTapperPosition -= 1;
            }

            // set the reserve gain on both instruments.
            if (reserveGainMaster.Position != nNearestReserveGainTapperPosition)
            {
                // Both reserve gain adjustments take the single position computed from aidOne's
                // taper.
                reserveGainMaster.Position = nNearestReserveGainTapperPosition;
            }

            if (reserveGainSlave.Position != nNearestReserveGainTapperPosition)
            {
                reserveGainSlave.Position = nNearestReserveGainTapperPosition;
            }

            if (limitAttenuationMaster != null && limitAttenuationSlave != null)
            {
                // The attenuation limit uses the master's taper with the same step-back rule, then
                // writes that position to both sides only where it differs.
                int nNearestLimitAttenuationTapperPosition = limitAttenuationMaster.Taper.FindNearestPositionForValue(nLargestLimitAttenuation);
                if ((double)limitAttenuationMaster.Taper[nNearestLimitAttenuationTapperPosition] > nLargestLimitAttenuation)
                {
                    nNearestLimitAttenuationTapperPosition -= 1;
                }

                if (limitAttenuationMaster.Position != nNearestLimitAttenuationTapperPosition)
                {
                    limitAttenuationMaster.Position = nNearestLimitAttenuationTapperPosition;
                }

                if (limitAttenuationSlave.Position != nNearestLimitAttenuationTapperPosition)
                {
                    limitAttenuationSlave.Position = nNearestLimitAttenuationTapperPosition;
                }
            }

            // Clearing both flags makes the next ResolveDifferences take the copying branch
            // instead of this smallest-value branch.
            aidOne.VolumeControlManager.IsOutOfSyncForE2E = false;
            aidTwo.VolumeControlManager.IsOutOfSyncForE2E = false;

            return true;
        }

        public static void ResolveReserveGain(IAudiologyInstrument master, IAudiologyInstrument slave)
        {
            // Delegates without forcing event suppression, so no adjustment change transactions
            // are opened.
            ResolveReserveGain(master, slave, false);
        }

        /// <summary>
        /// When the aids are paired together synchronize the values, reserve gain, step size, and attenuation limit.
        /// This function assumes the aids are already paired together and will suppress the position changed event.
        /// </summary>
        /// <param name="master">The master aid to sync with the slave aid.</param>
        /// <param name="slave">The slave aid to sync with the master aid.</param>
        public static void ResolveReserveGainForceSuppressPositionChangedEvent(IAudiologyInstrument master, IAudiologyInstrument slave)
        {
            // Delegates with forced suppression, so both instruments' changes run inside
            // adjustment change transactions.
            ResolveReserveGain(master, slave, true);
        }

        private static void ResolveReserveGain(IAudiologyInstrument master, IAudiologyInstrument slave,
            bool forceSuppressPositionChangedEvent)
        {
            if (!ShouldKeepReserveGainInSync(master, slave))
            {
                return;
            }

            // Transactions are opened only when suppression is forced and are disposed in the
            // finally block, even when a write throws.
            AdjustmentChangeTransaction masterTxn = null;
            AdjustmentChangeTransaction slaveTxn = null;

            // get the reserve gain for each instrument
            // get the step size for each instrument
            IAdjustment masterStepSize = master.Adjustments["VolumeControlStepSize"];
            // Any of these adjustments may be looked up as null only for the attenuation limit,
            // which both sides must have before it is copied.
            IAdjustment slaveStepSize = slave.Adjustments["VolumeControlStepSize"];
            IAdjustment masterReserveGain = master.Adjustments["ReserveGain"];
            IAdjustment slaveReserveGain = slave.Adjustments["ReserveGain"];
            IAdjustment masterLimitAttenuation = master.Adjustments["VolumeControlAttenuationLimit"];
            IAdjustment slaveLimitAttenuation = slave.Adjustments["VolumeControlAttenuationLimit"];

            try
            {
                if (forceSuppressPositionChangedEvent)
                {
                    masterTxn = master.BeginAdjustmentChangeTransaction();
                    slaveTxn = slave.BeginAdjustmentChangeTransaction();
                }

                // The slave's original positions are saved before any write, so that if the slave
                // rejects a master value both sides can be set back to them; the attenuation
                // default of 0 is only used when the slave lacks that adjustment.
                int origSlaveStepSizePos = slaveStepSize.Position;
                int origSlaveReserveGainPos = slaveReserveGain.Position;
                int origSlaveAttenuationPos = 0;
                if (slaveLimitAttenuation != null)
                {
                    origSlaveAttenuationPos = slaveLimitAttenuation.Position;
                }

                // Each setting is written to the slave and read back; a differing read means the
                // slave could not take the master position, and both instruments are put back on
                // the slave's original step size, reserve gain and attenuation positions.
                if (slaveStepSize.Position != masterStepSize.Position)
                {
                    slaveStepSize.Position = masterStepSize.Position;
                    if (slaveStepSize.Position != masterStepSize.Position)
                    {
                        // restore the original master values because the master can not be supported
                        RestoreMasterFromOriginalSlave(master, slave, origSlaveStepSizePos,
                            origSlaveReserveGainPos, origSlaveAttenuationPos);
                    }
                }

                // A restore in the step-size step has already changed the master, so this
                // comparison uses the master's restored reserve gain position.
                if (slaveReserveGain.Position != masterReserveGain.Position)
                {
                    slaveReserveGain.Position = masterReserveGain.Position;
                    if (slaveReserveGain.Position != masterReserveGain.Position)
                    {
                        // restore the original master values because the master can not be supported
                        RestoreMasterFromOriginalSlave(master, slave, origSlaveStepSizePos,
                            origSlaveReserveGainPos, origSlaveAttenuationPos);
                    }
                }

                // The attenuation limit is copied only when both sides have it; a rejected value
                // restores all three settings on both sides.
                if (masterLimitAttenuation != null && slaveLimitAttenuation != null)
                {
                    if (slaveLimitAttenuation.Position != masterLimitAttenuation.Position)
                    {
                        slaveLimitAttenuation.Position = masterLimitAttenuation.Position;
                        if (slaveLimitAttenuation.Position != masterLimitAttenuation.Position)
                        {
                            // restore the original master values because the master can not be supported
                            RestoreMasterFromOriginalSlave(master, slave, origSlaveStepSizePos,
                                origSlaveReserveGainPos, origSlaveAttenuationPos);
                        }
                    }
                }
            }
            finally
            {
                // The finally block disposes whichever transactions were opened, using
                // null-conditional calls.
                if (forceSuppressPositionChangedEvent)
                {
                    masterTxn?.Dispose();
                    slaveTxn?.Dispose();
                }
            }
        }

        public static bool ShouldKeepReserveGainInSync(IAudiologyInstrument ai1, IAudiologyInstrument ai2)
        {
            // Both definitions must support volume control range control, and at least one of the
            // six E2E, remote control or CPED volume flags across the two sides must be set.
            return ai1.Definition.SupportsAudiologyFeature(AudiologyFeature.VolumeControlRangeControl)
                    && ai2.Definition.SupportsAudiologyFeature(AudiologyFeature.VolumeControlRangeControl)
                    && (ai1.VolumeControlManager.IsE2EVolumeControlEnabled 
                        || ai1.VolumeControlManager.IsRemoteControlVolumeControlEnabled
                        || ai1.VolumeControlManager.IsCPEDEnabled
                        || ai2.VolumeControlManager.IsE2EVolumeControlEnabled
                        || ai2.VolumeControlManager.IsRemoteControlVolumeControlEnabled
                        || ai2.VolumeControlManager.IsCPEDEnabled);
        }

        private static void RestoreMasterFromOriginalSlave(IAudiologyInstrument master, IAudiologyInstrument slave,
            int origSlaveStepSizePos, int origSlaveReserveGainPos, int origSlaveAttenuationPos)
        {
            // The saved slave positions are written to the slave and then to the master for all
            // three settings, so both sides end on the slave's original values.
            slave.Adjustments["VolumeControlStepSize"].Position = origSlaveStepSizePos;
            master.Adjustments["VolumeControlStepSize"].Position = origSlaveStepSizePos;

            slave.Adjustments["ReserveGain"].Position = origSlaveReserveGainPos;
            master.Adjustments["ReserveGain"].Position = origSlaveReserveGainPos;

            // The attenuation limit is restored only when both sides have it, so the 0 default
            // used for a slave without the adjustment is never written.
            if (slave.Adjustments["VolumeControlAttenuationLimit"] != null && master.Adjustments["VolumeControlAttenuationLimit"] != null)
            {
                slave.Adjustments["VolumeControlAttenuationLimit"].Position = origSlaveAttenuationPos;
                master.Adjustments["VolumeControlAttenuationLimit"].Position = origSlaveAttenuationPos;
            }
        }

        /// <summary>
        /// Removes E2E control user control and adjustments from the fitting.This would be called as the instrument is unpaired from 
        /// another E2E instrument and now needs to work as a monaural instrument.
        /// </summary>
        /// <param name="instrument">The instrument.</param>
        public static void UpdateE2EAdjustmentsInMonauralFitting(IAudiologyInstrument instrument)
        {
            // A null instrument is ignored.
            if (instrument == null)
            {
                return;
            }

            // Pair state drives most steps: an unpaired instrument loses its links and ear-to-ear
            // enables, while a paired one regains sides-linked flags for controls that are still
            // E2E enabled.
            bool isPaired = instrument.IsE2EPairAddressValid();

            // Gesture E2E adjustments are zeroed when unpaired, or even when paired if the
            // gesture's function is disabled, and their enabled state is then recomputed.
            foreach (IGestureAdjustment gestureAdjustment in instrument.UserControlManager.GestureAdjustments.Where(a => a.E2EAdjustment != null))
            {
                if (!isPaired || gestureAdjustment.PositionAsUserControlFunction.IsDisabled())
                {
                    gestureAdjustment.E2EAdjustment.Position = 0;
                    gestureAdjustment.E2EAdjustment.UpdateEnabledState();
                }
            }

            IInstrumentAdjustment gmrActiveE2E = instrument.Adjustments["GMRActiveE2E"];
            // The GMRActiveE2E adjustment, when present, is zeroed and disabled only when the
            // instrument is unpaired.
            if (gmrActiveE2E != null && !isPaired)
            {
                gmrActiveE2E.Position = 0;
                ((ISetEnablePropertyExternally)gmrActiveE2E).Enable(false);
            }

            // A linked volume control is unlinked only when unpaired and not E2E volume enabled;
            // when not linked and the unified gesture feature is absent, the volume control
            // manager refreshes whether any volume control is enabled instead.
            if (instrument.UserControlManager.SidesLinkedForE2EVolumeControl)
            {
                if (!instrument.UserControlManager.IsE2EVolumeControlEnabled && !isPaired)
                {
                    UpdateSidesLinkedForVolume(instrument, false, true);
                }
            }
            else if (!instrument.Definition.SupportsAudiologyFeature(AudiologyFeature.UnifyGestureFeature))
            {
                instrument.VolumeControlManager.RefreshIsAnyVolumeControlEnabled();
            }

            // Memory, tinnitus and mute unlink through their helpers with setEnabledPositionAlso
            // true, so their indicators are refreshed; accessory stream has no indicator refresh.
            if (instrument.UserControlManager.SidesLinkedForE2EMemoryControl
                && !instrument.UserControlManager.IsE2EMemoryEnabled
                && !isPaired)
            {
                UpdateSidesLinkedForMemory(instrument, false, true);
            }

            if (instrument.UserControlManager.SidesLinkedForE2ETinnitusControl
                && !instrument.UserControlManager.IsE2ETinnitusControlEnabled
                && !isPaired)
            {
                UpdateSidesLinkedForTinnitus(instrument, false, true);
            }

            if (instrument.UserControlManager.SidesLinkedForE2EMuteControl
                && !instrument.UserControlManager.IsE2EMuteEnabled
                && !isPaired)
            {
                UpdateSidesLinkedForMute(instrument, false, true);
            }

            if (instrument.UserControlManager.SidesLinkedForE2EAccessoryStream
                && !instrument.UserControlManager.IsE2EAccessoryStreamEnabled
                && !isPaired)
            {
                UpdateSidesLinkedForAccessoryStream(instrument, false);
            }

            // When paired, links are set directly on the user control manager, without the
            // indicator refresh the Update helpers perform.
            if (isPaired)
            {
                // Turn the E2E features on if they are enabled already and they are not turned on.
                if (instrument.UserControlManager.IsE2EVolumeControlEnabled
                    && !instrument.UserControlManager.SidesLinkedForE2EVolumeControl)
                {
                    instrument.UserControlManager.SidesLinkedForE2EVolumeControl = true;
                }

                if (instrument.UserControlManager.IsE2ETinnitusControlEnabled
                    && !instrument.UserControlManager.SidesLinkedForE2ETinnitusControl)
                {
                    instrument.UserControlManager.SidesLinkedForE2ETinnitusControl = true;
                }

                if (instrument.UserControlManager.IsE2EMemoryEnabled
                    && !instrument.UserControlManager.SidesLinkedForE2EMemoryControl)
                {
                    instrument.UserControlManager.SidesLinkedForE2EMemoryControl = true;
                }

                if (instrument.UserControlManager.IsE2EMuteEnabled
                    && !instrument.UserControlManager.SidesLinkedForE2EMuteControl)
                {
                    instrument.UserControlManager.SidesLinkedForE2EMuteControl = true;
                }

                if (instrument.UserControlManager.IsE2EAccessoryStreamEnabled
                    && !instrument.UserControlManager.SidesLinkedForE2EAccessoryStream)
                {
                    instrument.UserControlManager.SidesLinkedForE2EAccessoryStream = true;
                }
            }

            // The list holds only the self-check adjustment; it is cleared and disabled when its
            // child position is 0 or below, or when it is not an ear-to-ear adjustment at all,
            // since the child position then stays 0.
            List<string> earToEarGestureAdjustmentNames = new List<string>
            {
                "E2ESelfCheckInitializationEnabled",
            };

            foreach (string earToEarGestureAdjustmentName in earToEarGestureAdjustmentNames)
            {
                if (instrument.Adjustments[earToEarGestureAdjustmentName] != null)
                {
                    int earToEarChildPosition = 0;
                    IEarToEar earToEarAdjustment = instrument.Adjustments[earToEarGestureAdjustmentName] as IEarToEar;
                    if (earToEarAdjustment != null)
                    {
                        earToEarChildPosition = earToEarAdjustment.ChildAdjustmentPosition();
                    }

                    IAdjustment gestureAdjustment = instrument.Adjustments[earToEarGestureAdjustmentName];
                    if (earToEarChildPosition <= 0)
                    {
                        if (earToEarAdjustment != null)
                        {
                            // Child change propagation is suppressed while the parent is cleared
                            // and disabled, and turned back on in finally even if those calls
                            // throw.
                            earToEarAdjustment.SupressChildAdjustmentChanges = true;
                        }

                        try
                        {
                            gestureAdjustment.Position = 0;
                            earToEarAdjustment?.Disable();
                        }
                        finally
                        {
                            if (earToEarAdjustment != null)
                            {
                                earToEarAdjustment.SupressChildAdjustmentChanges = false;
                            }
                        }
                    }
                }
            }

            // Ends by turning off the composite ear-to-ear functions on both gestures, since
            // passing false stays false after the feature check.
            UpdateVolumeControlCompositeUserControlFunctions(instrument, false);
        }

        public static void UpdateVolumeControlCompositeUserControlFunctions(IAudiologyInstrument instrument, bool enable)
        {
            // The request is ANDed with feature support, so true only takes effect when the
            // instrument has one of the three E2E features, while false always disables.
            enable &= instrument.Definition.SupportsAudiologyFeature(AudiologyFeature.E2EGestureEarToEar)
                || instrument.Definition.SupportsAudiologyFeature(AudiologyFeature.E2EMuteEarToEar)
                || instrument.Definition.SupportsAudiologyFeature(AudiologyFeature.E2EGestureMuteEarToEar);

            // Lookups that do not resolve to an IGestureAdjustment become null and are filtered
            // out before the enabled state is set.
            IEnumerable<IGestureAdjustment> allGestureAdjustments = new List<string>
            {
                "GestureShortPress", "GestureExtendedPress"
            }.Select(gestureName => instrument.Adjustments[gestureName] as IGestureAdjustment);

            foreach (var gestureAdjustment in allGestureAdjustments.Where(gesture => gesture != null))
            {
                gestureAdjustment.SetEnabledStateOfEarToEarCompositeUserControlFunctions(enable);
            }
        }

        /// <summary>
        /// Updates the E2E adjustments during pairing. This step is to be done after other potential conflicts have been
        /// resolved and right before the pair address update with ExternalServices.
        /// </summary>
        /// <param name="instrument1">The instrument1.</param>
        /// <param name="instrument2">The instrument2.</param>
        public static void UpdateE2EAdjustmentsDuringPairing(IAudiologyInstrument instrument1, IAudiologyInstrument instrument2)
        {
            // both sides should already have checked the E2E feature (for readyToLink refreshed database fittings)
            if (!(instrument1.Definition.SupportsAudiologyFeature(AudiologyFeature.E2EGestureEarToEar)
                    && instrument2.Definition.SupportsAudiologyFeature(AudiologyFeature.E2EGestureEarToEar))
                && !(instrument1.Definition.SupportsAudiologyFeature(AudiologyFeature.E2EMuteEarToEar)
                    && instrument2.Definition.SupportsAudiologyFeature(AudiologyFeature.E2EMuteEarToEar))
                && !(instrument1.Definition.SupportsAudiologyFeature(AudiologyFeature.E2EGestureMuteEarToEar)
                    && instrument2.Definition.SupportsAudiologyFeature(AudiologyFeature.E2EGestureMuteEarToEar)))
            {
                // Returns unless both instruments share at least one of the three E2E features; a
                // pair where each side has a different single feature is treated as unsupported.
                return;
            }

            IUserControlManager inst1UCMgr = instrument1.UserControlManager;
            IUserControlManager inst2UCMgr = instrument2.UserControlManager;

            List<string> earToEarGestureAdjustmentNames = new List<string>
            {
                "E2EDynamicDirectionalityEnabled",
                "E2EMachineNoiseEnabled",
                "E2EWindNoiseManagementEnabled",
                "E2EMusicAdaptationEnabled",
            };

            // keep the enable features in sync
            foreach (string earToEarGestureAdjustmentName in earToEarGestureAdjustmentNames)
            {
                // Each feature enable present on both sides is merged as an OR: if either position
                // is above 0 both become 1; a pair at 0 stays at 0.
                if (IsInstrumentAdjustmentValid(instrument1, instrument2, earToEarGestureAdjustmentName))
                {
                    IAdjustment e2eAdjustment = instrument1.Adjustments[earToEarGestureAdjustmentName];
                    IAdjustment e2eAdjustmentOther = instrument2.Adjustments[earToEarGestureAdjustmentName];
                    if (e2eAdjustment.Position > 0 || e2eAdjustmentOther.Position > 0)
                    {
                        e2eAdjustment.Position = 1;
                        e2eAdjustmentOther.Position = 1;
                    }
                }
            }

            if (!instrument1.Definition.SupportsAudiologyFeature(AudiologyFeature.UnifyGestureFeature))
            {
                // Without the unified gesture feature, the legacy gesture E2E flags for memory,
                // volume, tinnitus and mute are ORed across sides; SingleOrDefault throws if an
                // instrument has more than one gesture with the same function, so at most one per
                // function is expected.
                IGestureAdjustment inst1MemGesture = instrument1.UserControlManager.GestureAdjustments.SingleOrDefault(gesture => gesture.PositionAsUserControlFunction.IsMemoryChange());
                IGestureAdjustment inst2MemGesture = instrument2.UserControlManager.GestureAdjustments.SingleOrDefault(gesture => gesture.PositionAsUserControlFunction.IsMemoryChange());
                SyncLegacyE2EGestureAdjustments(inst1MemGesture, inst2MemGesture);

                IGestureAdjustment inst1VcGesture = instrument1.UserControlManager.GestureAdjustments.SingleOrDefault(gesture => gesture.PositionAsUserControlFunction.IsVolumeControl());
                IGestureAdjustment inst2VcGesture = instrument2.UserControlManager.GestureAdjustments.SingleOrDefault(gesture => gesture.PositionAsUserControlFunction.IsVolumeControl());
                SyncLegacyE2EGestureAdjustments(inst1VcGesture, inst2VcGesture);

                IGestureAdjustment inst1TinnitusGesture = instrument1.UserControlManager.GestureAdjustments.SingleOrDefault(gesture => gesture.PositionAsUserControlFunction.IsTinnitusLevelControl());
                IGestureAdjustment inst2TinnitusGesture = instrument2.UserControlManager.GestureAdjustments.SingleOrDefault(gesture => gesture.PositionAsUserControlFunction.IsTinnitusLevelControl());
                SyncLegacyE2EGestureAdjustments(inst1TinnitusGesture, inst2TinnitusGesture);

                IGestureAdjustment inst1MuteGesture = instrument1.UserControlManager.GestureAdjustments.SingleOrDefault(gesture => gesture.PositionAsUserControlFunction.IsMuteToggle());
                IGestureAdjustment inst2MuteGesture = instrument2.UserControlManager.GestureAdjustments.SingleOrDefault(gesture => gesture.PositionAsUserControlFunction.IsMuteToggle());
                SyncLegacyE2EGestureAdjustments(inst1MuteGesture, inst2MuteGesture);
            }

            string earToEarChildAdjName = "E2ESelfCheckInitializationEnabled";
            if (IsInstrumentAdjustmentValid(instrument1, instrument2, earToEarChildAdjName))
            {
                int earToEarChildPositionInst1 = 0;
                int earToEarChildPositionInst2 = 0;

                IEarToEar earToEarAdjInst1 = instrument1.Adjustments[earToEarChildAdjName] as IEarToEar;
                if (earToEarAdjInst1 != null)
                {
                    earToEarChildPositionInst1 = earToEarAdjInst1.ChildAdjustmentPosition();
                }

                IEarToEar earToEarAdjInst2 = instrument2.Adjustments[earToEarChildAdjName] as IEarToEar;
                if (earToEarAdjInst2 != null)
                {
                    earToEarChildPositionInst2 = earToEarAdjInst2.ChildAdjustmentPosition();
                }

                var earToEarAdj1 = instrument1.Adjustments[earToEarChildAdjName];
                var earToEarAdj2 = instrument2.Adjustments[earToEarChildAdjName];

                // The self-check flag is kept only when both sides report a child position above
                // 0, and then it is ORed; otherwise both are cleared and disabled.
                if (earToEarChildPositionInst1 > 0 && earToEarChildPositionInst2 > 0)
                {
                    if (earToEarAdj1.Position > 0 || earToEarAdj2.Position > 0)
                    {
                        earToEarAdj1.Position = 1;
                        earToEarAdj2.Position = 1;
                    }
                }
                else
                {
                    earToEarAdj1.Position = 0;
                    earToEarAdj2.Position = 0;
                    earToEarAdjInst1?.Disable();
                    earToEarAdjInst2?.Disable();
                }
            }

            // Each indicator group passes setEnabledPositionAlso true only when exactly one side
            // is both enabled and linked; for example instrument1 enabled and linked with
            // instrument2 enabled but unlinked gives true, while both enabled and linked gives
            // false.
            bool isOnVolumeControlIndicator = ShouldIndicatorPositionBeSet(
                inst1UCMgr.IsVolumeControlEnabled, inst1UCMgr.SidesLinkedForE2EVolumeControl,
                inst2UCMgr.IsVolumeControlEnabled, inst2UCMgr.SidesLinkedForE2EVolumeControl);
            ResolveVCRangeControlsAndIndicators(instrument1, instrument2, isOnVolumeControlIndicator);

            bool enableTinnitusRangeControl = ShouldIndicatorPositionBeSet(
                inst1UCMgr.IsTinnitusLevelControlEnabled, inst1UCMgr.SidesLinkedForE2ETinnitusControl,
                inst2UCMgr.IsTinnitusLevelControlEnabled, inst2UCMgr.SidesLinkedForE2ETinnitusControl);
            // isNewSession is passed as true and enableTinnitusRangeControl becomes
            // setEnabledPositionAlso.
            ResolveTinnitusRangeControlsAndIndicators(instrument1, instrument2, true, enableTinnitusRangeControl);

            bool isOnMemoryIndicator = ShouldIndicatorPositionBeSet(
                inst1UCMgr.IsE2EMemoryEnabled, inst1UCMgr.SidesLinkedForE2EMemoryControl,
                inst2UCMgr.IsE2EMemoryEnabled, inst2UCMgr.SidesLinkedForE2EMemoryControl);
            ResolveMemoryIndicators(instrument1, instrument2, isOnMemoryIndicator);

            bool isOnMuteIndicator = ShouldIndicatorPositionBeSet(
                inst1UCMgr.IsE2EMuteEnabled, inst1UCMgr.SidesLinkedForE2EMuteControl,
                inst2UCMgr.IsE2EMuteEnabled, inst2UCMgr.SidesLinkedForE2EMuteControl);
            ResolveMuteIndicators(instrument1, instrument2, isOnMuteIndicator);

            // After the indicators, the digital rotary handlers run, then reserve gain takes the
            // smallest values, gestures get only the sprinkler-decrease rule, and AAD
            // availability, directionality and receive-stream conflicts are resolved in that
            // order.
            HandleDRVCPlusNonDRVCFittings(instrument1, instrument2);
            HandleDigitalRotaryPlusNonDigitalRotaryTinnitusFittings(instrument1, instrument2);
        
            SynchronizeReserveGain(instrument1, instrument2);
            // resolveDifferences false with no conflict dictionary, so no gesture positions are
            // copied from one side to the other.
            HandleUserControlDirection(instrument1, instrument2, false, null);
            SynchronizeAutomaticAdaptivedirectionalityAvailable(instrument1, instrument2);
            
            ResolveE2EDirectionalityDifferences(instrument1, instrument2);

            ResolveReceiveStreamConflicts(instrument1, instrument2);
        }

        /// <summary>
        /// This method retains backward compatibility with the E2E gesture adjustments.
        /// </summary>
        /// <param name="adj1">The master gesture adjustment.</param>
        /// <param name="adj2">The gesture to sync to master.</param>
        private static void SyncLegacyE2EGestureAdjustments(IGestureAdjustment adj1, IGestureAdjustment adj2)
        {
            // Both gestures need an E2E adjustment; if either gesture or its E2E adjustment is
            // null nothing changes.
            if (adj1?.E2EAdjustment != null)
            {
                if (adj2?.E2EAdjustment != null)
                {
                    // OR merge: either flag above 0 sets both to 1, and a pair at 0 stays at 0.
                    int adjPos = adj1.E2EAdjustment.Position > 0 || adj2.E2EAdjustment.Position > 0 ? 1 : 0;
                    adj2.E2EAdjustment.Position = adj1.E2EAdjustment.Position = adjPos;
                }
            }
        }

        /// <summary>
        /// This method is used to determine the state of E2E Enabled,  E2E On off setting and E2E Link Settings.
        /// </summary>
        /// <param name="ai1E2E">Whether the control is enabled on the first instrument.</param>
        /// <param name="ai1SidesLinked">Whether the sides are linked on the first instrument.</param>
        /// <param name="ai2E2E">Whether the control is enabled on the second instrument.</param>
        /// <param name="ai2SidesLinked">Whether the sides are linked on the second instrument.</param>
        /// <returns>True if exactly one instrument is both enabled and linked.</returns>
        private static bool ShouldIndicatorPositionBeSet(bool ai1E2E, bool ai1SidesLinked, bool ai2E2E, bool ai2SidesLinked)
        {
            // An exclusive or of the two enabled-and-linked states: true exactly when one side is
            // both enabled and linked and the other is not.
            if ((ai1E2E && ai1SidesLinked && (!(ai2E2E && ai2SidesLinked))) ||
                (!(ai1E2E && ai1SidesLinked) && (ai2E2E && ai2SidesLinked)))
            {
                return true;
            }
            return false;
        }

        private static void SynchronizeAutomaticAdaptivedirectionalityAvailable(IAudiologyInstrument instrument1, IAudiologyInstrument instrument2)
        {
            if (instrument1.Definition.SupportsAudiologyFeature(AudiologyFeature.AutomaticAdaptiveDirectionality)
                && instrument2.Definition.SupportsAudiologyFeature(AudiologyFeature.AutomaticAdaptiveDirectionality)
                && instrument1.Adjustments["AADAvailable"] != null && instrument2.Adjustments["AADAvailable"] != null)
            {
                // Runs only when both definitions support automatic adaptive directionality and
                // both instruments have the AADAvailable adjustment.
                ISynchAdjustment availableMaster = SynchAdjustmentFactory.CreateSynchAdjustment(instrument1.Adjustments["AADAvailable"]);
                ISynchAdjustment availableSlave = SynchAdjustmentFactory.CreateSynchAdjustment(instrument2.Adjustments["AADAvailable"]);

                // The master wrapper is asked to synchronize with the slave's only when the
                // wrappers report a conflict.
                if (availableMaster.ConflictExists(availableSlave))
                {
                    availableMaster.SynchWithSlaveAdjustment(availableSlave);
                }
            }
        }

        private static bool IsInstrumentAdjustmentValid(IAudiologyInstrument rightInstrument, IAudiologyInstrument leftInstrument, string adjustmentName)
        {
            // Null-conditional access makes a null instrument or an absent adjustment on either
            // side count as invalid.
            if (rightInstrument?.Adjustments[adjustmentName] != null && leftInstrument?.Adjustments[adjustmentName] != null)
            {
                return true;
            }

            return false;
        }

        private static bool IsMemoryAdjustmentValid(IAudiologyInstrument rightInstrument, IAudiologyInstrument leftInstrument, int memoryIndex, string adjustmentName)
        {
            IMemory rightMemory = rightInstrument?.GetMemory(memoryIndex);
            IMemory leftMemory = leftInstrument?.GetMemory(memoryIndex);

            // A null instrument, an absent memory at that index or an absent adjustment on either
            // side makes the check false.
            if (rightMemory?.Adjustments[adjustmentName] != null && leftMemory?.Adjustments[adjustmentName] != null)
            {
                return true;
            }

            return false;
        }

        private static void AddEarToEarChildInfo(IAudiologyInstrument rightInstrument, IAudiologyInstrument leftInstrument, E2EAdjustmentConfiguration earToEarAdjConfig, string childAdjustmentName, int turnedOnPosition)
        {
            // A null instrument or absent child adjustment reports that ear as off.
            bool rightChildTurnedOn = rightInstrument != null
                               && IsAdjustmentTurnedOn(rightInstrument.Adjustments[childAdjustmentName],
                                   turnedOnPosition);

            bool leftChildTurnedOn = leftInstrument != null
                                     && IsAdjustmentTurnedOn(leftInstrument.Adjustments[childAdjustmentName],
                                         turnedOnPosition);

            earToEarAdjConfig.AddEarToEarChildAdjustment(
                new E2EAdjustmentConfiguration.EarToEarChildAdjustmentInfo(childAdjustmentName, rightChildTurnedOn,
                    leftChildTurnedOn));
        }

        private static bool IsAdjustmentTurnedOn(IAdjustment adjustment, int turnedOnPosition)
        {
            // Only an exact match with turnedOnPosition counts as on.
            return adjustment != null && adjustment.Position == turnedOnPosition;
        }

        private static void ResolveIncludeMemory4InRotation(IAudiologyInstrument master, IAudiologyInstrument slave)
        {
            if (IsInstrumentAdjustmentValid(master, slave, "IncludeLastMemoryInRotation"))
            {
                // Copies the master's position to the slave, subject to the BiCros/Cros swap
                // inside the helper.
                UpdateInstrumentAdjustmentPosition(master, slave, "IncludeLastMemoryInRotation");
            }
        }

        private static void ResolveIncludeCustomMemoryInRotation(IAudiologyInstrument master, IAudiologyInstrument slave)
        {
            if (IsInstrumentAdjustmentValid(master, slave, "IncludeCustomMemoryInRotation"))
            {
                IInstrumentAdjustment masterAdjustment = master.Adjustments["IncludeCustomMemoryInRotation"];
                IInstrumentAdjustment slaveAdjustment = slave.Adjustments["IncludeCustomMemoryInRotation"];

                // OR merge: if either side is at 1 the other is set to 1; a pair at 0 and 2 is
                // left as is, since neither side is 1.
                if (masterAdjustment.Position == 1
                    && slaveAdjustment.Position != 1)
                {
                    slaveAdjustment.Position = 1;
                }
                else if (slaveAdjustment.Position == 1
                         && masterAdjustment.Position != 1)
                {
                    masterAdjustment.Position = 1;
                }
            }
        }

        private static void ResolvePushButton(IAudiologyInstrument master, IAudiologyInstrument slave)
        {
            // Push button resolution is delegated to the volume control enabled state
            // synchronizer.
            UserControlSynchronizer.ResolveVolumeControlEnabledStates(master, slave);
        }

        /// <summary>
        /// Checks for User Control Conflicts between two instruments.
        /// </summary>
        /// <param name="instrument1">The 1st instrument to check.</param>
        /// <param name="instrument2">The 2nd instrument to check.</param>
        /// <param name="adjNames">A list of Adjustment Names that are in conflict.</param>
        /// <returns>True if a conflict occurs; False otherwise.</returns>
        private static bool UserControlConflictExists(IAudiologyInstrument instrument1, IAudiologyInstrument instrument2, out List<string> adjNames)
        {
            // Gesture names are added as conflicts are found; the result is true when any name was
            // added by these rules.
            bool conflict = false;
            adjNames = new List<string>();
            string gestureExtendedAdjName = "GestureExtendedPress";
            List<string> gestureAdjustments = new List<string>
            {
                "GestureShortPress", gestureExtendedAdjName
            };

            foreach (string gestureName in gestureAdjustments)
            {
                IGestureAdjustment inst1GestureAdjustment = instrument1.Adjustments[gestureName] as IGestureAdjustment;
                IGestureAdjustment inst2GestureAdjustment = instrument2.Adjustments[gestureName] as IGestureAdjustment;
                if (IsInstrumentAdjustmentValid(instrument1, instrument2, gestureName)
                    && inst1GestureAdjustment != null && inst2GestureAdjustment != null)
                {
                    var user1CtrlFunc = inst1GestureAdjustment.PositionAsUserControlFunction;
                    var user2CtrlFunc = inst2GestureAdjustment.PositionAsUserControlFunction;
                    // A gesture pair is compared only when at least one side uses a binaural
                    // composite direction; differing functions conflict unless either side is
                    // memory change, mute toggle or disabled.
                    if (user1CtrlFunc.IsBinauralCompositeDirection() || user2CtrlFunc.IsBinauralCompositeDirection())
                    {
                        if (user1CtrlFunc != user2CtrlFunc)
                        {
                            if (!user1CtrlFunc.IsMemoryChange() && !user2CtrlFunc.IsMemoryChange()
                                && !user1CtrlFunc.IsMuteToggle() && !user2CtrlFunc.IsMuteToggle()
                                && !user1CtrlFunc.IsDisabled() && !user2CtrlFunc.IsDisabled())
                            {
                                conflict = true;
                                adjNames.Add(gestureName);
                            }
                        }
                    }
                }
            }

            if (!instrument1.Definition.SupportsAudiologyFeature(AudiologyFeature.UnifyGestureFeature))
            {
                // Without the unified gesture feature, sprinkler direction conflicts when both
                // sides have sprinkler gestures and exactly one side has a decrease variant; each
                // gesture name is added when either side's sprinkler gesture carries it.
                var gestures1 = instrument1.UserControlManager.GestureAdjustments.Where(g => g.PositionAsUserControlFunction.IsSprinkler()).ToList();
                var gestures2 = instrument2.UserControlManager.GestureAdjustments.Where(g => g.PositionAsUserControlFunction.IsSprinkler()).ToList();
                if (gestures1.Any() && gestures2.Any())
                {
                    if (gestures1.Any(g => g.PositionAsUserControlFunction.IsSprinklerDecrease())
                        != gestures2.Any(g => g.PositionAsUserControlFunction.IsSprinklerDecrease()))
                    {
                        conflict = true;
                        if (gestures1.Any(g => g.Name.Equals(gestureAdjustments[0])) || gestures2.Any(g => g.Name.Equals(gestureAdjustments[0])))
                        {
                            adjNames.Add(gestureAdjustments[0]);
                        }

                        if (gestures1.Any(g => g.Name.Equals(gestureAdjustments[1])) || gestures2.Any(g => g.Name.Equals(gestureAdjustments[1])))
                        {
                            adjNames.Add(gestureAdjustments[1]);
                        }
                    }
                }
            }

            if (IsInstrumentAdjustmentValid(instrument1, instrument2, gestureExtendedAdjName))
            {
                IGestureAdjustment inst1GestureExtendedAdjustment = instrument1.Adjustments[gestureExtendedAdjName] as IGestureAdjustment;
                IGestureAdjustment inst2GestureExtendedAdjustment = instrument2.Adjustments[gestureExtendedAdjName] as IGestureAdjustment;
                // Exclusive or: a conflict when exactly one extended press powers off, and the
                // name is added only if not already present.
                if (inst1GestureExtendedAdjustment.PositionAsUserControlFunction.IsPowerOff() ^ inst2GestureExtendedAdjustment.PositionAsUserControlFunction.IsPowerOff())
                {
                    if (!adjNames.Contains(gestureExtendedAdjName))
                    {
                        conflict = true;
                        adjNames.Add(gestureExtendedAdjName);
                    }
                }
            }

            return conflict;
        }


        private static void HandleUserControlDirection(IAudiologyInstrument master, IAudiologyInstrument slave, bool resolveDifferences, Dictionary<PairingConflictCategories, List<string>> pairingConflicts)
        {
            // Any of the four gestures may be null when the adjustment is absent or not a gesture
            // adjustment, so each use is guarded.
            IGestureAdjustment masterShortGesture = master.Adjustments["GestureShortPress"] as IGestureAdjustment;
            IGestureAdjustment slaveShortGesture = slave.Adjustments["GestureShortPress"] as IGestureAdjustment;
            IGestureAdjustment masterExtendedGesture = master.Adjustments["GestureExtendedPress"] as IGestureAdjustment;
            IGestureAdjustment slaveExtendedGesture = slave.Adjustments["GestureExtendedPress"] as IGestureAdjustment;

            // Without BalancePanning on both sides, every gesture present has its composite
            // functions turned off and nothing else happens.
            if (!master.Definition.SupportsAudiologyFeature(AudiologyFeature.BalancePanning)
                || !slave.Definition.SupportsAudiologyFeature(AudiologyFeature.BalancePanning))
            {
                if (masterShortGesture != null)
                {
                    masterShortGesture.SetEnabledStateOfEarToEarCompositeUserControlFunctions(false);
                }

                if (slaveShortGesture != null)
                {
                    slaveShortGesture.SetEnabledStateOfEarToEarCompositeUserControlFunctions(false);
                }

                if (masterExtendedGesture != null)
                {
                    masterExtendedGesture.SetEnabledStateOfEarToEarCompositeUserControlFunctions(false);
                }

                if (slaveExtendedGesture != null)
                {
                    slaveExtendedGesture.SetEnabledStateOfEarToEarCompositeUserControlFunctions(false);
                }

                return;
            }

            // If instruments don't have user controls, don't go further. 
            if (masterShortGesture != null && slaveShortGesture != null)
            {
                // The rest needs both short press gestures; with the unified gesture feature
                // composites are enabled on both instruments and treated as set.
                bool setVirtualCompositeSubValues = false;
                if (master.Definition.SupportsAudiologyFeature(AudiologyFeature.UnifyGestureFeature))
                {
                    setVirtualCompositeSubValues = true;
                    UpdateVolumeControlCompositeUserControlFunctions(master, true);
                    UpdateVolumeControlCompositeUserControlFunctions(slave, true);
                }
                else
                {
                    bool shortGestureMasterVolumeControl = masterShortGesture.PositionAsUserControlFunction.IsVolumeControl();
                    bool shortGestureMasterTinnitusControl = masterShortGesture.PositionAsUserControlFunction.IsTinnitusLevelControl();
                    bool shortGestureSlaveVolumeControl = slaveShortGesture.PositionAsUserControlFunction.IsVolumeControl();
                    bool shortGestureSlaveTinnitusControl = slaveShortGesture.PositionAsUserControlFunction.IsTinnitusLevelControl();

                    if (masterExtendedGesture != null && slaveExtendedGesture != null)
                    {
                        bool extendedGestureMasterTinnitusControl = masterExtendedGesture.PositionAsUserControlFunction.IsTinnitusLevelControl();
                        bool extendedGestureSlaveTinnitusControl = slaveExtendedGesture.PositionAsUserControlFunction.IsTinnitusLevelControl();
                        bool somethingOnExtended;

                        // Extended composites are enabled when both short presses do volume with
                        // E2E set and neither extended press does tinnitus, or both short presses
                        // do tinnitus with E2E set and neither does volume, or both extended
                        // presses do tinnitus with E2E set and the short presses are either both
                        // E2E volume or neither volume; that result also drives the short press
                        // composites.
                        if ((shortGestureMasterVolumeControl && shortGestureSlaveVolumeControl && masterShortGesture.IsE2EAdjustmentSet && (!extendedGestureMasterTinnitusControl && !extendedGestureSlaveTinnitusControl)) 
                            || (shortGestureMasterTinnitusControl && shortGestureSlaveTinnitusControl && masterShortGesture.IsE2EAdjustmentSet && (!shortGestureMasterVolumeControl && !shortGestureSlaveVolumeControl)) 
                            || extendedGestureMasterTinnitusControl && extendedGestureSlaveTinnitusControl && masterExtendedGesture.IsE2EAdjustmentSet 
                                && ((shortGestureMasterVolumeControl && shortGestureSlaveVolumeControl && masterShortGesture.IsE2EAdjustmentSet) || (!shortGestureMasterVolumeControl && !shortGestureSlaveVolumeControl)))
                        {
                             somethingOnExtended = true;
                        }
                        else
                        {
                            somethingOnExtended = false;
                        }

                        setVirtualCompositeSubValues = somethingOnExtended;
                        masterExtendedGesture.SetEnabledStateOfEarToEarCompositeUserControlFunctions(setVirtualCompositeSubValues);
                        slaveExtendedGesture.SetEnabledStateOfEarToEarCompositeUserControlFunctions(setVirtualCompositeSubValues);
                    }
                    else
                    {
                        // Without extended presses only the short presses decide: both volume or
                        // both tinnitus, with the master's short press E2E adjustment set.
                        setVirtualCompositeSubValues = (shortGestureMasterVolumeControl && shortGestureSlaveVolumeControl && masterShortGesture.IsE2EAdjustmentSet) 
                            || (shortGestureMasterTinnitusControl && shortGestureSlaveTinnitusControl && masterShortGesture.IsE2EAdjustmentSet);
                    }
                    
                    masterShortGesture.SetEnabledStateOfEarToEarCompositeUserControlFunctions(setVirtualCompositeSubValues);
                    slaveShortGesture.SetEnabledStateOfEarToEarCompositeUserControlFunctions(setVirtualCompositeSubValues);
                }

                // Handle resolving any conflicts
                if (resolveDifferences)
                {
                    // Composite-direction gestures are copied only when composites are in effect;
                    // otherwise only the sprinkler direction is propagated.
                    if (setVirtualCompositeSubValues)
                    {
                        SetRRLLIfBinuralCompositeDirection(master, masterShortGesture, slaveShortGesture);
                        if (masterExtendedGesture != null && slaveExtendedGesture != null)
                        {
                            SetRRLLIfBinuralCompositeDirection(master, masterExtendedGesture, slaveExtendedGesture);
                        }

                        SetSprinklerDirectionOnOtherSideIfApplicable(master, slave);

                        // Positions are copied master to slave only for gestures the caller
                        // recorded under UserControlDirection in the dictionary.
                        if (pairingConflicts != null && pairingConflicts.ContainsKey(PairingConflictCategories.UserControlDirection))
                        {
                            List<string> userControlDirectionAdjustments = pairingConflicts[PairingConflictCategories.UserControlDirection];
                            if (userControlDirectionAdjustments.Contains("GestureShortPress"))
                            {
                                slaveShortGesture.Position = masterShortGesture.Position;
                            }

                            if (masterExtendedGesture != null && slaveExtendedGesture != null)
                            {
                                if (userControlDirectionAdjustments.Contains("GestureExtendedPress"))
                                {
                                    slaveExtendedGesture.Position = masterExtendedGesture.Position;
                                }
                            }
                        }

                        if (master.Definition.SupportsAudiologyFeature(AudiologyFeature.UnifyGestureFeature))
                        {
                            // If binaural LegacyDirectionality is set on one side, the other side will override based on the virtual composite
                            // and thus should only be used when the gesture uses the virtual composite. Else, fix references to binaural LegacyDirectionality.
                            if (slaveShortGesture.PositionAsUserControlFunction.IsBinauralCompositeDirection()
                                && slaveShortGesture.PositionAsUserControlFunction != masterShortGesture.PositionAsUserControlFunction)
                            {
                                // With the unified gesture feature, a slave binaural composite
                                // direction that differs from the master's is set to Disabled
                                // rather than copied.
                                slaveShortGesture.PositionAsUserControlFunction = UserControlFunction.Disabled;
                            }

                            if (masterExtendedGesture != null && slaveExtendedGesture != null 
                                && slaveExtendedGesture.PositionAsUserControlFunction.IsBinauralCompositeDirection()
                                && slaveExtendedGesture.PositionAsUserControlFunction != masterExtendedGesture.PositionAsUserControlFunction)
                            {
                                slaveExtendedGesture.PositionAsUserControlFunction = UserControlFunction.Disabled;
                            }
                        }
                    }
                    else
                    {
                        SetSprinklerDirectionOnOtherSideIfApplicable(master, slave);
                    }
                }
                else
                {
                    // In cases where you need to sync two instruments, we don't want the default to be the incorrect upgraded value.
                    SetGestureToSprinklerDecreaseIfBinauralCompositeDirection(masterShortGesture, slaveShortGesture);
                    // Each side is checked against the other in turn, and the second call sees any
                    // change made by the first; a composite direction whose volume, tinnitus or
                    // balance kind the other side lacks becomes its sprinkler decrease form.
                    SetGestureToSprinklerDecreaseIfBinauralCompositeDirection(slaveShortGesture, masterShortGesture);
                    if (masterExtendedGesture != null && slaveExtendedGesture != null)
                    {
                        SetGestureToSprinklerDecreaseIfBinauralCompositeDirection(masterExtendedGesture, slaveExtendedGesture);
                        SetGestureToSprinklerDecreaseIfBinauralCompositeDirection(slaveExtendedGesture, masterExtendedGesture);
                    }
                }
            }
        }

        private static void SetGestureToSprinklerDecreaseIfBinauralCompositeDirection(IGestureAdjustment gestureAdj1,
            IGestureAdjustment gestureAdj2)
        {
            // A null gesture on either side leaves both untouched.
            if (gestureAdj1 == null || gestureAdj2 == null)
            {
                return;
            }

            UserControlFunction inst1GestureUserControlFunc = gestureAdj1.PositionAsUserControlFunction;
            UserControlFunction inst2GestureUserControlFunc = gestureAdj2.PositionAsUserControlFunction;

            if (inst1GestureUserControlFunc.IsBinauralCompositeDirection()
                && inst1GestureUserControlFunc != inst2GestureUserControlFunc)
            {
                if ((inst1GestureUserControlFunc.IsVolumeControl() && !inst2GestureUserControlFunc.IsVolumeControl()) ||
                (inst1GestureUserControlFunc.IsTinnitusLevelControl() && !inst2GestureUserControlFunc.IsTinnitusLevelControl()) ||
                (inst1GestureUserControlFunc.IsBalanceControl() && !inst2GestureUserControlFunc.IsBalanceControl()))
                {
                    gestureAdj1.PositionAsUserControlFunction = UserControlFunctionExtensionMethods.ToSprinklerDecrease(gestureAdj1.PositionAsUserControlFunction);
                }
            }
        }

        private static void SetRRLLIfBinuralCompositeDirection(IAudiologyInstrument master, IGestureAdjustment masterGesture, IGestureAdjustment slaveGesture)
        {
            if (masterGesture == null
                || slaveGesture == null)
            {
                return;
            }

            // Only a master gesture with a binaural composite direction is copied, and only when
            // the positions differ.
            if (masterGesture.PositionAsUserControlFunction.IsBinauralCompositeDirection()
                && masterGesture.Position != slaveGesture.Position)
            {
                slaveGesture.Position = masterGesture.Position;
            }
        }

        private static void SetSprinklerDirectionOnOtherSideIfApplicable(IAudiologyInstrument master, IAudiologyInstrument slave)
        {
            if (!master.Definition.SupportsAudiologyFeature(AudiologyFeature.UnifyGestureFeature))
            {
                // Without the unified gesture feature and with a master sprinkler gesture present,
                // slave short presses, and extended push presses doing volume or tinnitus, take
                // the master's sprinkler direction when their decrease flag differs from the
                // same-named master gesture: increase if any master gesture is a sprinkler
                // increase, decrease otherwise.
                if (master.UserControlManager.GestureAdjustments.Any(a => a.PositionAsUserControlFunction.IsSprinkler()))
                {
                    var sprinklerIncreasePresent = master.UserControlManager.GestureAdjustments.Any(a => a.PositionAsUserControlFunction.IsSprinklerIncrease());
                    foreach (var slaveGesture in slave.UserControlManager.GestureAdjustments.Where(
                        a => a.GestureType == UserControlGesture.PushButtonShortPress
                             || a.GestureType == UserControlGesture.CapacativeShortPress
                             || (a.GestureType == UserControlGesture.PushButtonExtendedPress && (a.PositionAsUserControlFunction.IsVolumeControl() || a.PositionAsUserControlFunction.IsTinnitusLevelControl()))))
                    {
                        var masterGesture = master.Adjustments[slaveGesture.Name] as IGestureAdjustment;
                        if (masterGesture != null && slaveGesture.PositionAsUserControlFunction.IsSprinklerDecrease() != masterGesture.PositionAsUserControlFunction.IsSprinklerDecrease())
                        {
                            slaveGesture.PositionAsUserControlFunction = sprinklerIncreasePresent
                                ? slaveGesture.PositionAsUserControlFunction.ToSprinklerIncrease()
                                : slaveGesture.PositionAsUserControlFunction.ToSprinklerDecrease();
                        }
                    }
                }
            }
        }

        private static void ResolvePowerOffUserControl(IAudiologyInstrument master, IAudiologyInstrument slave)
        {
            string gestureExtendedAdjName = "GestureExtendedPress";
            if (IsInstrumentAdjustmentValid(master, slave, gestureExtendedAdjName))
            {
                IGestureAdjustment gestureExtendedAdjMaster = master.Adjustments[gestureExtendedAdjName] as IGestureAdjustment;
                IGestureAdjustment gestureExtendedAdjSlave = slave.Adjustments[gestureExtendedAdjName] as IGestureAdjustment;
                // A master extended press that powers off pushes its position to the slave; a
                // slave that alone powers off is set to Disabled; a master that does not power off
                // leaves any other slave function as is.
                if (gestureExtendedAdjMaster.PositionAsUserControlFunction.IsPowerOff())
                {
                    gestureExtendedAdjSlave.Position = gestureExtendedAdjMaster.Position;
                }
                else if (gestureExtendedAdjSlave.PositionAsUserControlFunction.IsPowerOff())
                {
                    gestureExtendedAdjSlave.PositionAsUserControlFunction = UserControlFunction.Disabled;
                }
            }
        }

        /// <summary>
        /// Resolves all TV Streamer related Ear-to-Ear synchronizations
        /// </summary>
        /// <param name="master">The master instrument (determines the chosen value).</param>
        /// <param name="slave">The slave instrument.</param>
        private static void ResolveTVStreamer(IAudiologyInstrument master, IAudiologyInstrument slave)
        {
            // Streaming enable and mode are copied master to slave only when both adjustments
            // exist on both sides.
            if (IsInstrumentAdjustmentValid(master, slave, "AudioStreamingEnabled") && IsInstrumentAdjustmentValid(master, slave, "AudioStreamingMode"))
            {
                UpdateInstrumentAdjustmentPosition(master, slave, "AudioStreamingEnabled");
                UpdateInstrumentAdjustmentPosition(master, slave, "AudioStreamingMode");
            }

            IEnumerable<IMemory> memories;

            // The override adjustment in memory 0 on both sides gates the per-memory loop, which
            // then reads it from every memory on both instruments.
            if (IsMemoryAdjustmentValid(master, slave, 0, "AudioStreamingOverrideEnabled"))
            {
                // Only memories whose override position or enabled state differ from the slave's
                // memory at the same index are visited.
                memories = master.GetAllMemories().Where(memory => memory.Adjustments["AudioStreamingOverrideEnabled"].Position !=
                        slave.GetMemory(memory.MemoryIndex).Adjustments["AudioStreamingOverrideEnabled"].Position || memory.Adjustments["AudioStreamingOverrideEnabled"].Enabled != slave.GetMemory(memory.MemoryIndex).Adjustments["AudioStreamingOverrideEnabled"].Enabled);

                foreach (IMemory memory in memories)
                {
                    MemoryEnvironment env = memory.MemoryEnvironment;
                    EnvironmentItem envItem = new EnvironmentItem(env, env.ToString());

                    MemoryEnvironment environment = slave.GetMemory(memory.MemoryIndex).MemoryEnvironment;
                    EnvironmentItem environmentItem = new EnvironmentItem(environment, environment.ToString());

                    // If the slave memory is telephone, transmit-only E2E, CM3T or Transmit and
                    // the master's is none of these, the direction reverses: an enabled master
                    // memory takes the slave's value and the loop moves on. In every other case an
                    // enabled slave memory takes the master's position and enabled state.
                    if (environmentItem.MemoryEnvironmentType == MemoryEnvironmentType.Telephone ||
                        environmentItem.MemoryEnvironmentType == MemoryEnvironmentType.TransmitOnlyEarToEar ||
                        environmentItem.MemoryEnvironmentType == MemoryEnvironmentType.CM3T ||
                        slave.GetMemory(memory.MemoryIndex).MemoryEnvironment == MemoryEnvironment.Transmit)
                    {
                        if (envItem.MemoryEnvironmentType != MemoryEnvironmentType.Telephone
                            && envItem.MemoryEnvironmentType != MemoryEnvironmentType.TransmitOnlyEarToEar
                            && envItem.MemoryEnvironmentType != MemoryEnvironmentType.CM3T
                            && master.GetMemory(memory.MemoryIndex).MemoryEnvironment != MemoryEnvironment.Transmit)
                        {
                            if (master.GetMemory(memory.MemoryIndex).Enabled)
                            {
                                master.GetMemory(memory.MemoryIndex).Adjustments["AudioStreamingOverrideEnabled"].Position =
                                    slave.GetMemory(memory.MemoryIndex).Adjustments["AudioStreamingOverrideEnabled"].Position;
                                ((ISetEnablePropertyExternally)master.GetMemory(memory.MemoryIndex).Adjustments["AudioStreamingOverrideEnabled"]).Enable(slave.GetMemory(memory.MemoryIndex).Adjustments["AudioStreamingOverrideEnabled"].Enabled);
                            }

                            continue;
                        }
                    }

                    if (slave.GetMemory(memory.MemoryIndex).Enabled)
                    {
                        slave.GetMemory(memory.MemoryIndex).Adjustments["AudioStreamingOverrideEnabled"].Position = master.GetMemory(memory.MemoryIndex).Adjustments["AudioStreamingOverrideEnabled"].Position;
                        ((ISetEnablePropertyExternally)slave.GetMemory(memory.MemoryIndex).Adjustments["AudioStreamingOverrideEnabled"]).Enable(master.GetMemory(memory.MemoryIndex).Adjustments["AudioStreamingOverrideEnabled"].Enabled);
                    }
                }
            }
        }

        /// <summary>
        /// Resolves all remote control related Ear-to-Ear synchronizations
        /// </summary>
        /// <param name="master">The master instrument (determines the chosen value).</param>
        /// <param name="slave">The slave instrument.</param>
        private static void ResolveRemoteControl(IAudiologyInstrument master, IAudiologyInstrument slave)
        {
            // Each remote control related adjustment present on both sides is copied master to
            // slave.
            if (IsInstrumentAdjustmentValid(master, slave, "CellPhoneEntertainmentDeviceEnabled"))
            {
                UpdateInstrumentAdjustmentPosition(master, slave, "CellPhoneEntertainmentDeviceEnabled");
            }

            if (IsInstrumentAdjustmentValid(master, slave, "RemoteControlEnabled"))
            {
                UpdateInstrumentAdjustmentPosition(master, slave, "RemoteControlEnabled");
            }

            if (IsInstrumentAdjustmentValid(master, slave, "RemoteControlSpecialFeature"))
            {
                UpdateInstrumentAdjustmentPosition(master, slave, "RemoteControlSpecialFeature");
            }

            if (IsInstrumentAdjustmentValid(master, slave, "RemoteControlType"))
            {
                UpdateInstrumentAdjustmentPosition(master, slave, "RemoteControlType");
            }

            if (IsInstrumentAdjustmentValid(master, slave, "CellPhoneEntertainmentDeviceEnabled")
                || IsInstrumentAdjustmentValid(master, slave, "RemoteControlEnabled"))
            {
                // && binds tighter than ||, so this reads as RemoteControlEnabled at 1, or the
                // CPED adjustment present and at 1; the RemoteControlEnabled adjustment is read on
                // the master directly.
                if (master.Adjustments["RemoteControlEnabled"].Position == 1
                    || master.Adjustments["CellPhoneEntertainmentDeviceEnabled"] != null
                    && master.Adjustments["CellPhoneEntertainmentDeviceEnabled"].Position.Equals(1))
                {
                    // The memory logic is contained in the remote control feature
                    if (master.Definition.SupportsAudiologyFeature(AudiologyFeature.E2EGestureEarToEar))
                    {
                        // With the gesture E2E feature, a master paired with a remote gives the
                        // slave its address; a master with address 0 disables the slave's remote
                        // control feature; any other master address unpairs the slave.
                        if (master.InstrumentRemoteControlFeature.IsPairedWithRemoteControl)
                        {
                            slave.InstrumentRemoteControlFeature.RemoteControlAddress = master.InstrumentRemoteControlFeature.RemoteControlAddress;
                        }
                        else if (master.InstrumentRemoteControlFeature.RemoteControlAddress == 0)
                        {
                            slave.InstrumentRemoteControlFeature.IsEnabled = false;
                        }
                        else
                        {
                            slave.InstrumentRemoteControlFeature.UnpairFromRemoteControl();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Resolves all remote mic related Ear-to-Ear synchronizations
        /// </summary>
        /// <param name="master">The master instrument (determines the chosen value).</param>
        /// <param name="slave">The slave instrument.</param>
        private static void ResolveRemoteMic(IAudiologyInstrument master, IAudiologyInstrument slave)
        {
            // Copies RemoteMicEnabled master to slave when both have it.
            if (IsInstrumentAdjustmentValid(master, slave, "RemoteMicEnabled"))
            {
                UpdateInstrumentAdjustmentPosition(master, slave, "RemoteMicEnabled");
            }
        }

        /// <summary>
        /// Resolves all mini mobile related Ear-to-Ear synchronizations
        /// </summary>
        /// <param name="master">The master instrument (determines the chosen value).</param>
        /// <param name="slave">The slave instrument.</param>
        private static void ResolveMiniMobile(IAudiologyInstrument master, IAudiologyInstrument slave)
        {
            // Copies MiniMobileEnabled master to slave when both have it.
            if (IsInstrumentAdjustmentValid(master, slave, "MiniMobileEnabled"))
            {
                UpdateInstrumentAdjustmentPosition(master, slave, "MiniMobileEnabled");
            }
        }

        /// <summary>
        /// Resolves all auto streaming related Ear-to-Ear synchronizations
        /// </summary>
        /// <param name="master">The master instrument (determines the chosen value).</param>
        /// <param name="slave">The slave instrument.</param>
        private static void ResolveAutoStreaming(IAudiologyInstrument master, IAudiologyInstrument slave)
        {
            // Copies AutoStreamingEnabled master to slave when both have it.
            if (IsInstrumentAdjustmentValid(master, slave, "AutoStreamingEnabled"))
            {
                UpdateInstrumentAdjustmentPosition(master, slave, "AutoStreamingEnabled");
            }
        }

        /// <summary>
        /// Resolves all HA microphone settings while streaming Ear-to-Ear synchronizations
        /// </summary>
        /// <param name="master">The master instrument (determines the chosen value).</param>
        /// <param name="slave">The slave instrument.</param>
        private static void ResolveHAMicrophoneSettingsWhileStreaming(IAudiologyInstrument master, IAudiologyInstrument slave)
        {
            bool isCPEDEnabledOnEitherDevice = false;
            if (!master.Model.VentIsOccluded() && slave.Model.VentIsOccluded())
            {
                // flip master/slave if necessary. this is done because we want the
                //  inputs from the vented aid in this iteration.
                var temp = slave;
                // When the master is not occluded and the slave is, the roles swap locally so the
                // vented instrument's values are the reference in this call.
                slave = master;
                master = temp;
            }

            // Memory 0 must have the microphone adjustment for any memory to be visited; memories
            // where either side lacks it are filtered out.
            if (master.Memories[0].Adjustments[AdjustmentKey.AudioStreamingMicrophoneEnabledPerMemory.ToString()] != null)
            {
                var memories = master.GetAllMemories().Where(
                    memory =>
                        {
                            var audioStreamingMicMasterAdj = memory.Adjustments[AdjustmentKey.AudioStreamingMicrophoneEnabledPerMemory.ToString()];
                            var audioStreamingMicSlaveAdj = slave.GetMemory(memory.MemoryIndex).Adjustments[AdjustmentKey.AudioStreamingMicrophoneEnabledPerMemory.ToString()];

                            return audioStreamingMicMasterAdj != null
                                   && audioStreamingMicSlaveAdj != null
                                   && (audioStreamingMicMasterAdj.Position != audioStreamingMicSlaveAdj.Position 
                                        || audioStreamingMicMasterAdj.Enabled != audioStreamingMicSlaveAdj.Enabled);
                        });

                foreach (IMemory memory in memories)
                {
                    // In earlier versions of the software, the "Stream Audio" HA management setting was only
                    // meant to apply to an ear while a CPED was connected. Even after the setting was extended to
                    // be applied during all Stream Audio operation, this feature remained unchanged to not effect 
                    // any expected behavior.
                    if (IsInstrumentAdjustmentValid(master, slave, "CellPhoneEntertainmentDeviceEnabled") && master.Adjustments["CellPhoneEntertainmentDeviceEnabled"].Position == 1)
                    {
                        // With CPED on at the master, an enabled slave memory takes the master
                        // memory's microphone position and enabled state, and the CPED flag is
                        // latched for the rest of the loop, so the streaming branch below is
                        // skipped from then on.
                        IMemory slaveMemory = slave.GetMemory(memory.MemoryIndex);
                        if (slaveMemory.Enabled)
                        {
                            slaveMemory.Adjustments["AudioStreamingMicrophoneEnabledPerMemory"].Position = memory.Adjustments["AudioStreamingMicrophoneEnabledPerMemory"].Position;
                            ((ISetEnablePropertyExternally)slaveMemory.Adjustments["AudioStreamingMicrophoneEnabledPerMemory"]).Enable(memory.Adjustments["AudioStreamingMicrophoneEnabledPerMemory"].Enabled);
                        }

                        isCPEDEnabledOnEitherDevice = true;
                    }

                    if (!IsInstrumentAdjustmentValid(master, slave, "CellPhoneEntertainmentDeviceEnabled") || !isCPEDEnabledOnEitherDevice)
                    {
                        // Without CPED, and only while master audio streaming is on, a telephone
                        // or Duplex slave memory pushes its value to a non-telephone, non-Duplex
                        // master memory if that memory is enabled; every other case copies master
                        // to an enabled slave memory.
                        if (master.Adjustments["AudioStreamingEnabled"].Position == 1)
                        {
                            EnvironmentItem envMasterMemory = new EnvironmentItem(memory.MemoryEnvironment, memory.MemoryEnvironment.ToString());

                            MemoryEnvironment slaveMemEnv = slave.GetMemory(memory.MemoryIndex).MemoryEnvironment;
                            EnvironmentItem envSlaveMemory = new EnvironmentItem(slaveMemEnv, slaveMemEnv.ToString());

                            if (envSlaveMemory.MemoryEnvironment.IsAnyTypeOfTelephone() ||
                                envSlaveMemory.MemoryEnvironment == MemoryEnvironment.Duplex)
                            {
                                if (!envMasterMemory.MemoryEnvironment.IsAnyTypeOfTelephone()
                                    && envMasterMemory.MemoryEnvironment != MemoryEnvironment.Duplex)
                                {
                                    if (memory.Enabled)
                                    {
                                        memory.Adjustments["AudioStreamingMicrophoneEnabledPerMemory"].Position = slave.GetMemory(memory.MemoryIndex).Adjustments["AudioStreamingMicrophoneEnabledPerMemory"].Position;
                                        ((ISetEnablePropertyExternally)memory.Adjustments["AudioStreamingMicrophoneEnabledPerMemory"]).Enable(slave.GetMemory(memory.MemoryIndex).Adjustments["AudioStreamingMicrophoneEnabledPerMemory"].Enabled);
                                    }

                                    continue;
                                }
                            }

                            IMemory slaveMemory = slave.GetMemory(memory.MemoryIndex);
                            if (slaveMemory.Enabled)
                            {
                                slaveMemory.Adjustments["AudioStreamingMicrophoneEnabledPerMemory"].Position = memory.Adjustments["AudioStreamingMicrophoneEnabledPerMemory"].Position;
                                ((ISetEnablePropertyExternally)slaveMemory.Adjustments["AudioStreamingMicrophoneEnabledPerMemory"]).Enable(memory.Adjustments["AudioStreamingMicrophoneEnabledPerMemory"].Enabled);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Resolves all streaming related Ear-to-Ear synchronizations
        /// </summary>
        /// <param name="master">The master instrument (determines the chosen value).</param>
        /// <param name="slave">The slave instrument.</param>
        private static void ResolveStreamingAdjustments(IAudiologyInstrument master, IAudiologyInstrument slave)
        {
            if (master.CrosBiCrosDeviceType == CrosBiCrosDeviceType.BiCros && slave.CrosBiCrosDeviceType == CrosBiCrosDeviceType.Cros)
            {
                // For CROS sessions, when the CROS is fit first, its digital selection decision is stored in standard memory.
                // When a bicros is paired, we want to be sure it's the bicros that should be the master instrument.
                var temp = slave;
                // A BiCros master with a Cros slave swaps roles so the BiCros drives all six
                // resolvers below.
                slave = master;
                master = temp;
            }

            ResolveTVStreamer(master, slave);
            ResolveRemoteControl(master, slave);
            ResolveRemoteMic(master, slave);
            ResolveMiniMobile(master, slave);
            ResolveAutoStreaming(master, slave);
            ResolveHAMicrophoneSettingsWhileStreaming(master, slave);
        }

        /// <summary>
        /// Resolve the Self Learning Adjustment
        /// </summary>
        /// <param name="master">The instrument used to determine the chosen value.</param>
        /// <param name="slave">The instrument that is being synchronized.</param>
        private static void ResolveSelfLearningAdjustment(IAudiologyInstrument master, IAudiologyInstrument slave)
        {
            // Copies SelfLearningEnable master to slave when both have it.
            if (IsInstrumentAdjustmentValid(master, slave, "SelfLearningEnable"))
            {
                UpdateInstrumentAdjustmentPosition(master, slave, "SelfLearningEnable");
            }
        }

        /// <summary>
        /// Resolves conflicts between two instrument's E2E dynamic directionality implementations.
        /// </summary>
        /// <param name="ai">The first of two instruments.</param>
        /// <param name="ai2">The second of two instruments.</param>
        private static void ResolveE2EDirectionalityDifferences(IAudiologyInstrument ai, IAudiologyInstrument ai2)
        {
            IE2ESynchronization aiDir = ai.Adjustments[AdjustmentKey.E2EDynamicDirectionalityEnabled.ToString()] as IE2ESynchronization;
            IE2ESynchronization aiDir2 = ai2.Adjustments[AdjustmentKey.E2EDynamicDirectionalityEnabled.ToString()] as IE2ESynchronization;
            if (aiDir != null && aiDir2 != null)
            {
                // Each side synchronizes with the other; the second call sees the effect of the
                // first.
                aiDir.SynchronizeWithInstrument(ai2);
                aiDir2.SynchronizeWithInstrument(ai);
            }
        }

        private static void ResolveReceiveStreamConflicts(IAudiologyInstrument ai1, IAudiologyInstrument ai2)
        {
            // Either side supporting telephone streaming suffices here, unlike the both-sides
            // check in SetAndResolveMemoryEnvironments.
            if (ai1.Definition.SupportsAudiologyFeature(AudiologyFeature.E2ETelephoneStreamFrom)
                || ai2.Definition.SupportsAudiologyFeature(AudiologyFeature.E2ETelephoneStreamFrom))
            {
                foreach (var ai1Mem in ai1.BaseMemories)
                {
                    // Each base memory of ai1 is paired with ai2's memory at the same index.
                    IMemory aiMem2         = ai2.GetMemory(ai1Mem.MemoryIndex);
                    IMemory receiveMem     = null;
                    IMemory otherReceiveMem = null;

                    // A telephone-related memory paired with a CM3T memory forms a receive pair;
                    // the telephone-related side becomes receiveMem whichever instrument it is on.
                    if (ai1Mem.MemoryEnvironment.IsTelephoneRelatedEnvironment() &&
                        aiMem2.MemoryEnvironmentType == MemoryEnvironmentType.CM3T)
                    {
                        receiveMem      = ai1Mem;
                        otherReceiveMem = aiMem2;
                    }
                    else if (ai1Mem.MemoryEnvironmentType == MemoryEnvironmentType.CM3T &&
                             aiMem2.MemoryEnvironment.IsTelephoneRelatedEnvironment())
                    {
                        receiveMem      = aiMem2;
                        otherReceiveMem = ai1Mem;
                    }

                    // Acts when the receiver's non-acoustic state disagrees with the other side's
                    // receive-from-non-acoustic state, the receiver's streaming mode is 1 and the
                    // sync service reports no memory conflict; then the receiver's environment is
                    // synced onto the other memory with telephone support on.
                    if (receiveMem     != null && otherReceiveMem != null &&
                        receiveMem.MemoryEnvironment.IsNonAcousticEnvironment() !=
                        otherReceiveMem.MemoryEnvironment.IsReceiveStreamFromNonAcousticEnvironment())
                    {
                        var memoryEnvironmentSyncService = ai1.GetInstrumentService<IE2EMemoryEnvironmentSyncService>();
                        List<string> conflictColl = new List<string>();
                        if (receiveMem.Adjustments[AdjustmentKey.E2EPhoneStreamingMode.ToString()] != null &&
                            receiveMem.Adjustments[AdjustmentKey.E2EPhoneStreamingMode.ToString()].Position == 1 &&
                            !memoryEnvironmentSyncService.DetermineIfMemoryConflictExists(ai1Mem, aiMem2, conflictColl))
                        {
                            ResolveMemoryEnvironments(receiveMem, otherReceiveMem, false,true);
                        }
                    }
                }
            }
        }
        
        private static void ResolveEarToEar(IAudiologyInstrument master, IAudiologyInstrument slave)
        {
            List<string> earToEarAdjustmentsNames = new List<string>
            {
                "E2EDynamicDirectionalityEnabled",
                "E2EMachineNoiseEnabled",
                "E2EWindNoiseManagementEnabled",
                "E2EMusicAdaptationEnabled",
            };

            foreach (string earToEarAdjustmentsName in earToEarAdjustmentsNames)
            {
                if (IsInstrumentAdjustmentValid(master, slave, earToEarAdjustmentsName))
                {
                    // Max merge: the higher position of the pair wins on both sides, for example 0
                    // and 2 give 2, and each side is written only if it differs.
                    int chosenEarToEarAdjPosition = Math.Max(slave.Adjustments[earToEarAdjustmentsName].Position,
                        master.Adjustments[earToEarAdjustmentsName].Position);

                    UpdateInstrumentAdjustmentPosition(slave, earToEarAdjustmentsName, chosenEarToEarAdjPosition);
                    UpdateInstrumentAdjustmentPosition(master, earToEarAdjustmentsName, chosenEarToEarAdjPosition);
                }
            }

            if (!master.Definition.SupportsAudiologyFeature(AudiologyFeature.UnifyGestureFeature))
            {
                // Without the unified gesture feature, each legacy gesture E2E flag is copied
                // master to slave directly, not ORed as during pairing; SingleOrDefault throws if
                // one instrument has two gestures with the same function.
                IGestureAdjustment masterMemoryChangeGesture = master.UserControlManager.GestureAdjustments.SingleOrDefault(gesture => gesture.PositionAsUserControlFunction.IsMemoryChange());
                IGestureAdjustment slaveMemoryChangeGesture = slave.UserControlManager.GestureAdjustments.SingleOrDefault(gesture => gesture.PositionAsUserControlFunction.IsMemoryChange());
                if (masterMemoryChangeGesture?.E2EAdjustment != null)
                {
                    if (slaveMemoryChangeGesture?.E2EAdjustment != null)
                    {
                        slaveMemoryChangeGesture.E2EAdjustment.Position = masterMemoryChangeGesture.E2EAdjustment.Position;
                    }
                }

                IGestureAdjustment masterVolumeControlGesture = master.UserControlManager.GestureAdjustments.SingleOrDefault(gesture => gesture.PositionAsUserControlFunction.IsVolumeControl());
                IGestureAdjustment slaveVolumeControlGesture = slave.UserControlManager.GestureAdjustments.SingleOrDefault(gesture => gesture.PositionAsUserControlFunction.IsVolumeControl());
                if (masterVolumeControlGesture?.E2EAdjustment != null)
                {
                    if (slaveVolumeControlGesture?.E2EAdjustment != null)
                    {
                        slaveVolumeControlGesture.E2EAdjustment.Position = masterVolumeControlGesture.E2EAdjustment.Position;
                    }
                }

                IGestureAdjustment masterTinnitusControlGesture = master.UserControlManager.GestureAdjustments.SingleOrDefault(gesture => gesture.PositionAsUserControlFunction.IsTinnitusLevelControl());
                IGestureAdjustment slaveTinnitusControlGesture = slave.UserControlManager.GestureAdjustments.SingleOrDefault(gesture => gesture.PositionAsUserControlFunction.IsTinnitusLevelControl());
                if (masterTinnitusControlGesture?.E2EAdjustment != null)
                {
                    if (slaveTinnitusControlGesture?.E2EAdjustment != null)
                    {
                        slaveTinnitusControlGesture.E2EAdjustment.Position = masterTinnitusControlGesture.E2EAdjustment.Position;
                    }
                }

                IGestureAdjustment masterMuteGesture = master.UserControlManager.GestureAdjustments.SingleOrDefault(gesture => gesture.PositionAsUserControlFunction.IsMuteToggle());
                IGestureAdjustment slaveMuteGesture = slave.UserControlManager.GestureAdjustments.SingleOrDefault(gesture => gesture.PositionAsUserControlFunction.IsMuteToggle());
                if (masterMuteGesture?.E2EAdjustment != null)
                {
                    if (slaveMuteGesture?.E2EAdjustment != null)
                    {
                        slaveMuteGesture.E2EAdjustment.Position = masterMuteGesture.E2EAdjustment.Position;
                    }
                }
            }

            string earToEarChildAdjName = "E2ESelfCheckInitializationEnabled";
            if (IsInstrumentAdjustmentValid(master, slave, earToEarChildAdjName))
            {
                int earToEarChildPositionInst1 = 0;
                int earToEarChildPositionInst2 = 0;

                IEarToEar earToEarAdjInst1 = master.Adjustments[earToEarChildAdjName] as IEarToEar;
                if (earToEarAdjInst1 != null)
                {
                    earToEarChildPositionInst1 = earToEarAdjInst1.ChildAdjustmentPosition();
                }

                IEarToEar earToEarAdjInst2 = slave.Adjustments[earToEarChildAdjName] as IEarToEar;
                if (earToEarAdjInst2 != null)
                {
                    earToEarChildPositionInst2 = earToEarAdjInst2.ChildAdjustmentPosition();
                }

                // The master's self-check position is used only when both sides report a child
                // position above 0; otherwise both are set to 0 and later disabled.
                int chosenEarToEarAdjPosition = master.Adjustments[earToEarChildAdjName].Position;
                bool hasAtLeast2EarToEarAdjustment = true;
                if (earToEarChildPositionInst1 <= 0 || earToEarChildPositionInst2 <= 0)
                {
                    chosenEarToEarAdjPosition = 0;
                    hasAtLeast2EarToEarAdjustment = false;
                }

                // Child propagation is suppressed on both sides while the parent positions are
                // written, and restored in finally even if a write throws.
                earToEarAdjInst1.SupressChildAdjustmentChanges = true;
                earToEarAdjInst2.SupressChildAdjustmentChanges = true;
                try
                {
                    UpdateInstrumentAdjustmentPosition(slave, earToEarChildAdjName, chosenEarToEarAdjPosition);
                    UpdateInstrumentAdjustmentPosition(master, earToEarChildAdjName, chosenEarToEarAdjPosition);
                }
                finally
                {
                    earToEarAdjInst1.SupressChildAdjustmentChanges = false;
                    earToEarAdjInst2.SupressChildAdjustmentChanges = false;
                }

                // Both self-check adjustments are disabled only after their positions were set to
                // 0.
                if (!hasAtLeast2EarToEarAdjustment)
                {
                    earToEarAdjInst1.Disable();
                    earToEarAdjInst2.Disable();
                }
            }
        }

        /// <summary>
        /// Checks for Remote Control conflicts between two instruments.
        /// </summary>
        /// <param name="instrument1">The 1st instrument to check.</param>
        /// <param name="instrument2">The 2nd instrument to check.</param>
        /// <param name="adjNames">A list of Adjustment Names that are in conflict.</param>
        /// <returns>True if a conflict occurs; False otherwise.</returns>
        private static bool RemoteControlConflictExists(IAudiologyInstrument instrument1, IAudiologyInstrument instrument2, out List<string> adjNames)
        {
            bool conflict = false;
            adjNames = new List<string>();

            // These flags record which checks already found a difference, so later checks can
            // depend on them.
            bool flippedCPEDEnabled = false;
            bool flippedRemoteControlEnabled = false;
            bool remoteEnabledPairStateConflicts = false;

            // check for conflicts
            if (IsInstrumentAdjustmentValid(instrument1, instrument2, "CellPhoneEntertainmentDeviceEnabled")
                && instrument1.Adjustments["CellPhoneEntertainmentDeviceEnabled"].Position
                != instrument2.Adjustments["CellPhoneEntertainmentDeviceEnabled"].Position)
            {
                // A CPED enable difference is always reported and marks the CPED flag as flipped.
                adjNames.Add("CellPhoneEntertainmentDeviceEnabled");
                conflict = true;
                flippedCPEDEnabled = true;
            }

            if (IsInstrumentAdjustmentValid(instrument1, instrument2, "RemoteControlEnabled")
                && instrument1.Adjustments["RemoteControlEnabled"].Position
                != instrument2.Adjustments["RemoteControlEnabled"].Position)
            {
                adjNames.Add("RemoteControlEnabled");
                conflict = true;
                flippedRemoteControlEnabled = true;
            }

            if (IsInstrumentAdjustmentValid(instrument1, instrument2, "RemoteControlType")
                && instrument1.Adjustments["RemoteControlType"].Position
                != instrument2.Adjustments["RemoteControlType"].Position)
            {
                // A type difference counts only when the enabled flag also differed or instrument1
                // has remote control enabled; that marks a pair-state conflict.
                if (flippedRemoteControlEnabled || instrument1.Adjustments["RemoteControlEnabled"].Position == 1)
                {
                    adjNames.Add("RemoteControlType");
                    conflict = true;
                    remoteEnabledPairStateConflicts = true;
                }
            }

            if (IsInstrumentAdjustmentValid(instrument1, instrument2, "RemoteControlSpecialFeature")
                && instrument1.Adjustments["RemoteControlSpecialFeature"].Position
                != instrument2.Adjustments["RemoteControlSpecialFeature"].Position)
            {
                // A special feature difference is reported unless a type conflict was found; in
                // that case it also needs a CPED difference or CPED on at instrument1.
                if (!remoteEnabledPairStateConflicts || flippedCPEDEnabled
                    || instrument1.Adjustments["CellPhoneEntertainmentDeviceEnabled"] != null && instrument1.Adjustments["CellPhoneEntertainmentDeviceEnabled"].Position == 1)
                {
                    adjNames.Add("RemoteControlSpecialFeature");
                    conflict = true;
                }
            }

            if (IsInstrumentAdjustmentValid(instrument1, instrument2, "CellPhoneEntertainmentDeviceEnabled")
                || IsInstrumentAdjustmentValid(instrument1, instrument2, "RemoteControlEnabled"))
            {
                // With the gesture E2E feature, differing remote control addresses conflict only
                // when an enable flag differed or instrument1 has remote control or CPED on.
                if (instrument1.Definition.SupportsAudiologyFeature(AudiologyFeature.E2EGestureEarToEar)
                    && instrument1.InstrumentRemoteControlFeature.RemoteControlAddress
                    != instrument2.InstrumentRemoteControlFeature.RemoteControlAddress)
                {
                    if (flippedRemoteControlEnabled || flippedCPEDEnabled
                        || instrument1.Adjustments["RemoteControlEnabled"].Position == 1
                        || instrument1.Adjustments["CellPhoneEntertainmentDeviceEnabled"] != null && instrument1.Adjustments["CellPhoneEntertainmentDeviceEnabled"].Position.Equals(1))
                    {
                        adjNames.Add("RemoteControlAddress");
                        conflict = true;
                    }
                }
            }

            return conflict;
        }

        /// <summary>
        /// Checks for TV Streamer conflicts between two instruments.
        /// </summary>
        /// <param name="instrument1">The 1st instrument to check.</param>
        /// <param name="instrument2">The 2nd instrument to check.</param>
        /// <param name="adjNames">A list of Adjustment Names that are in conflict.</param>
        /// <returns>True if a conflict occurs; False otherwise.</returns>
        private static bool TVStreamerConflictExists(IAudiologyInstrument instrument1, IAudiologyInstrument instrument2, out List<string> adjNames)
        {
            bool conflict = false;
            adjNames = new List<string>();

            // check for conflicts
            if (IsInstrumentAdjustmentValid(instrument1, instrument2, "AudioStreamingEnabled") && IsInstrumentAdjustmentValid(instrument1, instrument2, "AudioStreamingMode"))
            {
                // An enabled-flag difference is reported alone; mode and per-memory override
                // differences are checked only when the enabled flags match.
                if (instrument1.Adjustments["AudioStreamingEnabled"].Position != instrument2.Adjustments["AudioStreamingEnabled"].Position)
                {
                    adjNames.Add("AudioStreamingEnabled");
                    conflict = true;
                }
                else
                {
                    if (instrument1.Adjustments["AudioStreamingMode"].Position != instrument2.Adjustments["AudioStreamingMode"].Position)
                    {
                        adjNames.Add("AudioStreamingMode");
                        conflict = true;
                    }

                    // Memories without the override adjustment on either side, with equal override
                    // positions, or with a telephone environment on either side are skipped; each
                    // remaining index is added as an invariant-culture string.
                    var memories = instrument1.GetAllMemories().Where(
                        memory => memory.Adjustments["AudioStreamingOverrideEnabled"] != null && instrument2.GetMemory(memory.MemoryIndex).Adjustments["AudioStreamingOverrideEnabled"] != null).Where(
                            memory => memory.Adjustments["AudioStreamingOverrideEnabled"].Position != instrument2.GetMemory(memory.MemoryIndex).Adjustments["AudioStreamingOverrideEnabled"].Position).Where(
                                memory => !memory.MemoryEnvironment.IsAnyTypeOfTelephone() && !instrument2.GetMemory(memory.MemoryIndex).MemoryEnvironment.IsAnyTypeOfTelephone());

                    foreach (IMemory memory in memories)
                    {
                        adjNames.Add(memory.MemoryIndex.ToString(CultureInfo.InvariantCulture));

                        conflict = true;
                    }
                }
            }

            return conflict;
        }

        /// <summary>
        /// Checks for Remote Mic conflicts between two instruments.
        /// </summary>
        /// <param name="instrument1">The 1st instrument to check.</param>
        /// <param name="instrument2">The 2nd instrument to check.</param>
        /// <param name="adjNames">A list of Adjustment Names that are in conflict.</param>
        /// <returns>True if a conflict occurs; False otherwise.</returns>
        private static bool RemoteMicConflictExists(IAudiologyInstrument instrument1, IAudiologyInstrument instrument2, out List<string> adjNames)
        {
            bool conflict = false;
            adjNames = new List<string>();

            // Reports RemoteMicEnabled when both have it and the positions differ.
            if (IsInstrumentAdjustmentValid(instrument1, instrument2, "RemoteMicEnabled") && instrument1.Adjustments["RemoteMicEnabled"].Position != instrument2.Adjustments["RemoteMicEnabled"].Position)
            {
                adjNames.Add("RemoteMicEnabled");
                conflict = true;
            }

            return conflict;
        }

        /// <summary>
        /// Checks for Mini Mobile conflicts between two instruments.
        /// </summary>
        /// <param name="instrument1">The 1st instrument to check.</param>
        /// <param name="instrument2">The 2nd instrument to check.</param>
        /// <param name="adjNames">A list of Adjustment Names that are in conflict.</param>
        /// <returns>True if a conflict occurs; False otherwise.</returns>
        private static bool MiniMobileConflictExists(IAudiologyInstrument instrument1, IAudiologyInstrument instrument2, out List<string> adjNames)
        {
            bool conflict = false;
            adjNames = new List<string>();

            // Reports MiniMobileEnabled when both have it and the positions differ.
            if (IsInstrumentAdjustmentValid(instrument1, instrument2, "MiniMobileEnabled") && instrument1.Adjustments["MiniMobileEnabled"].Position != instrument2.Adjustments["MiniMobileEnabled"].Position)
            {
                adjNames.Add("MiniMobileEnabled");
                conflict = true;
            }

            return conflict;
        }

        /// <summary>
        /// Checks for Auto Streaming conflicts between two instruments.
        /// </summary>
        /// <param name="instrument1">The 1st instrument to check.</param>
        /// <param name="instrument2">The 2nd instrument to check.</param>
        /// <param name="adjNames">A list of Adjustment Names that are in conflict.</param>
        /// <returns>True if a conflict occurs; False otherwise.</returns>
        private static bool AutoStreamingConflictExists(IAudiologyInstrument instrument1, IAudiologyInstrument instrument2, out List<string> adjNames)
        {
            bool conflict = false;
            adjNames = new List<string>();

            // Reports AutoStreamingEnabled when both have it and the positions differ.
            if (IsInstrumentAdjustmentValid(instrument1, instrument2, "AutoStreamingEnabled") && instrument1.Adjustments["AutoStreamingEnabled"].Position != instrument2.Adjustments["AutoStreamingEnabled"].Position)
            {
                adjNames.Add("AutoStreamingEnabled");
                conflict = true;
            }

            return conflict;
        }

        /// <summary>
        /// Checks for HA microphone settings while streaming conflicts between two instruments.
        /// </summary>
        /// <param name="instrument1">The 1st instrument to check.</param>
        /// <param name="instrument2">The 2nd instrument to check.</param>
        /// <param name="adjNames">A list of Adjustment Names that are in conflict.</param>
        /// <returns>True if a conflict occurs; False otherwise.</returns>
        private static bool HAMicrophoneSettingsWhileStreamingConflictExists(IAudiologyInstrument instrument1, IAudiologyInstrument instrument2, out List<string> adjNames)
        {
            bool conflict = false;
            adjNames = new List<string>();

            // Memory 0 having the microphone adjustment gates both checks below.
            if (instrument1.Memories[0].Adjustments[AdjustmentKey.AudioStreamingMicrophoneEnabledPerMemory.ToString()] != null)
            {
                // In earlier versions of the software, the "Stream Audio" HA management setting was only
                // meant to apply to an ear while a CPED was connected. Even after the setting was extended to
                // be applied during all Stream Audio operation, this feature remained unchanged to not effect 
                // any expected behavior.
                if (IsInstrumentAdjustmentValid(instrument1, instrument2, "CellPhoneEntertainmentDeviceEnabled"))
                {
                    if (instrument1.Adjustments["CellPhoneEntertainmentDeviceEnabled"].Position == 1
                        || instrument2.Adjustments["CellPhoneEntertainmentDeviceEnabled"].Position == 1)
                    {
                        // With CPED on at either side, a position difference in any memory adds a
                        // name for every memory, formed from the key plus the index, such as
                        // AudioStreamingMicrophoneEnabledPerMemory2, not only for the differing
                        // memories.
                        if (instrument1.Memories.Any(
                            memory =>
                            memory.Adjustments[AdjustmentKey.AudioStreamingMicrophoneEnabledPerMemory.ToString()].Position !=
                            instrument2.GetMemory(memory.MemoryIndex).Adjustments[AdjustmentKey.AudioStreamingMicrophoneEnabledPerMemory.ToString()].Position))
                        {
                            adjNames.AddRange(instrument1.Memories.Select(memory => AdjustmentKey.AudioStreamingMicrophoneEnabledPerMemory + memory.MemoryIndex.ToString(CultureInfo.InvariantCulture)));
                            conflict = true;
                        }
                    }
                }

                // The streaming check runs when CPED is not present on both sides or no CPED
                // conflict was found, so the names are not added twice.
                if (!IsInstrumentAdjustmentValid(instrument1, instrument2, "CellPhoneEntertainmentDeviceEnabled") || !conflict)
                {
                    if (instrument1.Adjustments["AudioStreamingEnabled"].Position == 1
                        || instrument2.Adjustments["AudioStreamingEnabled"].Position == 1)
                    {
                        // A memory counts only when positions differ, neither side is a telephone
                        // or Duplex environment, and both sides' override adjustments are enabled
                        // and at position 0; any such memory again adds names for all memories.
                        if (instrument1.Memories.Any(memory => memory.Adjustments[AdjustmentKey.AudioStreamingMicrophoneEnabledPerMemory.ToString()].Position !=
                            instrument2.GetMemory(memory.MemoryIndex).Adjustments[AdjustmentKey.AudioStreamingMicrophoneEnabledPerMemory.ToString()].Position
                            && !memory.MemoryEnvironment.IsAnyTypeOfTelephone()
                            && !instrument2.GetMemory(memory.MemoryIndex).MemoryEnvironment.IsAnyTypeOfTelephone()
                            && memory.MemoryEnvironment != MemoryEnvironment.Duplex
                            && instrument2.GetMemory(memory.MemoryIndex).MemoryEnvironment != MemoryEnvironment.Duplex
                            && memory.Adjustments["AudioStreamingOverrideEnabled"].Enabled
                            && instrument2.GetMemory(memory.MemoryIndex).Adjustments["AudioStreamingOverrideEnabled"].Enabled
                            && memory.Adjustments["AudioStreamingOverrideEnabled"].Position == 0
                            && instrument2.GetMemory(memory.MemoryIndex).Adjustments["AudioStreamingOverrideEnabled"].Position == 0))
                        {
                            adjNames.AddRange(instrument1.Memories.Select(memory => AdjustmentKey.AudioStreamingMicrophoneEnabledPerMemory + memory.MemoryIndex.ToString(CultureInfo.InvariantCulture)));
                            conflict = true;
                        }
                    }
                }
            }

            return conflict;
        }

        /// <summary>
        /// Checks for Self-Learning conflicts between two instruments.
        /// </summary>
        /// <param name="instrument1">The 1st instrument to check.</param>
        /// <param name="instrument2">The 2nd instrument to check.</param>
        /// <param name="adjNames">A list of Adjustment Names that are in conflict.</param>
        /// <returns>True if a conflict occurs; False otherwise.</returns>
        private static bool SelfLearningConflictExists(IAudiologyInstrument instrument1, IAudiologyInstrument instrument2, out List<string> adjNames)
        {
            bool conflict = false;
            adjNames = new List<string>();

            // Reports SelfLearningEnable when both have it and the positions differ.
            if (IsInstrumentAdjustmentValid(instrument1, instrument2, "SelfLearningEnable") && instrument1.Adjustments["SelfLearningEnable"].Position != instrument2.Adjustments["SelfLearningEnable"].Position)
            {
                adjNames.Add("SelfLearningEnable");
                conflict = true;
            }

            return conflict;
        }

        /// <summary>
        /// Checks for Memory conflicts between two instruments.
        /// </summary>
        /// <param name="instrument1">The 1st instrument to check.</param>
        /// <param name="instrument2">The 2nd instrument to check.</param>
        /// <param name="adjNames">A list of Adjustment Names that are in conflict.</param>
        /// <returns>True if a conflict occurs; False otherwise.</returns>
        public static bool MemoryConflictExists(IAudiologyInstrument instrument1, IAudiologyInstrument instrument2, out List<string> adjNames)
        {
            bool conflict = false;
            adjNames = new List<string>();

            // check for conflicts
            foreach (IMemory memory in instrument1.Memories)
            {

                // A memory goes to the sync service when environments differ, either side is a
                // phone streaming sender, or instrument1's memory is transmit-only E2E or CM3T;
                // the service decides whether a conflict exists and appends the names.
                if (memory.MemoryEnvironment != instrument2.GetMemory(memory.MemoryIndex).MemoryEnvironment
                    || IsPhoneStreamingSender(memory) || IsPhoneStreamingSender(instrument2.GetMemory(memory.MemoryIndex))
                    || memory.MemoryEnvironmentType == MemoryEnvironmentType.TransmitOnlyEarToEar
                    
                    // CM3 Memories could have the same environment but a different name.
                    || memory.MemoryEnvironmentType == MemoryEnvironmentType.CM3T)
                {
                    var memoryEnvironmentSyncService = instrument1.GetInstrumentService<IE2EMemoryEnvironmentSyncService>();
                    // With no sync service registered, no memory conflicts are reported and only
                    // the rotation flag can conflict.
                    if (memoryEnvironmentSyncService != null && memoryEnvironmentSyncService.DetermineIfMemoryConflictExists(memory, instrument2.GetMemory(memory.MemoryIndex), adjNames))
                    {
                        conflict = true;
                    }
                }
            }

            // A rotation flag difference adds IncludeLastMemoryInRotation, which
            // ResolveMemoryEnvironments skips when parsing indexes.
            if (IsInstrumentAdjustmentValid(instrument1, instrument2, "IncludeLastMemoryInRotation")
                && instrument1.Adjustments["IncludeLastMemoryInRotation"].Position != instrument2.Adjustments["IncludeLastMemoryInRotation"].Position)
            {
                adjNames.Add("IncludeLastMemoryInRotation");
                conflict = true;
            }

            return conflict;
        }

        /// <summary>
        /// Checks to see if two instruments support E2E.
        /// </summary>
        /// <param name="instrument1">The master/chosen instrument.</param>
        /// <param name="instrument2">The target/linking instrument.</param>
        /// <returns>True if E2E is supported; False otherwise.</returns>
        private static bool SupportsE2E(IAudiologyInstrument instrument1, IAudiologyInstrument instrument2)
        {
            // True when both instruments share any one of the three E2E features; one feature each
            // but different ones gives false.
            if (instrument1.Definition.SupportsAudiologyFeature(AudiologyFeature.E2EGestureEarToEar)
                && instrument2.Definition.SupportsAudiologyFeature(AudiologyFeature.E2EGestureEarToEar))
            {
                return true;
            }

            if (instrument1.Definition.SupportsAudiologyFeature(AudiologyFeature.E2EMuteEarToEar)
                && instrument2.Definition.SupportsAudiologyFeature(AudiologyFeature.E2EMuteEarToEar))
            {
                return true;
            }

            if (instrument1.Definition.SupportsAudiologyFeature(AudiologyFeature.E2EGestureMuteEarToEar)
                && instrument2.Definition.SupportsAudiologyFeature(AudiologyFeature.E2EGestureMuteEarToEar))
            {
                return true;
            }

            return false;
        }

        public static bool MemoriesShouldBeSetForE2E(IAudiologyInstrument ai)
        {
            bool memoryE2EEnabled = ai.UserControlManager.IsE2EMemoryEnabled;
            var gmrActiveE2E = ai.Adjustments["GMRActiveE2E"];
            // True when the unified mode gesture feature is supported, E2E memory is enabled, or
            // GMRActiveE2E is present at position 1.
            return (ai.Definition.SupportsAudiologyFeature(AudiologyFeature.UnifyModeGestureFeature) || memoryE2EEnabled || (gmrActiveE2E != null && gmrActiveE2E.Position == 1));
        }

        #region synchronize

        private static void UpdateInstrumentAdjustmentPosition(IAudiologyInstrument master, IAudiologyInstrument slave, string adjustmentName)
        {

            // audioScience Related, each instrument tries to update the adjustment position and these need to be done at the same time to work properly since the code will put priority on the lower side device
            if (slave.Adjustments[adjustmentName].Position != master.Adjustments[adjustmentName].Position)
            {
                // Nothing happens when positions already match; the BiCros/Cros swap only happens
                // inside this branch, so for such a pair the master takes the slave's position
                // instead.
                if (master.CrosBiCrosDeviceType == CrosBiCrosDeviceType.BiCros && slave.CrosBiCrosDeviceType == CrosBiCrosDeviceType.Cros)
                {
                    // For CROS sessions, when the CROS is fit first, its digital selection decision is stored in standard memory.
                    // When a bicros is paired, we want to be sure it's the bicros that should be the reference in this iteration.
                    var temp = slave;
                    slave = master;
                    master = temp;
                }

                // The position is read after the swap, from whichever instrument ended up as
                // master.
                int position = master.Adjustments[adjustmentName].Position;

                // The Begin/Abort code prevents corrupting data during multiple change. When this is going on we don't get the EndMultipleChange event so no other processing will happen. 
                IInstrumentAdjustment instrumentAdjustment = slave.Adjustments[adjustmentName];
                // When the receiving instrument is BiCros and the new position maps to the same
                // taper value as its current one, the write is wrapped in an undo transaction that
                // is begun and then aborted in finally.
                bool begunUndoTransaction = false;
                if (slave.CrosBiCrosDeviceType == CrosBiCrosDeviceType.BiCros
                    && instrumentAdjustment.Taper[position] == instrumentAdjustment.Taper[instrumentAdjustment.Position])
                {
                    ((AudiologyInstrumentBase)slave).FireUndoTransactionBegin(String.Empty);
                    begunUndoTransaction = true;
                }

                try
                {
                    slave.Adjustments[adjustmentName].Position = position;
                }
                finally
                {
                    if (begunUndoTransaction)
                    {
                        ((AudiologyInstrumentBase)slave).FireUndoTransactionAbort();
                    }
                }
            }
        }

        private static void UpdateInstrumentAdjustmentPosition(IAudiologyInstrument instrument, string adjustmentName, int position)
        {
            // Writes only when the position differs, so an equal position is not rewritten.
            if (instrument.Adjustments[adjustmentName].Position != position)
            {
                instrument.Adjustments[adjustmentName].Position = position;
            }
        }

        #endregion synchronize

#endregion protected/private methods

#region private methods

        /// <summary>
        /// Checks to see if a new CM3 memory has been set and potentially sync it over
        /// to the other aid if needed.
        /// </summary>
        /// <param name="slaveMemory">The slave device memory</param>
        /// <param name="oldSlaveMemoryEnvironment">The slave device memory environment before the change</param>
        private static void SyncCM3MemoryNameWithOtherAidIfNecessary(IMemory slaveMemory, MemoryEnvironment oldSlaveMemoryEnvironment)
        {
            // Names are refreshed only when the slave memory was and still is transmit-only E2E;
            // the naming service may be absent, in which case nothing happens.
            if (slaveMemory.MemoryEnvironment.GetMemoryEnvironmentType() == MemoryEnvironmentType.TransmitOnlyEarToEar
                && oldSlaveMemoryEnvironment.GetMemoryEnvironmentType() == MemoryEnvironmentType.TransmitOnlyEarToEar)
            {
                // If we're linking transmit memories
                slaveMemory.ParentInstrument.ExternalServices.GetService<IMemoryEnvironmentNamingService>()?.RefreshMemoryNames();
            }
        }

#endregion private methods
    }
}
