using System;
using System.Collections.Generic;
using System.Linq;
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.TargetGeneration;

namespace Zenrovio.Dormerex.Audiology.Instrument
{
    /// <summary>
    /// Synchronizes bands of memories based on reserve gain.
    /// </summary>
    public class ReserveGainBandSynchronizer : IDisposable
    {
        /// <summary>
        /// Gain in dB per one adjustment position.
        /// </summary>
        private const int dBPerAdjPosition = 2;

        /// <summary>
        /// Memory Index of the memory being synchronized.
        /// </summary>
        private int _memoryIndex;

        /// <summary>
        /// VC gain when last synchronized.
        /// </summary>
        private double _userVCGain;

        /// <summary>
        /// Volume control gain adjustment.
        /// </summary>
        private IAdjustment _volumeAdjustment;

        /// <summary>
        /// Adjustment transaction used to to group a bunch of adjustments.
        /// </summary>
        private AdjustmentChangeTransaction _transaction;

        /// <summary>
        /// Whether or not object has been disposed.
        /// </summary>
        private bool _disposed;

        /// <summary>
        /// Cached maximum amount of headroom for dynamic volume control.
        /// </summary>
        private int _maximumDynamicVolumeControlHeadroom = int.MinValue;

        /// <summary>
        /// Initializes a new instance of the <see cref="ReserveGainBandSynchronizer"/> class.
        /// </summary>
        /// <param name="instrument">The instrument.</param>
        /// <param name="memory">The memory.</param>
        public ReserveGainBandSynchronizer(IAudiologyInstrument instrument, int memory)
            : this(instrument, memory, null, instrument.InstrumentReserveGain, PediatricGroup.Short, true)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ReserveGainBandSynchronizer"/> class.
        /// </summary>
        /// <param name="instrument">The instrument.</param>
        /// <param name="memory">The memory.</param>
        /// <param name="useAdjustmentTransaction">if set to <c>true</c> [use adjustment transaction].</param>
        /// <exception cref="AudiologyException">Cannot set reserve gain for an instrument without a gain adjustment.</exception>
        public ReserveGainBandSynchronizer(IAudiologyInstrument instrument, int memory, bool useAdjustmentTransaction)
            : this(instrument, memory, null, instrument.InstrumentReserveGain, PediatricGroup.Short, useAdjustmentTransaction)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ReserveGainBandSynchronizer"/> class.
        /// </summary>
        /// <param name="instrument">The instrument.</param>
        /// <param name="target">The target.</param>
        /// <param name="userGain">The user gain.</param>
        /// <param name="pediatricGroup">The pediatric group.</param>
        /// <param name="memory">The memory.</param>
        public ReserveGainBandSynchronizer(IAudiologyInstrument instrument, Target target, double userGain, PediatricGroup pediatricGroup, int memory)
            : this(instrument, memory, target, userGain, pediatricGroup, false)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ReserveGainBandSynchronizer"/> class.
        /// </summary>
        /// <param name="instrument">The instrument.</param>
        /// <param name="memory">The memory.</param>
        /// <param name="target">The target.</param>
        /// <param name="userGain">The user gain.</param>
        /// <param name="pediatricGroup">The pediatric group.</param>
        /// <param name="useAdjustmentTransaction">if set to <c>true</c> [use adjustment transaction].</param>
        /// <exception cref="AudiologyException">Cannot set reserve gain for an instrument without a gain adjustment.</exception>
        /// <exception cref="System.ArgumentNullException">instrument</exception>
        public ReserveGainBandSynchronizer(IAudiologyInstrument instrument, int memory, Target target, double userGain, PediatricGroup pediatricGroup, bool useAdjustmentTransaction)
        {
            // The overloads without a userGain read instrument.InstrumentReserveGain in the
            // chained call, so a null instrument fails there with NullReferenceException before
            // reaching this check.
            if (instrument == null)
            {
                throw new ArgumentNullException("instrument");
            }

            Instrument = instrument;
            Target = target;
            PediatricGroup = pediatricGroup;
            _userVCGain = userGain;
            // A volume-control gain adjustment is required; all reserve-gain math below reads its
            // taper and position.
            _volumeAdjustment = Instrument.VolumeControlManager.GainAdjustment;
            if (_volumeAdjustment == null)
            {
                throw new AudiologyException("Cannot set reserve gain for an instrument without a gain adjustment.");
            }
            
            _memoryIndex = memory;
            if(useAdjustmentTransaction)
            {
                // The transaction stays open for this object's lifetime and is disposed only in
                // Dispose, so every change made here is grouped under it.
                _transaction = Instrument.BeginAdjustmentChangeTransaction();
            }

            // Computed here so MaxReserveGain and the per-memory tables are valid right after
            // construction; SetReserveGain refreshes them after each change.
            DetermineCurrentAvailableBandAndReserveGain();
        }

        /// <summary>
        /// Finalizes an instance of the <see cref="ReserveGainBandSynchronizer"/> class.
        /// </summary>
        ~ReserveGainBandSynchronizer()
        {
            Dispose(false);
        }

        /// <summary>
        /// Event that indicates the flatten response curve checkbox needs to be updated.
        /// </summary>
        public event EventHandler<FlattenResponseCurveEventArgs> FlattenResponseCurveEvent;

        /// <summary>
        /// Gets the instrument being tuned.
        /// </summary>
        /// <value>
        /// The instrument.
        /// </value>
        public IAudiologyInstrument Instrument { get; private set; }

        /// <summary>
        /// Gets the target.
        /// </summary>
        /// <value>
        /// The target.
        /// </value>
        public Target Target { get; private set; }

        /// <summary>
        /// Gets the pediatric group.
        /// </summary>
        /// <value>
        /// The pediatric group.
        /// </value>
        public PediatricGroup PediatricGroup { get; private set; }

        /// <summary>
        /// Gets the available band reserve gain.
        /// Determined by the lowest reserve gain available across all adjustable memories (less octave freq bands 1K and below, sometimes.)
        /// </summary>
        /// <value>
        /// The available band reserve gain.
        /// </value>
        public int AvailableBandReserveGain { get; private set; }

        /// <summary>
        /// Gets the maximum available reserve gain.
        /// </summary>
        /// <value>
        /// The maximum reserve gain.
        /// </value>
        public int MaxReserveGain { get; private set; }

        /// <summary>
        /// Gets the available band reserve gain per memory.
        /// </summary>
        /// <value>
        /// The available band reserve gain per memory.
        /// </value>
        private Dictionary<int, int> AvailableBandReserveGainPerMemory { get; set; }

        /// <summary>
        /// Gets the reserve gain per memory.
        /// </summary>
        /// <value>
        /// The reserve gain per memory.
        /// </value>
        public Dictionary<int, int> ReserveGainPerMemory { get; private set; }

        /// <summary>
        /// Gets the maximum availabble reserve gain, which is limited by the reserve gain for StarNormal, to prevent decreasing
        /// the gain in other memories.  This accounts for the indirect affect Univen gain adjust had on the gain in other memories,
        /// and ensures that adjusting the volume control to max reserve gain will not inadvertently affect the shape of another memory's
        /// gain response.
        /// </summary>
        /// <value>
        /// The maximum available reserve gain without affecting response curve shape.
        /// </value>
        public int MaxAvailableReserveGainWithoutAffectingResponseCurveShape
        {
            // From SpeechAnalyzer_2 on this is the lowest reserve gain among currently enabled
            // memories. Enabled is rechecked because memories may have been toggled since the
            // table was built. With no enabled memory the result is int.MaxValue. Older firmware
            // uses MaxReserveGain.
            get
            {
                int max = int.MaxValue;

                if (Instrument.Definition.AudiologyInstrumentConfig.Firmware.IsGreaterThanOrEqualTo(Firmware.SpeechAnalyzer_2))
                {
                    foreach (int key in ReserveGainPerMemory.Keys)
                    {
                        if (!Instrument.GetMemory(key).Enabled)
                        {
                            continue;
                        }

                        if (ReserveGainPerMemory[key] < max)
                        {
                            max = ReserveGainPerMemory[key];
                        }
                    }
                }
                else
                {
                    max = MaxReserveGain;
                }

                return max;
            }
        }

        /// <summary>
        /// Gets the maximum amount of headroom for dynamic volume control.
        /// </summary>
        /// <value>
        /// The maximum amount of headroom for dynamic volume control.
        /// </value>
        private int MaximumDynamicVolumeControlHeadroom
        {
            get
            {
                // int.MinValue marks the value as not yet read. After the first read it is cached
                // for the object's lifetime, so later taper changes are not seen. Without a
                // DynamicVolumeControl adjustment the headroom is 0.
                if (_maximumDynamicVolumeControlHeadroom == int.MinValue)
                {
                    IInstrumentAdjustment dynamicVolumeControlAdjustment = Instrument.Adjustments["DynamicVolumeControl"];
                    if (dynamicVolumeControlAdjustment != null)
                    {
                        // The taper value at the maximum position is truncated to int.
                        _maximumDynamicVolumeControlHeadroom = (int)dynamicVolumeControlAdjustment.Taper[dynamicVolumeControlAdjustment.MaxPosition];
                    }
                    else
                    {
                        _maximumDynamicVolumeControlHeadroom = 0;
                    }
                }

                return _maximumDynamicVolumeControlHeadroom;
            }
        }

        /// <summary>
        /// Determines the reserve gain nearest lower taper value.
        /// Firmware versions SLx2 e.x. and SA1.5 we support both Univen and StarNormal.  However, since the change to the Selector Gain coefficient that occurred
        /// in these versions (ExpatSwitch), we must restrict the reserve gain options of the device so that it doesn't impact response curve shape in other memories.
        /// For example, if StarNormal is the memory being fit and we increase reserve gain so much that Univen has to decrease gain, this will affect approximately the 
        /// same gain in StarNormal because of ExpatSwitch.  So we must lower the max reserve gain when TL1.5 is present.
        /// </summary>
        /// <param name="requestedReserveGain">The requested reserve gain.</param>
        /// <returns></returns>
        private int DetermineReserveGainNearestLowerTaperValue(int requestedReserveGain)
        {
            // Without TwoExpatsPerMemory support the request passes through unchanged.
            if (!Instrument.Definition.SupportsAudiologyFeature(AudiologyFeature.TwoExpatsPerMemory))
            {
                return requestedReserveGain;
            }

            IInstrumentAdjustment reserveGainAdjustment = Instrument.Adjustments["ReserveGain"];

            // Picks the largest taper value not above the request, e.g. taper {0, 3, 6, 9} and
            // request 7 give 6. If every taper value exceeds the request, -1 is returned.
            // Convert.ToInt32 rounds half to even, so 4.5 becomes 4.
            int nearestLower = -1;
            foreach (double value in reserveGainAdjustment.Taper)
            {
                int reserveGainTaperValue = Convert.ToInt32(value);
                if (reserveGainTaperValue > nearestLower && reserveGainTaperValue <= requestedReserveGain)
                {
                    nearestLower = reserveGainTaperValue;
                }
            }

            return nearestLower;
        }

        /// <summary>
        /// Sets the reserve gain to the supplied <paramref name="reserveGain"/>.
        /// </summary>
        /// <param name="reserveGain">The reserve gain.</param>
        /// <returns>True if the reserve gain was changed.</returns>
        public bool SetReserveGain(int reserveGain)
        {
            // The event is raised only when the request exceeds MaxReserveGain. If a handler sets
            // Cancel, nothing changes and false is returned.
            if (reserveGain > MaxReserveGain && OnFlattenResponseCurveEvent())
            {
                return false;
            }

            int desiredReserveGain = DetermineReserveGainNearestLowerTaperValue(reserveGain);
            int dynamicVolumeControlPosition = 0;
            IInstrumentAdjustment dynamicVolumeControlAdjustment = Instrument.Adjustments["DynamicVolumeControl"];

            // Dynamic volume control takes as much of the desired reserve gain as its headroom
            // allows, and the volume control gets the rest. Example: desired 10, headroom 6 and a
            // taper position worth 6 leave 4 for the volume control. A request of 0 or less drives
            // the dynamic position back to 0.
            if (dynamicVolumeControlAdjustment != null && reserveGain > 0)
            {
                int preferredDynamicVolumeControlHeadroom = Math.Min(MaximumDynamicVolumeControlHeadroom, desiredReserveGain);
                dynamicVolumeControlPosition = dynamicVolumeControlAdjustment.Taper.FindNearestPositionForValue(preferredDynamicVolumeControlHeadroom);
                desiredReserveGain -= (int)dynamicVolumeControlAdjustment.Taper[dynamicVolumeControlPosition];
            }

            bool instrumentAdjustmentsChanged = AdjustVolumeControlToDesiredReserveGain(desiredReserveGain);

            // The result is true if either the volume-control step or a new dynamic position
            // changed something.
            if (dynamicVolumeControlAdjustment != null && dynamicVolumeControlAdjustment.Position != dynamicVolumeControlPosition)
            {
                dynamicVolumeControlAdjustment.Position = dynamicVolumeControlPosition;
                instrumentAdjustmentsChanged = true;
            }

            // Recomputed last so the public maxima reflect the new positions.
            DetermineCurrentAvailableBandAndReserveGain();
            return instrumentAdjustmentsChanged;
        }

        /// <summary>
        /// Determines whether a memory should be considered when calculating max reserve gain.
        /// </summary>
        /// <param name="memIndex"></param>
        /// <returns></returns>
        public bool DoesMemoryContributeToReserveGainCalculation(int memIndex)
        {
            IMemory memory = Instrument.GetMemory(memIndex);

            // From SpeechAnalyzer_2 on, only the StarNormal memory counts, whether or not it is
            // enabled. Older firmware counts enabled acoustic memories, and only the memory being
            // synchronized when a Target is set.
            if (Instrument.Definition.AudiologyInstrumentConfig.Firmware.IsGreaterThanOrEqualTo(Firmware.SpeechAnalyzer_2))
            {
                return memory.MemoryIndex == Instrument.FindStarNormalMemoryIndex();
            }
            return memory.Enabled
                && !memory.MemoryEnvironment.IsNonAcousticEnvironment()
                && (Target == null || memory.MemoryIndex == _memoryIndex);
        }

        /// <summary>
        /// Sets the reserve gain to use available band reserve gain.
        /// </summary>
        /// <remarks>
        /// This call is invoked when the user chooses to apply reserve gain.
        /// </remarks>
        /// <returns>Whether or not the reserve gain adjustment position was changed.</returns>
        public bool SetReserveGainToUseAvailableBandReserveGain()
        {
            // Requests exactly MaxReserveGain, so the flatten event is never raised from here.
            return SetReserveGain(MaxReserveGain);
        }

        /// <summary>
        /// Determines the current available band and reserve gain, AFTER the new output limit adjustment has been set.
        /// This means we determine how much we wish to change reserve gain to use available bands.
        /// </summary>
        private void DetermineCurrentAvailableBandAndReserveGain()
        {
            // Disabled memories are effectively not considered,
            // so do not include them as part of the calculation

            ReserveGainPerMemory = new Dictionary<int, int>();
            AvailableBandReserveGainPerMemory = new Dictionary<int, int>();

            // Current reserve gain is the taper distance from position 0, rounded half away from
            // zero; e.g. Taper[0] 30 and a current value of 23.5 give 7.
            int currentReserveGain = Convert.ToInt32(Math.Round(_volumeAdjustment.Taper[0] - _volumeAdjustment.Taper[_volumeAdjustment.Position], 0, MidpointRounding.AwayFromZero));

            // Only enabled memories get entries, so both tables omit disabled ones.
            foreach (IMemory memory in Instrument.GetAllMemories().Where(mem => mem.Enabled))
            {
                int memReserveGain = int.MaxValue;
                foreach (Band band in memory.Bands)
                {
                    // When the NAL-NL1 condition holds, band indices 0 and 1 are left out. On
                    // open-ear models band 0 is left out.
                    if (ShouldLowerBandGainsBelow750Hz() && band.BandIndex < 2)
                    {
                        continue;
                    }
                    if (ShouldIgnoreBandOnOpenEar(band.BandIndex))
                    {
                        continue;
                    }
                    // The smallest position among contributing bands is the memory's headroom in
                    // steps.
                    if (DoesBandContributeToReserveGainCalculation(band)
                        && memReserveGain > band.Adjustment.Position)
                    {
                        memReserveGain = band.Adjustment.Position;
                    }
                }

                // Steps convert at dBPerAdjPosition. For example, smallest position 5, current
                // reserve 6 and dynamic headroom 4 give 14 available and 20 reserve gain.
                AvailableBandReserveGainPerMemory.Add(memory.MemoryIndex, memReserveGain * dBPerAdjPosition + MaximumDynamicVolumeControlHeadroom);
                ReserveGainPerMemory.Add(memory.MemoryIndex, memReserveGain * dBPerAdjPosition + currentReserveGain + MaximumDynamicVolumeControlHeadroom);
            }

            // determine the lowest reserve gain among all adjustable memories
            AvailableBandReserveGain = int.MaxValue;
            // Both stay int.MaxValue when no memory contributes.
            MaxReserveGain = int.MaxValue;

            foreach (var memory in AvailableBandReserveGainPerMemory.Keys)
            {
                if (!DoesMemoryContributeToReserveGainCalculation(memory))
                {
                    continue;
                }

                if (AvailableBandReserveGainPerMemory[memory] < AvailableBandReserveGain)
                {
                    AvailableBandReserveGain = AvailableBandReserveGainPerMemory[memory];
                }

                if (ReserveGainPerMemory[memory] < MaxReserveGain)
                {
                    MaxReserveGain = ReserveGainPerMemory[memory];
                }
            }
        }

        /// <summary>
        /// Determines whether a band contributes to reserve gain calculation.
        /// </summary>
        /// <param name="band">The band to evaluate.</param>
        /// <returns>Whether or not the banc contributes to reserve gain calculation.</returns>
        private bool DoesBandContributeToReserveGainCalculation(Band band)
        {
            if (Instrument.Definition.AudiologyInstrumentConfig.Firmware.IsGreaterThanOrEqualTo(Firmware.SpeechAnalyzer_2))
            {
                // The Short pediatric group excludes the highest bands, with a cut-off that
                // depends on firmware: display frequency up to 4800 Hz, or low edge below 4750 Hz.
                // Other groups include every band.
                return band.DisplayFrequency <= 4800 || PediatricGroup != PediatricGroup.Short;
            }
            else
            {
                return band.LowFrequency < 4750 || PediatricGroup != PediatricGroup.Short;
            }
        }

        /// <summary>
        /// Adjusts the volume control to desired reserve gain.
        /// </summary>
        /// <param name="reserveGain">The reserve gain.</param>
        /// <returns>True if the adjustment position was no the same as the desired position.</returns>
        private bool AdjustVolumeControlToDesiredReserveGain(int reserveGain)
        {
            // Skipped only when the request matches both the static reserve gain and the last
            // synchronized VC gain.
            if (reserveGain == Instrument.InstrumentStaticReserveGain && reserveGain == _userVCGain)
            {
                // no change
                return false;
            }

            // Example: Taper[0] 30, current value 26 and request 8 give a target of 22 and a delta
            // of (26 - 22) / 2 = 2, so each band position drops by 2. Odd dB differences truncate
            // toward zero, so 5 dB moves 2 steps.
            double desiredLoudOutputLimit = _volumeAdjustment.Taper[0] - reserveGain;
            int desiredPosition = _volumeAdjustment.Taper.FindNearestPositionForValue(desiredLoudOutputLimit);
            // The delta must be read before the volume control moves, because it uses the current
            // position.
            int deltaOutputLimit = (Convert.ToInt32(_volumeAdjustment.Taper[_volumeAdjustment.Position]) - Convert.ToInt32(desiredLoudOutputLimit)) / dBPerAdjPosition;

            // Adjust the volume control and the band gains accordingly
            PerformAdjustment(_volumeAdjustment, desiredPosition);
            var enforcer = Instrument.GetAdjacentChannelConstraintEnforcer();
            // Enforcement is suppressed while every band of this memory shifts by the same delta.
            using (var scope = enforcer.BeginEnforcementSuppressionScope())
            {
                var intendedMemory = Instrument.GetMemory(_memoryIndex);
                foreach (var band in intendedMemory.Bands)
                {
                    PerformAdjustment(band.Adjustment, band.Adjustment.Position - deltaOutputLimit);
                }
            }

            // Must run before _userVCGain is updated, because it measures the change against the
            // old value.
            AdjustBandsInOtherMemoriesToCompensateForChangingVCGain();

            _userVCGain = Instrument.InstrumentReserveGain;
            
            return true;
        }

        /// <summary>
        /// Adds negative (if reserve increases) or positive (if reserve decreases) gain back to bands in other memories
        /// to compensate for adjustment VC adjustment made in the memory currently being tuned.
        /// </summary>
        private void AdjustBandsInOtherMemoriesToCompensateForChangingVCGain()
        {
            // Convert.ToInt32 rounds half to even.
            int dVCGain = Convert.ToInt32(Instrument.InstrumentReserveGain - _userVCGain);

            if (dVCGain == 0)
            {
                return;
            }

            IMemory intendedMemory = Instrument.GetMemory(_memoryIndex);
            // Linked memories are compensated once as a group: none if the tuned memory is linked,
            // otherwise only the first linked one reached. Unlinked memories are always
            // compensated.
            bool linkedCompensationWasAlreadyDone = Instrument.Memories.LinkedMemories.Contains(intendedMemory);

            // StarNormal comes first, so when it is linked it is the linked memory that receives
            // the compensation.
            foreach (IMemory memory in Instrument.GetAllMemoriesWithStarNormalFirst())
            {
                // The tuned memory and memories in the Other environment are never compensated.
                if (_memoryIndex == memory.MemoryIndex || memory.MemoryEnvironment == MemoryEnvironment.Other)
                {
                    continue;
                }

                bool isMemoryItemIsLinked = Instrument.Memories.LinkedMemories.Contains(memory);
                if (!(!isMemoryItemIsLinked || (isMemoryItemIsLinked && !linkedCompensationWasAlreadyDone)))
                {
                    continue;
                }

                var enforcer = Instrument.GetAdjacentChannelConstraintEnforcer();
                using (var scope = enforcer.BeginEnforcementSuppressionScope())
                {
                    foreach (var band in memory.Bands)
                    {
                        // Example: a 5 dB change moves each band 2 steps; -5 moves them -2.
                        int deltaOutputLimit = dVCGain / dBPerAdjPosition;
                        PerformAdjustment(band.Adjustment, band.Adjustment.Position - deltaOutputLimit);
                    }
                }

                if (isMemoryItemIsLinked)
                {
                    linkedCompensationWasAlreadyDone = true;
                }
            }
        }

        /// <summary>
        /// Determines whether [should lower band gains below750 hz].
        /// </summary>
        /// <returns><c>true</c> if [should lower band gains below750 hz]; otherwise, <c>false</c>.</returns>
        private bool ShouldLowerBandGainsBelow750Hz()
        {
            // && binds tighter than ||, so each frequency is tested on its own: below 50 and not
            // equal to -32767.
            return Target != null
                && Target.FittingRule == FittingFormula.NAL_NL1
                && (Target.Audiogram[250] < 50 && Target.Audiogram[250] != Constants.UNUSED_DATA
                || Target.Audiogram[500] < 50 && Target.Audiogram[500] != Constants.UNUSED_DATA);
        }

        /// <summary>
        /// Determines whether [should ignore band on open ear] given the provided band index.
        /// </summary>
        /// <param name="bandIndex">Index of the band.</param>
        /// <returns></returns>
        private bool ShouldIgnoreBandOnOpenEar(int bandIndex)
        {
            return Instrument.Model.OpenEar && bandIndex == 0;
        }

        /// <summary>
        /// Performs the adjustment.
        /// </summary>
        /// <param name="adjustment">The adjustment.</param>
        /// <param name="position">The position.</param>
        private void PerformAdjustment(IAdjustment adjustment, int position)
        {
            adjustment.Position = position;
        }

        /// <summary>
        /// Called when the flatten response curve event is triggered.
        /// </summary>
        /// <returns>Whether or not the even was canceled.</returns>
        private bool OnFlattenResponseCurveEvent()
        {
            // All handlers share one args object, so Cancel is whatever the last handler leaves.
            // With no handlers the result is false.
            if (FlattenResponseCurveEvent != null)
            {
                FlattenResponseCurveEventArgs args = new FlattenResponseCurveEventArgs(Instrument, _memoryIndex);
                FlattenResponseCurveEvent(this, args);
                return args.Cancel;
            }

            return false;
        }

        #region IDisposable Members

        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing,
        /// or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources
        /// </summary>
        /// <param name="disposing">
        /// <c>true</c> to release both managed and unmanaged resources;
        /// <c>false</c> to release only unmanaged resources.
        /// </param>
        private void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                // Only the first call does anything. After it Instrument is null, so other members
                // throw NullReferenceException.
                if (_transaction != null)
                {
                    _transaction.Dispose();
                }

                _volumeAdjustment = null;
                Instrument = null;

                _disposed = true;
            }
        }

        #endregion
    }
}
