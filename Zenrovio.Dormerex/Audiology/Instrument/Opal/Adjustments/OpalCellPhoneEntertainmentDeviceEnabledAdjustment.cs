/*
 * Runs an on/off adjustment (position 0 or 1) whose state is kept in the fitting MDA's
 * WirelessRemoteStyle, and mirrors it into the CPED mute-with-power-down system config parameter
 * whenever that parameter is defined. An external position change first updates this state, then
 * passes the change on to the remote-control, special-feature, per-memory streaming microphone and
 * auto-streamer adjustments. An internal change updates only this state. Sync works the other way:
 * it derives the position from the stored style and from the platform's CPED support. Once the
 * parent is set, the adjustment registers with the volume control manager, and every path that
 * changes state refreshes that manager.
 */
using System;
using System.Linq;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;
using Zenrovio.Dormerex.Engineering.Instrument;
using Zenrovio.Dormerex.Audiology.Definition;
using Translation;

namespace Zenrovio.Dormerex.Audiology.Instrument.Opal.Adjustments
{
    public class OpalCellPhoneEntertainmentDeviceEnabledAdjustment : HIACellPhoneEntertainmentDeviceEnabledAdjustment
    {
        public OpalCellPhoneEntertainmentDeviceEnabledAdjustment()
        {
            // The name is the key that OnParentSet passes to the taper lookup, so it must match
            // the lookup's entry for this adjustment.
            m_name = "CellPhoneEntertainmentDeviceEnabled";

            m_undoTextType = UndoTextType.IndividualBased;
            m_ToolTipTextBase = AudiologyTranslator.GetString(AudiologyStringKeys.ts_cpcAudioSource_tooltip);
            m_undoText = AudiologyTranslator.GetString(AudiologyStringKeys.ts_cpcAudioSource_undoText);
        }

        public override AdjustmentType AdjustmentType => AdjustmentType.General;

        protected override void OnParentSet()
        {
            // The taper must be assigned before CalculateAndSetPerformanceString runs, because on
            // first use that method builds the performance list from Taper and then indexes it by
            // position.
            m_taper = ((HIAInstrument)m_parentInstrument).TaperLookup.GetAdjustmentTaper(m_name);
            CalculateAndSetPerformanceString(m_position);
            // Registering here lets the later RefreshIsAnyVolumeControlEnabled calls take this
            // adjustment's IsVolumeControlEnabled into account.
            m_parentInstrument.VolumeControlManager.RegisterVolumeControlEnabledAdjustment(this);
        }

        protected override void OnSetPositionInternally(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            // Only this adjustment's own state is updated here, so internal changes such as those
            // made during sync do not reset the remote-control or streaming adjustments.
            ChangeThingsThatAffectMyself(e);
        }

        protected override void OnSetPositionExternally(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            // Own state is written first, so the MDA style and the volume-control flag are already
            // updated when the other adjustments are changed.
            ChangeThingsThatAffectMyself(e);
            ChangeThingsThatAffectOtherAdjustments(e);
        }

        protected override void OnSyncPositionWithParameters(bool trusted)
        {
            // Value is captured before any position change so the untrusted, unchanged-position
            // branch below can compare it with the derived 0/1.
            var val = Value;
            double parameterValue = double.MinValue;
            var platformId = ((EngineeringInstrument)(HIAInstrument) ParentInstrument).FirmwareData.FirmwareConfig.PlatformID;
            var fittingMda = (IFittingMdaV2)((HIAInstrument) ParentInstrument).FittingMDA;
            var bIsCpedSupported = AudienceLocaleSupportedFeature.CPEDSupported(platformId, ParentInstrument.GetFirmwareVersion());
            // Position 1 requires both the EntertainmentDevice style and CPED support for this
            // platform and firmware; CCEntertainmentDevice, any other style, or unsupported
            // firmware all give 0.
            if ((fittingMda.WirelessRemoteStyle == WirelessRemoteStyle.EntertainmentDevice) && bIsCpedSupported)
            {
                parameterValue = 1;
            }
            else
            {
                parameterValue = 0;
            }
            int currentPosition = Position;
            // The derived 0 or 1 is mapped to the taper position whose value is nearest, and that
            // position is compared with the current one.
            int newPosition = Taper.FindNearestPositionForValue(parameterValue);
            if (currentPosition != newPosition)
            {
                // A trusted sync adopts the position without writing parameters, then repeats by
                // hand the performance-string and volume-manager updates that the internal set
                // path would otherwise trigger.
                if (trusted)
                {
                    SetPositionInternallyWithoutParameterChanges(newPosition);
                    CalculateAndSetPerformanceString(newPosition);
                    ParentInstrument.VolumeControlManager.RefreshIsAnyVolumeControlEnabled();
                }
                else
                    SetPositionInternally(newPosition);
            }
            else
            {
                // When the position already matches but the sync is untrusted, a stored Value that
                // differs from the derived 0/1 still reapplies the own-state logic, so the MDA
                // style and mute parameter are written again.
                if (!trusted)
                {
                    if (val != parameterValue)
                        OnSetPositionInternally(new AdjustmentPositionChangeAttemptedEventArgs(currentPosition, newPosition, newPosition));
                }
            }
            // This runs on every sync, trusted or not and changed or not, so the mute parameter
            // and the volume manager always match newPosition afterwards.
            ChangeThingsThatAffectOtherAdjustments_EnabledPropertyOnly(new AdjustmentPositionChangeAttemptedEventArgs(newPosition, newPosition, newPosition));
        }

        private void ChangeThingsThatAffectMyself(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            var hia = (HIAInstrument)ParentInstrument;
            var fittingMda = (IFittingMdaV2) hia.FittingMDA;
            // The style is read before any write, so the off branch tests the style as it was
            // before this change.
            var currentWirelessRemoteStyle = fittingMda.WirelessRemoteStyle;
            //We are now enabling the user that for enabling CPCD we switch to CCEntertianmentDevice regardless of
            //what the WirelessRemoteStyle is (RemCtrl/CC/CPCD). Enabling this is handled in ChangeThingsThatAffectMyself
            if (e.NewPosition == 1)
            {
                // Enabling forces EntertainmentDevice whatever the previous style was (remote
                // control, CC or CPCD).
                fittingMda.WirelessRemoteStyle = WirelessRemoteStyle.EntertainmentDevice;
                // When GetParamDefinition returns null, the parameter write is skipped and only
                // the style changes.
                if (hia.GetParamDefinition(MemoryTypeID.Specialized_SystemConfigData, ParamIdentifier.SystemConfig_CPED_MuteWithPowerDown) != null)
                    hia.SetParamValue(MemoryTypeID.Specialized_SystemConfigData, ParamIdentifier.SystemConfig_CPED_MuteWithPowerDown, 1);
            }
            else
            {
                // Disabling clears the style to None only when it was EntertainmentDevice. From
                // CCEntertainmentDevice the style is kept and only the mute parameter is cleared.
                // Any other style is left as it is, with no parameter write.
                if (currentWirelessRemoteStyle == WirelessRemoteStyle.EntertainmentDevice)
                {
                    fittingMda.WirelessRemoteStyle = WirelessRemoteStyle.None;
                    if (hia.GetParamDefinition(MemoryTypeID.Specialized_SystemConfigData, ParamIdentifier.SystemConfig_CPED_MuteWithPowerDown) != null)
                        hia.SetParamValue(MemoryTypeID.Specialized_SystemConfigData, ParamIdentifier.SystemConfig_CPED_MuteWithPowerDown, 0);
                }
                else if (currentWirelessRemoteStyle == WirelessRemoteStyle.CCEntertainmentDevice)
                {
                    if (hia.GetParamDefinition(MemoryTypeID.Specialized_SystemConfigData, ParamIdentifier.SystemConfig_CPED_MuteWithPowerDown) != null)
                        hia.SetParamValue(MemoryTypeID.Specialized_SystemConfigData,ParamIdentifier.SystemConfig_CPED_MuteWithPowerDown, 0);
                }
            }
            ParentInstrument.VolumeControlManager.RefreshIsAnyVolumeControlEnabled();
            // The performance list is indexed by e.NewPosition, so the new position must lie
            // within the taper's range.
            CalculateAndSetPerformanceString(e.NewPosition);
        }

        private void ChangeThingsThatAffectOtherAdjustments(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            int enabledRawPosition = 1;

            // Both lookups use `as`, so a missing or differently typed adjustment becomes null,
            // and every use below checks for that.
            var cpcReportedByGen = ParentInstrument.Adjustments["RemoteControlEnabled"] as OpalRemoteControlEnabledAdjustment;
            var cpcSpecialFeature = ParentInstrument.Adjustments["RemoteControlSpecialFeature"] as OpalRemoteControlSpecialFeatureAdjustment;

            if (e.NewPosition == enabledRawPosition)
            {
                if (cpcSpecialFeature != null)
                {
                    cpcSpecialFeature.Enable();
                    //  Setting to MuteToggle will trigger change in end point for cpcControlFeature
                    cpcSpecialFeature.SetPositionInternally(2);
                }

                // Turning this on turns off an active remote control through its Position setter
                // rather than the internal path.
                if (cpcReportedByGen != null && cpcReportedByGen.Position == 1)
                {
                    cpcReportedByGen.Position = 0;
                }

                foreach (IMemory mem in ParentInstrument.GetAllMemories())
                {
                    // Telecoil memories are skipped. Every other memory, whether enabled or not,
                    // has its streaming microphone enabled to default if it was disabled, and then
                    // its stream mode refreshed.
                    if (mem.MemoryEnvironment == MemoryEnvironment.Telecoil)
                        continue;
                    {
                        var audioStreamingMicrophoneEnable =
                            mem.Adjustments["AudioStreamingMicrophoneEnabledPerMemory"] as
                                HIAAudioStreamingMicrophoneEnabledPerMemory;

                        if (audioStreamingMicrophoneEnable != null)
                        {
                            if (!audioStreamingMicrophoneEnable.Enabled)
                            {
                                CommonAdjustmentFunctions.SetAudioStreamingMicEnabledToDefault(mem, true);
                            }
                            audioStreamingMicrophoneEnable.UpdateMicrophoneAccessoryStreamMode();
                        }
                    }
                }

                SyncAutoStreamerEnabled((HIAInstrument)ParentInstrument, true);
            }
            else
            {
                // Only when the remote control is also off and the special-feature
                // adjustment is present.
                if (cpcReportedByGen != null && cpcReportedByGen.Position == 0 && cpcSpecialFeature != null)
                {
                    // The special feature is cleared and disabled only when the remote control
                    // exists and is off; if the remote control is still on, the special feature is
                    // kept.
                    cpcSpecialFeature.SetPositionToNoneAndDisable();
                }

                var streamingEnable = ParentInstrument.Adjustments["AudioStreamingEnabled"];

                // Only enabled memories are visited here, unlike the enabling branch, which visits
                // all non-telecoil memories.
                foreach (var mem in ParentInstrument.GetAllMemories().Where(mem => mem.Enabled == true))
                {
                    var audioStreamingMicrophoneEnable =
                        mem.Adjustments["AudioStreamingMicrophoneEnabledPerMemory"] as
                            HIAAudioStreamingMicrophoneEnabledPerMemory;

                    if (audioStreamingMicrophoneEnable != null)
                    {
                        // While a remote mic or mini mobile is enabled, the microphone enable is
                        // left unchanged and only the stream mode is refreshed.
                        if (!CommonAdjustmentFunctions.IsRemoteMicOrMiniMobileEnabled(ParentInstrument))
                        {
                            // With streaming on, a telephone memory has an enabled mic reset to
                            // default (false), and any other memory only when its override
                            // position is 1. With streaming off, any enabled mic is reset.
                            if (streamingEnable.Position == 1)
                            {
                                // First throws if the environment list holds no entry matching the
                                // memory's own environment.
                                if (CommonAdjustmentFunctions.IsAnyTypeOfTelephone(mem.GetEnvironmentList().First(o => o.MemoryEnvironment == mem.MemoryEnvironment).MemoryEnvironment))
                                {
                                    if (audioStreamingMicrophoneEnable.Enabled)
                                    {
                                        CommonAdjustmentFunctions.SetAudioStreamingMicEnabledToDefault(mem, false);
                                    }
                                }
                                else
                                {
                                    var audioStreamingMicOverrideEnable = mem.Adjustments["AudioStreamingOverrideEnabled"];
                                    var micOverridePosition = (IPositionAdjustment) audioStreamingMicOverrideEnable;
                                    if (micOverridePosition.Position == 1 && audioStreamingMicrophoneEnable.Enabled)
                                        CommonAdjustmentFunctions.SetAudioStreamingMicEnabledToDefault(mem, false);
                                }
                            }
                            else
                            {
                                if (audioStreamingMicrophoneEnable.Enabled)
                                {
                                    CommonAdjustmentFunctions.SetAudioStreamingMicEnabledToDefault(mem, false);
                                }
                            }
                        }

                        audioStreamingMicrophoneEnable.UpdateMicrophoneAccessoryStreamMode();
                    }
                }

                // The remote-control feature flag is cleared on every disable, whatever the remote
                // control's own position is.
                ParentInstrument.InstrumentRemoteControlFeature.IsEnabled = false;
                SyncAutoStreamerEnabled((HIAInstrument)ParentInstrument, false);
            }

            // The indicators are recalculated after either branch, because both can change the
            // mute-toggle and volume-control state.
            CommonAdjustmentFunctions.CalculateAvailableStateAndEnabledPositionForIndicators(ParentInstrument);
            CommonAdjustmentFunctions.CalculateAvailableStateAndEnabledPositionForMuteIndicator(ParentInstrument, true);
        }

        /// <summary>
        /// Does nothing when the instrument has no AutoStreamingEnabled adjustment of this type;
        /// otherwise it reports the CPED streamer as on or off.
        /// </summary>
        private static void SyncAutoStreamerEnabled(HIAInstrument hiaInstrument, bool turnOn)
        {
            var autoStreamingEnabledAdjustment = hiaInstrument.Adjustments["AutoStreamingEnabled"] as HIAAutoStreamingEnabledAdjustment;
            if (autoStreamingEnabledAdjustment != null)
                autoStreamingEnabledAdjustment.SyncAutoStreamerEnabled(hiaInstrument, HIAAutoStreamingEnabledAdjustment.AudioStreamers.CPED, turnOn);
        }

        protected void CalculateAndSetPerformanceString(int position)
        {
            // The performance list is built from the taper once per instance and cached; later
            // calls only index it, so a taper changed afterwards would not be reflected.
            if (!m_performanceListFilled)
            {
                m_performanceStringList = ((HIAInstrument)m_parentInstrument).TaperLookup.FillPerformanceStringList(Name,
                    Taper);
                m_performanceListFilled = true;
            }
            SetPerformanceString(m_performanceStringList[position]);
        }

        /// <summary>
        /// Writes only the mute parameter and refreshes the volume manager, leaving the MDA style
        /// and other adjustments untouched; sync uses it to re-assert the parameter from the
        /// derived position.
        /// </summary>
        private void ChangeThingsThatAffectOtherAdjustments_EnabledPropertyOnly(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            if (e.NewPosition == 1)
            {
                if (((HIAInstrument)ParentInstrument).GetParamDefinition(MemoryTypeID.Specialized_SystemConfigData,
                    ParamIdentifier.SystemConfig_CPED_MuteWithPowerDown) != null)
                    //  When CPC is enabled need to override the parameter business logic.
                    ((HIAInstrument)ParentInstrument).SetParamValue(MemoryTypeID.Specialized_SystemConfigData,
                        ParamIdentifier.SystemConfig_CPED_MuteWithPowerDown, 1);
            }
            else
            {
                if (((HIAInstrument)ParentInstrument).GetParamDefinition(MemoryTypeID.Specialized_SystemConfigData, 
                    ParamIdentifier.SystemConfig_CPED_MuteWithPowerDown) != null)
                {
                    ((HIAInstrument) ParentInstrument).SetParamValue(MemoryTypeID.Specialized_SystemConfigData,
                        ParamIdentifier.SystemConfig_CPED_MuteWithPowerDown, 0);
                }
                    
            }
            ParentInstrument.VolumeControlManager.RefreshIsAnyVolumeControlEnabled();
        }

        /// <summary>
        /// Reads the field m_position, while IsMuteToggleEnabled below reads the Position property;
        /// both count 1 as on.
        /// </summary>
        public override bool IsVolumeControlEnabled => m_position == 1;

        public override bool IsMemoryEnabled => true;

        public override bool IsEarLevelControl => false;

        public override bool IsTinnitusLevelControlEnabled => false;

        public override bool IsBalanceControlEnabled => false;

        /// <summary>
        /// CPC is tied to mute and alert controls, cpce is not.
        /// </summary>
        public override bool IsMuteToggleEnabled => Position == 1;

        public override bool CouldTinnitusLevelControlBeEnabled => false;

        public override bool TriggersVolumeIndicators => true;

        private string m_PairingAddressPrefix = "3D";
        public override string Prefix
        {
            get { return m_PairingAddressPrefix; }
        }
    }
}
