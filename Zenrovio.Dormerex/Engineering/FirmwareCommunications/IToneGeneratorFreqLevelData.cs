/*
 * Holds one tone's settings, all read-write, with the same fields the ToneFactory overloads take
 * as parameters.
 */
namespace Zenrovio.Dormerex.Engineering.FirmwareCommunications
{
    public interface IToneGeneratorFreqLevelData
    {
        double Frequency { get; set; }
        double LevelInDBFS { get; set; }
        double LevelInDBSPL { get; set; }
        bool Rewind { get; set; }
        double AcousticSensitivity { get; set; }
    }
}
