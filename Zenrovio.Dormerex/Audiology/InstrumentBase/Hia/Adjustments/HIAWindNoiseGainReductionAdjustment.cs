/*
 * Wind noise gain reduction adjustment that ties one acoustic parameter plus a flag parameter to a
 * taper, and picks its taper and performance strings by name. When the instrument definition
 * passes the z-series check, a suffix is added to the name in every lookup, so the taper and the
 * string list come from the same entry. The performance string is built lazily from that list and
 * indexed by position. A best-fit routine fills both parameters, writes them to the memory's
 * firmware, then resyncs the position from them.
 */
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;
using Zenrovio.Dormerex.Engineering.Instrument;


namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
    public class HIAWindNoiseGainReductionAdjustment : HIAGainReductionAdjustmentBase
    {
        #region Constructors

        public HIAWindNoiseGainReductionAdjustment()
        {
            m_name = CommonStrings.kWCTaWindNoiseGainReductionAdjustmentName;
            m_undoText = AudiologyTranslator.GetString(AudiologyStringKeys.HiaAdjustmentGainReductionUndoText);
            m_ToolTipTextBase = AudiologyTranslator.GetString(AudiologyStringKeys.HiaAdjustmentWindNoiseToolTip);
            m_undoTextType = UndoTextType.GainReductionAdjustments;
            // Records which acoustic parameters the base class treats as this adjustment's main
            // parameter and its flag parameter.
            m_firmwareParameter = (ParamIdentifier)ParamIdentifierAcoustic.AGCiMaxGR;
            m_firmwareFlagParameter = (ParamIdentifier)ParamIdentifierAcoustic.VCutoff_SelSwitch;
        }

        #endregion Constructors

        #region Properties

        protected override void OnParentSet()
        {
            string nameSuffix = string.Empty;

            if(CommonAdjustmentFunctions.IsProAkustikDefeaturedZSeriesDevice(m_parentInstrument.Definition))
            {
                nameSuffix = CommonStrings.kZSeriesSolleNiaSuffix;
            }

            // The suffixed name must match the one used for the string list below, or positions
            // and strings would come from different entries.
            m_taper = ((HIAInstrument)m_parentInstrument).TaperLookup.GetAdjustmentTaper(m_name+nameSuffix);
            base.OnParentSet();
        }

        public override string PerformanceString
        {
            get
            {
                // An explicitly set string wins. Otherwise the list is filled once, only when a
                // parent exists, and null is returned while the list is still missing.
                if (m_performanceString == null)
                {
                    if (!m_performanceListFilled && m_parentInstrument != null)
                    {
                        string nameSuffix = string.Empty;

                        if(CommonAdjustmentFunctions.IsProAkustikDefeaturedZSeriesDevice(m_parentInstrument.Definition))
                        {
                            nameSuffix = CommonStrings.kZSeriesSolleNiaSuffix;
                        }

                        m_performanceStringList = ((HIAInstrument)m_parentInstrument).TaperLookup.FillPerformanceStringList(m_name+nameSuffix, Taper);
                        m_performanceListFilled = true;
                    }   ;

                    return m_performanceStringList == null ? null : m_performanceStringList[Position];
                }

                return m_performanceString;
            }
        }

		/// <summary>
		/// Because the wind noise and surrounding noise both set the firmware flag and param to -99/select, calling
		/// SetEnabled will result in an infinite loop. To solve this, call SetEnabledToCallInternalMethod instead.
		/// </summary>
		public void SetEnabledToCallInternalMethod(bool isEnabled)
		{
			base.SetEnabled(isEnabled);
		}

		public void SetToBestFitSetting()
		{
			//--DO NOT ADD ANY MORE STUFF HERE -THIS IS THE BIG LEAGUES NOW--
			ParameterState bestFitParam = new ParameterState((ParamIdentifier)ParamIdentifierAcoustic.VCutoff_SelSwitch, 0, -99.0);

			// Both states target channel 0 and start at -99. After the best-fit call receives
			// them, whatever values they then hold are written to the active firmware memory, flag
			// first.
			ParameterState ParameterToBestFit = new ParameterState((ParamIdentifier)ParamIdentifierAcoustic.AGCiMaxGR, 0, -99.0);

			ParameterStates paramsToBestFit = new ParameterStates();
			paramsToBestFit.Add(bestFitParam);
			paramsToBestFit.Add(ParameterToBestFit);

			CommonAdjustmentFunctions.GetBestFitSettingsForParameters((HIAInstrument)m_parentInstrument, ParentMemory.MemoryIndex, paramsToBestFit);
			MemoryTypeID activeMemory = CommonAdjustmentFunctions.GetFirmwareMemory(ParentMemory.MemoryIndex);
			((HIAInstrument)m_parentInstrument).SetParamValue(activeMemory, bestFitParam.ParamIdentifier, bestFitParam.Value);
			((HIAInstrument)m_parentInstrument).SetParamValue(activeMemory, ParameterToBestFit.ParamIdentifier, ParameterToBestFit.Value);

			// The untrusted resync moves the position to match the values just written to
			// firmware.
			OnSyncPositionWithParameters(false);
		}

		#endregion Properties

		#region Methods

		protected override void CalculateAndSetPerformanceString(int position)
        {
            if (!m_performanceListFilled)
            {
                string nameSuffix = string.Empty;

                if(CommonAdjustmentFunctions.IsProAkustikDefeaturedZSeriesDevice(m_parentInstrument.Definition))
                {
                    nameSuffix = CommonStrings.kZSeriesSolleNiaSuffix;
                }

                m_performanceStringList = ((HIAInstrument)m_parentInstrument).TaperLookup.FillPerformanceStringList(Name+nameSuffix, Taper);
                m_performanceListFilled = true;
            }
            // A null string list yields a null performance string instead of an index error.
            SetPerformanceString(m_performanceStringList == null ? null : m_performanceStringList[position]);
        }

        #endregion Methods
    }
}
