/*
 * Exposes one read-only flag telling whether balance control is enabled.
 */
namespace Zenrovio.Dormerex.Audiology.Instrument
{
    public interface IBalanceControlEnabledAdjustment
    {
        bool IsBalanceControlEnabled { get; }
    }
}
