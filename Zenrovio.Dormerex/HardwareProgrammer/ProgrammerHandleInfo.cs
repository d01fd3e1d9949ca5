/*
 * Holds the facts about one programmer that ProgrammerHandleParser pulls out of a handle string:
 * names, type, serial number, COM port, the raw handle text, and the HiPro, wireless and remote
 * flags. All values are fixed at construction. A remote variant adds a status string, and the BLE
 * subtype is worked out on demand from the custom name.
 */
using System;

namespace Zenrovio.Dormerex.HardwareProgrammer
{
    public class ProgrammerHandleInfo
    {
        /// <summary>
        /// Shorter signature without the HiPro2 flag; it forwards false for it.
        /// </summary>
        public ProgrammerHandleInfo(string customName, ProgrammerType programmerType, string invariantName, string serialNumber, string comPort, string handle, bool isHiPro, bool isWireless, bool isRemote)
            : this(customName, programmerType, invariantName, serialNumber, comPort, handle, isHiPro, false, isWireless, isRemote)
        {
        }

        public ProgrammerHandleInfo(string customName, ProgrammerType programmerType, string invariantName, string serialNumber, string comPort, string handle, bool isHiPro, bool isHiPro2, bool isWireless, bool isRemote)
        {
            this.CustomName = customName; this.ProgrammerType = programmerType; this.InvariantName = invariantName; this.SerialNumber = serialNumber; this.ComPort = comPort; this.Handle = handle;
            this.IsHiPro = isHiPro;
            this.IsHiPro2 = isHiPro2;
            this.IsWireless = isWireless;
            this.IsRemote = isRemote;
        }

        public string CustomName { get; private set; }
        public ProgrammerType ProgrammerType { get; private set; }
        public string InvariantName { get; private set; }
        public string DisplayName { get; private set; }
        public string ToolTip { get; private set; }
        public string SerialNumber { get; private set; }
        public string ComPort { get; private set; }
        public string Handle { get; private set; }
        public bool IsHiPro { get; private set; }
        public bool IsHiPro2 { get; private set; }
        public bool IsWireless { get; private set; }
        public bool IsRemote { get; private set; }

        /// <summary>
        /// Only BLEProgrammer handles are split further, by a case-insensitive prefix of
        /// CustomName. A name starting with noahlink gives NoahLinkWireless, one starting with
        /// bluegiga gives TruLink, and any other gives Unknown. A null CustomName on a BLE handle
        /// throws.
        /// </summary>
        public ProgramHandleInfoBLEProgrammerType BLEProgrammerType
        {
            get
            {
                if (ProgrammerType == HardwareProgrammer.ProgrammerType.BLEProgrammer)
                { 
                    if (CustomName.ToLowerInvariant().StartsWith("noahlink"))
                        return ProgramHandleInfoBLEProgrammerType.NoahLinkWireless;
                    else if (CustomName.ToLowerInvariant().StartsWith("bluegiga"))
                        return ProgramHandleInfoBLEProgrammerType.TruLink;
                }
                return ProgramHandleInfoBLEProgrammerType.Unknown;
            }
        }
    }

    /// <summary>
    /// Unknown is also what non-BLE handles report.
    /// </summary>
    public enum ProgramHandleInfoBLEProgrammerType
    {
        Unknown,
        TruLink,
        NoahLinkWireless
    }

    public class RemoteProgrammerHandleInfo : ProgrammerHandleInfo
    {
        /// <summary>
        /// Same forwarding as the base class: HiPro2 defaults to false.
        /// </summary>
        public RemoteProgrammerHandleInfo(string customName, ProgrammerType programmerType, string invariantName, string serialNumber, string comPort, string handle, bool isHiPro, bool isWireless, bool isRemote, string status)
            : this(customName, programmerType, invariantName, serialNumber, comPort, handle, isHiPro, false, isWireless, isRemote, status)
        {
        }

        public RemoteProgrammerHandleInfo(string customName, ProgrammerType programmerType, string invariantName, string serialNumber, string comPort, string handle, bool isHiPro, bool isHiPro2, bool isWireless, bool isRemote, string status)
            : base(customName, programmerType, invariantName, serialNumber, comPort, handle, isHiPro, isHiPro2, isWireless, isRemote)
        {
            this.Status = status;
        }

        /// <summary>
        /// Filled from the handle's status property, which the parser passes only for remote
        /// programmers.
        /// </summary>
        public string Status { get; private set; }
    }
}
