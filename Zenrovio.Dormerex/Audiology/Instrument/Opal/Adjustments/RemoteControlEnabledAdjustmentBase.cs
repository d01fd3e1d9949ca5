/*
 * Implements an on/off adjustment for a remote control and keeps the instrument's related settings
 * consistent with it. When the adjustment is attached to an instrument, it loads its taper, sets
 * its performance string and registers with the volume control manager. Any position change
 * rewrites the wireless remote style and refreshes the manager. A user (external) change also
 * enables or disables the remote control type, special feature and cell phone entertainment
 * adjustments and recomputes indicators. Syncing from parameters maps a subclass-supplied value
 * onto a taper position, then reapplies only the enabled flags of dependent adjustments.
 */
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia;
using Zenrovio.Dormerex.Audiology;
using Zenrovio.Dormerex.Audiology.Definition;



namespace Zenrovio.Dormerex.Audiology.Instrument.Opal.Adjustments
{
    /// <summary>
    /// Subclasses supply only GetNewValueFromParameters; all cascading logic and the user-control
    /// flags are shared here.
    /// </summary>
    public abstract class RemoteControlEnabledAdjustmentBase : HIAInstrumentAdjustmentBase, IExternalUserControl
    {
        #region Constructor

        /// <summary>
        /// m_name doubles as the key for taper and performance-string lookups, so it must match the
        /// instrument's taper tables.
        /// </summary>
        public RemoteControlEnabledAdjustmentBase()
            : base()
        {
            m_name = "RemoteControlEnabled";
            m_undoTextType = UndoTextType.enableAction;
            m_undoText = AudiologyTranslator.GetString(AudiologyStringKeys.RemoteControlEnabled);
        }

        #endregion
        #region Public Properties

        public override AdjustmentType AdjustmentType
        {
            get
            {
                return AdjustmentType.OnOffAdjustment;
            }
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Returns the raw value read from instrument parameters; OnSyncPositionWithParameters
        /// turns it into the nearest taper position.
        /// </summary>
        protected abstract double GetNewValueFromParameters();

        /// <summary>
        /// The taper is fetched first because CalculateAndSetPerformanceString builds its string
        /// list from this.Taper.
        /// </summary>
        protected override void OnParentSet()
        {
            m_taper = m_parentInstrument.TaperLookup.GetAdjustmentTaper(m_name);

            CalculateAndSetPerformanceString(m_position);

            // Registering lets the manager's RefreshIsAnyVolumeControlEnabled calls include this
            // adjustment's flags.
            m_parentInstrument.VolumeControlManager.RegisterVolumeControlEnabledAdjustment(this);
        }

        /// <summary>
        /// Internal changes update only this adjustment's own parameter and display; dependent
        /// adjustments are left untouched.
        /// </summary>
        protected override void OnSetPositionInternally(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            // Changes to other parameters/adjustments that happen because this adjustment has changed. 
            ChangeThingsThatAffectMyself(e);
        }

        protected override void OnSetPositionExternally(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            // Changes to other parameters/adjustments that happen because this adjustment has changed. 
            ChangeThingsThatAffectMyself(e);
            // Only external changes cascade to other adjustments, after this one's own parameter
            // is updated.
            ChangeThingsThatAffectOtherAdjustments(e);
        }

        /// <summary>
        /// A trusted sync moves the position without writing parameters and refreshes the string
        /// and manager by hand; an untrusted sync goes through SetPositionInternally.
        /// </summary>
        protected override void OnSyncPositionWithParameters(bool trusted)
        {
            double oldValue = this.Value;
            double newValue = GetNewValueFromParameters();
            int oldPosition = this.Position;
            // The raw value may fall between taper steps, so the nearest position is used and
            // compared with the current one.
            int newPosition = this.Taper.FindNearestPositionForValue(newValue);

            if (oldPosition != newPosition)
            {
                if (trusted)
                {
                    this.SetPositionInternallyWithoutParameterChanges(newPosition);
                    CalculateAndSetPerformanceString(newPosition);
                    base.ParentInstrument.VolumeControlManager.RefreshIsAnyVolumeControlEnabled();
                }
                else
                {
                    this.SetPositionInternally(newPosition);
                }
            }
            else if (!trusted && oldValue != newValue)
            {
                // The position is unchanged but the raw value differs, so an untrusted sync still
                // reruns the self-update to rewrite the remote style and string.
                OnSetPositionInternally(new AdjustmentPositionChangeAttemptedEventArgs(oldPosition, newPosition, newPosition));
            }

            // We wish to execute common stuff that would have happened in a situation where the enabled status *just* changed.
            ChangeThingsThatAffectOtherAdjustments_EnabledPropertyOnly(new AdjustmentPositionChangeAttemptedEventArgs(newPosition, newPosition, newPosition));
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// ON always forces StrikeR; OFF turns StrikeR into Strike and leaves any other existing
        /// style as it was.
        /// </summary>
        private void ChangeThingsThatAffectMyself(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            // The hard cast assumes FittingMDA implements IFittingMdaV2 and throws
            // InvalidCastException otherwise.
            IFittingMdaV2 fittingMda = (IFittingMdaV2)(this.ParentInstrument.FittingMDA);
            WirelessRemoteStyle existingRemoteStyle = fittingMda.WirelessRemoteStyle;
            if (e.NewPosition == OnOffOptionItem.ON)
            {
                fittingMda.WirelessRemoteStyle = WirelessRemoteStyle.StrikeR;
            }
            else
            {
                if (existingRemoteStyle == WirelessRemoteStyle.StrikeR)
                {
                    fittingMda.WirelessRemoteStyle = WirelessRemoteStyle.Strike;
                }
            }

            // The manager is refreshed before the string is set, so both reflect e.NewPosition.
            base.ParentInstrument.VolumeControlManager.RefreshIsAnyVolumeControlEnabled();
            CalculateAndSetPerformanceString(e.NewPosition);
        }

        /// <summary>
        /// Cell phone and special feature adjustments use "as" and may be null; RemoteControlType
        /// is cast directly and dereferenced, so it must exist with that type.
        /// </summary>
        protected virtual void ChangeThingsThatAffectOtherAdjustments(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            OpalCellPhoneEntertainmentDeviceEnabledAdjustment cellPhoneEntertainmentAdjustment = this.ParentInstrument.Adjustments["CellPhoneEntertainmentDeviceEnabled"] as OpalCellPhoneEntertainmentDeviceEnabledAdjustment;
            OpalRemoteControlSpecialFeatureAdjustment specialFeatureAdjustment = this.ParentInstrument.Adjustments["RemoteControlSpecialFeature"] as OpalRemoteControlSpecialFeatureAdjustment;
            OpalE2EInstrumentBaseAdjustment remoteControlTypeAdjustment = (OpalE2EInstrumentBaseAdjustment)this.ParentInstrument.Adjustments["RemoteControlType"];
            
            // WirelessRemoteStyle is a parameter which is changed in OnSetPositionInternally/OnSetPositionExternally. 
            if (e.NewPosition == OnOffOptionItem.ON)
            {
                // Turn on the RemoteControlSpecialFeature adjustment without modifying it's parameter.
                if (specialFeatureAdjustment != null)
                {
                    // The special feature is reset to its default position before it may be
                    // enabled.
                    int defPos = (int)specialFeatureAdjustment.DefaultPosition;
                    if (specialFeatureAdjustment.Position != defPos)
                    {
                        specialFeatureAdjustment.SetPositionInternally(defPos);
                    }
                }

                // Turn on the RemoteControlType adjustment (without changing its parameter or anything).
                if (!remoteControlTypeAdjustment.Enabled)
                {
                    remoteControlTypeAdjustment.Enable();
                }

                // Turn on the RemoteControlSpecialFeature adjustment (without changing its parameter).
                if (specialFeatureAdjustment != null && specialFeatureAdjustment.Enabled == false && remoteControlTypeAdjustment.Position == RemoteControlOptions.None)
                {
                    // The special feature is only re-enabled when the remote control type is None;
                    // otherwise it stays disabled.
                    specialFeatureAdjustment.Enable();
                }

                // Turn off the CellphoneEntertainment adjustment here rather than in other methods, because it is the used
                // in the InstrumentAdjustmentEventHandler to determine when to show and hide messages.
                if (cellPhoneEntertainmentAdjustment != null && cellPhoneEntertainmentAdjustment.Position == CellPhoneEntertainmentDevice.On)
                {
                    // Turning the remote on moves a cell phone device setting of On down to Auto;
                    // Auto and other values are kept.
                    cellPhoneEntertainmentAdjustment.Position = CellPhoneEntertainmentDevice.Auto;
                }
            }
            else
            {
                if (remoteControlTypeAdjustment.Enabled)
                {
                    // The type is reset to None before being disabled, so a disabled type never
                    // keeps a stale selection.
                    remoteControlTypeAdjustment.Position = RemoteControlOptions.None;
                    remoteControlTypeAdjustment.Disable();
                }

                // There are two possibilities here:
                // The CellPhoneEntertainment adjustment may just have been changed (so it is off), and we either want to
                // leave the RemoteControlSpecialFeature adjustment on, or turn it off.
                // There are three cases here:
                // None - we want to turn it on. This is handled by the other check in this method.
                //    AND
                // Auto - we want to leave it on. 
                //    XOR
                // On - we want to turn it off.
                //
                if (cellPhoneEntertainmentAdjustment == null || (cellPhoneEntertainmentAdjustment != null && cellPhoneEntertainmentAdjustment.Position == CellPhoneEntertainmentDevice.Auto))
                {
                    // The special feature is cleared and disabled only when no cell phone
                    // adjustment exists or it is Auto; when it is On, the feature is left as it
                    // is.
                    if (specialFeatureAdjustment != null)
                    {
                        specialFeatureAdjustment.SetPositionToNoneAndDisable();
                    }
                }
            }
            // Indicators are recalculated after every cascade above, so they see the final enabled
            // states.
            CommonAdjustmentFunctions.CalculateAvailableStateAndEnabledPositionForIndicators(base.ParentInstrument);
            CommonAdjustmentFunctions.CalculateAvailableStateAndEnabledPositionForMuteIndicator(base.ParentInstrument, true);
        }

        /// <summary>
        /// The string list is built on the first call and reused; position indexes it directly, so
        /// it must lie within the taper's positions.
        /// </summary>
        protected void CalculateAndSetPerformanceString(int position)
        {
            if (!m_performanceListFilled)
            {
                m_performanceStringList = m_parentInstrument.TaperLookup.FillPerformanceStringList(this.Name, this.Taper);
                m_performanceListFilled = true;
            }
            this.SetPerformanceString(m_performanceStringList[position]);
        }

        /// <summary>
        /// A lighter form of the external cascade used after every sync: it toggles
        /// RemoteControlType's enabled flag without setting its position and leaves the special
        /// feature alone.
        /// </summary>
        private void ChangeThingsThatAffectOtherAdjustments_EnabledPropertyOnly(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            if (e.NewPosition == OnOffOptionItem.ON)
            {
                // The enabled state is checked through the generic adjustment and the cast is only
                // needed to call Enable or Disable.
                if (!this.ParentInstrument.Adjustments["RemoteControlType"].Enabled)
                {
                    ((OpalE2EInstrumentBaseAdjustment)this.ParentInstrument.Adjustments["RemoteControlType"]).Enable();
                }

                OpalCellPhoneEntertainmentDeviceEnabledAdjustment cellPhoneEntertainmentAdjustment = this.ParentInstrument.Adjustments["CellPhoneEntertainmentDeviceEnabled"] as OpalCellPhoneEntertainmentDeviceEnabledAdjustment;
                // Turn off the CellphoneEntertainment adjustment here rather than in other methods, because it is the used
                // in the InstrumentAdjustmentEventHandler to determine when to show and hide messages.
                if (cellPhoneEntertainmentAdjustment != null && cellPhoneEntertainmentAdjustment.Position == CellPhoneEntertainmentDevice.On)
                {
                    cellPhoneEntertainmentAdjustment.Position = CellPhoneEntertainmentDevice.Auto;
                }
            }
            else
            {
                if (this.ParentInstrument.Adjustments["RemoteControlType"].Enabled)
                {
                    ((OpalE2EInstrumentBaseAdjustment)this.ParentInstrument.Adjustments["RemoteControlType"]).Disable();
                }
            }
            // Refresh runs on both branches, so the manager sees the synced position even when no
            // flag changed.
            base.ParentInstrument.VolumeControlManager.RefreshIsAnyVolumeControlEnabled();

        }

        #endregion

        #region IUserControlEnabledAdjustment Members

        /// <summary>
        /// Volume, memory and mute toggle all follow the single on/off position; the ear-level,
        /// tinnitus and balance flags are always false.
        /// </summary>
        public bool IsVolumeControlEnabled
        {
            get { return m_position == OnOffOptionItem.ON; }
        }

        public bool IsMemoryEnabled
        {
            get { return m_position == OnOffOptionItem.ON; }
        }

        public bool IsEarLevelControl
        {
            get { return false; }
        }

        public bool IsTinnitusLevelControlEnabled
        {
            get { return false; }
        }

        public bool IsBalanceControlEnabled
        {
            get { return false; }
        }

        public bool IsMuteToggleEnabled
        {
            get { return m_position == OnOffOptionItem.ON; }
        }

        #endregion

        #region IExternalUserControlEnabled Members

        public bool CouldTinnitusLevelControlBeEnabled
        {
            get { return false; }
        }

        /// <summary>
        /// Always true, so this adjustment drives volume indicators even though its tinnitus and
        /// balance flags are fixed false.
        /// </summary>
        public bool TriggersVolumeIndicators
        {
            get { return true; }
        }
        #endregion

    }
}
