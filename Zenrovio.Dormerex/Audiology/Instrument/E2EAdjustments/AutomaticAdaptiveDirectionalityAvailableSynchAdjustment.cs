namespace Zenrovio.Dormerex.Audiology.Instrument.E2EAdjustments
{
    /// <summary>
    ///     This is the swinter/stratis synch of the AADAvailable adjustment
    /// </summary>
    /// <remarks>
    ///     The original algorithm is as follows, where zero is disable and the only 
    ///      other value is one for the two conflict cases
    ///      case 1:  Left:  0  Right: 1   Fix: Left = 1   end result Left: 1   Right: 1
    ///      case 2:  Left:  1  Right: 0   Fix: Right = 1  end result Left: 1   Right: 1
    /// </remarks>
    internal class AutomaticAdaptiveDirectionalityAvailableSynchAdjustment : SynchAdjustmentBase
    {
        public AutomaticAdaptiveDirectionalityAvailableSynchAdjustment( IAdjustment adjustment )
            : base ( adjustment ) {  }

        public override void SynchWithSlaveAdjustment( Zenrovio.Dormerex.Audiology.Instrument.E2EAdjustments.ISynchAdjustment slaveAdjustment )
        {
            // Any mismatch is resolved by setting both sides to 1, whichever side was 1. This side
            // is set before the slave.
            if ( ConflictExists( slaveAdjustment ) )
            {
                this.SetNewPosition( 1 );
                slaveAdjustment.SetNewPosition( 1 );
            }    
        }
    }
}
