/*
 * A memory adjustment that converts between its parameters and a DirectionalityMode in both
 * directions.
 */
namespace Zenrovio.Dormerex.Audiology.Instrument
{
    public interface IDirectionalityAdjustment : IMemoryAdjustment
    {
        DirectionalityMode GetModeFromParameters();

        void SetParametersForMode(DirectionalityMode dirMode);
    }
}
