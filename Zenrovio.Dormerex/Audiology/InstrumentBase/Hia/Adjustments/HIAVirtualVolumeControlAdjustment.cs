using System.Globalization;
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;
using Zenrovio.Dormerex.Engineering.Instrument;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
    /// <summary>
    /// Volume control shown as a dB offset. It maps its taper to the firmware's volume-control step
    /// index.
    /// </summary>
    public class HIAVirtualVolumeControlAdjustment : HIAMemoryAdjustmentBase
    {
        #region Constants

        private const int VC_MAX = 30;

        #endregion Constants

        #region Fields

        private readonly Style initialStyle = Style.BTE;

        #endregion Fields

        #region Constructors

        public HIAVirtualVolumeControlAdjustment()
        {
            SetCommonProperties();
        }

        /// <summary>
        /// The style selects the taper and start position once the parent is set. Without a style,
        /// BTE is used.
        /// </summary>
        public HIAVirtualVolumeControlAdjustment(Style style)
        {
            SetCommonProperties();

            this.initialStyle = style;
        }

        #endregion Constructors

        #region Properties

        public override AdjustmentType AdjustmentType
        {
            get { return AdjustmentType.Custom; }
        }
        
        #endregion Properties

        #region Methods

        protected override void OnParentSet()
        {
            this.LookUpTaperBasedOnAidType(this.initialStyle);
        }

		//This adjustment can only change one param. Don't tell me that the param is a states record.
		protected override void OnSyncPositionWithParameters(bool trusted)
        {
			var memoryType = CommonAdjustmentFunctions.GetFirmwareMemory(ParentMemory.MemoryIndex);

			var instrument = (HIAInstrument)ParentMemory.ParentInstrument;

			//  Get the original position from the adjustment
			int position = m_position;
			//  Get the current adjustment value
			double currentValue = Value;

			//  First translate the firmware value to the virtual volume control value
			//  Get the firmware value from the first channel which is supposed to be affected by this adjustment
            double firmwareValue = instrument.GetParamValue(memoryType, ParamIdentifierAcoustic.VolumeControl, 0);
		    // The firmware parameter is an index into firmwareVolumeControlTaper. It is converted
		    // to that table's value before being compared with this taper.
		    firmwareValue = CommonAdjustmentFunctions.firmwareVolumeControlTaper[(int) firmwareValue];
            double valueVirtualVC = firmwareValue; 
			//  Get the taper for this position 
			int nearestPosition = Taper.FindNearestPositionForValue((int)valueVirtualVC);

			// Firmware is rewritten only on an untrusted sync whose value differs from the table
			// value.
			if (position == nearestPosition)
			{
				//  Nothing to do if things are already in sync
			    //  The events get fired on the first sync from firmware, set with the default that was calculated from initiation, when there was no fitting indication.
			    if (!trusted)
			    {
			        if (currentValue != firmwareValue)
			        {
			            OnSetPositionInternally(new AdjustmentPositionChangeAttemptedEventArgs(position, nearestPosition, nearestPosition));
			        }
			    }
			}
			else
			{
				// Whether the sync is trusted or not, a model change is fired for this memory once
				// the position moved.
				if (trusted)
				{
					SetPositionInternallyWithoutParameterChanges(nearestPosition);

					CalculateAndSetPerformanceString(nearestPosition);
				}
				else
				{
					SetPositionInternally(nearestPosition);
				} 
				// Doing this #thumbsmouth. Changes are coming anyway.
				((HIAModelAdapter)ParentMemory.ParentInstrument.Model.ModelAdapter).ManuallyFireModelChangedEvent(ParentMemory.MemoryIndex);
			}
        }

        protected override void OnSetPositionInternally(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            ChangeThingsThatAffectMyself(e);
        }

        protected override void OnSetPositionExternally(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            ChangeThingsThatAffectMyself(e);
            ChangeThingsThatAffectOtherAdjustments(e);
        }

        private void SetCommonProperties()
        {
            m_name = CommonStrings.kWCTaVirtualVolumeControlAdjustmentName;
            m_ToolTipTextBase = AudiologyTranslator.GetString(AudiologyStringKeys.HiaAdjustmentVirtualVolumeControlToolTip);
            m_undoText = AudiologyTranslator.GetString(AudiologyStringKeys.HiaAdjustmentVirtualVolumeControlToolTip);
        }

        private void LookUpTaperBasedOnAidType(Style eStyle)
        {
			// Small in-ear styles start at position 2 on the standard taper. Other styles start at
			// 5 on the custom taper.
			if (eStyle == Style.CIC || eStyle == Style.MCIC || eStyle == Style.ITC || eStyle == Style.HalfShell)
			{
				// The Taper Value In Membox = 0 + (2*2.5) = 5; In HIA = 5 + 25-2.5*2 = 25; In Cs = 30
				m_position = 2;
				// IsMax is recalculated here before m_taper is assigned.
				OnRecalculateIsMax();
				m_taper = ((HIAInstrument)m_parentInstrument).TaperLookup.GetAdjustmentTaper(CommonStrings.kWCTaVirtualVolumeControlAdjustmentName);
			}
			else
			{
				// The Taper Value in Membox = 15 + (1*2.5) = 17.5; In HIA = 17.5 + 25-5 = 37.5; In Cs = 30
				m_position = 5;
				OnRecalculateIsMax();
				m_taper = ((HIAInstrument)m_parentInstrument).TaperLookup.GetAdjustmentTaper(CommonStrings.KWCTaCustomVirtualVolumeControlAdjustmentName);
			}
        }

		private void ChangeThingsThatAffectMyself(AdjustmentPositionChangeAttemptedEventArgs e)
		{
			var newValue = Taper[e.NewPosition];
			// Snaps the taper value to the nearest firmware volume step and writes that step
			// index.
			int levelFirmwareTaper = CommonAdjustmentFunctions.firmwareVolumeControlTaper.FindNearestPositionForValue(newValue);
			var instrument = (HIAInstrument)ParentMemory.ParentInstrument;
			var memoryType = CommonAdjustmentFunctions.GetFirmwareMemory(ParentMemory.MemoryIndex);
			// Firmware sets -99 when volume control value is larger than zero as firmware volume control is always negative
			// Rare chance that value could be negative at this point, this would mean that the client set it to a non zero value in an EXE (which they should never do)
			// Look to 135's SetParamValue to see how it handles this. If volControl < 0 it will handle it. If not then it will just crash.
			instrument.SetParamValue(memoryType, ParamIdentifierAcoustic.VolumeControl, 0, levelFirmwareTaper);

			((HIAModelAdapter)ParentMemory.ParentInstrument.Model.ModelAdapter).ManuallyFireModelChangedEvent(ParentMemory.MemoryIndex);
			
			CalculateAndSetPerformanceString(e.NewPosition);
		}

		/// <summary>
		/// Only these indicators are re-evaluated, and each only if the instrument has it.
		/// </summary>
		private void ChangeThingsThatAffectOtherAdjustments(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            if (ParentMemory.ParentInstrument.Definition.SupportsAudiologyFeature(AudiologyFeature.IndicatorMgt))
            {
                // Re evaluate all the indicators we could possibly have...okay ok we could do this for everything tomorrow anyway we just don't have to.
                if (ParentMemory.ParentInstrument.IndicatorMgr.Indicators.ContainsKey(IndicatorID.LowBattery))
                {
                    (ParentMemory.ParentInstrument.IndicatorMgr.Indicators[IndicatorID.LowBattery] as IndicatorBase).CalculateAvailableStateAndEnabledPosition(((IFittingMdaV1)ParentMemory.ParentInstrument.FittingMDA).PediatricGroup);
                }
                if (ParentMemory.ParentInstrument.IndicatorMgr.Indicators.ContainsKey(IndicatorID.Loudness))
                {
                    (ParentMemory.ParentInstrument.IndicatorMgr.Indicators[IndicatorID.Loudness] as IndicatorBase).CalculateAvailableStateAndEnabledPosition(((IFittingMdaV1)ParentMemory.ParentInstrument.FittingMDA).PediatricGroup);
                }
                if (ParentMemory.ParentInstrument.IndicatorMgr.Indicators.ContainsKey(IndicatorID.MaximumOutput))
                {
                    (ParentMemory.ParentInstrument.IndicatorMgr.Indicators[IndicatorID.MaximumOutput] as IndicatorBase).CalculateAvailableStateAndEnabledPosition(((IFittingMdaV1)ParentMemory.ParentInstrument.FittingMDA).PediatricGroup);
                }
                if (ParentMemory.ParentInstrument.IndicatorMgr.Indicators.ContainsKey(IndicatorID.VentOcclusion))
                {
                    (ParentMemory.ParentInstrument.IndicatorMgr.Indicators[IndicatorID.VentOcclusion] as IndicatorBase).CalculateAvailableStateAndEnabledPosition(((IFittingMdaV1)ParentMemory.ParentInstrument.FittingMDA).PediatricGroup);
                }
                if (ParentMemory.ParentInstrument.IndicatorMgr.Indicators.ContainsKey(IndicatorID.ModeButtonPress))
                {
                    (ParentMemory.ParentInstrument.IndicatorMgr.Indicators[IndicatorID.ModeButtonPress] as IndicatorBase).CalculateAvailableStateAndEnabledPosition(((IFittingMdaV1)ParentMemory.ParentInstrument.FittingMDA).PediatricGroup);
                }
            }
        }

        private void CalculateAndSetPerformanceString(int position)
        {
            // Labels add VC_MAX. Example: a taper value of -5 shows as 25 dB.
            double performanceValue = Taper[position] + VC_MAX;
            SetPerformanceString(performanceValue.ToString(CultureInfo.CurrentCulture) + " " +
                                 AudiologyTranslator.GetString(AudiologyStringKeys.DbString));
        }

        protected override void OnRecalculateIsMax()
        {
            base.OnRecalculateIsMax();
            // The overall gain multi-adjustment depends on this one's limits, so it is
            // recalculated too.
            if (ParentMemory.MultiAdjustments[CommonStrings.kWCTaOverallGainMultiAdjustmentName] != null)
            {
                // Recalculate the overall gain, that it knows it may need to be enabled/disabled based on my setting
                ((MultiAdjustmentBase)ParentMemory.MultiAdjustments[CommonStrings.kWCTaOverallGainMultiAdjustmentName]).OnRecalculateIsMax();
            }
        }

        protected override void OnRecalculateIsMin()
        {
            base.OnRecalculateIsMin();
            if (ParentMemory.MultiAdjustments[CommonStrings.kWCTaOverallGainMultiAdjustmentName] != null)
            {
                // Recalculate the overall gain, that it knows it may need to be enabled/disabled based on my setting
                ((MultiAdjustmentBase)ParentMemory.MultiAdjustments[CommonStrings.kWCTaOverallGainMultiAdjustmentName]).OnRecalculateIsMin();
            }
        }

        #endregion Methods
    }
}
