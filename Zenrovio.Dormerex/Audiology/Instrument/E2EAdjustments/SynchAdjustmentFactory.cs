/*
 * Picks the synch wrapper for an adjustment by its Name; only AADAvailable has one.
 */
using System;

namespace Zenrovio.Dormerex.Audiology.Instrument.E2EAdjustments
{
    internal class SynchAdjustmentFactory
    {
        public static ISynchAdjustment CreateSynchAdjustment( IAdjustment adjustment )
        {
            String adjustmentName = adjustment.Name;

            switch ( adjustmentName )
            {
                case "AADAvailable":
                    return new AutomaticAdaptiveDirectionalityAvailableSynchAdjustment( adjustment );
                default:
                    // Any other name, null included, throws a plain Exception, so callers must
                    // handle unsupported adjustments themselves.
                    throw new Exception( "Unable to handle synching this adjustment type" );
            }
        }
    }
}
