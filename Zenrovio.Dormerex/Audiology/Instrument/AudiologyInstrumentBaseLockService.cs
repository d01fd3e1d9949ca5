/*
 * Manages the lock code, subscription flag and release version held in a shared fitting MDA
 * object. SetLockCode stores a positive code, turns the subscription flag on and moves release
 * version 1 to 3 or 2 to 4. ClearLockCode stores zero, turns the flag off and moves 3 back to 1
 * and 4 back to 2. SubscriptionEnabledChanged fires when the flag actually changes and again after
 * each undo deserialization of the MDA.
 */
using System;
using Zenrovio.Dormerex.Audiology.Instrument.InstrumentServices;

namespace Zenrovio.Dormerex.Audiology.Instrument
{
  internal class AudiologyInstrumentBaseLockService : IInstrumentLockService
  {
    public AudiologyInstrumentBaseLockService(IFittingMdaV1 mda)
    {
      fittingMda = mda;
      // The MDA keeps a reference to this service through this handler until Dispose removes it.
      fittingMda.FittingMDADeserializedForUndo += AudiologyInstrumentBaseLockService_FittingMDADeserializedForUndo;
    }

    public void SetLockCode(int haLockCode)
    {
      SetLockCode(haLockCode, false);
      SetSubscriptionEnabled(true);
      SetReleaseVersion();
    }

    public int GetLockCode()
    {
      return fittingMda.HaLockCode;
    }

    public void ClearLockCode()
    {
      SetLockCode(0, true);
      SetSubscriptionEnabled(false);
      ResetReleaseVersion();
    }

    public bool GetSubscriptionEnabled()
    {
      return fittingMda.SubscriptionEnabled;
    }

    public void SetSubscriptionEnabled(bool val)
    {
      if (fittingMda.SubscriptionEnabled != val)
      {
        fittingMda.SubscriptionEnabled = val;
        // Arguments are old, new, new as 0 or 1, so enabling sends (0, 1, 1) and disabling sends
        // (1, 0, 0).
        if (SubscriptionEnabledChanged != null)
          SubscriptionEnabledChanged(this, new AdjustmentPositionChangeAttemptedEventArgs(Convert.ToInt32(!val), Convert.ToInt32(val), Convert.ToInt32(val)));
      }
    }

    public event EventHandler<AdjustmentPositionChangeAttemptedEventArgs> SubscriptionEnabledChanged;

    private void SetLockCode(int haLockCode, bool allowAllZeros)
    {
      // Only ClearLockCode passes true; with false, zero and negative codes throw before the
      // subscription flag or release version is touched.
      if (allowAllZeros || haLockCode > 0)
        fittingMda.HaLockCode = haLockCode;
      else
        throw new AudiologyException("HA Lock Code cannot be zero.");
    }

    private void AudiologyInstrumentBaseLockService_FittingMDADeserializedForUndo(object sender, EventArgs e)
    {
      // The previous value is not known here, so all three arguments carry the restored value.
      int subEnabled = Convert.ToInt32(fittingMda.SubscriptionEnabled);
      if (SubscriptionEnabledChanged != null)
      {
        SubscriptionEnabledChanged(this, new AdjustmentPositionChangeAttemptedEventArgs(subEnabled, subEnabled, subEnabled));
      }
    }

    private void SetReleaseVersion()
    {
      if (this.fittingMda.ReleaseVersion == 2)
      {
        this.fittingMda.SetReleaseVersionFittingMDA(4);
      }

      if (this.fittingMda.ReleaseVersion == 1)
      {
        this.fittingMda.SetReleaseVersionFittingMDA(3);
      }
    }

    private void ResetReleaseVersion()
    {
      if (this.fittingMda.ReleaseVersion == 4)
      {
        this.fittingMda.SetReleaseVersionFittingMDA(2);
      }

      if (this.fittingMda.ReleaseVersion == 3)
      {
        this.fittingMda.SetReleaseVersionFittingMDA(1);
      }
    }


    #region IDisposable Members
    public void Dispose()
    {
      fittingMda.FittingMDADeserializedForUndo -= AudiologyInstrumentBaseLockService_FittingMDADeserializedForUndo;
    }
    #endregion

    private IFittingMdaV1 fittingMda;
  }
}
