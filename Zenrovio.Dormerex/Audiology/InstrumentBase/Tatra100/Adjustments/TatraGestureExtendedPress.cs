/*
 * Assigns a user control function to the push-button extended press, stored in APP parameter 8869,
 * and keeps it consistent with the short press gesture and with ear-to-ear composite functions.
 * SetEnabledStates decides which functions the taper offers, based on the short press function,
 * the right-raise/left-lower firmware support flag and _e2eCompositeFunctionsAvailable. A sync
 * refreshes that flag and the enabled states, reads 8869, corrects tinnitus functions using
 * parameter 1590 and the instrument side, then moves the position. A position change writes 8869,
 * 8937 and 1590, updates the ear-to-ear and GMR adjustments, may swap the short press direction,
 * and recomputes indicators.
 */
using System;
using System.Linq;
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;
using Zenrovio.Dormerex.Engineering.Instrument;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100.Adjustments
{
    public class TatraGestureExtendedPress : HIAGestureExtendedPress, IRecalculateTaperEnabledStates
    {
        #region Overrides of AdjustmentBase

        public override UserControlGesture GestureType
        {
            get
            {
                return UserControlGesture.PushButtonExtendedPress;
            }
        }

        #endregion

        #region IRecalculateTaperEnabledStates implementation

        /// <summary>
        /// Stores the flag before SetEnabledStates reads it. It then moves a left/right raise
        /// tinnitus position elsewhere if composite functions were just switched off.
        /// </summary>
        public override void SetEnabledStateOfEarToEarCompositeUserControlFunctions(bool enable)
        {
            _e2eCompositeFunctionsAvailable = enable;

            SetEnabledStates();

            MakeSureCurrentPositionIsValid();
        }

        /// <summary>
        /// Unlike the method above, this only rebuilds the enabled states and leaves the position
        /// as it is.
        /// </summary>
        public void ReCalculateEnabledStates()
        {
            SetEnabledStates();
        }

        #endregion

        #region Overrides of HIAGestureAdjustment

        /// <summary>
        /// Refreshes the right-raise/left-lower support flag before the base handling runs, so the
        /// flag reflects the new parent.
        /// </summary>
        protected override void OnParentSet()
        {
            RefreshRRLLSupported();

            base.OnParentSet();
        }

        protected override void OnSyncPositionWithParameters(bool trusted)
        {
            // Order matters here. SetEnabledStates reads the support flag, so the flag is
            // refreshed first, and the taper is rebuilt before FindPositionForValue maps the
            // parameter.
            RefreshRRLLSupported();

            SetEnabledStates();

            var value = Value;
            var parameterValue = ParentHIAInstrument.GetParamValue(MemoryTypeID.APP_PARAM, (ParamIdentifier)8869);
            var oldPosition = Position;
            var newPosition = Taper.FindPositionForValue(parameterValue);

            // Parameter 1590 is consulted only when it is defined; without it the mapped position
            // is used unchanged.
            var memory = ParentHIAInstrument.GetParamDefinition(MemoryTypeID.APP_PARAM, (ParamIdentifier)1590, 0);
            if (memory != null)
            {
                // 1590 holds the direction context that ChangeThingsThatAffectMyself writes: 1 for
                // an increasing tinnitus level function, 0 otherwise.
                int paramValue1590 = (int)ParentHIAInstrument.GetParamValue(MemoryTypeID.APP_PARAM, (ParamIdentifier)1590);

                UserControlFunction userControlFunction = (UserControlFunction)newPosition;
                if (userControlFunction.IsTinnitusLevelControl())
                {
                    // A context of 0 on a right-side instrument turns LeftRaiseRightLower into
                    // RightRaiseLeftLower; e.g. a stored LeftRaiseRightLower with Side.Right gives
                    // RightRaiseLeftLower.
                    if (paramValue1590 == 0)
                    {
                        if (userControlFunction == UserControlFunction.TinnitusLeftRaiseRightLower && ParentInstrument.Side == Side.Right)
                        {
                            newPosition = (int)UserControlFunction.TinnitusRightRaiseLeftLower;
                        }
                    }
                    else
                    {
                        // With a nonzero context, a sprinkler increase is read back as a decrease.
                        // LeftRaiseRightLower on a Both-side instrument is read back as
                        // RightRaiseLeftLower.
                        if (userControlFunction == UserControlFunction.TinnitusLevelSprinklerIncrease)
                        {
                            newPosition = (int)UserControlFunction.TinnitusLevelSprinklerDecrease;
                        }

                        if (userControlFunction == UserControlFunction.TinnitusLeftRaiseRightLower && ParentInstrument.Side == Side.Both)
                        {
                            newPosition = (int)UserControlFunction.TinnitusRightRaiseLeftLower;
                        }
                    }
                }
            }

            try
            {
                // Set for the whole position update so handlers run during it can tell a sync is
                // in progress. The finally block clears it even when the update throws.
                InMiddleOfSynchOperation = true;

                if (oldPosition != newPosition)
                {
                    if (trusted)
                    {
                        SetPositionInternallyWithoutParameterChanges(newPosition);
                    }
                    else
                    {
                        SetPositionInternally(newPosition);
                    }
                }
                else
                {
                    // When the position is unchanged, an untrusted sync whose stored Value differs
                    // from the parameter re-runs the change handlers without moving.
                    if (!trusted && value != parameterValue)
                    {
                        OnSetPositionInternally(new AdjustmentPositionChangeAttemptedEventArgs(oldPosition, newPosition, newPosition));
                    }
                }
            }
            finally
            {
                InMiddleOfSynchOperation = false;
            }

            // Runs whether or not the position moved, so the performance string matches the synced
            // position.
            CalculateAndSetPerformanceString(newPosition);

            // A composite direction read from the device re-enables composite functions, so the
            // current position is not left marked unavailable.
            if(PositionAsUserControlFunction.IsCompositeDirection())
            {
                _e2eCompositeFunctionsAvailable = true;
                SetEnabledStates();
            }
        }

        protected override void ChangeThingsThatAffectMyself(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            // Writes the new position's taper value to 8869, the parameter a sync reads back.
            var value = Taper[e.NewPosition];

            ParentHIAInstrument.SetParamValue(MemoryTypeID.APP_PARAM, (ParamIdentifier) 8869, value);

            // The context is 1 only for a tinnitus level function whose direction is increase, and
            // 0 otherwise. The same value goes to 8937 and 1590, and a sync reads 1590 back to
            // correct the tinnitus position.
            int injectedContext = PositionAsUserControlFunction.IsTinnitusLevelControl() && IsDirectionIncrease ? 1 : 0;

            ParentHIAInstrument.SetParamValue(MemoryTypeID.APP_PARAM, (ParamIdentifier)8937, injectedContext);
            ParentHIAInstrument.SetParamValue(MemoryTypeID.APP_PARAM, (ParamIdentifier)1590, injectedContext);

            CalculateAndSetPerformanceString(e.NewPosition);
        }

        protected override void ChangeThingsThatAffectOtherAdjustments(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            var oldFunction = (UserControlFunction)e.OldPosition;
            var newFunction = (UserControlFunction)e.NewPosition;

            // The ear-to-ear adjustment is reset only when the function moves to another group: 0
            // for Disabled, 1 otherwise.
            if (E2EAdjustment != null)
            {
                if(!newFunction.IsSameGroupAs(oldFunction))
                {
                    ((HIAAdjustmentBase)E2EAdjustment).SetPositionInternally(PositionAsUserControlFunction.IsDisabled() ? 0 : 1);
                }
            }

            // The as cast yields null when the entry is not an HIAGMRActiveE2E, and the GMR update
            // is then skipped.
            var gmrActiveE2E = ParentInstrument.Adjustments["GMRActiveE2E"] as HIAGMRActiveE2E;
            if (gmrActiveE2E != null)
            {
                gmrActiveE2E.SetPositionBasedOnOtherAdjustments();
            }

            var shortPress = (HIAAdjustmentBase)ParentHIAInstrument.Adjustments["GestureShortPress"];

            // The extended press gestures (+/- 10) should mirror the assignment of vol+/vol- or tlev+/tlev-
            // by the short press gestures (+/- 5, 6, 12, 13, 3, 10 or 4, 11). If not, unassign the short
            // press gestures from functions that are incompatible with the extended press gestures.

            var newFunction2 = (UserControlFunction)e.NewPosition;
            // oldFunction2 is the short press function, not the previous extended press function.
            var oldFunction2 = (UserControlFunction)shortPress.Position;
            var newContextIsIncrease = IsDirectionIncrease;          

            // The short press is changed only when three conditions hold: the new extended
            // function is tinnitus level, the short press is a volume control, and the two
            // directions differ.
            if ((newFunction2.IsTinnitusLevelControl()) &&
                 (oldFunction2.IsVolumeControl()) &&
                 (((IGestureAdjustment)shortPress).IsDirectionIncrease != newContextIsIncrease))
            {
                // Both branches swap the left/right raise variants the same way and differ only in
                // the sprinkler cases. The increase branch turns an increase sprinkler into a
                // decrease, and the other branch does the reverse. Any other short press function
                // is left as it is.
                if (newContextIsIncrease)
                {
                    switch (oldFunction2)
                    {
                        case UserControlFunction.VolumeRightRaiseLeftLower: shortPress.SetPositionInternally((int)UserControlFunction.VolumeLeftRaiseRightLower); break;
                        case UserControlFunction.VolumeLeftRaiseRightLower: shortPress.SetPositionInternally((int)UserControlFunction.VolumeRightRaiseLeftLower); break;
                        case UserControlFunction.TinnitusLeftRaiseRightLower: shortPress.SetPositionInternally((int)UserControlFunction.TinnitusRightRaiseLeftLower); break;
                        case UserControlFunction.TinnitusRightRaiseLeftLower: shortPress.SetPositionInternally((int)UserControlFunction.TinnitusLeftRaiseRightLower); break;
                        case UserControlFunction.VolumeSprinklerIncrease: shortPress.SetPositionInternally((int)UserControlFunction.VolumeSprinklerDecrease); break;
                        case UserControlFunction.TinnitusLevelSprinklerIncrease: shortPress.SetPositionInternally((int)UserControlFunction.TinnitusLevelSprinklerDecrease); break;
                    }
                }
                else if (!newContextIsIncrease)
                {
                    switch (oldFunction2)
                    {
                        case UserControlFunction.VolumeRightRaiseLeftLower: shortPress.SetPositionInternally((int)UserControlFunction.VolumeLeftRaiseRightLower); break;
                        case UserControlFunction.VolumeLeftRaiseRightLower: shortPress.SetPositionInternally((int)UserControlFunction.VolumeRightRaiseLeftLower); break;
                        case UserControlFunction.TinnitusLeftRaiseRightLower: shortPress.SetPositionInternally((int)UserControlFunction.TinnitusRightRaiseLeftLower); break;
                        case UserControlFunction.TinnitusRightRaiseLeftLower: shortPress.SetPositionInternally((int)UserControlFunction.TinnitusLeftRaiseRightLower); break;
                        case UserControlFunction.VolumeSprinklerDecrease: shortPress.SetPositionInternally((int)UserControlFunction.VolumeSprinklerIncrease); break;
                        case UserControlFunction.TinnitusLevelSprinklerDecrease: shortPress.SetPositionInternally((int)UserControlFunction.TinnitusLevelSprinklerIncrease); break;
                    }
                }
            }

            // Indicators are recomputed after every change, whichever branch above was taken.
            CommonAdjustmentFunctions.CalculateAvailableStateAndEnabledPositionForIndicators(ParentInstrument);
        }

        protected override void SetEnabledStates()
        {
            // Holds one slot per UserControlFunction member, indexed by enum value. Slots not set
            // below stay false, so at most Disabled and four tinnitus functions are offered.
            var enabledStates = new bool[Enum.GetValues(typeof(UserControlFunction)).Length];
            
            enabledStates[(int)UserControlFunction.Disabled] = true;

            var shortPress = ParentHIAInstrument.Adjustments["GestureShortPress"] as IGestureAdjustment;
            // The short press function is read here, so these enabled states depend on the short
            // press position at the time of the call.
            var shortPressFunction = shortPress.PositionAsUserControlFunction;

            // The extended press gestures (+/- 10,) should mirror the assignment of vol+/vol- or tlev+/tlev- by the short 
            // press gestures (+/- 5, 6, 12, 13, 3, 10 or 4, 11). If not, unassign the extended press gestures from functions 
            // that are incompatible with the short press gestures..

            enabledStates[(int)UserControlFunction.TinnitusLevelSprinklerIncrease] = !shortPressFunction.IsTinnitusLevelControl();
            enabledStates[(int)UserControlFunction.TinnitusLevelSprinklerDecrease] = !shortPressFunction.IsTinnitusLevelControl();
            // The left/right raise variants also need firmware support and available composite
            // functions. Example: with the short press on VolumeSprinklerIncrease and both flags
            // true, Disabled and all four tinnitus functions are enabled. With the short press on
            // any tinnitus level function, only Disabled remains.
            enabledStates[(int)UserControlFunction.TinnitusRightRaiseLeftLower] = RightRaiseLeftLowerSupportedInFirmwareFeatureVersions && _e2eCompositeFunctionsAvailable && !shortPressFunction.IsTinnitusLevelControl();
            enabledStates[(int)UserControlFunction.TinnitusLeftRaiseRightLower] = RightRaiseLeftLowerSupportedInFirmwareFeatureVersions && _e2eCompositeFunctionsAvailable && !shortPressFunction.IsTinnitusLevelControl();

            
            Taper.EnabledStates = enabledStates;
        }

        #endregion

        #region private methods

        /// <summary>
        /// Acts only while composite functions are unavailable. It moves a left/right raise
        /// tinnitus position to TinnitusLevelSprinklerIncrease through the Position setter.
        /// </summary>
        private void MakeSureCurrentPositionIsValid()
        {
            if(!_e2eCompositeFunctionsAvailable)
            {
                var x = PositionAsUserControlFunction;
                if (x == UserControlFunction.TinnitusRightRaiseLeftLower || x == UserControlFunction.TinnitusLeftRaiseRightLower)
                {
                    Position = (int)UserControlFunction.TinnitusLevelSprinklerIncrease;
                }
            }
        }
      
        /// <summary>
        /// Cached result, set only by RefreshRRLLSupported, which runs on parent set and at each
        /// sync.
        /// </summary>
        private bool RightRaiseLeftLowerSupportedInFirmwareFeatureVersions { get; set; }

        /// <summary>
        /// Returns true only when the APP_PARAM_DEV block exists, parameter 8992 is defined in it,
        /// and the device is simulated or 8992 is nonzero. Any missing piece gives false.
        /// </summary>
        private bool RRLLSupported()
        {
            var rrllSupported = false;
            // The parent must be an EngineeringInstrument to reach FirmwareData; another type
            // makes this cast throw.
            var block1004 = ((EngineeringInstrument)ParentHIAInstrument).FirmwareData.FindMemoryBlock(MemoryTypeID.APP_PARAM_DEV);

            if (block1004 != null)
            {
                var device_1004_8992 = ParentHIAInstrument.GetParamDefinition(MemoryTypeID.APP_PARAM_DEV, (ParamIdentifier)8992, 0);
                if (device_1004_8992 != null)
                {
                    rrllSupported = IsSimulatedDevice || ParentHIAInstrument.GetParamValue(MemoryTypeID.APP_PARAM_DEV, (ParamIdentifier)8992, 0) != 0;
                }
            }
            return rrllSupported;
        }

        /// <summary>
        /// A missing firmware version, or one whose Major is 0, counts as simulated.
        /// </summary>
        private bool IsSimulatedDevice
        {
            get
            {
                var version = m_parentInstrument.GetFirmwareVersion();
                return version == null || version.Major == 0;
            }
        }

        /// <summary>
        /// Requires GlobalMemoryRecall, then either Florence-or-higher firmware or RRLLSupported.
        /// Because of short-circuiting, the device parameter is read only when the feature is
        /// supported and the firmware check fails.
        /// </summary>
        private void RefreshRRLLSupported()
        {
            var inFlorenceOrHigher = HIAInstrumentBuilder.IsFlorenceFirmwareVersionOrHigher(ParentInstrument);
            RightRaiseLeftLowerSupportedInFirmwareFeatureVersions = ParentInstrument.Definition.SupportsAudiologyFeature(AudiologyFeature.GlobalMemoryRecall) &&
                                                                  (inFlorenceOrHigher || RRLLSupported());
        }

        /// <summary>
        /// Starts true. It is cleared only through
        /// SetEnabledStateOfEarToEarCompositeUserControlFunctions(false), and set again by that
        /// method or by a sync that finds a composite direction.
        /// </summary>
        private bool _e2eCompositeFunctionsAvailable = true;

        #endregion
    }
}
