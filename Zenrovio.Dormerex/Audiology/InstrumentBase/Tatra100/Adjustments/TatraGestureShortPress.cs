/*
 * Models the push-button short-press gesture as an adjustment whose taper positions are
 * UserControlFunction values, stored in a configuration-memory parameter. Syncing reads that
 * parameter, plus the live-volume enable and the direction flag, to choose a position. A position
 * change writes the parameter, the direction flags and live-volume enable for every memory, then
 * updates the ear-to-ear, GMR and extended-press adjustments. The selectable functions are the
 * taper's enabled states, rebuilt from tinnitus and E2E support, the RRLL capability flag, the
 * composite-availability field and the drvc flag; RefreshRRLLSupported runs before
 * SetEnabledStates so the capability flag is current.
 */
using System;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Engineering.Instrument;
using Zenrovio.Dormerex.Engineering.FirmwareEnums;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100.Adjustments
{
    public class TatraGestureShortPress : HIAGestureShortPress, IUserControlFunctionLikeDRVC
    {
        /// <summary>
        /// Virtual so a subclass can store the gesture in another parameter; both the sync read and
        /// the change write go through this property.
        /// </summary>
        protected virtual ParamIdentifier PushButtonConfigurationParameter
        {
            get { return ParamIdentifier.PUSH_BUTTON_CONFIG; }
        }

        public override UserControlGesture GestureType
        {
            get { return UserControlGesture.PushButtonShortPress; }
        }

        /// <summary>
        /// Rebuilds the enabled states first, then moves the position off any RRLL or LRRL function
        /// that has just become unavailable.
        /// </summary>
        public override void SetEnabledStateOfEarToEarCompositeUserControlFunctions(bool enable)
        {
            _e2eCompositeFunctionsAvailable = enable;
            SetEnabledStates();
            MakeSureCurrentPositionIsValid();
        }

        /// <summary>
        /// Refreshes the RRLL capability flag before the base handling runs.
        /// </summary>
        protected override void OnParentSet()
        {
            RefreshRRLLSupported();
            base.OnParentSet();
        }

        /// <summary>
        /// Derives the position from stored parameters. When trusted, it moves the position without
        /// writing back; when untrusted, it goes through the normal change path so parameters are
        /// rewritten.
        /// </summary>
        protected override void OnSyncPositionWithParameters(bool trusted)
        {
            RefreshRRLLSupported();

            SetEnabledStates();

            // Captured before any position change so it can be compared with the stored parameter
            // further down.
            double value = Value;
            double configParamVal =
                ParentHIAInstrument.GetParamValue(MemoryTypeID.ConfigurationMemory, PushButtonConfigurationParameter);

            int oldPosition = Position;

            int newPosition = Taper.FindPositionForValue(configParamVal, 0);

            // Live volume is read from MemoryA. A stored volume function is dropped to position 0
            // (Disabled) when live volume is off.
            bool isVolumeControlEnabled =
                Convert.ToBoolean(ParentHIAInstrument.GetParamValue(MemoryTypeID.MemoryA, ParamIdentifier.LIVE_VOLUME_ENABLE));
            if (((UserControlFunction)newPosition).IsVolumeControl() && !isVolumeControlEnabled)
            {
                newPosition = 0;
            }

            // The stored push-button value alone does not settle direction and side. When the
            // direction flag is defined, volume and tinnitus functions are remapped to fixed
            // positions by direction and by this instrument's side.
            if (ParentHIAInstrument.GetParamDefinition(MemoryTypeID.ConfigurationMemory,
                                                       ParamIdentifier.DIRECTION_FLAG) != null)
            {
                var direction = (int)ParentHIAInstrument.GetParamValue(MemoryTypeID.ConfigurationMemory, ParamIdentifier.DIRECTION_FLAG);
                var userControlFunction = ((UserControlFunction)newPosition);
                if (userControlFunction.IsVolumeControl() || userControlFunction.IsTinnitusLevelControl())
                {
                    // For Decrease, only the right-side RRLL volume and tinnitus functions are
                    // remapped; every other function keeps its position.
                    if (direction == (int) DirectionTypes.Decrease)
                    {
                        if (userControlFunction == UserControlFunction.VolumeRightRaiseLeftLower && ParentInstrument.Side == Side.Right)
                            newPosition = 6;
                        else if (userControlFunction == UserControlFunction.TinnitusRightRaiseLeftLower &&
                                 ParentInstrument.Side == Side.Right)
                            newPosition = 13;
                    }
                    else
                    {
                        // For any other direction, the sprinkler-decrease functions and the
                        // left-side RRLL functions are remapped.
                        if (userControlFunction == UserControlFunction.VolumeSprinklerDecrease)
                            newPosition = 4;
                        else if (userControlFunction == UserControlFunction.VolumeRightRaiseLeftLower && ParentInstrument.Side == Side.Left)
                            newPosition = 6;
                        else if (userControlFunction == UserControlFunction.TinnitusLevelSprinklerDecrease)
                            newPosition = 11;
                        else if (userControlFunction == UserControlFunction.TinnitusRightRaiseLeftLower && ParentInstrument.Side == Side.Left)
                            newPosition = 13;
                    }
                }
            }

            // The sync flag covers only the position change and is cleared in finally, even if
            // setting the position throws.
            try
            {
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
                else if (!trusted && !value.Equals(configParamVal))
                {
                    // The position is unchanged but the stored value differs from the current one,
                    // for example two values that map to the same position. Raising the change
                    // with old equal to new makes an untrusted sync rewrite the parameters.
                    OnSetPositionInternally(
                        new AdjustmentPositionChangeAttemptedEventArgs(oldPosition, newPosition, newPosition));
                }
            }
            finally
            {
                InMiddleOfSynchOperation = false;
            }

            CalculateAndSetPerformanceString(newPosition);

            // If the resulting function is a composite direction, composite functions are forced
            // available and states rebuilt, so the stored function stays selectable.
            if (PositionAsUserControlFunction.IsCompositeDirection())
            {
                _e2eCompositeFunctionsAvailable = true;
                SetEnabledStates();
            }
        }

        /// <summary>
        /// Writes the taper value for the new position, sets direction only for volume or tinnitus
        /// functions, and mirrors whether the current function is volume into every memory's
        /// live-volume enable.
        /// </summary>
        protected override void ChangeThingsThatAffectMyself(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            double value = Taper[e.NewPosition];
            ParentHIAInstrument.SetParamValue(MemoryTypeID.ConfigurationMemory, PushButtonConfigurationParameter,
                                              value);

            if (PositionAsUserControlFunction.IsVolumeControl() || PositionAsUserControlFunction.IsTinnitusLevelControl())
            {
                SetDirection(IsDirectionIncrease);
            }

            int isVolumeControl = PositionAsUserControlFunction.IsVolumeControl() ? 1 : 0;
            foreach (IMemory memory in ParentInstrument.GetAllMemories())
            {
                // Each memory index is mapped to its firmware memory ID before the write.
                MemoryTypeID firmwareMemory = CommonAdjustmentFunctions.GetFirmwareMemory(memory.MemoryIndex);
                ParentHIAInstrument.SetParamValue(firmwareMemory, ParamIdentifier.LIVE_VOLUME_ENABLE, isVolumeControl);
            }

            // Below Evanston firmware, the masker enable is cleared without validation.
            if (!HIAInstrumentBuilder.IsEvanstonFirmwareVersionOrHigher(ParentInstrument))
            {
                ParentHIAInstrument.SetParamValue(MemoryTypeID.ConfigurationMemory, ParamIdentifier.MASKER_ENABLE, 0,
                    validate: false);
            }

            CalculateAndSetPerformanceString(e.NewPosition);
        }

        /// <summary>
        /// The same Increase/Decrease value goes to both the direction flag and the masker
        /// direction, each only if that parameter is defined in configuration memory.
        /// </summary>
        protected virtual void SetDirection(bool increase)
        {
            int direction = increase ? (int)DirectionTypes.Increase : (int)DirectionTypes.Decrease;
            if (ParentHIAInstrument.GetParamDefinition(MemoryTypeID.ConfigurationMemory,
                ParamIdentifier.DIRECTION_FLAG) != null)
                ParentHIAInstrument.SetParamValue(MemoryTypeID.ConfigurationMemory, ParamIdentifier.DIRECTION_FLAG,
                                                  direction);
            if (ParentHIAInstrument.GetParamDefinition(MemoryTypeID.ConfigurationMemory,
                ParamIdentifier.MASKER_DIRECTION) != null)
                ParentHIAInstrument.SetParamValue(MemoryTypeID.ConfigurationMemory,
                                                  ParamIdentifier.MASKER_DIRECTION, direction);
        }

        /// <summary>
        /// Keeps dependent adjustments consistent with this gesture, then recalculates indicators
        /// last so they see all of the changes.
        /// </summary>
        protected override void ChangeThingsThatAffectOtherAdjustments(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            var oldPosition = (UserControlFunction)e.OldPosition;
            var newPosition = (UserControlFunction)e.NewPosition;

            // The E2E companion is touched only when the function group changes: Off when this
            // gesture is disabled, On otherwise.
            if (E2EAdjustment != null && !newPosition.IsSameGroupAs(oldPosition))
            {
                E2EAdjustment.SetPositionInternally(PositionAsUserControlFunction.IsDisabled()
                    ? (int) ToggleValues.Off
                    : (int) ToggleValues.On);
            }

            // A missing adjustment, or one of another type, gives null here and is skipped.
            var gmrActiveE2E = ParentInstrument.Adjustments["GMRActiveE2E"] as HIAGMRActiveE2E;

            if (gmrActiveE2E != null)
            {
                gmrActiveE2E.SetPositionBasedOnOtherAdjustments();
            }

            // The extended press first recalculates its enabled states. If it holds a tinnitus
            // function while this gesture now holds a volume function with the opposite direction,
            // its tinnitus function is flipped to match.
            var gestureExtendedPress = (HIAAdjustmentBase)ParentHIAInstrument.Adjustments["GestureExtendedPress"];
            if (gestureExtendedPress != null)
            {
                (ParentHIAInstrument.Adjustments["GestureExtendedPress"] as IRecalculateTaperEnabledStates)?.ReCalculateEnabledStates();

                UserControlFunction PushButtonNewPosition = (UserControlFunction)e.NewPosition;
                UserControlFunction gestureExtendedPressPosition = (UserControlFunction)gestureExtendedPress.Position;
                bool isDirectionIncrease = this.IsDirectionIncrease;

                if (gestureExtendedPressPosition.IsTinnitusLevelControl() &&
                    PushButtonNewPosition.IsVolumeControl() &&
                    ((IGestureAdjustment)gestureExtendedPress).IsDirectionIncrease != isDirectionIncrease)
                {
                    // In both directions RRLL and LRRL are swapped, but a sprinkler function
                    // changes only from the opposite direction. For example, increase turns
                    // TinnitusLevelSprinklerDecrease into TinnitusLevelSprinklerIncrease, and any
                    // other position is left as is.
                    if (isDirectionIncrease)
                    {
                        switch (gestureExtendedPressPosition)
                        {
                            case UserControlFunction.TinnitusRightRaiseLeftLower:
                                gestureExtendedPress.SetPositionInternally((int)UserControlFunction.TinnitusLeftRaiseRightLower);
                                break;
                            case UserControlFunction.TinnitusLeftRaiseRightLower:
                                gestureExtendedPress.SetPositionInternally((int)UserControlFunction.TinnitusRightRaiseLeftLower);
                                break;
                            case UserControlFunction.TinnitusLevelSprinklerDecrease:
                                gestureExtendedPress.SetPositionInternally((int)UserControlFunction.TinnitusLevelSprinklerIncrease);
                                break;
                        }
                    }
                    else
                    {
                        switch (gestureExtendedPressPosition)
                        {
                            case UserControlFunction.TinnitusRightRaiseLeftLower:
                                gestureExtendedPress.SetPositionInternally((int)UserControlFunction.TinnitusLeftRaiseRightLower);
                                break;
                            case UserControlFunction.TinnitusLeftRaiseRightLower:
                                gestureExtendedPress.SetPositionInternally((int)UserControlFunction.TinnitusRightRaiseLeftLower);
                                break;
                            case UserControlFunction.TinnitusLevelSprinklerIncrease:
                                gestureExtendedPress.SetPositionInternally((int)UserControlFunction.TinnitusLevelSprinklerDecrease);
                                break;
                        }

                    }
                }

            }
            CommonAdjustmentFunctions.CalculateAvailableStateAndEnabledPositionForIndicators(ParentInstrument);
        }
        
        /// <summary>
        /// The array is sized to the enum count and indexed by enum value, so each entry enables
        /// the taper position of the same number. Entries not set below stay false.
        /// </summary>
        protected override void SetEnabledStates()
        {
            var bValues = new bool[Enum.GetValues(typeof (UserControlFunction)).Length];
            bValues[(int) UserControlFunction.Disabled] = true; // Disable is element 0
            bValues[(int) UserControlFunction.MemoryIncrease] = true;
            // Volume functions are offered only while drvc is off; FunctionLikeDRVC also moves the
            // position off them when drvc turns on.
            bValues[(int)UserControlFunction.VolumeSprinklerDecrease] = !this.drvcEnabled;
            bValues[(int)UserControlFunction.VolumeSprinklerIncrease] = !this.drvcEnabled;
            bValues[(int)UserControlFunction.VolumeRightRaiseLeftLower] = RightRaiseLeftLowerSupportedInFirmwareFeatureVersions && _e2eCompositeFunctionsAvailable && !this.drvcEnabled;
            bValues[(int)UserControlFunction.VolumeLeftRaiseRightLower] = RightRaiseLeftLowerSupportedInFirmwareFeatureVersions && _e2eCompositeFunctionsAvailable && !this.drvcEnabled;

            bValues[(int)UserControlFunction.TinnitusLevelSprinklerDecrease] = ParentHIAInstrument.Definition.
                SupportsAudiologyFeature(AudiologyFeature.Tinnitus);
            bValues[(int)UserControlFunction.TinnitusLevelSprinklerIncrease] = ParentHIAInstrument.Definition.
                SupportsAudiologyFeature(AudiologyFeature.Tinnitus);
            // Tinnitus Level Control -- depends on E2E (RRLL Mode)
            bValues[(int)UserControlFunction.TinnitusRightRaiseLeftLower] = RightRaiseLeftLowerSupportedInFirmwareFeatureVersions && _e2eCompositeFunctionsAvailable && ParentHIAInstrument.Definition.
                SupportsAudiologyFeature(AudiologyFeature.Tinnitus);
            bValues[(int)UserControlFunction.TinnitusLeftRaiseRightLower] = RightRaiseLeftLowerSupportedInFirmwareFeatureVersions && _e2eCompositeFunctionsAvailable && ParentHIAInstrument.Definition.
                SupportsAudiologyFeature(AudiologyFeature.Tinnitus);

            Taper.EnabledStates = bValues;
        }

        /// <summary>
        /// Without composite functions, an RRLL or LRRL position falls back to the
        /// sprinkler-decrease function of the same kind. Other positions are left alone.
        /// </summary>
        void MakeSureCurrentPositionIsValid()
        {
            if (!_e2eCompositeFunctionsAvailable)
            {
                UserControlFunction currentF = PositionAsUserControlFunction;
                switch (currentF)
                {
                    case UserControlFunction.VolumeRightRaiseLeftLower:
                    case UserControlFunction.VolumeLeftRaiseRightLower:
                        Position = (int)UserControlFunction.VolumeSprinklerDecrease;
                        break;
                    case UserControlFunction.TinnitusRightRaiseLeftLower:
                    case UserControlFunction.TinnitusLeftRaiseRightLower:
                        Position = (int)UserControlFunction.TinnitusLevelSprinklerDecrease;
                        break;
                }
            }
        }

        private bool RightRaiseLeftLowerSupportedInFirmwareFeatureVersions { get; set; }

        /// <summary>
        /// Starts true, is changed by SetEnabledStateOfEarToEarCompositeUserControlFunctions, and
        /// is forced true when a sync lands on a composite function.
        /// </summary>
        private bool _e2eCompositeFunctionsAvailable = true;

        /// <summary>
        /// Gives false unless the OptionalFeatures block exists and defines RRLL. A simulated
        /// device then counts as supported regardless of the stored value.
        /// </summary>
        private bool RRLLSupported()
        {
            bool retVal = false;
            if (ParentHIAInstrument.FirmwareData.FindMemoryBlock(MemoryTypeID.OptionalFeatures) != null &&
                ParentHIAInstrument.GetParamDefinition(MemoryTypeID.OptionalFeatures, ParamIdentifier.RRLL, 0) != null)
            {
                // If we are in a sim device, set RRLL to supported.
                retVal = IsSimulatedDevice || ParentHIAInstrument.GetParamValue(MemoryTypeID.OptionalFeatures,
                    ParamIdentifier.RRLL) != 0;
            }

            return retVal;
        }

        /// <summary>
        /// A device is treated as simulated when the firmware version is null or its major number
        /// is 0.
        /// </summary>
        private bool IsSimulatedDevice
        {
            get
            {
                Version versionParamValue = m_parentInstrument.GetFirmwareVersion();
                return versionParamValue == null || versionParamValue.Major == 0;
            }
        }

        /// <summary>
        /// RRLL needs the E2E feature and then either Florence-or-later firmware or the optional
        /// RRLL feature.
        /// </summary>
        private void RefreshRRLLSupported()
        {
            bool isFlorenceFWOrHigher = HIAInstrumentBuilder.IsFlorenceFirmwareVersionOrHigher(ParentInstrument);
            RightRaiseLeftLowerSupportedInFirmwareFeatureVersions = ParentInstrument.Definition.SupportsAudiologyFeature(AudiologyFeature.E2E) && (isFlorenceFWOrHigher || RRLLSupported());
        }

        /// <summary>
        /// When drvc is enabled, a volume position is moved to Disabled first. Enabled states are
        /// rebuilt and TaperChanged is raised only when the flag actually changes.
        /// </summary>
        public void FunctionLikeDRVC(bool enable)
        {
            if (enable && ((UserControlFunction) Position).IsVolumeControl())
            {
                Position = (int) UserControlFunction.Disabled;
            }
            if (drvcEnabled != enable)
            {
                this.drvcEnabled = enable;
                SetEnabledStates();
                OnTaperChanged(EventArgs.Empty);
            }
        }
    }
}
