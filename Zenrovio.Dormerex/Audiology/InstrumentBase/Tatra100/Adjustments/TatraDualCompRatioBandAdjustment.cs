namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100.Adjustments
{
    using Zenrovio.Dormerex.Audiology.Definition;
    using Zenrovio.Dormerex.Audiology.Instrument;
    using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia;
    using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments;

    /// <summary>
    /// This adjustment sets the Tatra G Average values.
    /// </summary>
    public class TatraDualCompRatioBandAdjustment : HIABandAdjustment
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TatraDualCompRatioBandAdjustment"/> class.
        /// </summary>
        /// <param name="bandNumber">The band number we are associated with.</param>
        public TatraDualCompRatioBandAdjustment(int bandNumber)
            : base(bandNumber)
        {
        }

        /// <summary>
        /// Changes the things that affect other adjustments.
        /// </summary>
        /// <param name="e">The event args.</param>
        protected override void ChangeThingsThatAffectOtherAdjustments(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            // The lowest band position becomes the new GSoft target, so GSoft follows the quietest
            // band.
            HIAChannel parentChannel = this.GetChannelWhichContainsMe();
            HIABandAdjustment[] bands = parentChannel.GetContainedBands();

            int minGsoftPosition = int.MaxValue;
            foreach (var band in bands)
            {
                if (band.Position < minGsoftPosition)
                {
                    minGsoftPosition = band.Position;
                }
            }

            var gLoud = (HIAGLoudAdjustment)parentChannel.Adjustments["GLoud"];
            var gAverage = (HIAGAverageAdjustment)parentChannel.Adjustments["GAverage"];
            var gSoft = (HIAGSoftAdjustment)parentChannel.Adjustments["GSoft"];

            var constantGavg = ChangeGAverage(parentChannel);

            // if there is a change in gain
            if (minGsoftPosition != gSoft.Position)
            {
                // Calculate the change in the G soft values
                int increment = minGsoftPosition - gSoft.Position;                

                int gAveragePosition = gAverage.Position + increment;
                // Both targets are clamped to this band taper's range; for example, with 60
                // positions, GAverage 58 plus 5 gives 59.
                gAveragePosition = System.Math.Min(this.Taper.Count - 1, gAveragePosition);
                gAveragePosition = System.Math.Max(0, gAveragePosition);

                int gLoudPosition = gLoud.Position + increment;
                gLoudPosition = System.Math.Min(this.Taper.Count - 1, gLoudPosition);
                gLoudPosition = System.Math.Max(0, gLoudPosition);

                // When lowering, soft is set first; when raising, loud is set first, so the gain
                // levels never cross.
                if (increment < 0)
                {
                    // Add a little logic to deal with lowering the gain of only part of the bands
                    //  e.g. if you have muli2 like tatra does and you decrease top only then find 
                    //  another gain where the top is flat then you will get in an infinite loop.
                    gSoft.SetPositionInternally(minGsoftPosition);
                    // notice no change to external gSoft
                    gAverage.SetPositionInternally(gAveragePosition);
                    gLoud.SetPositionInternally(gLoudPosition);

                    // we can select an invalid gainest position which means our gains do not change
                    // so let us guard against this case
                    int counter = 0;
                    // The && binds before ||, so GLoud is always checked and GAverage only when
                    // constantGavg is true.
                    while (gSoft.Position != minGsoftPosition || (constantGavg && gAverage.Position != gAveragePosition || gLoud.Position != gLoudPosition))
                    {
                        // After 100 retries it throws with diagnostics instead of looping forever.
                        if (counter >= 100)
                        {
                            throw new System.InvalidOperationException("Not able to achieve desired band position decrease" + System.Environment.NewLine + "Soft current position " + gSoft.Position + " desired position " + minGsoftPosition + System.Environment.NewLine + "Moderate current position " + gAverage.Position + " desired position " + gAveragePosition + System.Environment.NewLine + "Loud current position " + gLoud.Position + " desired position " + gLoudPosition + System.Environment.NewLine + "Channel offset " + increment + System.Environment.NewLine + "Changing moderate " + constantGavg + System.Environment.NewLine + "Memory index " + gSoft.ParentChannel.ParentMemory.MemoryIndex + " Channel index " + gSoft.ParentChannel.ChannelIndex + System.Environment.NewLine + "Memory environment " + gSoft.ParentChannel.ParentMemory.MemoryEnvironment);
                        }

                        gSoft.SetPositionInternally(minGsoftPosition);
                        gAverage.SetPositionInternally(gAveragePosition);
                        gLoud.SetPositionInternally(gLoudPosition);

                        if (constantGavg == false)
                        {
                            // moderate change was blocked from going further
                            if (gSoft.IsMax || gSoft.IsMin)
                            {
                                // no other gains can go any further
                                if (gLoud.IsMax)
                                {
                                    // GLoud is already at its limit, so retrying cannot reach the
                                    // target.
                                    break;
                                }

                                // moderate was committed, but loud blocked loudest gain from being set
                                // maintain gsoft and gloud
                                gLoud.SetPositionInternally(gLoudPosition);
                                break;
                            }
                        }

                        // moderate change was blocked from going further
                        if (constantGavg == false && (gLoud.IsMax || gLoud.IsMin))
                        {
                            // no other gains can go any further
                            if (gSoft.IsMax)
                            {
                                break;
                            }

                            gSoft.SetPositionInternally(minGsoftPosition);
                            break;
                        }

                        counter++;
                    }
                }
                else
                {
                    gLoud.SetPositionInternally(gLoudPosition);
                    gAverage.SetPositionInternally(gAveragePosition);
                    gSoft.SetPositionInternally(minGsoftPosition);

                    // we can select an invalid gainest position which means our gains do not change
                    // so let us guard against this case
                    int counter = 0;
                    // Same precedence as the decrease loop: GLoud is always tested.
                    while (gSoft.Position != minGsoftPosition || (constantGavg && gAverage.Position != gAveragePosition || gLoud.Position != gLoudPosition))
                    {
                        if (counter >= 100)
                        {
                            throw new System.InvalidOperationException("Not able to achieve desired band position increase" + System.Environment.NewLine + "Soft current position " + gSoft.Position + " desired position " + minGsoftPosition + System.Environment.NewLine + "Moderate current position " + gAverage.Position + " desired position " + gAveragePosition + System.Environment.NewLine + "Loud current position " + gLoud.Position + " desired position " + gLoudPosition + System.Environment.NewLine + "Channel offset " + increment + System.Environment.NewLine + "Changing moderate " + constantGavg + System.Environment.NewLine + "Memory index " + gSoft.ParentChannel.ParentMemory.MemoryIndex + " Channel index " + gSoft.ParentChannel.ChannelIndex + System.Environment.NewLine + "Memory environment " + gSoft.ParentChannel.ParentMemory.MemoryEnvironment);
                        }

                        gLoud.SetPositionInternally(gLoudPosition);
                        gAverage.SetPositionInternally(gAveragePosition);
                        gSoft.SetPositionInternally(minGsoftPosition);

                        if (constantGavg == false)
                        {
                            // moderate change was blocked from going further
                            if (gSoft.IsMax || gSoft.IsMin)
                            {
                                // no other gains can go any further
                                if (gLoud.IsMin)
                                {
                                    break;
                                }

                                // moderate was committed, but loud blocked loudest gain from being set
                                // maintain gsoft and gloud
                                gLoud.SetPositionInternally(gLoudPosition);
                                break;
                            }
                        }

                        // moderate change was blocked from going further
                        if (constantGavg == false && (gLoud.IsMax || gLoud.IsMin))
                        {
                            // no other gains can go any further
                            if (gSoft.IsMin)
                            {
                                break;
                            }

                            gSoft.SetPositionInternally(minGsoftPosition);
                            break;
                        }

                        counter++;
                    }
                }
            }

            foreach (var band in bands)
            {
                // Each band's firmware value is its offset from GSoft; for example, a band at 12
                // with GSoft at 8 gives 4.
                this.SetAllFirmwareParametersPerGUIBand(band, band.Value - parentChannel.Adjustments["GSoft"].Value);
            }

            var musicAdaptation = parentChannel.ParentMemory.Adjustments["MusicAdaptation"] as Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments.Memory.HIAMusicAdaptationAdjustment;
            if (musicAdaptation != null)
            {
                // Music adaptation gain is recomputed after the band firmware changes.
                musicAdaptation.UpdateGainAdaptation(parentChannel);
            }

            if (constantGavg == false)
            {
                // Without a constant average, GAverage tracks GSoft, and this band's new position
                // is set to match.
                gAverage.SetPositionInternally(gSoft.Position);
                e.NewPosition = gSoft.Position;
            }
        }

        /// <summary>
        /// Returns true here, so GAverage is always held at its target; derived classes can return
        /// false to let it follow GSoft.
        /// </summary>
        protected virtual bool ChangeGAverage(IChannel channel)
        {
            return true;
        }
    }
}
