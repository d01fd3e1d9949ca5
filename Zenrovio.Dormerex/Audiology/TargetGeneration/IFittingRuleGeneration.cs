/*
 * Declares the target generator that rule classes hand themselves to: each rule's CalculateFormula
 * passes this to a GenerateTarget overload, chosen at compile time by the rule's static type. The
 * Additional methods apply further corrections to a generated insertion-gain curve, and the rest
 * return display curves and an adjusted maximum-target curve.
 */
namespace Zenrovio.Dormerex.Audiology.TargetGeneration
{
    internal interface IFittingRuleGeneration
    {
        TransformationBase Transformations { get; }

        #region Common Methods

        /// <summary>
        /// Generates the target for NAL-NL1, NAL-R, and derived rules.
        /// </summary>
        void GenerateTarget(NALNonLinearRule nalNonLinear);

        /// <summary>
        /// A rule class derived from NALNonLinear2Rule that has no overload of its own here binds
        /// to this overload when passed as its own type.
        /// </summary>
        void GenerateTarget(NALNonLinear2Rule nalNonLinear2);

        void GenerateTarget(PhonakNonLinearRule phonak);

        void GenerateTarget(MusicZenrovioRule music);
                
        void GenerateTarget(PelvitixRule pelvitix);
       
        /// <summary>
        /// Actions to take after the NAL NonLinear target has been generated.
        /// </summary>
        void AdditionalNalNonLinearZenrovioCorrections(Curve realEarInsertionGain, int level, TargetInputs targetInputs);

        void AdditionalGreenerCorrections(Greener greenerRule, Curve realEarInsertionGain, int level);

        void GenerateTarget(Dslio5Rule dsl5Rule);

        void AdditionalLinearFormulaCorrections(Curve realEarInsertionGain, LinearFittingRule linearFittingRule);
       
        bool EnforceUpperLimitsForNAL_R { get;}

        Curve[] GetDisplayCurves(TargetInputs targetInputs, TargetData targetData, FittingRule rule);

        Curve AdjustMaxTargetCurve(Curve maxTargetCurve);

        #endregion

        #region Intellifit Generation

        void GenerateTarget(IntellifitRule rule);

        #endregion


        #region MaxAI
        void GenerateTarget(MaxAIRule rule);
        #endregion
             

        #region INTLinear
        void GenerateTarget(LinearFittingRule rule);
        #endregion
    }
}
