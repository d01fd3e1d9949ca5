/*
 * Inherits all capacitive touch behaviour and changes only the reported gesture type, to
 * SP_With_MP_Parameters.
 */
using Audiology.InstrumentBase.Tatra100;
using Zenrovio.Dormerex.Audiology.Instrument;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100.Adjustments
{
    public class TatraGestureShortPressWithCapacativeParameters : TatraGestureCapacativeTouch
    {
        public override UserControlGesture GestureType { get { return UserControlGesture.SP_With_MP_Parameters; } }
    }
}
