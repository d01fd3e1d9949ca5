/*
 * Exposes an adjustment's tooltip text in a side-qualified form and a base form.
 */
namespace Zenrovio.Dormerex.Audiology.Instrument
{
    public interface IToolTipAdjustment
    {
        string ToolTipTextWithSide { get; }
        string ToolTipTextBase { get; }
    }
}
