/*
 * Callback signature that takes a synch flag and an integer current position.
 */
using Zenrovio.Dormerex.Audiology.Instrument;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
    public delegate void DTMFChangeEventHandler(bool synch, int currentPosition);
}
