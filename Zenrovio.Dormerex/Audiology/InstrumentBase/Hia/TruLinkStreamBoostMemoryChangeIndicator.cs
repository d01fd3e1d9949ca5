/*
 * Decides whether the TruLink stream boost memory change tone is offered. When the enable
 * adjustment forbids manual changes, availability simply mirrors the instrument's
 * TruLinkStreamBoostMemoryChangeBeepToneEnabled adjustment and Enable is left alone. Otherwise,
 * availability follows the memory change indicator's report of a way to change memories, and
 * Enable defaults to On only for the Geriatric group. Dependent indicators are synced last.
 */
using System.Linq;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments;
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.Instrument;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia
{
    public class TruLinkStreamBoostMemoryChangeIndicator : HIAIndicator
    {
        #region Constructor

        public TruLinkStreamBoostMemoryChangeIndicator(IAdjustment enable, IAdjustment level, IAdjustment freq, IAdjustment alert)
            : base(IndicatorID.TruLinkStreamBoostMemoryChange, enable, level, freq, alert)
        {
            //This control will be disabled during the download from remote, we need to know the user cant change it.
            var enableAdj = enable as HIABeepTonesEnabledAdjustmentBase;
            // If enable is some other adjustment type, PreventManualChanges keeps the base class
            // value.
            if (enableAdj != null)
            {
                base.PreventManualChanges = enableAdj.PreventManualChanges ;
            }
        }

        #endregion

        #region Calculations

        public override void CalculateAvailableStateAndEnabledPosition(bool setEnabledPositionAlso, PediatricGroup pediatricGroup)
        {
            CalculateIndicator(setEnabledPositionAlso, pediatricGroup);
            SyncDependentIndicators(setEnabledPositionAlso);
        }

        private void CalculateIndicator(bool setEnabledPositionAlso, PediatricGroup pediatricGroup)
        {
            if (base.PreventManualChanges)
            {
                // A missing adjustment is treated like Off and gives an unavailable indicator. On
                // this branch, setEnabledPositionAlso is ignored.
                if (m_parentInstrument.Adjustments["TruLinkStreamBoostMemoryChangeBeepToneEnabled"] != null &&
                    m_parentInstrument.Adjustments["TruLinkStreamBoostMemoryChangeBeepToneEnabled"].Position == (int) AdjustmentOption.On)
                {
                    SetIsIndicatorAvailableProperty(true);
                }
                else
                {
                    SetIsIndicatorAvailableProperty(false);
                }
            }
            else
            {
                bool available = false;
                // MemChange is preferred, and MemoryChangeTwoShortTones is used only when that
                // lookup yields null. The direct cast throws if the indicator found is not a
                // MemoryIndicatorBase. If both lookups are null, the indicator stays unavailable.
                MemoryIndicatorBase memIndicator = (MemoryIndicatorBase) (m_parentInstrument.IndicatorMgr.Indicators[IndicatorID.MemChange] ??
                                                   m_parentInstrument.IndicatorMgr.Indicators[IndicatorID.MemoryChangeTwoShortTones]);
                if (memIndicator != null)
                {
                    available = memIndicator.IsThereAMethodToChangeMemories;
                }

                if (setEnabledPositionAlso)
                {
                    // Both conditions are needed: an available tone for a non-Geriatric group
                    // still defaults to Off.
                    Enable.Position = available && pediatricGroup == PediatricGroup.Geriatric ? (int)AdjustmentOption.On : (int)AdjustmentOption.Off;
                }
                SetIsIndicatorAvailableProperty(available);
            }
        }
        #endregion
    }
}
