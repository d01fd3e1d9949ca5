/*
 * Sets GainTarget to AverageGain minus MusicGainLimitFromGainTarget, for example 20 - 6 = 14, and
 * throws ArgumentNullException on a null adjustment.
 */
using System;

namespace Zenrovio.Dormerex.Audiology.Instrument
{
  public static class MusicChannelAdjustmentExtensions
  {
    public static void SetLowestGainTargetFromCurrentAverageGain(this IMusicChannelAdjustment adjustment)
    {
      if (adjustment == null)
      {
        throw new ArgumentNullException("adjustment");
      }

      adjustment.GainTarget = adjustment.AverageGain - adjustment.MusicGainLimitFromGainTarget;
    }
  }
}
