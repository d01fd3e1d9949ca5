namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
    using System;
    using System.Globalization;
    using System.Linq;
    using Zenrovio.Framework;
    using Zenrovio.Framework.Logging;
    using Zenrovio.Dormerex.Audiology.Instrument;
    using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments;
    using Zenrovio.Dormerex.Engineering.Firmware;
    using Zenrovio.Dormerex.Engineering.Firmware.Memory;

    /// <summary>
    /// Defines an adjustment for the on instrument volume control
    /// </summary>
    public class HIARemoteOnlyVolumeControlAdjustment : HIAPhysicalVolumeControlAdjustment, IUserControlEnabledAdjustment
    {
        internal const int VC_MAX = 20;

        /// <summary>
        /// Initializes a new instance of the <see cref="HIARemoteOnlyVolumeControlAdjustment"/> class.
        /// </summary>
        public HIARemoteOnlyVolumeControlAdjustment()
        {
            this.m_name = "RemoteOnlyVolumeControl";
            this.m_ToolTipTextBase = AudiologyTranslator.GetString(AudiologyStringKeys.HIARemoteOnlyVolumeControlToolTipText);
            this.m_undoText = AudiologyTranslator.GetString(AudiologyStringKeys.UndoText_HIARemoteOnlyVolumeControl);
        }

        /// <summary>
        /// Gets the adjustment type.
        /// </summary>
        /// <value>The type of the adjustment.</value>
        public override AdjustmentType AdjustmentType
        {
            get { return AdjustmentType.Global; }
        }

        protected override void OnParentSet()
        {
            this.m_taper = ((HIAInstrument)this.m_parentInstrument).TaperLookup.GetAdjustmentTaper(this.m_name);
            this.m_parentInstrument.VolumeControlManager.RegisterVolumeControlEnabledAdjustment(this);
        }

        /// <summary>
        /// Called when [sync position with parameters].
        /// </summary>
        /// <param name="trusted">if set to <c>true</c> [trusted].</param>
        protected override void OnSyncPositionWithParameters(bool trusted)
        {
            HIAInstrument instrument = (HIAInstrument)this.ParentInstrument;

            int currentPosition = m_position;
            double currentValue = this.Value;
            // Firmware counts volume steps in the opposite direction to the taper index, so the
            // raw parameter is reversed before it is looked up in the taper.
            double valueFromParameter = instrument.GetParamValue(MemoryTypeID.VolumeControl, ParamIdentifier.VolumeControl, 0);
            int newFirmwareTaperPosition = ConvertTaperIndexToFirmwareValue((int)valueFromParameter);
            valueFromParameter = this.Taper[newFirmwareTaperPosition];
            // The nearest taper position to the resolved dB value is used, so duplicate values in
            // the taper settle on whichever position the lookup returns.
            int newTaperPosition = this.Taper.FindNearestPositionForValue((int)valueFromParameter);

            // Equal positions with a different value mean the firmware drifted, so untrusted syncs
            // rewrite the parameters for the same position.
            if (currentPosition == newTaperPosition)
            {
                if (!trusted && currentValue != valueFromParameter)
                {
                    AdjustmentPositionChangeAttemptedEventArgs e = new AdjustmentPositionChangeAttemptedEventArgs(currentPosition, newTaperPosition, newTaperPosition);
                    OnSetPositionInternally(e);
                }
            }
            else
            {
                if (trusted)
                {
                    SetPositionInternallyWithoutParameterChanges(newTaperPosition);
                    CalculateAndSetPerformanceString(newTaperPosition);
                }
                else
                {
                    // The base class call is used directly, bypassing any override in this class.
                    base.SetPositionInternally(newTaperPosition);
                }

                // Regardless of whether or not trusted is set, we need to make sure we set the memory volume control value
                foreach (IMemory memory in this.ParentInstrument.Memories)
                {
                    (m_parentInstrument.Model.ModelAdapter as HIAModelAdapter).ManuallyFireModelChangedEvent(memory.MemoryIndex);
                }
            }
        }

        /// <summary>
        /// Writes the parameters.
        /// </summary>
        /// <param name="e">The <see cref="AdjustmentPositionChangeEventArgs"/> instance containing the event data.</param>
        protected override void OnSetPositionInternally(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            ChangeThingsThatAffectMyself(e);
        }

        /// <summary>
        /// Called when [set position externally].
        /// </summary>
        /// <param name="e">The <see cref="AdjustmentPositionChangeAttemptedEventArgs" /> instance containing the event data.</param>
        protected override void OnSetPositionExternally(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            ChangeThingsThatAffectMyself(e);
            this.ChangeThingsThatAffectOtherAdjustments(e);
        }

        /// <summary>
        /// Changes the things that effect my position.
        /// </summary>
        /// <param name="e">The <see cref="AdjustmentPositionChangeAttemptedEventArgs"/> instance containing the event data.</param>
        protected override void ChangeThingsThatAffectMyself(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            double value = this.Taper[e.NewPosition];
            // The index is converted to the reversed firmware order, e.g. with 21 taper entries
            // index 0 becomes firmware value 20.
            int firmwarePosition = ConvertTaperIndexToFirmwareValue(this.Taper.FindNearestPositionForValue(value));

            // Change the HAVolumeControl parameter, which will adjust the attenuation of the High-Level adjustments.
            HIAInstrument hiaInstrument = GetHIAInstrument();

            hiaInstrument.SetParamValue(MemoryTypeID.VolumeControl, ParamIdentifier.VolumeControl, firmwarePosition);

            // The restart volume is set to the same step, so the instrument powers up at the
            // fitted level.
            hiaInstrument.SetParamValue(MemoryTypeID.VolumeControl, ParamIdentifier.VolumeControlRestart, firmwarePosition);

            foreach (IMemory memory in this.ParentInstrument.GetAllMemories())
            {
                MemoryTypeID typeID = CommonAdjustmentFunctions.GetFirmwareMemory(memory.MemoryIndex);
                // Each memory's feedback safety parameter follows the volume step so gain limits
                // track the current volume.
                hiaInstrument.SetParamValue(typeID, ParamIdentifier.EarGainFeedbackSafety, firmwarePosition);
            }

            hiaInstrument.OnHAVolumeControlLevelChanged(new HAVolumeControlChangeEventArgs(firmwarePosition));

            // Model change events are raised for every memory so the views pick up the new
            // attenuation.
            foreach (IMemory memory in this.m_parentInstrument.GetAllMemories())
            {
                (m_parentInstrument.Model.ModelAdapter as HIAModelAdapter).ManuallyFireModelChangedEvent(memory.MemoryIndex);
            }

            // Don't write to the Fitting MDA here, because the model is out of sync.
            // That will happen when the trusted path is taken.
            this.CalculateAndSetPerformanceString(e.NewPosition);
        }

        private HIAInstrument GetHIAInstrument()
        {
            return (HIAInstrument)this.ParentInstrument;
        }

        /// <summary>
        /// This adjustment has no external adjustments that require updating.
        /// </summary>
        /// <param name="e">The <see cref="AdjustmentPositionChangeAttemptedEventArgs"/> instance containing the event data.</param>
        protected override void ChangeThingsThatAffectOtherAdjustments(AdjustmentPositionChangeAttemptedEventArgs e)
        { }

        private void CalculateAndSetPerformanceString(int position)
        {
            // The taper holds attenuation values relative to the maximum; adding VC_MAX shows them
            // as an absolute level, e.g. -6 is shown as 14 dB.
            double dblValue = (double)this.Taper[position] + VC_MAX;
            this.SetPerformanceString(dblValue.ToString(CultureInfo.CurrentCulture) + " " + AudiologyTranslator.GetString(AudiologyStringKeys.dB));
        }

        private int ConvertTaperIndexToFirmwareValue(int taperIndex)
        {
            return this.Taper.Count - 1 - taperIndex;
        }

        /// <summary>
        /// Converts the firmware taper position to volume control position. DRVC sets the firmware taper posiiton to match the 
        /// volume control position, which will be different in the tapers or types of firmware have different
        /// sets of positions. We use this to convert a firmware position to the model position, which is what we eventually
        /// want.
        /// </summary>
        /// <param name="firmwarePosition">The firmware position.</param>
        /// <returns>The position in the model that this firmwarePosition corresponds to.</returns>
        public override int ConvertFirmwareTaperPositionToVolumeControlPosition(int firmwarePosition)
        {
            // Out-of-range firmware positions are clamped to the ends of the taper and logged
            // rather than thrown.
            if (firmwarePosition >= this.Taper.Count)
            {
                BasicLogManager.GetLogger(typeof(HIARemoteOnlyVolumeControlAdjustment)).Warn(string.Format(CultureInfo.InvariantCulture, "VC FirmwarePosition OverRange ({0}), setting to Max", firmwarePosition));
                firmwarePosition = this.Taper.Count - 1;
            }
            else if (firmwarePosition < 0)
            {
                BasicLogManager.GetLogger(typeof(HIARemoteOnlyVolumeControlAdjustment)).Warn(string.Format(CultureInfo.InvariantCulture, "VC FirmwarePosition UnderRange ({0}), setting to Min", firmwarePosition));
                firmwarePosition = 0;
            }

            double dbampValue = (double)this.Taper[firmwarePosition];

            // Rounding through the dB value maps the firmware step onto the model position when
            // the two position sets differ.
            return this.Taper.FindNearestPositionForValue(dbampValue);
        }

        #region IUserControlEnabledAdjustment Members

        /// <summary>
        /// Gets a values indicating whether this instance is volume control enabled.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance is volume control enabled; otherwise, <c>false</c>.
        /// </value>
        public bool IsVolumeControlEnabled
        {
            get { return true; }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is memory enabled.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is memory enabled; otherwise, <c>false</c>.
        /// </value>
        public bool IsMemoryEnabled
        {
            get { return true; }
        }

        #endregion

        #region IHasVisibleUserControl members

        /// <summary>
        /// Gets a boolean value determining if the adjustment is an EarLevel Control
        /// </summary>
        public bool IsEarLevelControl
        {
            get { return false; }
        }

        #endregion
    }
}
