/*
 * Declares restoring an instrument's factory settings and setting its gains afterwards as two
 * separate calls.
 */
namespace Zenrovio.Dormerex.Audiology.Instrument
{
    public interface IFactorySettings
    {
        void RestoreFactorySettings(IAudiologyInstrument ai);

        void SetGainsAfterRestoringFactorySettings(IAudiologyInstrument ai);
    }
}
