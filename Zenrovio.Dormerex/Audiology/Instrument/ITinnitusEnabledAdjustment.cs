/*
 * Lets an adjustment report whether tinnitus control is enabled for it.
 */
namespace Zenrovio.Dormerex.Audiology.Instrument
{
    public interface ITinnitusEnabledAdjustment
    {
        bool IsTinnitusControlEnabled { get; }
    }
}
