/*
 * Pairs a beep-tone adjustment value with a list of voice-set phrases as one plain value type.
 */
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;
using System.Collections.Generic;
using Zenrovio.Dormerex.Engineering.Instrument;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
    public struct AdjustmentPhraseType
    {
        public PresentationBeepToneAdjustment VoicePhraseAdjustmentType;
        public List<VoiceSetPhrase> VoiceSetPhrases;
    }
}
