/*
 * Exposes three unsigned timing values and an SSI byte stream whose out flag reports whether it
 * repeats.
 */
using System;

namespace Zenrovio.Dormerex.Engineering.FirmwareCommunications
{
    public interface IToneGenDigitalData
    {
        uint DigitalInterStimulusInterval { get; }
        uint DigitalRampDuration { get; }
        uint DigitalToneDuration { get; }
        Byte[] GetSSIDataStream(out Boolean repeats);
    }
}
