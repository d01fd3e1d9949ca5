using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;

namespace Zenrovio.Dormerex.Engineering.FirmwareCommunications
{
    /// <summary>
    /// Interface to the communications protocol remote side
    /// </summary>
    public static class IRemoteableFirmwareProtocolExtensions
    {
        /// <summary>
        /// Writing of enumerated type of memory.
        /// </summary>
        /// <param name="remoteableProtocol"></param>
        /// <param name="instrumentHandle"></param>
        /// <param name="firmwareDef"></param>
        /// <param name="memType"></param>
        /// <param name="commit"></param>
        /// <param name="verify"></param>
        public static void Write(this IRemoteableFirmwareProtocol remoteableProtocol, InstrumentHandle instrumentHandle, FirmwareDefinition firmwareDef, MemoryTypeID[] memType, bool commit, bool verify)
        {
            // Memory types are written one at a time, in array order, with forceWrite always
            // false. An exception stops the loop, and the types already written stay written.
            foreach (MemoryTypeID type in memType)
            {
                remoteableProtocol.Write(instrumentHandle, firmwareDef, type, commit, verify, false);
            }
        }

        /// <summary>
        /// Writing of enumerated type of memory.
        /// </summary>
        /// <param name="remoteableProtocol"></param>
        /// <param name="instrumentHandle"></param>
        /// <param name="firmwareDef"></param>
        /// <param name="memType"></param>
        /// <param name="commit"></param>
        /// <param name="verify"></param>
        public static void Write(this IRemoteableFirmwareProtocol remoteableProtocol, InstrumentHandle instrumentHandle, FirmwareDefinition firmwareDef, int[] memType, bool commit, bool verify)
        {
            foreach (int type in memType)
            {
                // Integers are cast to MemoryTypeID without range checking, so values outside the
                // enum are passed on unchanged.
                remoteableProtocol.Write(instrumentHandle, firmwareDef, (MemoryTypeID)type, commit, verify, false);
            }
        }

    }
}
