using System;

namespace Zenrovio.Dormerex.Engineering.Data
{
    /// <summary>
    /// One entry of a voice notification directory: where a phrase's wave data starts in the
    /// instrument, its length in words, its time offset, and which phrase and voice set index it is.
    /// </summary>
    public class VoiceNotificationDirectoryEntry
    {
        public VoiceNotificationDirectoryEntry(UInt32 address, UInt16 length, double timeOffset, UInt16 phraseID, UInt16 voiceSetIndex)
        {
            this.Address = address;
            this.Length = length;
            this.TimeOffset = timeOffset;
            this.PhraseID = phraseID;
            this.VoiceSetIndex = voiceSetIndex;
        }

        public UInt32 Address { get; private set; }

        public UInt16 Length { get; private set; }

        public double TimeOffset { get; private set; }

        public UInt16 PhraseID { get; private set; }

        public UInt16 VoiceSetIndex { get; private set; }
    }
}
