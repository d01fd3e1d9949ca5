using Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100.BestFit;

namespace Zenrovio.Dormerex.Audiology.Instrument.Lion
{
    /// <summary>
    /// The Lion flagship's best fit (named for it in BestFit.config): the Tatra best fit, but the
    /// Lion's fitting record (the V6 layout) keeps no threshold spectrum type or expansion mode of a
    /// memory, so a fitted memory only takes the aid out of test mode.
    /// </summary>
    public class LionFlagshipBestFitService : Tatra2GainControlBestFitService
    {
        protected override void SetFittingMDA(IAudiologyInstrument instrument, int Memory)
        {
            var fitting = (IFittingMdaV1)instrument.FittingMDA;
            if (fitting.AidInTestMode && Memory == 0)
            {
                fitting.AidInTestMode = false;
            }
        }
    }
}
