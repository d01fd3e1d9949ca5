using System;
using Zenrovio.Dormerex.Audiology.Communications;
using Zenrovio.Dormerex.Audiology.Instrument;

namespace Zenrovio.Dormerex.Audiology.Communications {
  public partial class CommunicationAgent {
    /// <summary>
    /// A class that allows an easy indexer to access the Left and Right channels.
    /// </summary>
    public class Instruments {
      /// <summary>
      /// Index 0 is always Left and 1 is always Right; both are created in the constructor and
      /// never replaced.
      /// </summary>
      private Instrument[] _instruments;
      #region Constructor
      public Instruments(CommunicationAgent agent) {
        _instruments = new Instrument[2];
        _instruments[0] = new Instrument(Side.Left, agent);
        _instruments[1] = new Instrument(Side.Right, agent);
      }
      #endregion
      #region Indexer
      /// <summary>
      /// Returns the instrument for the passed in side.
      /// </summary>
      /// <param name="side">Side to look up.</param>
      /// <returns>Instrument for side side.</returns>
      public Instrument this[Side side] {
        get {
          if (side == Side.Left) {
            return _instruments[0];
          } else if (side == Side.Right) {
            return _instruments[1];
          }
          // Only Left and Right can be looked up; Both and any other value throw.
          throw new ArgumentException("Invalid side specified.");
        }
      }
      #endregion
    }
  }
}
