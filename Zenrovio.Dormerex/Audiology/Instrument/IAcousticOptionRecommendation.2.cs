using Zenrovio.Dormerex.Audiology.Definition;

namespace Zenrovio.Dormerex.Audiology.Instrument
{
    public partial interface IAcousticOptionRecommendation
    {
    }
}
