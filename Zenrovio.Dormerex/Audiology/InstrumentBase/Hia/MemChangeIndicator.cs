using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.Instrument;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia
{
    /// <summary>
    /// Memory change is available only when the memory indicator is meant to be enabled.
    /// </summary>
    public class MemChangeIndicator : MemoryIndicatorBase
    {
        #region Constructors

        public MemChangeIndicator(IAdjustment enable, IAdjustment level, IAdjustment freq, IAdjustment alert)
            : base(IndicatorID.MemChange, enable, level, freq, alert)
        { }


        /// <summary> Determines if individual indicator should be active
        /// based on end user selection and Pediatric Block options  
        /// </summary>
        /// <param name="setEnabledPositionAlso">Determine if the enabled position is to be determined also</param>
        /// <param name="pediatricGroup">Determine if pediatric group is awake,young child or old child</param>
        public override void CalculateAvailableStateAndEnabledPosition(bool setEnabledPositionAlso, PediatricGroup pediatricGroup)
        {
            CalculateIndicatorMemChange(setEnabledPositionAlso, pediatricGroup);
            SyncDependentIndicators(setEnabledPositionAlso);
        }

        #endregion

        #region HelperMethods

        /// <summary>Determine if the indicator is active and if the enabled position <para/> is to be determined</summary>
        /// <param name="setEnabledPositionAlso">Determine if the enabled position is to be determined also</param>
        /// <param name="pediatricGroup">Determine if pediatric group is awake,young child or old child</param>
        private void CalculateIndicatorMemChange(bool setEnabledPositionAlso, PediatricGroup pediatricGroup)
        {
            if (IsThereIntenttoEnableMemoryIndicator() == true)
            {
                SetIsIndicatorAvailableProperty(true);
                if (setEnabledPositionAlso)
                {
                    IAdjustment memChangeEnabled = Enable;
                    // Enabled by default only for Awake and OldChild; any other group gets it
                    // disabled.
                    if (pediatricGroup == PediatricGroup.Awake || pediatricGroup == PediatricGroup.OldChild)
                    {
                        memChangeEnabled.Position = (int)HIAEnableAdjustment.Enabled;
                    }
                    else
                    {
                        memChangeEnabled.Position = (int)HIAEnableAdjustment.Disabled;
                    }
                }
            }
            else
            {
                // When unavailable, the enabled position is cleared as well so no stale setting
                // remains.
                if (setEnabledPositionAlso)
                {
                    Enable.Position = (int)HIAEnableAdjustment.Disabled;
                }
                SetIsIndicatorAvailableProperty(false);
            }
        }



        #endregion
    }
}
