using Zenrovio.Dormerex.Audiology.Definition;

namespace Zenrovio.Dormerex.Audiology.Instrument
{
    /// <summary>
    /// Band fine-tuning that follows the telephone-tone (DTMF) volume control only while that
    /// control is not marked as enabled.
    /// </summary>
    internal class FineTuningAdjustmentQuickFit : FineTuningAdjustmentBand
    {
        // constructors
        public FineTuningAdjustmentQuickFit(IMemory parentMemory, IAdjustment bandAdjustment)
            : base(parentMemory, bandAdjustment)
        {
            // hack for FT
            IAdjustment dtmfEnabledAdjustment = this.ParentInstrument.Adjustments["DTMFVolumeControlEnabled"];
            // Instruments without the enabled adjustment get no subscription, so the binding is
            // only decided once at construction.
            if (dtmfEnabledAdjustment != null)
            {
                dtmfEnabledAdjustment.PositionChangeAttempted +=
                    new AdjustmentPositionChangeAttemptedEventHandler(DTMFEnabledAdjustment_PositionChangeAttempted);
            }
        }


        /// <summary>
        /// Any attempt to change the enabled flag rebinds the volume control and recomputes limits
        /// and position; max and min are recomputed before position.
        /// </summary>
        void DTMFEnabledAdjustment_PositionChangeAttempted(object sender, AdjustmentPositionChangeAttemptedEventArgs e)
        {
            this.BindToVolumeControlAdjustment();
            this.RecalculateAndSetIsMax();
            this.RecalculateAndSetIsMin();
            this.RecalculateAndSetPosition();
        }

        /// <summary>
        /// Gets currently bind volume control adjustment.
        /// </summary>
        /// <value>The volume control adjustment.</value>
        protected override IAdjustment VolumeControlAdjustment
        {
            get
            {
                IAdjustment volumeControlAdjustment = base.VolumeControlAdjustment;

                // No base volume control means nothing to bind.
                if (volumeControlAdjustment == null)
                {
                    return null;
                }

                // if the curretn volume control is DTMF
                if (volumeControlAdjustment.Name == "DTMFVolumeControl")
                {
                    // get DTMF enabled
                    IAdjustment dtmfEnabledAdjustment = this.ParentInstrument.Adjustments["DTMFVolumeControlEnabled"];

                    // if dtmf enbabled is 0 or DTMF enabled doent exists (backwardds compatibility)
                    if (dtmfEnabledAdjustment == null || dtmfEnabledAdjustment.Position == 0)
                    {
                        // return the current DTMF adjussment as bind volume control
                        return volumeControlAdjustment;
                    }
                }
                // Any volume control other than DTMF, or DTMF with the enabled flag non-zero,
                // leaves this adjustment unbound.
                return null;
            }
        }

    }
}
