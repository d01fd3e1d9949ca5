/*
 * Declares BLE-only programmer operations: listing known device addresses, discovering one aid at
 * a given address, and setting connection timing for a programmer channel.
 */
using System.Collections.Generic;

namespace Zenrovio.Dormerex.HardwareProgrammer
{
    /// <summary>
    /// Programmer interface specific for BLE programmers
    /// </summary>
    public interface IBLEWirelessProgrammer
    {
        List<string> GetAllBLEAddresses();
        AidDiscoveryData DiscoverOneAid(string addr);
        void UpdateConnectionInterval(ProgrammerChannel channel, ushort minConnectionInterval, ushort maxConnectionInterval, ushort supervisionTimeout, ushort slaveLatency, int timeToWaitForConnection);
    }
}
