using System;
using Zenrovio.Dormerex.Audiology.Definition;

namespace Zenrovio.Dormerex.Audiology.Instrument.InstrumentServices
{
    /// <summary>
    /// Defines functionality for getting and setting the receiver type
    /// </summary>
    public interface IReceiverTypeService : IInstrumentService, IDisposable
    {
        /// <summary>
        /// Reads and writes the receiver type of a RIC device.
        /// </summary>
        RICReceiverTypeEnum GetReceiverType();

        /// <summary>
        /// Sets the type on the instrument.
        /// </summary>
        void SetReceiverType(RICReceiverTypeEnum receiverType);
    }
}
