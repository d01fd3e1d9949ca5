/*
 * Common contract for the programmer objects that ProgrammerFactory builds from a type's config
 * entry. After loading, ProgrammerFactory.Create calls Configure with a handle, when one is
 * available, before returning the instance. The other members open and close the device, pick the
 * active channel and protocol, report versions and traffic counts, and hand out the wireless and
 * wireless-debug command sets.
 */
using Zenrovio.Dormerex.Engineering;
using System.Collections.Generic;

namespace Zenrovio.Dormerex.HardwareProgrammer
{
    public interface IProgrammer
    {
        ProgrammerType Type { get; }
        ProtocolIdentifier ProtocolId { get; }

        ProgrammerHandle Handle { get; }

        ulong ActiveChannel { get; }

        uint LoginHandle { get; }

        void Open();

        void Close();

        void Configure(ProgrammerHandle handle);

        IProtocolDriver GetActiveProtocolDriver();

        void SetActiveChannel(ulong channel);

        void InitializeProtocol(ProtocolIdentifier protocol);

        bool IsInstrumentConnected(ulong channel);

        bool IsProgrammerConnected();

        void GetCommunicationStatistics(out ulong txBytes, out ulong rxBytes, bool resetCounts);

        string GetSerialNumber();

        string GetFirmwareVersion();

        string GetHardwareVersion();

        Dictionary<string, System.Version> GetProgrammerVersionInfo();

        void PowerCycleInstrument(ulong channel);

        void SetCommunicationSpeed(ProgrammerCommunicationsSpeed commSpeed);

        IWirelessProgrammer GetWirelessCommands();

        IWirelessProgrammerDebug GetWirelessDebugCommands();

        ulong[] GetActiveChannels();
    }
}
