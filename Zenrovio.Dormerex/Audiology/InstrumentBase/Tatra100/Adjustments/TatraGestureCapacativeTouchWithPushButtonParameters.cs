/*
 * Behaves exactly as the short-press gesture but reports the SP_And_LP_With_MP_Parameters gesture
 * type to callers.
 */
using Zenrovio.Dormerex.Audiology.Instrument;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100.Adjustments
{
    public class TatraGestureCapacativeTouchWithPushButtonParameters : TatraGestureShortPress
    {
        public override UserControlGesture GestureType { get { return UserControlGesture.SP_And_LP_With_MP_Parameters; } }
    }
}
