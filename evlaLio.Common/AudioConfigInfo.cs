/*
 * Converts an audio configuration between typed properties and a raw byte payload, with mute state
 * in byte 0, volume in byte 1 and an optional noise-control flag in byte 2. The static
 * SupportsNoiseControl flag picks the payload length when writing. Reading a payload sets that
 * flag from the payload's length, so SetStateFromByteData on one instance changes how every
 * instance serializes.
 */
using System;

namespace evlaLio.Common
{
    public class AudioConfigInfo
    {
        static readonly int JacksonNumberOfBytes = 3;
        static readonly int HaloNumberOfBytes = 2;
        static readonly int MuteStateIndex = 0;
        static readonly int VolumeIndex = 1;
        static readonly int NoiseControlIndex = 2;


        public static bool SupportsNoiseControl { get; set; }
        public int MuteState { get; set; }
        public int Volume { get; set; }
        public bool NoiseControl { get; set; }

        public byte[] GetBytesToWrite
        {
            get
            {
                byte[] result;

                if (SupportsNoiseControl)
                {
                    result = new byte[JacksonNumberOfBytes];
                    // Convert.ToByte on a bool writes 1 for true and 0 for false.
                    result[NoiseControlIndex] = Convert.ToByte(NoiseControl);
                }
                else
                    result = new byte[HaloNumberOfBytes];

                // In an unchecked context the casts keep only the low byte, so a Volume of 300 is
                // written as 44.
                result[MuteStateIndex] = (byte)MuteState;
                result[VolumeIndex] = (byte)Volume;
                return result;
            }
        }

        public void SetStateFromByteData(byte[] audioConfigBytes)
        {
            // Any length other than 3 is read as the two-byte form. An array shorter than 2 throws
            // IndexOutOfRangeException on the reads below.
            if (audioConfigBytes.Length == JacksonNumberOfBytes)
            {
                // Any nonzero byte becomes true.
                NoiseControl = Convert.ToBoolean(audioConfigBytes[NoiseControlIndex]);
                SupportsNoiseControl = true;
            }
            else
                SupportsNoiseControl = false;

            MuteState = audioConfigBytes[MuteStateIndex];
            Volume = audioConfigBytes[VolumeIndex];
        }
    }
}
