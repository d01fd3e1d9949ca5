/*
 * Debug command set from IProgrammer.GetWirelessDebugCommands: logging switch and level,
 * configuration dump as XML, and a protocol error control mask.
 */
using System.Xml;

namespace Zenrovio.Dormerex.HardwareProgrammer
{
    public interface IWirelessProgrammerDebug
    {
        bool IsLoggingEnabled { get; }

        ushort FirmwareLoggingLevel { get; }

        void EnableLogging(bool EnableLogging);

        void EnableLogging(bool EnableLogging, ushort FirmwareLoggingLevel);

        XmlDocument GetUSBWirelesssProgrammerConfiguration();

        void SetProtocolErrorControlMask(byte errorControlMask);
    }
}
