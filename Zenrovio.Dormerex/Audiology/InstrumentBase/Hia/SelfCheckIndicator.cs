using Zenrovio.Dormerex.Audiology.Instrument;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia
{
    /// <summary>
    /// The ID is passed in, so one class serves several self-check indicators.
    /// </summary>
    public class SelfCheckIndicator : HIAIndicator
    {
        #region Constructors

        public SelfCheckIndicator(IndicatorID id, IAdjustment enable, IAdjustment level, IAdjustment freq, IAdjustment alert)
            : base(id, enable, level, freq, alert)
        {
        }

        #endregion
        #region Methods

        /// <summary>Determine if the indicator should be available and the enabled position</summary>
        public override void CalculateAvailableStateAndEnabledPosition(bool setEnabledPositionAlso, PediatricGroup pediatricGroup)
        {
            CalculateIndicatorSelfCheck(setEnabledPositionAlso, pediatricGroup);
            SyncDependentIndicators(setEnabledPositionAlso);
        }

        #endregion

        #region HelperMethods

        /// <summary>Determine if the indicator is active  and the enabled position for Self Check</summary>
        /// <param name="setEnabledPositionAlso">Determine if the enabled position is to be determined also</param>
        /// <param name="pediatricGroup">Determine if pediatric group is awake,young child or old child</param>
        private void CalculateIndicatorSelfCheck(bool setEnabledPositionAlso, PediatricGroup pediatricGroup)
        {
            bool active = true;
            // Hidden for young children but still evaluated for availability.
            IsVisible = !(pediatricGroup == PediatricGroup.YoungChild);

            // Only an explicit disabled position turns it off; a missing adjustment leaves it
            // available.
            if (m_parentInstrument.Adjustments["SelfDiagEnable"] != null && m_parentInstrument.Adjustments["SelfDiagEnable"].Position == (int)HIAEnableAdjustment.Disabled)
                active = false;

            SetIsIndicatorAvailableProperty(active);
            if (active)
            {
                // Enabled by default only for Awake.
                if(pediatricGroup == PediatricGroup.Awake)
                {
                    if(setEnabledPositionAlso)
                        Enable.Position = (int)HIAEnableAdjustment.Enabled;
                }
                else if(setEnabledPositionAlso)
                {
                    Enable.Position = (int) HIAEnableAdjustment.Disabled;
                }
            }
            else if (setEnabledPositionAlso)
            {
                Enable.Position = (int)HIAEnableAdjustment.Disabled;
            }
        }

        #endregion
    }}
