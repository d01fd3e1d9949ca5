/*
 * Describes a tone sequence with shared timing values, a minimum sequence count and a list of
 * per-tone frequency and level entries.
 */
using System.Collections.Generic;

namespace Zenrovio.Dormerex.Engineering.FirmwareCommunications
{
    public interface IToneGeneratorCommandData
    {
        double InterStimulusInterval { get; set; }
        double RampDuration { get; set; }
        double ToneDuration { get; set; }
        int MinSequenceCount { get; set; }
        List<IToneGeneratorFreqLevelData> ToneGeneratorFreqLevelData { get; set; }

        /// <summary>
        /// The overloads differ only in parameter count, so two doubles and a bool bind to the dBFS
        /// form, and a level in dB SPL needs the acoustic sensitivity beside it.
        /// </summary>
        IToneGeneratorFreqLevelData ToneFactory(double Frequency, bool rewind);
        IToneGeneratorFreqLevelData ToneFactory(double Frequency, double levelInSpl, double acousticSensitivity, bool rewind );
        IToneGeneratorFreqLevelData ToneFactory(double Frequency, double levelInDBFS, bool rewind);
    }
}
