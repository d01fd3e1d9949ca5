using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Engineering.Instrument;
using Zenrovio.Dormerex.Engineering.Firmware;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
	/// <summary>
	/// quiet gain reduction adjustment
	/// </summary>
	public class HIAQuietGainReductionAdjustment: HIAExpansionAdjustment
	{
		public HIAQuietGainReductionAdjustment()
			: base()
		{
			m_name = "QuietGainReduction";
			m_undoText = AudiologyTranslator.GetString(AudiologyStringKeys.CgrAdjustmentUndoText);
			m_undoTextType = UndoTextType.AfterAdjusted;
			m_ToolTipTextBase = AudiologyTranslator.GetString(AudiologyStringKeys.CGRToolTip);
		}

		/// <summary>
		/// called after the parent has been successfully set
		/// </summary>
		protected override void OnParentSet()
		{
			string tMyName = m_name;
			// The taper and its performance strings are looked up under a suffixed name on
			// defeatured devices, so both lookups must use the same name rule or labels will not
			// match the taper.
			if (CommonAdjustmentFunctions.IsProAkustikDefeaturedZSeriesDevice(m_parentInstrument.Definition))
			{
				tMyName += "_ProAkustik";
			}
			m_taper = ((HIAInstrument)m_parentInstrument).TaperLookup.GetAdjustmentTaper(tMyName);
			// The taper is assigned before the base runs, since the base setup may read it.
			base.OnParentSet();

		}



		public override string PerformanceString
		{
			get
			{
				// An explicitly set performance string wins; otherwise the label comes from the
				// cached list indexed by the current position, and is null while no parent is set.
				if (m_performanceString == null)
				{
					if (!m_performanceListFilled)
					{
						if (this.m_parentInstrument != null)
						{
							string suffix = "";
							if (CommonAdjustmentFunctions.IsProAkustikDefeaturedZSeriesDevice(m_parentInstrument.Definition))
							{
								suffix = "_ProAkustik";
							}
							m_performanceStringList = ((HIAInstrument)m_parentInstrument).TaperLookup.FillPerformanceStringList(base.m_name + suffix, m_taper);
							m_performanceListFilled = true;
						}
					}
					if (m_performanceStringList != null)
					{
						return m_performanceStringList[m_position];
					}
					else return null;
				}
				return m_performanceString;
			}
		}

        /// <summary>
        /// get default compression thresholds from product catalog data
        /// </summary>
        public virtual double[] DefaultCompressionThresholdsValuesFromProductCatalog { get; protected set; }

        /// <summary>
        /// this set the compression threshold per channel to their default values which come from product catalog.
		/// This will be redifined for overriding more specific behavior (not affect all products as this one).
        /// </summary>
        /// <param name="defaultCompressionThresholdsValuesFromProductCatalog"></param>
        public virtual void SetCompressionThresholdValuesPerChannel(double[] defaultCompressionThresholdsValuesFromProductCatalog)
        {
        }

		protected override void CalculateAndSetPerformanceString(int position)
		{

			if (!m_performanceListFilled)
			{
				// Despite its name this holds the full lookup key, the adjustment name plus the
				// optional device suffix.
				string suffix = m_name;
				if (CommonAdjustmentFunctions.IsProAkustikDefeaturedZSeriesDevice(m_parentInstrument.Definition))
				{
					suffix += "_ProAkustik";
				}
				m_performanceStringList = ((HIAInstrument)m_parentInstrument).TaperLookup.FillPerformanceStringList(suffix, m_taper);
				m_performanceListFilled = true;
			}
			// The position must be within the list built from the taper, or the index throws.
			base.SetPerformanceString(m_performanceStringList[position]);
		}






	}


	

}
