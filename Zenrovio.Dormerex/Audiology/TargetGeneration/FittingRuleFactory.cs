/*
 * Maps each fitting formula's name to one prebuilt rule object. The constructor fills the map
 * once, and CreateRule looks a formula up by its ToString() name, so every call for the same
 * formula returns the same shared instance rather than a new one.
 */
namespace Zenrovio.Dormerex.Audiology.TargetGeneration
{
    /// <summary>
    /// Builds and looks up rules for one product line. A Pelvitix factory holds only the Pelvitix
    /// prescription.
    /// </summary>
    internal class FittingRuleFactory
    {
        /// <summary>
        /// Keyed by FittingFormula.ToString(). Its indexer yields null for absent keys, so each
        /// lookup in CreateRule uses a key this factory is known to hold.
        /// </summary>
        readonly FittingRuleFactoryList _factoryList;
        readonly bool _isPelvitix;

        public FittingRuleFactoryList FittingRuleFactoryList => _factoryList;

        public FittingRuleFactory(bool isPelvitix)
        {
            _factoryList = new FittingRuleFactoryList();
            _isPelvitix = isPelvitix;
            // BuildRuleList reads _isPelvitix, so the flag must be assigned first; if the order
            // were swapped, the flag would still be false and every factory would build the full
            // list.
            BuildRuleList();
        }

        /// <summary>
        /// Example: a Pelvitix factory asked for NAL2 finds no entry and returns the Pelvitix rule.
        /// The returned object is shared, so the next CalculateTarget call on it overwrites its
        /// TargetData and TargetInputs.
        /// </summary>
        public FittingRule CreateRule(FittingFormula ff)
        {
            if (_factoryList.ContainsKey(ff.ToString()))
            {
                return _factoryList[ff.ToString()];
            }
            // Unknown formulas fall back to NAL2, or to the Pelvitix prescription when this is a
            // Pelvitix factory.
            if (!_isPelvitix)
            {
                return _factoryList[FittingFormula.NAL2.ToString()];
            }
			
            return _factoryList[FittingFormula.PelvitixPrescription.ToString()];
        }

        private void BuildRuleList()
        {
            if (_isPelvitix)
            {
                _factoryList.Add(FittingFormula.PelvitixPrescription.ToString(), new PelvitixRule());
            }
            else
            {
                // Dictionary.Add throws on a repeated key, so each formula name may be added only
                // once.
                _factoryList.Add(FittingFormula.NAL2.ToString(), new Nal2Rule());
                _factoryList.Add(FittingFormula.BERGER.ToString(), new BergerRule());
                _factoryList.Add(FittingFormula.WideBandFitting.ToString(), new WfaRule());
                _factoryList.Add(FittingFormula.Pogo_II.ToString(), new Pogo2Rule());
                _factoryList.Add(FittingFormula.Librby.ToString(), new LibbyRule());
                _factoryList.Add(FittingFormula.Fig6.ToString(), new Fig6Rule());
                _factoryList.Add(FittingFormula.DSL_I_O.ToString(), new DSLIORule());
                _factoryList.Add(FittingFormula.DSL_V5.ToString(), new Dslio5Rule());
                _factoryList.Add(FittingFormula.NALNL1_Zenrovio.ToString(), new NalNonLinearZenrovioRule());
                _factoryList.Add(FittingFormula.NALR_NFM_16.ToString(), new Greener());
                _factoryList.Add(FittingFormula.NAL_NL1.ToString(), new NALNonLinearRule());
                _factoryList.Add(FittingFormula.NAL_NL2.ToString(), new NALNonLinear2Rule());
                _factoryList.Add(FittingFormula.PhonakNonLinear.ToString(), new PhonakNonLinearRule());
                _factoryList.Add(FittingFormula.Intellifit.ToString(), new IntellifitRule());
                _factoryList.Add(FittingFormula.ReSound.ToString(), new MaxAIRule());
                _factoryList.Add(FittingFormula.OtotronixMusic.ToString(), new MusicZenrovioRule());
                _factoryList.Add(FittingFormula.Sonic.ToString(), new SHARule());
            }
        }
    }
}
