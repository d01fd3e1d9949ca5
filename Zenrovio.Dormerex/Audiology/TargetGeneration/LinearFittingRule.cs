using Zenrovio.Dormerex.Audiology.Definition;

namespace Zenrovio.Dormerex.Audiology.TargetGeneration
{
    /// <summary>
    /// Base class for all Linear Fitting Rules
    /// </summary>
    internal abstract class LinearFittingRule : FittingRule
    {
        #region Protected Methods

        /// <summary>
        /// Calculates the Linear Gain Target, given the Fitting Rule specifications.
        /// </summary>
        /// <param name="audiogram">The audiogram of the patient.</param>
        /// <param name="realEarInsertionGain">The real ear gain of the patient.</param>
        internal abstract void CalculateLinearTarget(Curve audiogram, Curve realEarInsertionGain);

        /// <summary>
        /// Applies the style corrections.
        /// </summary>
        /// <param name="curveToCorrect">The curve to correct.</param>
        /// <param name="style">The style.</param>
        internal override void ApplyStyleCorrections(Curve curveToCorrect, Style style)
        {
            // Linear-family devices with an HEBTE shell get a flat 6 dB cut. Unset points (-32767)
            // are left as they are.
            if (this.TargetInputs.ProductFamilyGroup == ProductFamilyGroup.Linear &&
                style.StyleToShellCode() == ShellCode.HEBTE)
            {
                //target-rule correction
                foreach (var key in curveToCorrect)
                {
                    if (curveToCorrect[key] != Constants.INVALID_FREQUENCY_DOUBLE)
                        curveToCorrect[key] -= 6;
                }
            }
        }
        #endregion

        internal override void CalculateFormula()
        {
            // The generator calls back into this rule, so _fittingRuleGenerator must already be
            // set by CalculateTarget.
            _fittingRuleGenerator.GenerateTarget(this);
        }
    }
}
