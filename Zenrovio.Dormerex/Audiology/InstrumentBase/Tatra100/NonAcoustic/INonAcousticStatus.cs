/*
 * Lets a caller report that a best fit has been executed.
 */
namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100.NonAcoustic
{
    public interface INonAcousticStatus
    {
        void ExecutedBestFit();
    }
}
