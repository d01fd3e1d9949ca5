/*
 * Turns a programmer handle string into the Audiology-level ProgrammerHandleInfo. ParseHandle
 * hands the parsing itself to the HardwareProgrammer layer's parser and maps that layer's
 * programmer type onto this namespace's ProgrammerType. It then builds a display name and a
 * tooltip through GetDisplayName and GetToolTip. These look up translated strings via
 * AudiologyTranslator and fall back to the hardware enum name when they end up with null. A remote
 * hardware handle yields a RemoteProgrammerHandleInfo, so its status survives the conversion.
 */
using HardwareProgrammerHandleInfo = Zenrovio.Dormerex.HardwareProgrammer.ProgrammerHandleInfo;
using HardwareProgrammerHandleParser = Zenrovio.Dormerex.HardwareProgrammer.ProgrammerHandleParser;
using HardwareProgrammerType = Zenrovio.Dormerex.HardwareProgrammer.ProgrammerType;
using System.Globalization;

namespace Zenrovio.Dormerex.Audiology.Communications
{
    public static class ProgrammerHandleParser
    {
        /// <summary>
        /// Returns null when the hardware parser returns null. useInvariantName only changes the
        /// tooltip: when true, the tooltip is built from the handle's invariant name instead of a
        /// translated string.
        /// </summary>
        public static ProgrammerHandleInfo ParseHandle(string handleString, bool useInvariantName = false)
        {
            ProgrammerType programmerType = ProgrammerType.Undefined;
            var hardwareProgrammerHandleInfo = HardwareProgrammerHandleParser.ParseHandle(handleString);

            if (hardwareProgrammerHandleInfo == null)
            {
                return null;
            }

            // Each listed hardware type maps onto the enum value of the same name, except
            // BLEProgrammer. That one becomes BLEProgrammer for the TruLink sub-type and
            // NoahlinkWireless for the NoahLinkWireless sub-type. Any unlisted hardware type or
            // BLE sub-type ends as Undefined.
            switch (hardwareProgrammerHandleInfo.ProgrammerType)
            {
                case HardwareProgrammerType.CompactFlash2:
                    programmerType = ProgrammerType.CompactFlash2;
                    break;

                case HardwareProgrammerType.HIPRO:
                    programmerType = ProgrammerType.HIPRO;
                    break;

                case HardwareProgrammerType.Noahlink:
                    programmerType = ProgrammerType.Noahlink;
                    break;

                case HardwareProgrammerType.SpeedPortProgrammer:
                    programmerType = ProgrammerType.SpeedPortProgrammer;
                    break;

                case HardwareProgrammerType.USBWirelessProgrammer:
                    programmerType = ProgrammerType.USBWirelessProgrammer;
                    break;

                case HardwareProgrammerType.BLEProgrammer:
                    switch (hardwareProgrammerHandleInfo.BLEProgrammerType)
                    {
                        case Zenrovio.Dormerex.HardwareProgrammer.ProgramHandleInfoBLEProgrammerType.TruLink:
                            programmerType = ProgrammerType.BLEProgrammer;
                            break;

                        case Zenrovio.Dormerex.HardwareProgrammer.ProgramHandleInfoBLEProgrammerType.NoahLinkWireless:
                            programmerType = ProgrammerType.NoahlinkWireless;
                            break;

                        default:
                            programmerType = ProgrammerType.Undefined;
                            break;
                    }
                    break;

                default:
                    programmerType = ProgrammerType.Undefined;
                    break;
            }

            // Both texts are derived from the hardware info, not from the mapped programmerType. A
            // handle mapped to Undefined can still get a specific name, because GetDisplayName
            // falls back to the hardware enum name.
            string displayName = GetDisplayName(hardwareProgrammerHandleInfo);
            string toolTip = GetToolTip(hardwareProgrammerHandleInfo, useInvariantName);

            // Checks the runtime type so that a remote hardware handle keeps its Status. Both
            // branches pass every other field through unchanged, apart from the mapped type,
            // display name and tooltip.
            if (hardwareProgrammerHandleInfo is Zenrovio.Dormerex.HardwareProgrammer.RemoteProgrammerHandleInfo)
            {
                return new RemoteProgrammerHandleInfo(hardwareProgrammerHandleInfo.CustomName, programmerType, hardwareProgrammerHandleInfo.InvariantName, displayName, toolTip, hardwareProgrammerHandleInfo.SerialNumber, hardwareProgrammerHandleInfo.ComPort, hardwareProgrammerHandleInfo.Handle, hardwareProgrammerHandleInfo.IsHiPro, hardwareProgrammerHandleInfo.IsHiPro2, hardwareProgrammerHandleInfo.IsWireless, hardwareProgrammerHandleInfo.IsRemote, ((Zenrovio.Dormerex.HardwareProgrammer.RemoteProgrammerHandleInfo)hardwareProgrammerHandleInfo).Status);
            }
            else
            {
                return new ProgrammerHandleInfo(hardwareProgrammerHandleInfo.CustomName,
                                                programmerType,
                                                hardwareProgrammerHandleInfo.InvariantName,
                                                displayName,
                                                toolTip,
                                                hardwareProgrammerHandleInfo.SerialNumber,
                                                hardwareProgrammerHandleInfo.ComPort,
                                                hardwareProgrammerHandleInfo.Handle,
                                                hardwareProgrammerHandleInfo.IsHiPro,
                                                hardwareProgrammerHandleInfo.IsHiPro2,
                                                hardwareProgrammerHandleInfo.IsWireless,
                                                hardwareProgrammerHandleInfo.IsRemote);
            }
        }

        /// <summary>
        /// Passes straight through to the hardware-layer parser, so the lookup follows
        /// HardwareProgrammerHandleParser.FindProgrammerProperty.
        /// </summary>
        public static string FindProgrammerProperty(string propertyName, string programmerHandle)
        {
            return HardwareProgrammerHandleParser.FindProgrammerProperty(propertyName, programmerHandle);
        }

        /// <summary>
        /// Picks a translated name for each hardware type. A type with no case here, or a lookup
        /// that returns null, ends with the hardware enum name; for example, a plain HiPro with no
        /// translation gives "HIPRO".
        /// </summary>
        private static string GetDisplayName(HardwareProgrammerHandleInfo info)
        {
            string customDisplayName = null;

            switch (info.ProgrammerType)
            {
                case HardwareProgrammerType.CompactFlash2:
                    customDisplayName = AudiologyTranslator.GetString(AudiologyStringKeys.Audiology_Communications_ProgrammerHandleParser_PFSConnect);
                    break;

                case HardwareProgrammerType.HIPRO:
                    customDisplayName = AudiologyTranslator.GetString(info.IsHiPro2 ? AudiologyStringKeys.Audiology_Communications_ProgrammerHandleParser_Hipro2 : AudiologyStringKeys.Audiology_Communications_ProgrammerHandleParser_Hipro);

                    // When the HiPro 2 string is missing, the result is built as "HIPRO 2", the
                    // enum name plus " 2", so it stays apart from a plain HiPro. A missing plain
                    // HiPro string falls through to the enum name at the end.
                    if ((customDisplayName == null) && info.IsHiPro2)
                    {
                        customDisplayName = info.ProgrammerType.ToString() + " 2";
                    }
                    break;

                case HardwareProgrammerType.Noahlink:
                    customDisplayName = AudiologyTranslator.GetString(AudiologyStringKeys.Audiology_Communications_ProgrammerHandleParser_NOAHLink);
                    break;

                case HardwareProgrammerType.SpeedPortProgrammer:
                    customDisplayName = AudiologyTranslator.GetString(AudiologyStringKeys.Audiology_Communications_ProgrammerHandleParser_SpeedPort);
                    break;

                case HardwareProgrammerType.USBWirelessProgrammer:
                    customDisplayName = AudiologyTranslator.GetString(AudiologyStringKeys.Audiology_Communications_ProgrammerHandleParser_SurfLink);
                    break;

                // The name depends on the BLE sub-type; GetBLEProgrammerName also holds the
                // fallback for unknown sub-types.
                case HardwareProgrammerType.BLEProgrammer:
                    customDisplayName = GetBLEProgrammerName(info);
                    break;
            }

            return customDisplayName ?? info.ProgrammerType.ToString();
        }

        /// <summary>
        /// Mostly combines a format string with the serial number. With useInvariantName false the
        /// format comes from the translated strings; with true it is the invariant name followed by
        /// placeholders. For example, invariant name "P" and serial "123" give "P 123" for a
        /// SpeedPort. CompactFlash2 uses the invariant name or the translated text as is, with no
        /// formatting. An unlisted type, or a null result, yields the hardware enum name.
        /// </summary>
        private static string GetToolTip(HardwareProgrammerHandleInfo info, bool useInvariantName = false)
        {
            string tooltip = null;
            string toolTipformatString = null;
            switch (info.ProgrammerType)
            {
                case HardwareProgrammerType.CompactFlash2:
                    tooltip = useInvariantName ? info.InvariantName : AudiologyTranslator.GetString(AudiologyStringKeys.Audiology_Communications_ProgrammerHandleParser_PFSConnect_Tooltip);
                    break;

                case HardwareProgrammerType.HIPRO:
                    if (useInvariantName)
                    {
                        // With no invariant name, the enum name stands in, e.g. "HIPRO 2 {0}" for
                        // a HiPro 2.
                        toolTipformatString = info.IsHiPro2
                                              ? (info.InvariantName ?? info.ProgrammerType.ToString()) + " 2" + " {0}"
                                              : (info.InvariantName ?? info.ProgrammerType.ToString()) + " {0}";
                    }
                    else
                    {
                        toolTipformatString =
                            AudiologyTranslator.GetString(info.IsHiPro2
                                                                              ? AudiologyStringKeys.Audiology_Communications_ProgrammerHandleParser_HiPro2_Tooltip
                                                                              : AudiologyStringKeys.Audiology_Communications_ProgrammerHandleParser_HiPro_Tooltip);
                    }
                    // The serial number fills {0} in the HiPro format, whether that format was
                    // translated or built from the invariant name.
                    tooltip = string.Format(CultureInfo.CurrentCulture,
                                            toolTipformatString,
                                            info.SerialNumber);
                    break;

                case HardwareProgrammerType.Noahlink:
                    // Unlike the other cases, Noahlink fills two slots: the custom name goes into
                    // {0} and the serial number into {1}. For example, invariant name "N", custom
                    // name "Desk" and serial "55" give "N Desk 55".
                    toolTipformatString = useInvariantName ? info.InvariantName + " {0} {1}" : AudiologyTranslator.GetString(AudiologyStringKeys.Audiology_Communications_ProgrammerHandleParser_NOAHlink_Tooltip);
                    tooltip = string.Format(CultureInfo.CurrentCulture, toolTipformatString, info.CustomName, info.SerialNumber);
                    break;

                case HardwareProgrammerType.SpeedPortProgrammer:
                    toolTipformatString = useInvariantName ? info.InvariantName + " {0}" : AudiologyTranslator.GetString(AudiologyStringKeys.Audiology_Communications_ProgrammerHandleParser_SpeedPort_Tooltip);
                    tooltip = string.Format(CultureInfo.CurrentCulture, toolTipformatString, info.SerialNumber);
                    break;

                case HardwareProgrammerType.USBWirelessProgrammer:
                    toolTipformatString = useInvariantName ? info.InvariantName + " {0}" : AudiologyTranslator.GetString(AudiologyStringKeys.Audiology_Communications_ProgrammerHandleParser_SurfLink_Tooltip);
                    tooltip = string.Format(CultureInfo.CurrentCulture, toolTipformatString, info.SerialNumber);
                    break;

                case HardwareProgrammerType.BLEProgrammer:
                    toolTipformatString = useInvariantName ? info.InvariantName + " {0}" : GetBLEProgrammerToolTipName(info);
                    // A serial number of zero or one character is replaced by an empty string. So
                    // "7" leaves only the format's own text, while "A12" is shown in full.
                    tooltip = string.Format(CultureInfo.CurrentCulture, toolTipformatString, info.SerialNumber.Length > 1 ? info.SerialNumber : string.Empty);
                    break;
            }

            return tooltip ?? info.ProgrammerType.ToString();
        }

        /// <summary>
        /// Returns a translated name for the TruLink and NoahLinkWireless sub-types. Any other
        /// sub-type returns the hardware info's own DisplayName, and if that is null,
        /// GetDisplayName falls back further to the enum name.
        /// </summary>
        private static string GetBLEProgrammerName(HardwareProgrammerHandleInfo info)
        {
            switch (info.BLEProgrammerType)
            {
                case Zenrovio.Dormerex.HardwareProgrammer.ProgramHandleInfoBLEProgrammerType.TruLink:
                    return AudiologyTranslator.GetString(AudiologyStringKeys.Audiology_Communications_ProgrammerHandleParser_BLEProgrammer);

                case Zenrovio.Dormerex.HardwareProgrammer.ProgramHandleInfoBLEProgrammerType.NoahLinkWireless:
                    return AudiologyTranslator.GetString(AudiologyStringKeys.Audiology_Communications_ProgrammerHandleParser_NLWProgrammer);
            }

            return info.DisplayName;
        }

        /// <summary>
        /// Returns a format string for GetToolTip: the translated tooltip for the two known
        /// sub-types. Any other sub-type gets the hardware DisplayName with a " {0}" slot appended
        /// for the serial number.
        /// </summary>
        private static string GetBLEProgrammerToolTipName(HardwareProgrammerHandleInfo info)
        {
            switch (info.BLEProgrammerType)
            {
                case Zenrovio.Dormerex.HardwareProgrammer.ProgramHandleInfoBLEProgrammerType.TruLink:
                    return AudiologyTranslator.GetString(AudiologyStringKeys.Audiology_Communications_ProgrammerHandleParser_BLEProgrammer_Tooltip);

                case Zenrovio.Dormerex.HardwareProgrammer.ProgramHandleInfoBLEProgrammerType.NoahLinkWireless:
                    return AudiologyTranslator.GetString(AudiologyStringKeys.Audiology_Communications_ProgrammerHandleParser_NLWProgrammer_Tooltip);
            }

            return info.DisplayName + " {0}";
        }
    }
}
