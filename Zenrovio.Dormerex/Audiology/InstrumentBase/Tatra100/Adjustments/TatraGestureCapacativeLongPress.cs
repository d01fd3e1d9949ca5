/*
 * Keeps the long-press behaviour but identifies itself as the capacitive hold gesture type.
 */
using Zenrovio.Dormerex.Audiology.Instrument;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100.Adjustments
{
    public class TatraGestureCapacativeLongPress : TatraGestureLongPress
    {
        public override UserControlGesture GestureType { get { return UserControlGesture.CapacitiveHold; } }
    }
}
