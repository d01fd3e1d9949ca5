/*
 * Reads and writes the receiver type stored on a fitting MDA object, adding no validation or
 * events of its own.
 */
using System;
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.Instrument.InstrumentServices;

namespace Zenrovio.Dormerex.Audiology.Instrument
{
  internal class AudiologyInstrumentBaseReceiverTypeService : IReceiverTypeService
  {
    public AudiologyInstrumentBaseReceiverTypeService(IFittingMdaV1 mda)
    {
      fittingMda = mda;
    }

    public RICReceiverTypeEnum GetReceiverType()
    {
      return fittingMda.RICReceiverType;
    }

    public void SetReceiverType(RICReceiverTypeEnum receiverType)
    {
      fittingMda.RICReceiverType = receiverType;
    }

    #region IDisposable Members
    /// <summary>
    /// Unlike the lock service, no MDA event is subscribed, so there is nothing to release.
    /// </summary>
    public void Dispose()
    {
    }
    #endregion

    private IFittingMdaV1 fittingMda;
  }
}
