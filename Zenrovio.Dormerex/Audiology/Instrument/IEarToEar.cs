/*
 * Reports a child adjustment's position and enabled state; it can disable itself and suppress
 * child changes.
 */
namespace Zenrovio.Dormerex.Audiology.Instrument
{
    public interface IEarToEar
    {
        int ChildAdjustmentPosition();
        bool ChildAdjustmentEnabled();

        void Disable();

        bool SupressChildAdjustmentChanges
        {
            get;
            set;
        }
    }
}
