using Zenrovio.Dormerex.Audiology.Definition;

namespace Zenrovio.Dormerex.Audiology.TargetGeneration
{
    /// <summary>
    /// Provides support for all non-linear fitting methodologies.
    /// </summary>
    internal abstract class NonLinearFittingRule : FittingRule
    {
        #region Protected Methods

        /// <summary>
        /// Applies the style corrections.
        /// </summary>
        /// <param name="curveToCorrect">The curve to correct.</param>
        /// <param name="style">The style to apply corrections for.</param>
        internal override void ApplyStyleCorrections(Curve curveToCorrect, Style style)
        {
            // Linear-family devices with an HEBTE shell get a level-dependent cut. Unset points
            // (-32767) are not changed.
            if (this.TargetInputs.ProductFamilyGroup == ProductFamilyGroup.Linear && style.StyleToShellCode() == ShellCode.HEBTE)
            {
                //target-rule correction
                if (curveToCorrect.ConstantInput < 85)
                {
                    foreach (var key in curveToCorrect)
                    {
                        if (curveToCorrect[key] != Constants.INVALID_FREQUENCY_DOUBLE)
                            curveToCorrect[key] -= 4;
                    }
                }
                else
                {
                    foreach (var key in curveToCorrect)
                    {
                        if (curveToCorrect[key] != Constants.INVALID_FREQUENCY_DOUBLE)
                            curveToCorrect[key] -= 8;
                    }
                }
            }
        }


        #endregion

    }
}
