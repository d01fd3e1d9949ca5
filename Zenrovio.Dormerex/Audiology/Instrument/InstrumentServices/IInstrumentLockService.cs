using System;

namespace Zenrovio.Dormerex.Audiology.Instrument.InstrumentServices
{
    /// <summary>
    /// This service provides a mechanism for locking and unlocking the device. 
    /// </summary>
    public interface IInstrumentLockService : IInstrumentService, IDisposable
    {
        /// <summary>
        /// Lock code stored on the device; ClearLockCode removes it.
        /// </summary>
        void SetLockCode(int lockCode);

        int GetLockCode();

        void ClearLockCode();

        /// <summary>
        /// The subscription enabled state; changes raise SubscriptionEnabledChanged.
        /// </summary>
        bool GetSubscriptionEnabled();

        void SetSubscriptionEnabled(bool val);

        event EventHandler<AdjustmentPositionChangeAttemptedEventArgs> SubscriptionEnabledChanged;
    }
}
