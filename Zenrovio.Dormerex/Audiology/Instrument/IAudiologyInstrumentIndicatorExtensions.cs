namespace Zenrovio.Dormerex.Audiology.Instrument
{
    /// <summary>
    /// Indicator helpers that restore the VC increase/decrease indicators.
    /// </summary>
    public static class IAudiologyInstrumentIndicatorExtensions
    {
        /// <summary>
        /// When the user control is set with the VC Increase/Decrease indicators ON,
        /// it removes the Indicators from the Adjustments and IndicatorMgr.Indicators so they 
        /// don't get written to the device.  When they are turned OFF, we need to reinsert these
        /// indicators back in so they get written to the device.
        /// </summary>
        /// <param name="thisInstrument"></param>
        public static void ReAddIncreasePlusDecreaseVCIndicatorAdjustments(this IAudiologyInstrument thisInstrument)
        {
            if (thisInstrument.IncreasePlusDecreaseVCIndicatorAdjustments != null)
            {
                foreach (var adj in thisInstrument.IncreasePlusDecreaseVCIndicatorAdjustments)
                {
                    // Entries already present are kept, so repeated calls do not add duplicates or
                    // throw on Add.
                    if (!thisInstrument.Adjustments.ContainsKey(adj.Name))
                    {
                        thisInstrument.Adjustments.Add(adj.Name, adj);
                    }
                }
            }

            if (thisInstrument.VcIncreaseAndDecreaseIndicators != null)
            {
                // Add the indicators back to the Indicator manager so they can get written to the device
                foreach (var indicPair in thisInstrument.VcIncreaseAndDecreaseIndicators)
                {
                    // Only indicators that are not already registered are re-added; existing
                    // manager entries win.
                    if (!thisInstrument.IndicatorMgr.Indicators.ContainsKey(indicPair.Key))
                    {
                        thisInstrument.IndicatorMgr.Indicators.Add(indicPair.Key, indicPair.Value);
                    }
                }

                // Reinitialize The global indicators so they will write out again.
                thisInstrument.IndicatorMgr.InitializeGlobalIndicators(thisInstrument);

                // Syncs the beep-tone enable flags with the restored indicators. This happens
                // after InitializeGlobalIndicators, so re-initialising does not overwrite it.
                if (thisInstrument.Adjustments[StandardAdjustmentNames.VCIncreaseBeepTonesEnabled] != null)
                {
                    ((IIndicatorRefreshFromParams)thisInstrument.Adjustments[StandardAdjustmentNames.VCIncreaseBeepTonesEnabled]).SyncIndicatorWithParams(IndicatorID.VCIncrease);
                }
                if (thisInstrument.Adjustments[StandardAdjustmentNames.VCDecreaseBeepTonesEnabled] != null)
                {
                    ((IIndicatorRefreshFromParams)thisInstrument.Adjustments[StandardAdjustmentNames.VCDecreaseBeepTonesEnabled]).SyncIndicatorWithParams(IndicatorID.VCDecrease);
                }
            }

            // Restore the indicators to default level
            if (thisInstrument.IncreasePlusDecreaseVCIndicatorAdjustments != null && thisInstrument.VcIncreaseAndDecreaseIndicators != null)
            {
                // Levels are reset only when both collections exist, and for every VC indicator
                // key, including ones that were already present.
                foreach (IndicatorID indicKey in thisInstrument.VcIncreaseAndDecreaseIndicators.Keys)
                {
                    thisInstrument.SetIndicatorToGlobalDefaultLevel(indicKey);
                }
            }
        }


        /// <summary>
        /// Sets the indicator to global default level.
        /// </summary>
        /// <param name="thisInstrument">The this instrument.</param>
        /// <param name="indicatorID">The indicator ID.</param>
        private static void SetIndicatorToGlobalDefaultLevel(this IAudiologyInstrument thisInstrument, IndicatorID indicatorID)
        {
            // Indexing Indicators[indicatorID] throws if the key is missing, so this must run only
            // after the indicators have been re-added.
            double indicatorTonesDefaultLevel = thisInstrument.IndicatorMgr.GlobalTones.DefaultLevel;
            double indicatorVoiceDefaultLevel = thisInstrument.IndicatorMgr.GlobalSpeech.DefaultLevel;

            // Voice indicators take the speech default and tone indicators the tone default, each
            // snapped to the nearest taper position.
            if (thisInstrument.IndicatorMgr.Indicators[indicatorID].IsVoice)
            {
                thisInstrument.IndicatorMgr.Indicators[indicatorID].Level.Position =
                    thisInstrument.IndicatorMgr.Indicators[indicatorID].Level.Taper.FindNearestPositionForValue(indicatorVoiceDefaultLevel);
            }
            else
            {
                thisInstrument.IndicatorMgr.Indicators[indicatorID].Level.Position =
                    thisInstrument.IndicatorMgr.Indicators[indicatorID].Level.Taper.FindNearestPositionForValue(indicatorTonesDefaultLevel);
            }
        } // end method SetIndicatorToGlobalDefaultLevel

    }
}
