/*
 * Event data holding two positions fixed at construction, the one a canceled change attempted and
 * the current one, exposed read-only with no validation of either.
 */
using System;

namespace Zenrovio.Dormerex.Audiology.Instrument
{
   public class PositionChangeCanceledEventArgs : EventArgs
   {
      readonly int _attemptedPosition;
      readonly int _currentPosition;

      public int AttemptedPosition
      {
         get { return _attemptedPosition; }
      }

      public int CurrentPosition
      {
         get { return _currentPosition; }
      }

      public PositionChangeCanceledEventArgs( int attemptedPosition, int currentPosition )
      {
         _attemptedPosition = attemptedPosition;
         _currentPosition = currentPosition;
      }
   }
}
