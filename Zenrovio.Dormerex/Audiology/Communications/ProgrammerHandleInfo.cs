/*
 * Holds the parsed details of a programmer handle as read-only values. They are set once through a
 * constructor and have no public setters afterwards. RemoteProgrammerHandleInfo keeps the same
 * values and adds a status string. ProgrammerHandleParser.ParseHandle builds both kinds from a
 * handle string.
 */
namespace Zenrovio.Dormerex.Audiology.Communications
{
    public class ProgrammerHandleInfo
    {
        /// <summary>
        /// Chains to the full constructor with isHiPro2 fixed to false. Callers that pass no HiPro
        /// 2 flag therefore always get IsHiPro2 false.
        /// </summary>
        public ProgrammerHandleInfo(string customName, ProgrammerType programmerType, string invariantName, string displayName, string toolTip, string serialNumber, string comPort, string handle, bool isHiPro, bool isWireless, bool isRemote)
            : this(customName, programmerType, invariantName, displayName, toolTip, serialNumber, comPort, handle, isHiPro, false, isWireless, isRemote)
        {
        }

        public ProgrammerHandleInfo(string customName, ProgrammerType programmerType, string invariantName, string displayName, string toolTip, string serialNumber, string comPort, string handle, bool isHiPro, bool isHiPro2, bool isWireless, bool isRemote)
        {
            this.CustomName = customName;
            this.ProgrammerType = programmerType;
            InvariantName = invariantName;
            DisplayName = displayName;
            ToolTip = toolTip;
            SerialNumber = serialNumber;
            ComPort = comPort;
            Handle = handle;
            IsHiPro = isHiPro;
            IsHiPro2 = isHiPro2;
            IsWireless = isWireless;
            IsRemote = isRemote;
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
        /// False only for USBWirelessProgrammer, BLEProgrammer and NoahlinkWireless. Undefined, and
        /// any other value, falls to the default and gives true.
        /// </summary>
        public bool IsDetectableWhenOpen
        {
            get
            {
                switch (this.ProgrammerType)
                {
                    case ProgrammerType.USBWirelessProgrammer: return false;
                    case ProgrammerType.BLEProgrammer: return false;
                    case ProgrammerType.NoahlinkWireless: return false;
                    default: return true;
                }
            }
        }
    }

    public class RemoteProgrammerHandleInfo : ProgrammerHandleInfo
    {
        /// <summary>
        /// Like the base class's short constructor, this passes isHiPro2 as false and then adds the
        /// status.
        /// </summary>
        public RemoteProgrammerHandleInfo(string customName, ProgrammerType programmerType, string invariantName, string displayName, string toolTip, string serialNumber, string comPort, string handle, bool isHiPro, bool isWireless, bool isRemote, string status)
            : this(customName, programmerType, invariantName, displayName, toolTip, serialNumber, comPort, handle, isHiPro, false, isWireless, isRemote, status)
        {
        }

        public RemoteProgrammerHandleInfo(string customName, ProgrammerType programmerType, string invariantName, string displayName, string toolTip, string serialNumber, string comPort, string handle, bool isHiPro, bool isHiPro2, bool isWireless, bool isRemote, string status)
            : base(customName, programmerType, invariantName, displayName, toolTip, serialNumber, comPort, handle, isHiPro, isHiPro2, isWireless, isRemote)
        {
            Status = status;
        }

        /// <summary>
        /// Holds the value given at construction. ParseHandle passes in the Status of the
        /// hardware-layer remote handle info.
        /// </summary>
        public string Status { get; private set; }
    }
}
