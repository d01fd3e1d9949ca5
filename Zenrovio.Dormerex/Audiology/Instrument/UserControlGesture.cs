using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;

namespace Zenrovio.Dormerex.Audiology.Instrument
{
    /// <summary>
    /// Defines recognized user gestures.
    /// </summary>
    [SuppressMessage("Microsoft.Design", "CA1027:MarkEnumsWithFlags")]
    public enum UserControlGesture
    {
        /// <summary>
        /// Indicates an initialized/unknown state.
        /// </summary>
        Unknown = 0,

        /// <summary>
        /// Push button short press
        /// </summary>
        PushButtonShortPress,

        /// <summary>
        /// Rocker switch short press
        /// </summary>
        RockerShortPress,

        /// <summary>
        /// Capacitive switch short press
        /// </summary>
        CapacativeShortPress,

        /// <summary>
        /// Push button extended press
        /// </summary>
        PushButtonExtendedPress,

        /// <summary>
        /// Rocker switch extended press
        /// </summary>
        RockerExtendedPress,

        /// <summary>
        /// Capacitive switch extended press
        /// </summary>
        CapacativeExtendedPress,

        /// <summary>
        /// Push button long press
        /// </summary>
        PushButtonLongPress,

        /// <summary>
        /// Capacitive switch long press
        /// </summary>
        CapacativeLongPress,

        /// <summary>
        /// Capacitive sweep up then down
        /// </summary>
        CapacativeSweep,

        /// <summary>
        /// Analog Potentiometer rotary
        /// </summary>
        AnalogRotate,

        /// <summary>
        /// Digital Rotary
        /// </summary>
        DigitalRotate,
        BeepTonesCapSwitch = 1100,
        GestureCapacativeSweep = CapacativeSweep,
        ShortPressBoth = 1101,

        /// <summary>
        /// Short press taking the memory push button parameters (values apart from the other additions)
        /// </summary>
        SP_With_MP_Parameters = 120,

        /// <summary>
        /// Short and long press taking the memory push button parameters
        /// </summary>
        SP_And_LP_With_MP_Parameters = 121,

        /// <summary>
        /// Capacitive switch hold
        /// </summary>
        CapacitiveHold = 122
    }
}
