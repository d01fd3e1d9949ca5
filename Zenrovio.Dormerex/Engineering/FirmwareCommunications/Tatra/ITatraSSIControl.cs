/*
 * Sets up one SSI transfer from a target block, a SlaveCommands code, a byte offset and a byte
 * length. Its Int32 control fields share names with SSIOffset members.
 */
using System;
using Zenrovio.Dormerex.Engineering.Firmware.Memory.Interfaces;

namespace Zenrovio.Dormerex.Engineering.FirmwareCommunications.Tatra
{
    public interface ITatraSSIControl
    {
        void InitBlockTransfer(IMemoryBlockData targetBlock, SlaveCommands command, int byteOffset, int byteLength);

        Int32 SlaveCommand { get; set; }
        Int32 SSIBufferAddress { get; set; }
        Int32 SSIStatus { get; }
        Int32 TargetAddress { get; set; }
        Int32 TargetMemorySpec { get; set; }
        Int32 TransferLength { get; set; }

        byte[] Image { get; }
    }
}
