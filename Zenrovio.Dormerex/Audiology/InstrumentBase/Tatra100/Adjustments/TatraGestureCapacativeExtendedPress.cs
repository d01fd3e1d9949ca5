/*
 * Reuses the extended-press gesture behaviour unchanged and only reports itself as the capacitive
 * extended-press gesture type.
 */
using Audiology.InstrumentBase.Tatra100;
using Zenrovio.Dormerex.Audiology.Instrument;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100.Adjustments
{
    public class TatraGestureCapacativeExtendedPress : TatraGestureExtendedPress
    {
        public override UserControlGesture GestureType { get { return UserControlGesture.CapacativeExtendedPress; } }
    }
}
