/*
 * Lets the fitter pick the wireless remote type and stores that choice in the fitting MDA's
 * WirelessRemoteType, not in a device parameter. The code treats each taper position as the
 * matching WirelessRemoteType value. A user change writes the MDA value and performance string. It
 * then resets or re-enables the remote special-feature adjustment and recalculates indicator and
 * mute-indicator availability. An internal change only writes the MDA value and the string.
 * Parameter sync reads the MDA value back into a taper position and only switches the special
 * feature's enabled flag.
 */
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments;
using Zenrovio.Dormerex.Audiology.Definition;

using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia;


namespace Zenrovio.Dormerex.Audiology.Instrument.Opal.Adjustments
{
    using Translation = Zenrovio.Dormerex.Audiology.AudiologyTranslator;
    /// <summary>
    /// Chooses the wireless remote type, stored in the fitting MDA rather than a parameter; any
    /// type other than None turns the special-feature adjustment off.
    /// </summary>
    public class OpalRemoteControlTypeAdjustment : OpalE2EInstrumentBaseAdjustment, IUserControlEnabledAdjustment
    {
        public OpalRemoteControlTypeAdjustment()
        {
            m_name = "RemoteControlType";
            m_undoTextType = UndoTextType.UseBaseText;
            m_ToolTipTextBase = Translation.GetString(AudiologyStringKeys.RemoteControlType);
            m_undoText = Translation.GetString(AudiologyStringKeys.UndoText);
        }

        public override AdjustmentType AdjustmentType
        {
            get { return AdjustmentType.InstrumentBased; }
        }

        /// <summary>
        /// The taper is looked up by this adjustment's own name before the performance string is
        /// set, because that string is looked up against the taper.
        /// </summary>
        protected override void OnParentSet()
        {
            m_taper = ((HIAInstrument)m_parentInstrument).TaperLookup.GetAdjustmentTaper(m_name);
            CalculateAndSetPerformanceString(m_position);
        }

        /// <summary>
        /// Internal changes leave other adjustments alone and only update the MDA value and the
        /// performance string.
        /// </summary>
        protected override void OnSetPositionInternally(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            ChangeThingsThatAffectMyself(e);
        }

        /// <summary>
        /// The MDA value is written first, then the special feature and the indicators are brought
        /// in line with the new type.
        /// </summary>
        protected override void OnSetPositionExternally(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            ChangeThingsThatAffectMyself(e);
            ChangeThingsThatAffectOtherAdjustments(e);
        }

        /// <summary>
        /// The MDA remote type is the source; an untrusted sync whose parameter value differs is
        /// re-applied at the same position so the change still goes through.
        /// </summary>
        protected override void OnSyncPositionWithParameters(bool trusted)
        {
            // The current parameter value is compared below with the MDA type, to spot an
            // untrusted sync that left them out of step.
            int myParameterValue = (int)Value;

            int wirelessRemoteType = (int)((IFittingMdaV2)((HIAInstrument)ParentInstrument).FittingMDA).WirelessRemoteType;
            // The MDA value may not match a taper value exactly, so it is mapped to the closest
            // taper position.
            int newPosition = Taper.FindNearestPositionForValue(wirelessRemoteType);

            if (Position == newPosition)
            {
                // Example: position is already 2, the MDA type is 2 and Value is 0, untrusted. The
                // same position is reapplied with old and new both 2, so the MDA value and string
                // are written again.
                if (!trusted && myParameterValue != wirelessRemoteType)
                    OnSetPositionInternally(new AdjustmentPositionChangeAttemptedEventArgs(Position, newPosition, newPosition)); //tell system what happened.
            }
            else
            {
                // A trusted sync moves the position without writing anything back. An untrusted
                // one goes through the internal path, which rewrites the MDA value.
                if (trusted)
                    SetPositionInternallyWithoutParameterChanges(newPosition);
                else
                    SetPositionInternally(newPosition);
            }

            // Sync only switches the special feature's enabled flag and leaves its position alone,
            // unlike a user change.
            ChangeThingsThatAffectOtherAdjustments_EnabledPropertyOnly(new AdjustmentPositionChangeAttemptedEventArgs(newPosition, newPosition, newPosition));
        }

        protected override void ChangeThingsThatAffectMyself(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            ((IFittingMdaV2)((HIAInstrument)ParentInstrument).FittingMDA).WirelessRemoteType = (WirelessRemoteType)e.NewPosition;
            CalculateAndSetPerformanceString(e.NewPosition);
        }

        protected override void ChangeThingsThatAffectOtherAdjustments(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            // The as-cast gives null when the entry is missing or of another type, and the special
            // feature is then left alone.
            OpalRemoteControlSpecialFeatureAdjustment otherAdj = ParentInstrument.Adjustments["RemoteControlSpecialFeature"] as OpalRemoteControlSpecialFeatureAdjustment;
            if (otherAdj != null)
            {
                // A remote type other than None resets the special feature to None and disables
                // it.
                if (e.NewPosition != (int)WirelessRemoteType.None)
                {
                    if (otherAdj.Enabled) //Disable.
                    {
                        otherAdj.SetPositionToNoneAndDisable();
                    }
                }
                else if (ParentInstrument.Adjustments["RemoteControlEnabled"].Position == (int)HIAEnableAdjustment.Enabled
                    && !otherAdj.Enabled)
                {
                    // Re-enabling happens only with RemoteControlEnabled on. The special feature
                    // is then moved to its default: None on MR-capable devices, otherwise
                    // AccessoryPower.
                    otherAdj.Enable();
                    otherAdj.Position = (int)otherAdj.DefaultPosition;
                }
            }

            // This runs on every external change, whether or not the special-feature adjustment
            // exists.
            CommonAdjustmentFunctions.CalculateAvailableStateAndEnabledPositionForIndicators(this.ParentInstrument);
            CommonAdjustmentFunctions.CalculateAvailableStateAndEnabledPositionForMuteIndicator(this.ParentInstrument, true);
        }

        /// <summary>
        /// The string list is filled once per instance on first use and is indexed directly by
        /// position, so the position must lie within it.
        /// </summary>
        protected override void CalculateAndSetPerformanceString(int position)
        {
            if (!m_performanceListFilled)
            {
                m_performanceStringList = ((HIAInstrument)m_parentInstrument).TaperLookup.FillPerformanceStringList(this.Name, this.Taper);
                m_performanceListFilled = true;
            }

            SetPerformanceString(m_performanceStringList[position]);
        }

        private void ChangeThingsThatAffectOtherAdjustments_EnabledPropertyOnly(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            // A direct cast is used here, so a missing entry is skipped but an entry of another
            // type throws.
            OpalRemoteControlSpecialFeatureAdjustment otherAdj = (OpalRemoteControlSpecialFeatureAdjustment)ParentInstrument.Adjustments["RemoteControlSpecialFeature"];
            if (otherAdj != null)
            {
                if (e.NewPosition != (int)WirelessRemoteType.None)
                {
                    if (otherAdj.Enabled) //Disable.
                    {
                        otherAdj.Disable();
                    }
                }
                else if (!otherAdj.Enabled)
                {
                    // Unlike the external path, this does not check RemoteControlEnabled and does
                    // not move the special feature's position.
                    otherAdj.Enable();
                }
            }
        }

        #region IUserControlEnabledAdjustment Members

        /// <summary>
        /// The volume control stays enabled whatever remote type is chosen.
        /// </summary>
        public bool IsVolumeControlEnabled
        {
            get { return true; }
        }

        /// <summary>
        /// Every type except VolumeOnly, None included, allows memory switching.
        /// </summary>
        public bool IsMemoryEnabled
        {
            get
            {
                // A volume-only remote cannot switch memories.
                return (Position != (int)WirelessRemoteType.VolumeOnly);
            }
        }

        /// <summary>
        /// The remote is never treated as an ear-level control.
        /// </summary>
        public bool IsEarLevelControl
        {
            get { return false; }
        }

        #endregion
    }
}
